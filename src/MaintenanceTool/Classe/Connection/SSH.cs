/*
 * Runs shell commands over SSH with password login. Connect and Run throw on failure, Run returns
 * the command's standard output, and Disconnect disposes the client, which ends the object's use.
 */
namespace MaintenanceTool.Classe.Connection
{
    using global::MaintenanceTool.Classe;
    using Renci.SshNet;
    using Renci.SshNet.Common;

    class SSH
    {
        SshClient client;

        public SSH(string ip, int port, string user, string password)
        {
            client = new SshClient(ip, port, user, password);
        }

        public void Connect()
        {
            client.Connect();
        }

        public void Disconnect()
        {
            client.Disconnect();
            client.Dispose();
        }

        public string Run(string cmd)
        {
            return client.RunCommand(cmd).Result;
        }
    }
}
