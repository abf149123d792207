/*
 * Generates the files for moving a database's user tables to a new collation, all written under a
 * Scripts folder. DropScripts writes AlterCollation.sql, Drop.sql and Truncate.sql; ExportImport
 * writes bcp batch files that save and reload table data; CreateScripts writes Create.sql, which
 * rebuilds the objects that Drop.sql removes. Each section helper walks the live SMO metadata,
 * scripts one object at a time through its own Scripter, and appends GO after every statement in a
 * writer shared with the other helpers of the same file. The Feedback callback gets true for
 * section headings and false for per-object progress. Create.sql reads that live metadata, so it
 * has to be generated before Drop.sql is run.
 */
using System;
using Microsoft.SqlServer.Management.Smo;
using System.Collections.Specialized;
using System.IO;
using System.Collections;


namespace BellaNor.Tools.MigrateDataFilesScripts
{
    /// <summary>
    /// All members are static and no fields are shared. Each output file gets its own writer from
    /// GetStreamWriter, and each helper builds a new Scripter on the database's server, so options
    /// set in one helper never carry into another.
    /// </summary>
    public class SMOHelpers
    {

        /// <summary>
        /// Writes Export.bat with one bcp "out" line per user table and Import.bat with the
        /// matching "in" lines, in native format (-n), against the server and login of db's
        /// connection. When skipEmptyTables is true, the rows of each table are counted first and
        /// tables with zero rows are left out of both files.
        /// </summary>
        public static void ExportImport(Database db, Feedback feedback,bool skipEmptyTables)
        {
            // Keys are the tbl.ToString() text of each table. The import loop looks tables up by
            // the same text, so both loops must format names alike.
            Hashtable skippedTables = new Hashtable();
            StreamWriter swExport = GetStreamWriter("Export.bat");
            feedback("Creating Export.bat ", true);
            string connectionString = db.Parent.ConnectionContext.ConnectionString;

            System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(
       connectionString);
            
            // The connection is opened even when skipEmptyTables is false and no count query is
            // ever sent.
            cn.Open();

            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    feedback("Creating Export.bat (" + tbl + ")", false);
                    int count=0;
                    if (skipEmptyTables)
                    {
                        System.Data.SqlClient.SqlCommand cmd = cn.CreateCommand();
                        // Zero turns off the ADO.NET command timeout, so counting a very large
                        // table waits as long as it takes.
                        cmd.CommandTimeout = 0;
                        // The database name is bracket-quoted with any ] doubled, so a database
                        // named a]b becomes [a]]b]. The table's own text follows the dot.
                        cmd.CommandText = "SELECT COUNT(*) FROM [" + db.Name.Replace("]", "]]") + "]." + tbl;
                        count = (int)cmd.ExecuteScalar();
                    }
                    // count stays 0 when skipEmptyTables is false, so the second operand sends
                    // every table to the export line in that case.
                    if (count == 0 && skipEmptyTables)
                    {
                        skippedTables.Add(tbl.ToString(), tbl.ToString());
                    }
                    else
                        swExport.WriteLine("bcp \"" + db.Name + "." + tbl + "\" out \"" + tbl + ".txt\" -S"+db.Parent.Name+" -U" + db.Parent.ConnectionContext.Login + " -n");
                }
            }
            swExport.Close();
           cn.Close();

