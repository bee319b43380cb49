/*
 * Turns a "host:port" string into a WebProxy, or null for null or blank input. Example: "
 * proxy.local:8080 " is trimmed and split into host proxy.local and port 8080.
 */
using System;
using System.Net;

namespace ProductionTool
{
    public class Proxy
    {
        /// <summary>
        /// A missing or non-numeric port part is caught and leaves port 0; any other error returns
        /// null.
        /// </summary>
        public static WebProxy Get(string proxyUrl)
        {
            try
            {
                if (!String.IsNullOrEmpty(proxyUrl))
                {
                    proxyUrl = proxyUrl.Trim();
                    if (!String.IsNullOrEmpty(proxyUrl))
                    {

                        String[] addressParts = proxyUrl.Split(':');

                        string address = "";
                        try
                        {
                            address = addressParts[0];
                        }
                        catch
                        {

                        }
                        int port = 0;
                        try
                        {
                            port = Convert.ToInt32(addressParts[1]);
                        }
                        catch
                        {

                        }

                        return new WebProxy(address, port);
                    }
                }
            }
            catch (Exception)
            {


            }
            return null;
        }
    }
}
