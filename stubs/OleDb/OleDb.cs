// Stand-in de System.Data.OleDb (seuls les membres appelés) : la connexion ouvre le fichier SQLite
// que nomme la "Data Source" de sa chaîne de connexion, et les commandes s'y exécutent.
using System;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        private SqliteConnection connexion;

        public OleDbConnection(string chaineConnexion)
        {
            DbConnectionStringBuilder chaine = new DbConnectionStringBuilder { ConnectionString = chaineConnexion };
            object source;
            chaine.TryGetValue("Data Source", out source);
            // Le compagnon écrit les chemins avec des barres obliques inverses.
            string fichier = Convert.ToString(source).Replace('\\', Path.DirectorySeparatorChar);
            connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, FailIfMissing = true }.ConnectionString);
        }

        public void Open()
        {
            connexion.Open();
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(connexion.CreateCommand());
        }

        public void Dispose()
        {
            connexion.Dispose();
        }
    }

    public class OleDbCommand : IDisposable
    {
        private SqliteCommand commande;

        internal OleDbCommand(SqliteCommand commande)
        {
            this.commande = commande;
        }

        public string CommandText
        {
            get { return commande.CommandText; }
            set { commande.CommandText = value; }
        }

        public int ExecuteNonQuery()
        {
            return commande.ExecuteNonQuery();
        }

        public void Dispose()
        {
            commande.Dispose();
        }
    }
}