            StreamWriter swImport = GetStreamWriter("Import.bat");
            feedback("Creating Import.bat ", true);
            // The tables are walked a second time and filtered by the same IsSystemObject test
            // plus the skipped set. Import.bat therefore lists exactly the tables in Export.bat,
            // in the same order.
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject && !skippedTables.ContainsKey(tbl.ToString()))
                {
                    // -E is bcp's keep-identity flag, so rows come back with their exported
                    // identity values instead of newly generated ones.
                    swImport.WriteLine("bcp \"" + db.Name + "." + tbl + "\" in \"" + tbl + ".txt\" -E -S" + db.Parent.Name + " -U" + db.Parent.ConnectionContext.Login + " -n");
                }
            }
            swImport.Close();
        }
        

      
        /// <summary>
        /// Writes every creation section into one Create.sql writer. ErrorsCreate.txt receives only
        /// UDF scripting failures, so it is created even when it stays empty.
        /// </summary>
        public static void CreateScripts(Database db, Feedback feedback)
        {
            StreamWriter sw = GetStreamWriter("Create.sql");
            StreamWriter swErrors = GetStreamWriter("ErrorsCreate.txt");

            // Functions come first, since computed columns, checks and defaults may call them, and
            // computed columns before primary keys and indexes, which may be built on them. Then
            // primary keys and indexes before foreign keys, which need a referenced key to exist.
            // Computed columns come before checks and defaults, which may refer to them.
            // UDF scripting errors are written to ErrorsCreate.txt instead of stopping the run, so
            // the other sections of Create.sql are still produced.
            CreateUDF(db, feedback, sw, swErrors);
            CreateComputedColumns(db, feedback, sw);
            CreatePKs(db, feedback, sw);
            CreateIndexes(db, feedback, sw);
            CreateFKs(db, feedback, sw);
            CreateConstraints(db, feedback, sw);

            swErrors.Close();
            sw.Close();
            
        }

        /// <summary>
        /// Scripts every CHECK constraint of each user table, then the default constraint of each
        /// column, writing each statement the Scripter returns followed by GO.
        /// </summary>
        private static void CreateConstraints(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            // Scripter.Script takes an array of SMO objects, so one slot is reused and each call
            // scripts only the object just stored in it.
            SqlSmoObject[] obj = new SqlSmoObject[1];
        
            scripter.Options.IncludeIfNotExists = false;



            scripter.Options.DriForeignKeys = true;
            // DriWithNoCheck adds WITH NOCHECK where it applies, so rows already in the table are
            // not re-validated when the constraint comes back.
            scripter.Options.DriWithNoCheck = true;
            scripter.Options.DriChecks = true;
            scripter.Options.DriDefaults = true;


            feedback("Create Checks and Defaults", true);
            sw.WriteLine("--Create Checks and Defaults-------------------------------------------------");

            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {

                    foreach (Check chk in tbl.Checks)
                    {
                        obj[0] = chk;
                        StringCollection strScript = scripter.Script(obj);
                        // Script can return several statements for one object. Each one gets its
                        // own GO, so they run as separate batches, and feedback fires once per
                        // statement.
                        for (int i = 0; i < strScript.Count;i++ )
                        {
                            feedback("Create " + chk.Name, false);
                            sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");

                        }

                    }
                    foreach (Column col in tbl.Columns)
                    {
                        // Columns without a default constraint have a null DefaultConstraint and
                        // are skipped.
                        if (col.DefaultConstraint != null)
                        {
                            obj[0] = col.DefaultConstraint;
                            StringCollection strScript = scripter.Script(obj);
                            for (int i = 0; i < strScript.Count; i++)
                            {
                                feedback("Create " + col.DefaultConstraint.Name, false);
                                sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Scripts every foreign key of each user table. In Create.sql these come after the primary
        /// keys and indexes they reference.
        /// </summary>
        private static void CreateFKs(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];
            scripter.Options.IncludeIfNotExists = false;
           
            scripter.Options.DriForeignKeys = true;
            scripter.Options.DriWithNoCheck = true;
            // The referenced table in each REFERENCES clause is written with its schema name, so
            // the key resolves whatever the running user's default schema is.
            scripter.Options.SchemaQualifyForeignKeysReferences=true;

            feedback("Create FKs", true);
            sw.WriteLine("--Create FKs-------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    foreach (ForeignKey fk in tbl.ForeignKeys)
                    {

                        obj[0] = fk;
                        StringCollection strScript = scripter.Script(obj);
                        for (int i = 0; i < strScript.Count; i++)
                        {
                            feedback("Create " + fk.Name, false);
                            sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scripts every index except primary keys, unique constraints included. Together with
        /// CreatePKs, whose filter is the exact opposite, this scripts each index once.
        /// </summary>
        private static void CreateIndexes(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.IncludeIfNotExists = false;
            feedback("Create Indexes", true);
            sw.WriteLine("--Create Indexes-------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    foreach (Index index in tbl.Indexes)
                    {
                        // Primary-key indexes are excluded here because CreatePKs has already
                        // written them to an earlier section of the same file.
                        if (index.IndexKeyType != IndexKeyType.DriPrimaryKey)
                        {
                            obj[0] = index;
                            StringCollection strScript = scripter.Script(obj);
                            for (int i = 0; i < strScript.Count; i++)
                            {
                                feedback("Create " + index.Name, false);
                                sw.WriteLine(strScript[i]);
                                sw.WriteLine("GO");
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Picks only indexes whose key type is DriPrimaryKey, so this section holds one entry per
        /// table that has a primary key.
        /// </summary>
        private static void CreatePKs(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.IncludeIfNotExists = false;
            feedback("Script add PKs", true);
            sw.WriteLine("--Create PKs-------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    foreach(Index index in tbl.Indexes)
                    {
                        if (index.IndexKeyType == IndexKeyType.DriPrimaryKey)
                        {
                            obj[0] = index;

                            StringCollection strScript = scripter.Script(obj);
                            for (int i = 0; i < strScript.Count; i++)
                            {
                                feedback("Create " + index.Name, false);
                                sw.WriteLine(strScript[i]);
                                sw.WriteLine("GO");
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Handles only scalar, non-system functions; DropUDF uses the same filter, so other
        /// function kinds are neither dropped nor recreated. IncludeHeaders adds a header comment
        /// to each script, and IncludeIfNotExists wraps each CREATE in an existence check, so
        /// rerunning Create.sql skips functions that already exist.
        /// </summary>
        private static void CreateUDF(Database db, Feedback feedback, StreamWriter sw,StreamWriter swErrors)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.IncludeHeaders = true;
            scripter.Options.IncludeIfNotExists = true;
            feedback("Script add UDF", true);
            sw.WriteLine("--Create UDF---------------------------------------------------");


            foreach (UserDefinedFunction udf in db.UserDefinedFunctions)
            {
                if (udf.FunctionType == UserDefinedFunctionType.Scalar && !udf.IsSystemObject)
                {

                    obj[0] = udf;
                    try
                    {
                        StringCollection strScript = scripter.Script(obj);
                        for (int i = 0; i < strScript.Count; i++)
                        {
                            feedback("Create " + udf.Name, false);
                            sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Lines are written only after Script returns, so a function that fails to
                        // script leaves nothing in Create.sql. Only its name goes to
                        // ErrorsCreate.txt; the exception text is not written, and the loop
                        // continues.
                        swErrors.WriteLine("User Defined Function:" + udf.Name);
                        ex.ToString();
                    }
                  }

            }
            scripter.Options.IncludeIfNotExists = false;

        }

        /// <summary>
        /// Builds ALTER TABLE ... ADD statements by hand from each computed column's stored
        /// expression instead of using the Scripter. For example, column Total with ComputedText
        /// ([Qty]*[Price]) yields "ALTER TABLE &lt;table text&gt; ADD [Total] AS ([Qty]*[Price])".
        /// Columns added this way go at the end of the table's column order.
        /// </summary>
        private static void CreateComputedColumns(Database db, Feedback feedback, StreamWriter sw)
        {

            feedback("Script add computed columns", true);
            sw.WriteLine("--Create ComputedColumns---------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    feedback("Check computed column on  " + tbl.ToString(), false);
                    foreach (Column col in tbl.Columns)
                    {
                        if (col.Computed)
                        {

                            feedback("Add " + col.Name, false);
                            sw.WriteLine("ALTER TABLE " + tbl.ToString() + " ADD [" + col.Name + "] AS " + col.ComputedText);
                            sw.WriteLine("GO");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the collation changes first, then Drop.sql in the reverse of Create.sql's order.
        /// Foreign keys go first because they depend on keys, then indexes, primary keys, computed
        /// columns, checks and defaults, and UDFs last, since computed columns, checks and defaults
        /// may call them. Truncate.sql is written after that. newCollation is inserted verbatim
        /// into the ALTER COLUMN statements.
        /// </summary>
        public static void DropScripts(Database db, Feedback feedback,string newCollation)
        {
            StreamWriter sw = null;

            // ChangeCollation opens and closes its own AlterCollation.sql writer before Drop.sql
            // is created.
            ChangeCollation(db, feedback,newCollation);

            sw = GetStreamWriter("Drop.sql");

            // drop FKs
            DropFKs(db, feedback, sw);
            // drop indexes
            DropIndexes(db, feedback, sw);
            //drop PKs
            DropPKs(db, feedback, sw);
            // drop columns
            DropComputedColumns(db, feedback, sw);
            // drop checks and default constraints
            DropConstraints(db, feedback, sw);
            //drop UDF
            DropUDF(db, feedback, sw);

            


            sw.Close();

            // Truncate.sql lists every user table, including those left out of Export.bat as
            // empty.
            TruncateTables(db, feedback);



        }

        /// <summary>
        /// Writes one TRUNCATE TABLE statement, followed by GO, for each user table, in db.Tables
        /// enumeration order.
        /// </summary>
        private static void TruncateTables(Database db, Feedback feedback)
        {

            feedback("Script truncate tables", true);

            StreamWriter sw = GetStreamWriter("Truncate.sql");

                    foreach (Table tbl in db.Tables)
                    {
                        if (!tbl.IsSystemObject)
                        {


                                feedback("Truncate " + tbl.ToString(), false);
                                sw.WriteLine("TRUNCATE TABLE " + tbl.ToString());
                               sw.WriteLine("GO");
                                
                        }
                    }
                    sw.Close();
        }

        /// <summary>
        /// Mirrors CreateConstraints, with ScriptDrops set so the Scripter emits DROP statements
        /// for the same checks and defaults, in the same order.
        /// </summary>
        private static void DropConstraints(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.ScriptDrops = true;
            feedback("Drop Defaults & Checks", true);
            sw.WriteLine("--Drop Defaults & Checks---------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {

                    foreach (Check chk in tbl.Checks)
                    {
                        obj[0] = chk;
                        StringCollection strScript = scripter.Script(obj);
                        for (int i = 0; i < strScript.Count; i++)
                        {
                            feedback("Drop " + chk.Name, false);
                            sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");

                        }

                    }
                    foreach (Column col in tbl.Columns)
                    {
                        if (col.DefaultConstraint != null)
                        {
                            obj[0] = col.DefaultConstraint;
                            StringCollection strScript = scripter.Script(obj);
                            for (int i = 0; i < strScript.Count; i++)
                            {
                                feedback("Drop " + col.DefaultConstraint.Name, false);
                                sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Uses the same DriPrimaryKey filter as CreatePKs. It runs after DropIndexes and DropFKs
        /// in Drop.sql, so nothing written earlier in the file still depends on the keys it drops.
        /// </summary>
        private static void DropPKs(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.ScriptDrops = true;
            feedback("Drop PKs", true);
            sw.WriteLine("--Drop PKs---------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    foreach (Index index in tbl.Indexes)
                    {
                        if (index.IndexKeyType == IndexKeyType.DriPrimaryKey)
                        {
                            obj[0] = index;

                            scripter.Options.ScriptDrops = true;

                            StringCollection strScript = scripter.Script(obj);
                            for (int i = 0; i < strScript.Count; i++)
                            {
                                feedback("Drop " + index.Name, false);
                                sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Drops every non-primary-key index, unique constraints included, which matches the set
        /// that CreateIndexes recreates.
        /// </summary>
        private static void DropIndexes(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.ScriptDrops = true;
            feedback("Drop Indexes", true);
            sw.WriteLine("--Drop Indexes---------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    foreach (Index index in tbl.Indexes)
                    {
                        if (index.IndexKeyType != IndexKeyType.DriPrimaryKey)
                        {
                            obj[0] = index;

                            scripter.Options.ScriptDrops = true;

                            StringCollection strScript = scripter.Script(obj);
                            for (int i = 0; i < strScript.Count; i++)
                            {
                                feedback("Drop " + index.Name, false);
                                sw.WriteLine(strScript[i]);
                                sw.WriteLine("GO");
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Foreign keys form the first section of Drop.sql, ahead of the indexes and primary keys
        /// they reference.
        /// </summary>
        private static void DropFKs(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.ScriptDrops = true;
            feedback("Drop FKs", true);
            sw.WriteLine("--Drop FKs---------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    foreach (ForeignKey fk in tbl.ForeignKeys)
                    {
                        obj[0] = fk;


                        scripter.Options.ScriptDrops = true;

                        StringCollection strScript = scripter.Script(obj);
                        for (int i = 0; i < strScript.Count; i++)
                        {
                            feedback("Drop " + fk.Name, false);
                            sw.WriteLine(strScript[i]);
                            sw.WriteLine("GO");
                        }
                    }
                }
            }

        }



        /// <summary>
        /// Uses the same scalar, non-system filter as CreateUDF. There is no catch here, so an
        /// exception from Script ends DropScripts before Truncate.sql is written.
        /// </summary>
        private static void DropUDF(Database db, Feedback feedback, StreamWriter sw)
        {
            Scripter scripter = new Scripter(db.Parent);
            SqlSmoObject[] obj = new SqlSmoObject[1];

            scripter.Options.ScriptDrops = true;
            feedback("Drop UDF", true);
            sw.WriteLine("--Drop UDF---------------------------------------------------");

            foreach (UserDefinedFunction udf in db.UserDefinedFunctions)
            {
                if (udf.FunctionType == UserDefinedFunctionType.Scalar && !udf.IsSystemObject)
                {

                    obj[0] = udf;
                    StringCollection strScript = scripter.Script(obj);
                    for (int i = 0; i < strScript.Count; i++)
                    {
                        feedback("Drop " + udf.Name, false);
                        sw.WriteLine(strScript[i]);
                        sw.WriteLine("GO");
                     
                    }
                }

            }
        }

        /// <summary>
        /// Writes one DROP COLUMN per computed column, for example "ALTER TABLE &lt;table text&gt;
        /// DROP COLUMN [Total]". The expression is not saved here; CreateComputedColumns reads
        /// ComputedText from the live database, which is why Create.sql must be generated while the
        /// columns still exist.
        /// </summary>
        private static void DropComputedColumns(Database db, Feedback feedback, StreamWriter sw)
        {
            feedback("Drop computed column", true);
            sw.WriteLine("--Drop computed columns---------------------------------------------------");
            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    feedback("Check computed column on  " + tbl.ToString(), false);
                    foreach (Column col in tbl.Columns)
                    {
                        if (col.Computed)
                        {

                            feedback("Drop " + col.Name, false);
                            sw.WriteLine("ALTER TABLE " + tbl.ToString() + " DROP COLUMN [" + col.Name + "]" );
                            sw.WriteLine("GO");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For every user column with a non-empty Collation whose type is one of the eight
        /// character types below, writes an ALTER COLUMN that restates the type with the new
        /// collation. Non-nullable columns also get the NOT NULL sequence further down.
        /// </summary>
        private static void ChangeCollation(Database db, Feedback feedback,string newCollation)
        {
            feedback("Change collation", true);
            StreamWriter sw = GetStreamWriter("AlterCollation.sql");

            foreach (Table tbl in db.Tables)
            {
                if (!tbl.IsSystemObject)
                {
                    foreach (Column col in tbl.Columns)
                    {
                        if (col.Collation != "")
                        {
                            string type = "";
                            // -1 marks types that are written without a length suffix: the MAX
                            // types, TEXT and NTEXT.
                            int length = -1;
                            switch (col.DataType.SqlDataType)
                            {
                                case SqlDataType.VarChar:
                                    type = "VARCHAR";
                                    length = col.DataType.MaximumLength;
                                    break;
                                case SqlDataType.VarCharMax:
                                    type = "VARCHAR(MAX)";
                                    break;
                                case SqlDataType.Char:
                                    type = "CHAR";
                                    length = col.DataType.MaximumLength;
                                    break;
                                case SqlDataType.NChar:
                                    type = "NCHAR";
                                    length = col.DataType.MaximumLength;
                                    break;
                                case SqlDataType.NVarCharMax:
                                    type = "NVARCHAR(MAX)";
                                    break;
                                case SqlDataType.NVarChar:
                                    type = "NVARCHAR";
                                    length = col.DataType.MaximumLength;
                                    break;
                                case SqlDataType.Text:
                                    type = "TEXT";
                                    break;
                                case SqlDataType.NText:
                                    type = "NTEXT";
                                    break;
                                // These cases, and any type not listed in the switch, leave type
                                // empty, so the check below writes nothing for them.
                                case SqlDataType.SmallDateTime:
                                    break;
                                case SqlDataType.UserDefinedType:
                                    break;
                                case SqlDataType.DateTime:
                                    break;
                                case SqlDataType.Bit:
                                    break;
                            }
                            if (type != "")
                            {
                                feedback("Alter collation " + col.Name, false);
                                // Example: a VarChar column Name with MaximumLength 50 and
                                // newCollation Latin1_General_CI_AS gives "ALTER TABLE <table
                                // text> ALTER COLUMN [Name] VARCHAR(50) COLLATE
                                // Latin1_General_CI_AS". A VarCharMax column gives "VARCHAR(MAX)"
                                // with no extra length.
                                sw.WriteLine("ALTER TABLE " + tbl.ToString() + " ALTER COLUMN [" + col.Name + "] " + type + (length != -1 ? "(" + col.DataType.MaximumLength + ")" : "" ) + " COLLATE " + newCollation + " ");
                                sw.WriteLine("GO");
                                // For NOT NULL columns, a default of '' is added after the first
                                // alter, the column is altered again with NOT NULL, and the
                                // default is then dropped. Between them these four statements
                                // leave the column NOT NULL with no extra default.
                                if (!col.Nullable)
                                {
                                    // A new GUID per column gives each temporary constraint a
                                    // distinct name within the script, and the same name is reused
                                    // by the DROP two statements later.
                                    string constraint = "[DF_" + Guid.NewGuid().ToString() + "]";
                                    sw.WriteLine("ALTER TABLE " + tbl.ToString() + " ADD CONSTRAINT " + constraint + " DEFAULT '' FOR [" + col.Name + "]");
                                    sw.WriteLine("GO");
                                    sw.WriteLine("ALTER TABLE " + tbl.ToString() + " ALTER COLUMN [" + col.Name + "] " + type + (length != -1 ? "(" + col.DataType.MaximumLength + ")" : "") + " COLLATE " + newCollation + " NOT NULL ");
                                    sw.WriteLine("GO");
                                    sw.WriteLine("ALTER TABLE " + tbl.ToString() + " DROP CONSTRAINT " + constraint);
                                    sw.WriteLine("GO");
                                }
                            }
                        }
                    }
                }
            }
            sw.Close();
        }


        /// <summary>
        /// Creates Scripts under the current working directory if it is missing. File.CreateText
        /// replaces any existing file of that name, so each run overwrites earlier output. The
        /// caller owns the writer and must close it to flush what was written.
        /// </summary>
        private static StreamWriter GetStreamWriter(string name )
        {
            if ( !( Directory.Exists("Scripts") ) )
            {
                Directory.CreateDirectory("Scripts");
            }
            return File.CreateText("Scripts\\" + name);
        }

     
    }
}
