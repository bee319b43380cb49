/*
 * Wraps one MySQL connection: the constructor builds the connection string from server, port,
 * database and credentials and creates the connection without opening it. Open and Close return
 * false instead of throwing and report the failure to the user. Query runs on the same connection,
 * so Open must succeed before Query is used.
 */
namespace MaintenanceTool.Classe.Connection
{
    using System;
    using MySql.Data.MySqlClient;
    using System.Windows.Forms;

    public class MySQL
    {
        /// <summary>
        /// Created once in the constructor and reused by every Open, Close and Query call.
        /// </summary>
        private MySqlConnection connection;
        public string ip, port;
        private string database, user, password;

        public MySQL(string ip, string port, string database, string user, string password)
        {
            this.ip = ip;
            this.port = port;
            this.database = database;
            this.user = user;
            this.password = password;

            // SSLMODE=Preferred uses SSL when the server supports it and plain traffic otherwise;
            // opening gives up after 30 seconds.
            string connectionString = "SERVER=" + this.ip + ";" + "PORT=" + this.port + ";" + "DATABASE=" + this.database + ";" + "UID=" + this.user + ";" + "PASSWORD=" + this.password + ";"
                + "SSLMODE=Preferred;Connection Timeout = 30";

            connection = new MySqlConnection(connectionString);
        }

        public bool Open()
        {
            try
            {
                connection.Open();

                return true;
            }
            catch (MySqlException ex)
            {
                // Server errors show the MySQL error number and the message in a ShowException
                // window.
                ShowException showException = new ShowException();
                showException.AppendLine("MySQL error: " + ex.Number, System.Drawing.Color.Red);
                showException.NewLine();
                showException.AppendLine("Information: " + ex.Message, System.Drawing.Color.Red);
                showException.ShowDialog();

                return false;
            }
            catch (Exception e)
            {
                ShowException showException = new ShowException();
                showException.AppendLine("System exception: " + e.InnerException, System.Drawing.Color.Red);
                showException.NewLine();
                showException.AppendLine("Information: " + e.Message, System.Drawing.Color.Red);
                showException.ShowDialog();

                return false;
            }
        }

        public bool Close()
        {
            try
            {
                connection.Close();

                return true;
            }
            catch (MySqlException ex)
            {
                MessageBox.Show(ex.Message);

                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);

                return false;
            }
        }

        public MySqlDataReader Query(string query, params MySqlParameter[] parameters)
        {
            try
            {
                MySqlCommand command = connection.CreateCommand();
                // Int32.MaxValue seconds means the client effectively never times the command out.
                command.CommandTimeout = System.Int32.MaxValue;
                command.CommandText = query;
                command.Parameters.AddRange(parameters);
                // The caller owns the returned reader and must close it before another command
                // runs on this connection. Any failure, including an unopened connection, yields
                // null.
                return command.ExecuteReader();
            }
            catch (MySqlException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
