/*
 * Downloads files over SFTP with password login: construct the object, call Connect, download,
 * then call Close. Connect and Close report failures in a ShowException window rather than
 * throwing, and Connect returns success as a bool.
 */
namespace MaintenanceTool.Classe.Connection
{
    using global::MaintenanceTool.Classe;
    using Renci.SshNet;
    using System;
    using System.Drawing;
    using System.IO;

    class SFTP
    {
        SftpClient sftpClient;

        public SFTP(string ip, int port, string user, string password)
        {
            sftpClient = new SftpClient(ip, port, user, password);
        }

        public bool Connect()
        {
            try
            {
                // Sets a five-minute connection timeout just before connecting, so it applies to
                // this attempt.
                sftpClient.ConnectionInfo.Timeout = new TimeSpan(0, 5, 0);
                sftpClient.Connect();
                return true;
            }
            catch (Exception ex)
            {
                ShowException showException = new ShowException();
                showException.AppendLine("SFTP Eception", Color.Red);
                showException.AppendLine("", Color.Red);
                showException.AppendLine("- " + ex.Message, Color.Black);
                showException.ShowDialog();

                return false;
            }
        }

        public void Close()
        {
            try
            {
                sftpClient.Disconnect();
            }
            catch (Exception ex)
            {
                ShowException showException = new ShowException();
                showException.AppendLine(ex.Message, Color.Red);
                showException.ShowDialog();
            }
        }

        /// <summary>
        /// False when the download fails; the local file it began is then deleted.
        /// </summary>
        public bool DownloadFile(string file, string pathSave, string fileSave)
        {
            try
            {
                // pathSave and fileSave are joined with no separator, so pathSave must end with
                // one; File.Create overwrites an existing file of that name.
                using (Stream fileStream = File.Create(pathSave + fileSave))
                {
                    sftpClient.DownloadFile(file, fileStream);
                }
                return true;
            }
            catch (Exception)
            {
                if (File.Exists(pathSave + fileSave)) File.Delete(pathSave + fileSave);
                // Any error, including a dropped connection, gives false and the exception itself
                // is discarded.
                return false;
            }
        }
    }
}
