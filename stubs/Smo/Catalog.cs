// Stand-in for SQL Server Management Objects (SMO) and the SQL Server behind them, for machines
// where the real package cannot connect. A Server named N reads its databases from N.xml in the
// working directory and answers row counts through TdsListener; Scripter writes the T-SQL.
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>
    /// A login to a server. ConnectionString points at the TDS listener that the Server made from
    /// this connection has started.
    /// </summary>
    public class ServerConnection
    {
        internal string ServerInstance;
        internal int Port;
        private string login;
        private string password;

        public ServerConnection(string serverInstance, string login, string password)
        {
            ServerInstance = serverInstance;
            this.login = login;
            this.password = password;
        }

        public string Login
        {
            get { return login; }
        }

        public string ConnectionString
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = "127.0.0.1," + Port;
                builder.UserID = login;
                builder.Password = password;
                return builder.ConnectionString;
            }
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    using Microsoft.SqlServer.Management.Common;

    public enum SqlDataType
    {
        None,
        VarChar,
        VarCharMax,
        Char,
        NChar,
        NVarCharMax,
        NVarChar,
        Text,
        NText,
        SmallDateTime,
        UserDefinedType,
        DateTime,
        Bit
    }

    public enum IndexKeyType
    {
        None,
        DriPrimaryKey,
        DriUniqueKey
    }

    public enum UserDefinedFunctionType
    {
        Scalar,
        Table,
        Inline
    }

    /// <summary>
    /// An object that Scripter can write as a create or a drop batch.
    /// </summary>
    public abstract class SqlSmoObject
    {
        internal abstract string ScriptCreate(ScriptingOptions options);

        internal abstract string ScriptDrop(ScriptingOptions options);

        /// <summary>
        /// Brackets a name, with ] doubled so it cannot end the identifier early.
        /// </summary>
        internal static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Brackets each name of a comma-separated list of column names.
        /// </summary>
        internal static string QuoteList(string names)
        {
            string[] parts = names.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Quote(parts[i].Trim());
            }
            return string.Join(", ", parts);
        }

        internal static string NoCheck(ScriptingOptions options)
        {
            return options.DriWithNoCheck ? " WITH NOCHECK" : "";
        }
    }

    /// <summary>
    /// A server whose catalog is the file Name.xml in the working directory.
    /// </summary>
    public class Server
    {
        private ServerConnection connectionContext;
        private DatabaseCollection databases;

        public Server(ServerConnection connection)
        {
            connectionContext = connection;
            // SMO's Server constructor does not contact the server, but this stub reads Name.xml
            // from the working directory at once. A missing file therefore throws
            // FileNotFoundException here, and each Database element under the Server root becomes
            // one entry.
            XmlSerializer serializer = new XmlSerializer(typeof(DatabaseCollection), new XmlRootAttribute("Server"));
            using (StreamReader reader = File.OpenText(Name + ".xml"))
            {
                databases = (DatabaseCollection)serializer.Deserialize(reader);
            }
            foreach (Database db in databases)
            {
                db.Link(this);
            }
            // Every Server built here starts one more listener and overwrites the connection's
            // Port, so a ServerConnection shared by two Servers ends up pointing at the later one;
            // SMO itself opens no port.
            connection.Port = TdsListener.Start(databases);
        }

        public string Name
        {
            get { return connectionContext.ServerInstance; }
        }

        public ServerConnection ConnectionContext
        {
            get { return connectionContext; }
        }

        public DatabaseCollection Databases
        {
            get { return databases; }
        }
    }

    public class DatabaseCollection : List<Database>
    {
        /// <summary>
        /// The database of that name, or null where the server holds none.
        /// </summary>
        public Database this[string name]
        {
            get
            {
                foreach (Database db in this)
                {
                    if (db.Name == name)
                    {
                        return db;
                    }
                }
                return null;
            }
        }
    }

    public class Database
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlIgnore]
        public Server Parent { get; set; }

        [XmlElement("Table")]
        public List<Table> Tables { get; set; } = new List<Table>();

        [XmlElement("UserDefinedFunction")]
        public List<UserDefinedFunction> UserDefinedFunctions { get; set; } = new List<UserDefinedFunction>();

        internal void Link(Server server)
        {
            Parent = server;
            foreach (Table tbl in Tables)
            {
                tbl.Link();
            }
        }

        internal Table FindTable(string schema, string name)
        {
            foreach (Table tbl in Tables)
            {
                if (tbl.Schema == schema && tbl.Name == name)
                {
                    return tbl;
                }
            }
            return null;
        }
    }

    public class Table
    {
        [XmlAttribute]
        public string Schema { get; set; } = "dbo";

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool IsSystemObject { get; set; }

        [XmlElement("Column")]
        public List<Column> Columns { get; set; } = new List<Column>();

        [XmlElement("Index")]
        public List<Index> Indexes { get; set; } = new List<Index>();

        [XmlElement("ForeignKey")]
        public List<ForeignKey> ForeignKeys { get; set; } = new List<ForeignKey>();

        [XmlElement("Check")]
        public List<Check> Checks { get; set; } = new List<Check>();

        /// <summary>
        /// The table's data, one element a row; only their number is read.
        /// </summary>
        [XmlAnyElement("Row")]
        public List<XmlElement> Rows { get; set; } = new List<XmlElement>();

        public override string ToString()
        {
            return SqlSmoObject.Quote(Schema) + "." + SqlSmoObject.Quote(Name);
        }

        internal void Link()
        {
            foreach (Column col in Columns)
            {
                if (col.DefaultConstraint != null)
                {
                    col.DefaultConstraint.Parent = col;
                }
                col.Parent = this;
            }
            foreach (Index index in Indexes)
            {
                index.Parent = this;
            }
            foreach (ForeignKey fk in ForeignKeys)
            {
                fk.Parent = this;
            }
            foreach (Check chk in Checks)
            {
                chk.Parent = this;
            }
        }
    }

    public class DataType
    {
        [XmlAttribute]
        public SqlDataType SqlDataType { get; set; }

        [XmlAttribute]
        public int MaximumLength { get; set; }
    }

    public class Column
    {
        internal Table Parent;

        [XmlAttribute]
        public string Name { get; set; }

        public DataType DataType { get; set; } = new DataType();

        [XmlAttribute]
        public bool Nullable { get; set; } = true;

        /// <summary>
        /// Empty where the column has no collation.
        /// </summary>
        [XmlAttribute]
        public string Collation { get; set; } = "";

        [XmlAttribute]
        public bool Computed { get; set; }

        [XmlAttribute]
        public string ComputedText { get; set; }

        public DefaultConstraint DefaultConstraint { get; set; }
    }

    public class DefaultConstraint : SqlSmoObject
    {
        internal Column Parent;

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Text { get; set; }

        internal override string ScriptCreate(ScriptingOptions options)
        {
            return "ALTER TABLE " + Parent.Parent + " ADD CONSTRAINT " + Quote(Name) + " DEFAULT " + Text + " FOR " + Quote(Parent.Name);
        }

        internal override string ScriptDrop(ScriptingOptions options)
        {
            return "ALTER TABLE " + Parent.Parent + " DROP CONSTRAINT " + Quote(Name);
        }
    }

    public class Check : SqlSmoObject
    {
        internal Table Parent;

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Text { get; set; }

        internal override string ScriptCreate(ScriptingOptions options)
        {
            return "ALTER TABLE " + Parent + NoCheck(options) + " ADD CONSTRAINT " + Quote(Name) + " CHECK " + Text;
        }

        internal override string ScriptDrop(ScriptingOptions options)
        {
            return "ALTER TABLE " + Parent + " DROP CONSTRAINT " + Quote(Name);
        }
    }

    public class Index : SqlSmoObject
    {
        internal Table Parent;

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public IndexKeyType IndexKeyType { get; set; }

        /// <summary>
        /// The key columns, separated by commas.
        /// </summary>
        [XmlAttribute]
        public string Columns { get; set; }

        internal override string ScriptCreate(ScriptingOptions options)
        {
            if (IndexKeyType == IndexKeyType.None)
            {
                // This stub writes a bare CREATE INDEX or constraint clause. SMO's own scripts
                // also say CLUSTERED or NONCLUSTERED and add index options, so expected text built
                // on this output is shorter than real SMO output.
                return "CREATE INDEX " + Quote(Name) + " ON " + Parent + " (" + QuoteList(Columns) + ")";
            }
            string kind = IndexKeyType == IndexKeyType.DriPrimaryKey ? "PRIMARY KEY" : "UNIQUE";
            return "ALTER TABLE " + Parent + " ADD CONSTRAINT " + Quote(Name) + " " + kind + " (" + QuoteList(Columns) + ")";
        }

        internal override string ScriptDrop(ScriptingOptions options)
        {
            if (IndexKeyType == IndexKeyType.None)
            {
                return "DROP INDEX " + Quote(Name) + " ON " + Parent;
            }
            return "ALTER TABLE " + Parent + " DROP CONSTRAINT " + Quote(Name);
        }
    }

    public class ForeignKey : SqlSmoObject
    {
        internal Table Parent;

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The referencing columns, separated by commas.
        /// </summary>
        [XmlAttribute]
        public string Columns { get; set; }

        [XmlAttribute]
        public string ReferencedTableSchema { get; set; } = "dbo";

        [XmlAttribute]
        public string ReferencedTable { get; set; }

        /// <summary>
        /// The referenced columns, in the order of Columns.
        /// </summary>
        [XmlAttribute]
        public string ReferencedColumns { get; set; }

        internal override string ScriptCreate(ScriptingOptions options)
        {
            string referenced = Quote(ReferencedTable);
            if (options.SchemaQualifyForeignKeysReferences)
            {
                referenced = Quote(ReferencedTableSchema) + "." + referenced;
            }
            return "ALTER TABLE " + Parent + NoCheck(options) + " ADD CONSTRAINT " + Quote(Name) + " FOREIGN KEY (" + QuoteList(Columns) + ") REFERENCES " + referenced + " (" + QuoteList(ReferencedColumns) + ")";
        }

        internal override string ScriptDrop(ScriptingOptions options)
        {
            return "ALTER TABLE " + Parent + " DROP CONSTRAINT " + Quote(Name);
        }
    }

    public class UserDefinedFunction : SqlSmoObject
    {
        [XmlAttribute]
        public string Schema { get; set; } = "dbo";

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public UserDefinedFunctionType FunctionType { get; set; }

        [XmlAttribute]
        public bool IsSystemObject { get; set; }

        /// <summary>
        /// The CREATE FUNCTION text; null where the server hides it, as for an encrypted function.
        /// </summary>
        [XmlText]
        public string Text { get; set; }

        public override string ToString()
        {
            return Quote(Schema) + "." + Quote(Name);
        }

        internal override string ScriptCreate(ScriptingOptions options)
        {
            if (string.IsNullOrEmpty(Text))
            {
                throw new System.InvalidOperationException("The text of " + this + " is not available; it may be encrypted.");
            }
            string script = Text;
            if (options.IncludeIfNotExists)
            {
                // CREATE FUNCTION must start its batch, so the guarded text runs through sp_executesql.
                script = "IF OBJECT_ID(N'" + ToString().Replace("'", "''") + "') IS NULL\r\nEXEC sp_executesql N'" + Text.Replace("'", "''") + "'";
            }
            if (options.IncludeHeaders)
            {
                script = "/****** Object:  UserDefinedFunction " + this + " ******/\r\n" + script;
            }
            return script;
        }

        internal override string ScriptDrop(ScriptingOptions options)
        {
            return "DROP FUNCTION " + this;
        }
    }
}
