/*
 * Opens short-lived SSH, SCP and SFTP sessions to a device at a given address to test
 * reachability, push folders and files, fetch files, check remote paths and run commands, and also
 * does FTP and HTTP transfers. Each SSH method builds its own connection from the shared static
 * port, user, password and key path, sets the keep-alive, connects, does one job and disposes the
 * client, so no session outlives a call. Most methods that offer key authentication open the file
 * at sshAuthKeyFilePath first, so it must name a readable key before they are called. Most
 * failures are caught inside and come back as false, an empty string or -1, often after a message
 * box. CheckUpdateStatus chains an SFTP download into a parse of the fetched file, and
 * DownloadFileAsync hands its outcome to the Completed handler.
 */
using System;

using System.IO;
using System.Net;
using System.Text;

using System.Diagnostics;
using System.ComponentModel;

using System.Collections.Generic;
using Renci.SshNet;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace ProductionTool
{
    public static class CommUtils
    {
        /// <summary>
        /// Every client here gets a keep-alive of new TimeSpan(0, 0, 10), which is ten seconds.
        /// </summary>
        private const int keepAliveIntervalSeconds = 10;

        /// <summary>
        /// Port, user and password shared by all SSH, SCP and SFTP calls; only the RunSshCommand
        /// overload taking a password replaces the password.
        /// </summary>
        public static int sshPort = 56500;
        public static string sshUser = "solberix";
        public static string sshPass = "<SSH_PASSWORD>";
        /// <summary>
        /// Set by DownloadFileAsync to the client of the download in progress.
        /// </summary>
        public static WebClient webClient;
        /// <summary>
        /// Base location for DownloadFtpText, which appends "/" and the file name to it.
        /// </summary>
        public static string repoConfigPath = "https://download.vendor.example/rescue";

        /// <summary>
        /// Empty by default; the methods that build a PrivateKeyFile read the key from this path,
        /// using sshPass as its passphrase.
        /// </summary>
        public static string sshAuthKeyFilePath = "";
        /// <summary>
        /// Started by DownloadFileAsync and reset by Completed, so each download starts timing from
        /// zero.
        /// </summary>
        public static Stopwatch sw = new Stopwatch();

        public static System.Timers.Timer UpdateTimer = new System.Timers.Timer();

        /// <summary>
        /// Returns true only when the connection comes up and reports IsConnected; any exception,
        /// including a failure to read the key file, ends in false with no message. Both password
        /// and key authentication are offered for the server to choose from.
        /// </summary>
        public static bool CheckSshConn(string ip)
        {
            bool result = false;
            try
            {
                PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, sshPass);
                PrivateKeyFile[] keyFiles = new[] { privkeyFile };

                List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
                methods.Add(new PasswordAuthenticationMethod(sshUser, sshPass));
                methods.Add(new PrivateKeyAuthenticationMethod(sshUser, keyFiles));

                using (SshClient sshClient = new SshClient(new ConnectionInfo(ip, sshPort, sshUser, methods.ToArray())))
                {
                    sshClient.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    sshClient.Connect();

                    if (sshClient.IsConnected)
                    {
                        result = true;
                    }
                }

            }
            catch (Exception ex)
            {
                ex.Message.Contains("Permission denied");
            }
            return result;
        }

        /// <summary>
        /// Offers password authentication only and reads no key file. Returns false without any
        /// message if the local folder is missing or anything throws.
        /// </summary>
        public static bool ScpUploadDirectory(string ip, string sourceFolder, string destFolder)
        {
            bool result = false;

            try
            {
                using (ScpClient scpClient = new ScpClient(ip, sshPort, sshUser, sshPass))
                {
                    scpClient.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    // Makes the library quote the remote path for the remote shell, so spaces or
                    // quotes in destFolder reach the server as one path.
                    scpClient.RemotePathTransformation = RemotePathTransformation.ShellQuote;
                    scpClient.Connect(); // Connect to the Ssh Server (Secure SHell) 

                    DirectoryInfo uploadFolder = new DirectoryInfo(sourceFolder);
                    if (uploadFolder.Exists)
                    {
                        // Uploads the folder's contents, including subfolders, below destFolder.
                        scpClient.Upload(uploadFolder, destFolder);
                        result = true;
                    }

                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the local folder exists, the client is connected and the
        /// recursive upload reports success. Errors while loading the key or connecting are shown
        /// here, and errors during the copy are shown by UploadDirectory.
        /// </summary>
        public static bool SftpUploadDirectory(string ip, string sourceFolder, string destFolder)
        {
            bool result = false;

            try
            {
                PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, sshPass);
                PrivateKeyFile[] keyFiles = new[] { privkeyFile };

                List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
                methods.Add(new PasswordAuthenticationMethod(sshUser, sshPass));
                methods.Add(new PrivateKeyAuthenticationMethod(sshUser, keyFiles));

                using (SftpClient sftpClient = new SftpClient(new ConnectionInfo(ip, sshPort, sshUser, methods.ToArray())))
                {
                    sftpClient.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    sftpClient.Connect(); // Connect to the Ssh Server (Secure SHell) 

                    DirectoryInfo uploadFolder = new DirectoryInfo(sourceFolder);
                    if (uploadFolder.Exists)
                    {
                        if (sftpClient.IsConnected)
                        {
                            // UploadDirectory catches its own exceptions, so a failed copy comes
                            // back as false rather than landing in the catch below.
                            bool uploadFolderResult = UploadDirectory(sftpClient, sourceFolder, destFolder);
                            if (uploadFolderResult)
                            {
                                result = true;
                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Beim Upload ist ein Fehler aufgetreten: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Recursively mirrors a local folder under remotePath, building remote paths with "/"
        /// whatever the local separator. Example: C:\pkg holding a.txt and subfolder bin with
        /// b.txt, sent to /opt/x, gives /opt/x/a.txt and /opt/x/bin/b.txt, with /opt/x/bin created
        /// when absent. It stops at the first failure and returns false; files sent before that
        /// stay on the server.
        /// </summary>
        private static bool UploadDirectory(SftpClient client, string localPath, string remotePath)
        {
            Console.WriteLine("Uploading directory {0} to {1}", localPath, remotePath);
            bool result = false;
            // Holds the remote path of the last file started, so the error message can name it; it
            // stays empty when the failure comes before any file.
            string remoteFileName = "";
            try
            {
                // remotePath itself must already exist on the server; only the subfolders below it
                // are created here.
                client.ChangeDirectory(remotePath);
                var directory = new DirectoryInfo(localPath);
                foreach (FileSystemInfo file in directory.EnumerateFileSystemInfos())
                {
                    if (file.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        string remoteSubDirectory = remotePath + "/" + file.Name;
                        // Checking first lets a repeated upload into an existing tree go on
                        // instead of failing on CreateDirectory.
                        if (!client.Exists(remoteSubDirectory))
                        {
                            client.CreateDirectory(remoteSubDirectory);
                        }
                        client.ChangeDirectory(remoteSubDirectory);
                        // A failure in a subfolder shows its own message and makes the parent
                        // return false as well.
                        if (!UploadDirectory(client, file.FullName, remotePath + "/" + file.Name))
                        {
                            // result is still false here, so the failure travels up through every
                            // parent call.
                            return result;
                        }
                    }
                    else
                    {
                        using (Stream stream = new FileStream(file.FullName, FileMode.Open))
                        {
                            // The cast to FileInfo holds because directories took the other
                            // branch.
                            Console.WriteLine("Uploading {0} ({1:N0} bytes)", file.FullName, ((FileInfo)file).Length);
                            remoteFileName = remotePath + "/" + file.Name;
                            client.UploadFile(stream, remotePath + "/" + file.Name);
                        }
                    }
                }
                // Reached only after every entry of this folder and its subfolders went through.
                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Beim Upload der Datei " + remoteFileName + " ist ein Fehler aufgetreten: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns true when the local file exists, the client is connected and UploadFile did not
        /// throw; UploadFile has no catch of its own, so its errors are shown by the message box
        /// below.
        /// </summary>
        public static bool SftpUploadFile(string ip, string sourceFile, string destFile)
        {
            bool result = false;

            try
            {
                PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, sshPass);
                PrivateKeyFile[] keyFiles = new[] { privkeyFile };

                List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
                methods.Add(new PasswordAuthenticationMethod(sshUser, sshPass));
                methods.Add(new PrivateKeyAuthenticationMethod(sshUser, keyFiles));

                using (SftpClient client = new SftpClient(new ConnectionInfo(ip, sshPort, sshUser, methods.ToArray())))
                {
                    client.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    client.Connect(); // Connect to the Ssh Server (Secure SHell) 

                    if (File.Exists(sourceFile))
                    {
                        if (client.IsConnected)
                        {
                            UploadFile(client, sourceFile, destFile);
                            result = true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Beim Datei-Upload ist ein Fehler aufgetreten: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Opens the local file read-only and streams it to remotePath; exceptions pass to the
        /// caller.
        /// </summary>
        private static void UploadFile(SftpClient client, string localPath, string remotePath)
        {
            Console.WriteLine("Uploading file {0} to {1}", localPath, remotePath);

            using (Stream fileStream = new FileStream(localPath, FileMode.Open, FileAccess.Read))
            {
                client.UploadFile(fileStream, remotePath);
            }
        }

        /// <summary>
        /// Checks only that sourceFile is not blank, not that it exists remotely; true means
        /// DownloadFile finished without an exception.
        /// </summary>
        public static bool SftpDownloadFile(string ip, string sourceFile, string destFile)
        {
            bool result = false;

            try
            {
                PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, sshPass);
                PrivateKeyFile[] keyFiles = new[] { privkeyFile };

                List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
                methods.Add(new PasswordAuthenticationMethod(sshUser, sshPass));
                methods.Add(new PrivateKeyAuthenticationMethod(sshUser, keyFiles));

                using (SftpClient client = new SftpClient(new ConnectionInfo(ip, sshPort, sshUser, methods.ToArray())))
                {
                    client.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    client.Connect(); // Connect to the Ssh Server (Secure SHell) 

                    if (!String.IsNullOrWhiteSpace(sourceFile))
                    {
                        if (client.IsConnected)
                        {
                            DownloadFile(client, sourceFile, destFile);
                            result = true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Beim Datei-Download ist ein Fehler aufgetreten: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// File.Create makes or empties the local file before any data arrives, so a failed
        /// transfer can leave an empty or partial file at localPath.
        /// </summary>
        private static void DownloadFile(SftpClient client, string remotePath, string localPath)
        {
            Console.WriteLine("Downloading file {0} to {1}", remotePath, localPath);

            using (Stream fileStream = File.Create(localPath))
            {
                client.DownloadFile(remotePath, fileStream);
            }
        }

        /// <summary>
        /// Returns false for a blank path, a client that isn't connected or any exception; the
        /// error message shows the path together with the exception text.
        /// </summary>
        public static bool SftpPathExists(string ip, string remotePath)
        {
            bool exists = false;

            try
            {
                PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, sshPass);
                PrivateKeyFile[] keyFiles = new[] { privkeyFile };

                List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
                methods.Add(new PasswordAuthenticationMethod(sshUser, sshPass));
                methods.Add(new PrivateKeyAuthenticationMethod(sshUser, keyFiles));

                using (SftpClient client = new SftpClient(new ConnectionInfo(ip, sshPort, sshUser, methods.ToArray())))
                {
                    client.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    client.Connect(); // Connect to the Ssh Server (Secure SHell) 

                    if (!String.IsNullOrWhiteSpace(remotePath))
                    {
                        if (client.IsConnected)
                        {
                            exists = client.Exists(remotePath);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Derr Pfad existiert nicht: " + remotePath + "   " + ex.Message);
            }
            return exists;
        }

        /// <summary>
        /// Returns null when the address or script is blank; otherwise the command's standard
        /// output with trailing line breaks removed, or an empty string when connecting fails or
        /// the command writes to stderr. Example: dockerFilePath /opt/my app, scriptPath ./run.sh
        /// and arguments -v give cd '/opt/my app' &amp;&amp; ./run.sh -v.
        /// </summary>
        public static string RunSshCommandFile(string ipAddress, string scriptPath, string arguments = "", string dockerFilePath = "")
        {
            string result = string.Empty;
            if (String.IsNullOrWhiteSpace(ipAddress) || String.IsNullOrWhiteSpace(scriptPath))
            {
                return null;
            }

            // Loading the key sits outside the try, so a missing or unreadable key file throws to
            // the caller instead of giving an empty result.
            PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, sshPass);
            PrivateKeyFile[] keyFiles = new[] { privkeyFile };

            List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
            methods.Add(new PasswordAuthenticationMethod(sshUser, sshPass));
            methods.Add(new PrivateKeyAuthenticationMethod(sshUser, keyFiles));

            ConnectionInfo connectionInfo = new ConnectionInfo(ipAddress, sshPort, sshUser, methods.ToArray());

            try
            {
                using (var sshClient = new SshClient(connectionInfo))
                {
                    sshClient.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    sshClient.Connect();

                    if (sshClient.IsConnected)
                    {
                        string cmd = "";
                        if (!String.IsNullOrWhiteSpace(dockerFilePath))
                        {
                            // Each ' becomes '\'' (close quote, escaped quote, reopen), so it's is
                            // sent as 'it'\''s' and the folder stays one shell word; scriptPath
                            // and arguments are appended as given and parsed by the remote shell.
                            cmd += "cd '" + dockerFilePath.Replace("'", "'\\''") + "' && ";
                        }
                        cmd += scriptPath;
                        if (!String.IsNullOrWhiteSpace(arguments))
                        {
                            cmd += " " + arguments;
                        }

                        SshCommand sshCommand = sshClient.RunCommand(cmd);
                        
                        // Any stderr text, warnings included, counts as failure: it is shown,
                        // thrown and caught below, leaving result empty.
                        if(!String.IsNullOrWhiteSpace(sshCommand.Error))
                        {
                            MessageBox.Show(sshCommand.Error);
                            throw new Exception(sshCommand.Error);
                        }

                        result = sshCommand.Result;
                        sshClient.Disconnect();

                    }
                    // Trims only the end, so output "42\r\n" becomes "42" while leading spaces
                    // stay.
                    result = result.TrimEnd('\r', '\n');
                }
            }
            catch (Exception ex)
            {
                ex.Message.Contains("Permission denied");
            }
            return result;
        }

        /// <summary>
        /// Sends command to the remote shell exactly as given; returns null for a blank address or
        /// command, otherwise trimmed stdout, or an empty string on failure or any stderr output.
        /// </summary>
        public static string RunSshCommand(string ipAddress, string command)
        {
            string result = string.Empty;
            if (String.IsNullOrWhiteSpace(ipAddress) || String.IsNullOrWhiteSpace(command))
            {
                return null;
            }

            PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, sshPass);
            PrivateKeyFile[] keyFiles = new[] { privkeyFile };

            List<AuthenticationMethod> methods = new List<AuthenticationMethod>();
            // Only password authentication is offered to the server in this overload.
            methods.Add(new PasswordAuthenticationMethod(sshUser, sshPass));

            ConnectionInfo connectionInfo = new ConnectionInfo(ipAddress, sshPort, sshUser, methods.ToArray());

            try
            {
                using (var sshClient = new SshClient(connectionInfo))
                {
                    sshClient.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    sshClient.Connect();

                    if (sshClient.IsConnected)
                    {
                        SshCommand sshCommand = sshClient.RunCommand(command);

                        if (!String.IsNullOrWhiteSpace(sshCommand.Error))
                        {
                            MessageBox.Show(sshCommand.Error);
                            throw new Exception(sshCommand.Error);
                        }

                        result = sshCommand.Result;
                        sshClient.Disconnect();

                    }
                    result = result.TrimEnd('\r', '\n');
                }
            }
            catch (Exception ex)
            {
                ex.Message.Contains("Permission denied");
            }
            return result;
        }
        /// <summary>
        /// Runs command in an interactive shell instead of a plain exec, using password both for
        /// login and, with useKey, as the key passphrase. If a ':' appears after the command (such
        /// as a "Password:" prompt), the password is typed and the returned text is the output up
        /// to the next prompt character; if a $, # or &gt; comes first, an empty string is
        /// returned.
        /// </summary>
        public static string RunSshCommand(string ipAddress, string password, string command, bool useKey = false)
        {
            string result = "";
            try
            {
                List<AuthenticationMethod> authMethods = new List<AuthenticationMethod>();
                authMethods.Add(new PasswordAuthenticationMethod(sshUser, password));
                if (useKey)
                {
                    PrivateKeyFile privkeyFile = new PrivateKeyFile(sshAuthKeyFilePath, password);
                    PrivateKeyFile[] keyFiles = new[] { privkeyFile };

                    authMethods.Add(new PrivateKeyAuthenticationMethod(sshUser, keyFiles));
                }

                using (var sshClient = new SshClient(new ConnectionInfo(ipAddress, sshPort, sshUser,authMethods.ToArray())))
                {
                    sshClient.KeepAliveInterval = new TimeSpan(0, 0, keepAliveIntervalSeconds);
                    sshClient.Connect();

                    if (sshClient.IsConnected)
                    {
                        var terminalModes = new Dictionary<Renci.SshNet.Common.TerminalModes, uint>();
                        terminalModes.Add(Renci.SshNet.Common.TerminalModes.ECHO, 53);
                        // Requests an xterm pseudo-terminal of 80 columns by 24 rows, 800 by 600
                        // pixels and a 1024-byte buffer; a terminal lets prompts such as a
                        // password request appear on the stream.
                        var shellStream = sshClient.CreateShellStream("xterm", 80, 24, 800, 600, 1024, terminalModes);

                        // Waits for the login shell to print a $ or > so the command is not typed
                        // before the shell is ready.
                        var prompt = shellStream.Expect(new Regex(@"[$>]"));

                        shellStream.WriteLine(command);

                        // The group matches whichever of $ # > : shows up first; only a ':' leads
                        // to sending the password.
                        if (shellStream.Expect(new Regex(@"([$#>:])")).Contains(":"))
                        {
                            shellStream.WriteLine(password);
                            // Holds all text read up to and including the next $, # or >.
                            result = shellStream.Expect(new Regex(@"[$#>]"));
                        }
                        sshClient.Disconnect();

                    }
                }
            }
            catch (Exception ex)
            {
                // The message box shows only the text, while the console gets the full exception
                // with its stack trace.
                MessageBox.Show("Beim Ausführen eines Kommandos ist ein Fehler aufgetreten: " + ex.Message);
                Console.WriteLine(ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Fetches repoConfigPath + "/" + fileName as text, so fileName "versions.txt" is read from
        /// the versions.txt entry under that base. Returns the content, or an empty string on any
        /// error without a message.
        /// </summary>
        public static string DownloadFtpText(string ftpServer, string ftpUserName, string ftpUserPass, string fileName)
        {
            string fileContents = string.Empty;
            string downloadFtpFullPath = repoConfigPath + "/" + fileName;
            try
            {
                FtpWebRequest reqFTP;
                // An http or https repository gives an HttpWebRequest; the FTP settings apply
                // only to an ftp URL.
                WebRequest request = WebRequest.Create(downloadFtpFullPath);
                reqFTP = request as FtpWebRequest;
                if (reqFTP != null)
                {
                    reqFTP.KeepAlive = true;
                    reqFTP.UsePassive = true;
                    reqFTP.UseBinary = true;
                    reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                }
                request.Credentials = new NetworkCredential(ftpUserName, ftpUserPass);

                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    if (reader != null)
                    {
                        fileContents = reader.ReadToEnd();
                        reader.Close();
                    }

                }
            }
            catch (Exception)
            {
            }
            return fileContents;
        }

        public static bool UploadFtpFile(string ftpServer, string ftpUserName, string ftpUserPass, string folderName, string fileName)
        {
            bool uploadStatus = false;

            try
            {
                FtpWebRequest reqFTP;
                string fName = Path.GetFileName(fileName);
                reqFTP = WebRequest.Create(new Uri(string.Format("ftp://{0}/{1}/{2}", ftpServer, folderName, fName))) as FtpWebRequest;

                reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
                reqFTP.UseBinary = true;
                reqFTP.UsePassive = true;
                reqFTP.KeepAlive = true;
                reqFTP.Credentials = new NetworkCredential(ftpUserName, ftpUserPass);
                // Requests sharing a connection group name can share kept-alive connections.
                reqFTP.ConnectionGroupName = "group";

                using (FileStream fs = File.OpenRead(fileName))
                {
                    // The whole file is read into one array before the request stream is opened.
                    byte[] b = new byte[fs.Length];
                    fs.Read(b, 0, b.Length);
                    fs.Close();

                    Stream ftpStream = reqFTP.GetRequestStream();
                    ftpStream.Write(b, 0, b.Length);
                    ftpStream.Flush();
                    ftpStream.Close();


                    uploadStatus = true;
                }

            }
            catch (Exception)
            {
            }
            return uploadStatus;
        }

        /// <summary>
        /// Returns the response body decoded with encoding, or null when the request fails; the
        /// error text goes to the console. Create and the cast run outside the try, so a malformed
        /// or non-HTTP URL throws to the caller instead.
        /// </summary>
        public static string getHttpInfo(String url, Encoding encoding)
        {
            string myResponse = null;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = "Mozilla / 5.0";
            // Sends the Windows credentials of the current user if the server asks for
            // authentication.
            request.Credentials = CredentialCache.DefaultCredentials;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var reader = new StreamReader(response.GetResponseStream(), encoding);

                    myResponse = reader.ReadToEnd();

                    reader.Close();
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return myResponse;
        }
        /// <summary>
        /// Downloads urlAddress to location through the proxy parsed from proxyUrl; a blank
        /// proxyUrl makes Proxy.Get return null, which leaves the client without a proxy. Returns
        /// true once the file is saved, false after showing the error.
        /// </summary>
        public static bool DownloadFile(string urlAddress, string location, string proxyUrl)
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Proxy = Proxy.Get(proxyUrl);

                    webClient.DownloadFile(urlAddress, location);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("AN error occured while downloading update: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Returns the integer stored in the device's status file, or -1 when the download fails,
        /// the file is blank or its text is not an integer. Example: content " 3\n" is trimmed to
        /// "3" and gives 3, while "done" makes Convert.ToInt32 throw and leaves -1.
        /// </summary>
        public static int CheckUpdateStatus(string ipAddress)
        {
            int result = -1;

            // The local Temp folder must already exist for the download to succeed.
            string statusFilePath = AppDomain.CurrentDomain.BaseDirectory + @"Temp/status.txt";
            // Only a status.txt fetched by this call is read, not one left from an earlier call.
            bool downloaded = SftpDownloadFile(ipAddress, "/usr/local/pinUpdate/status.txt", statusFilePath);

            try
            {
                if (downloaded && File.Exists(statusFilePath))
                {
                    string fileContent = File.ReadAllText(statusFilePath).Trim();
                    if (!String.IsNullOrWhiteSpace(fileContent))
                    {
                        result = Convert.ToInt32(fileContent);
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        public static void DownloadFileAsync(string urlAddress, string location)
        {

            using (webClient = new WebClient())
            {
                webClient.DownloadFileCompleted += Completed;
                webClient.DownloadProgressChanged += ProgressChanged;

                Uri vUri;
                if (urlAddress.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || urlAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    vUri = new Uri(urlAddress);
                else
                    vUri = new Uri("http://" + urlAddress);

                // Timing starts just before the download is started, and Completed resets it.
                sw.Start();

                try
                {
                    // Start downloading the file
                    webClient.DownloadFileAsync(vUri, location);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private static void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs when the async download ends; a cancellation or a failure is reported instead of
        /// the "completed" message.
        /// </summary>
        private static void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // Reset stops the stopwatch and sets it to zero before any outcome is reported.
            sw.Reset();

            if (e.Cancelled)
            {
                MessageBox.Show("Download has been canceled.");
            }
            else if (e.Error != null)
            {
                MessageBox.Show("Download failed: " + e.Error.Message);
            }
            else
            {
                MessageBox.Show("Download completed!");

            }

        }
    }
}
