/*
 * Runs the script-writing jobs of SMOHelpers, and the window that drives them, against the Shop
 * database of a sample catalog, then compares the files written under Scripts with expected lines.
 * Each test first calls Shop.Open, which copies localhost.xml into a new temporary directory and
 * makes that the working directory, so the Server finds its catalog there and the relative Scripts
 * paths resolve there too. SetCurrentDirectory changes the directory for the whole process, which
 * is why parallel runs are switched off. Job messages go to Shop.Ignore, and only the window test
 * reads them, from its list box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Xunit;

// The jobs write into the working directory, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BellaNor.Tools.MigrateDataFilesScripts.Tests
{
    /// <summary>
    /// Opens the sample server's Shop database from a fresh working directory, as the window does,
    /// and reads back the scripts the jobs write.
    /// </summary>
    internal static class Shop
    {
        internal static Database Open()
        {
            // A random name under the temp folder gives each test its own empty directory. Without
            // it, a Scripts folder left by an earlier test could satisfy a later assertion, such
            // as the window test's check that no Scripts folder exists.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.xml"), Path.Combine(dir, "localhost.xml"));
            // Server opens localhost.xml relative to the working directory, so the directory must
            // be set before the Server is built.
            Directory.SetCurrentDirectory(dir);
            // The indexer returns null when the catalog has no Shop database. Each call also
            // starts a further loopback listener on a background thread, which keeps accepting
            // until the process ends.
            return new Server(new ServerConnection("localhost", "migrator", "secret")).Databases["Shop"];
        }

        /// <summary>
        /// The lines of a script without its GO lines, section headers without their trailing dashes.
        /// </summary>
        internal static List<string> Lines(string name)
        {
            List<string> lines = new List<string>();
            // The path is relative, so this reads from the directory the last Open set.
            foreach (string line in File.ReadAllLines(Path.Combine("Scripts", name)))
            {
                // The comparison is exact, so a line such as "GO " with a trailing space, or "go",
                // stays in the result.
                if (line != "GO")
                {
                    // Only dashes are trimmed, so trailing spaces stay: that is why several
                    // expected lines end with a space. A line made only of dashes becomes an empty
                    // string and is kept.
                    lines.Add(line.TrimEnd('-'));
                }
            }
            return lines;
        }

        /// <summary>
        /// Passed as the jobs' message callback, a text plus a force flag. It discards every
        /// message, so these tests depend only on the files written.
        /// </summary>
        internal static void Ignore(string text, bool force)
        {
        }
    }

    public class ExportImportTests
    {
        [Fact]
        public void SkipsEmptyAndSystemTablesInBothFiles()
        {
            // With skip on, AuditLog, which the next test shows among the user tables, is missing
            // from both files, while Customer and Orders stay.
            SMOHelpers.ExportImport(Shop.Open(), Shop.Ignore, true);

            Assert.Equal(new[]
            {
                "bcp \"Shop.[dbo].[Customer]\" out \"[dbo].[Customer].txt\" -Slocalhost -Umigrator -n",
                "bcp \"Shop.[dbo].[Orders]\" out \"[dbo].[Orders].txt\" -Slocalhost -Umigrator -n"
            }, Shop.Lines("Export.bat"));
            // Import lines differ from export lines only by in for out and the added -E. The two
            // files must list the same tables in the same order.
            Assert.Equal(new[]
            {
                "bcp \"Shop.[dbo].[Customer]\" in \"[dbo].[Customer].txt\" -E -Slocalhost -Umigrator -n",
                "bcp \"Shop.[dbo].[Orders]\" in \"[dbo].[Orders].txt\" -E -Slocalhost -Umigrator -n"
            }, Shop.Lines("Import.bat"));
        }

        [Fact]
        public void KeepsEveryUserTableWithoutSkip()
        {
            SMOHelpers.ExportImport(Shop.Open(), Shop.Ignore, false);

            List<string> import = Shop.Lines("Import.bat");
            // Only the counts and the third import line are checked: AuditLog comes after the two
            // tables the first test expects.
            Assert.Equal(3, Shop.Lines("Export.bat").Count);
            Assert.Equal(3, import.Count);
            Assert.StartsWith("bcp \"Shop.[dbo].[AuditLog]\" in ", import[2]);
        }
    }

    public class DropScriptsTests
    {
        [Fact]
        public void WritesCollationDropAndTruncateScripts()
        {
            // The collation passed here must reappear verbatim in every ALTER COLUMN line.
            SMOHelpers.DropScripts(Shop.Open(), Shop.Ignore, "Latin1_General_CI_AS");

            List<string> alter = Shop.Lines("AlterCollation.sql");
            // The filter keeps lines that end in the collation plus a space, so the NOT NULL
            // re-alters, which end in NOT NULL and a space, fall out and are checked separately.
            // Sized types carry their length, the max types show MAX, and TEXT and NTEXT have no
            // length.
            Assert.Equal(new[]
            {
                "ALTER TABLE [dbo].[Customer] ALTER COLUMN [Code] CHAR(10) COLLATE Latin1_General_CI_AS ",
                "ALTER TABLE [dbo].[Customer] ALTER COLUMN [Name] NVARCHAR(50) COLLATE Latin1_General_CI_AS ",
                "ALTER TABLE [dbo].[Customer] ALTER COLUMN [Email] VARCHAR(100) COLLATE Latin1_General_CI_AS ",
                "ALTER TABLE [dbo].[Customer] ALTER COLUMN [Country] NCHAR(2) COLLATE Latin1_General_CI_AS ",
                "ALTER TABLE [dbo].[Customer] ALTER COLUMN [Notes] TEXT COLLATE Latin1_General_CI_AS ",
                "ALTER TABLE [dbo].[Orders] ALTER COLUMN [Status] VARCHAR(MAX) COLLATE Latin1_General_CI_AS ",
                "ALTER TABLE [dbo].[Orders] ALTER COLUMN [Remark] NVARCHAR(MAX) COLLATE Latin1_General_CI_AS ",
                "ALTER TABLE [dbo].[Orders] ALTER COLUMN [Memo] NTEXT COLLATE Latin1_General_CI_AS "
            }, alter.FindAll(line => line.EndsWith(" COLLATE Latin1_General_CI_AS ")));
            // A non-nullable column gets a temporary default, NOT NULL again, and the default dropped.
            int code = alter.IndexOf("ALTER TABLE [dbo].[Customer] ALTER COLUMN [Code] CHAR(10) COLLATE Latin1_General_CI_AS ");
            // The test does not fix the default's name. It cuts 41 characters starting at "[DF_",
            // brackets included, from the line after the first ALTER. It then requires that same
            // text in the DROP three lines after that ALTER, so the job must drop exactly the
            // default it just added.
            string constraint = alter[code + 1].Substring(alter[code + 1].IndexOf("[DF_"), 41);
            Assert.Equal("ALTER TABLE [dbo].[Customer] ADD CONSTRAINT " + constraint + " DEFAULT '' FOR [Code]", alter[code + 1]);
            Assert.Equal("ALTER TABLE [dbo].[Customer] ALTER COLUMN [Code] CHAR(10) COLLATE Latin1_General_CI_AS NOT NULL ", alter[code + 2]);
            Assert.Equal("ALTER TABLE [dbo].[Customer] DROP CONSTRAINT " + constraint, alter[code + 3]);
            // Eight collation lines plus three per non-nullable column: 8 + 3 × 3 = 17 lines,
            // which leaves no room for headers or other lines in this file.
            Assert.Equal(8 + 3 * 3, alter.Count);

            // The order is part of the check: foreign keys, then unique constraints and indexes,
            // then primary keys, then the computed column, then defaults and checks, then
            // functions. IX_Orders_Total on Total is dropped before the Total column itself.
            // fnSecret appears here although Create.sql leaves it out, because the stub's drop
            // batch needs no function text.
            Assert.Equal(new[]
            {
                "--Drop FKs",
                "ALTER TABLE [dbo].[Orders] DROP CONSTRAINT [FK_Orders_Customer]",
                "--Drop Indexes",
                "ALTER TABLE [dbo].[Customer] DROP CONSTRAINT [UQ_Customer_Code]",
                "DROP INDEX [IX_Orders_CustomerId] ON [dbo].[Orders]",
                "DROP INDEX [IX_Orders_Total] ON [dbo].[Orders]",
                "--Drop PKs",
                "ALTER TABLE [dbo].[Customer] DROP CONSTRAINT [PK_Customer]",
                "ALTER TABLE [dbo].[Orders] DROP CONSTRAINT [PK_Orders]",
                "--Drop computed columns",
                "ALTER TABLE [dbo].[Orders] DROP COLUMN [Total]",
                "--Drop Defaults & Checks",
                "ALTER TABLE [dbo].[Customer] DROP CONSTRAINT [DF_Customer_Created]",
                "ALTER TABLE [dbo].[Orders] DROP CONSTRAINT [CK_Orders_Qty]",
                "ALTER TABLE [dbo].[Orders] DROP CONSTRAINT [DF_Orders_Status]",
                "--Drop UDF",
                "DROP FUNCTION [dbo].[fnOrderTotal]",
                "DROP FUNCTION [dbo].[fnSecret]"
            }, Shop.Lines("Drop.sql"));

            // All three tables appear, AuditLog included, because this job takes no skip option.
            Assert.Equal(new[]
            {
                "TRUNCATE TABLE [dbo].[Customer]",
                "TRUNCATE TABLE [dbo].[Orders]",
                "TRUNCATE TABLE [dbo].[AuditLog]"
            }, Shop.Lines("Truncate.sql"));
        }
    }

    public class CreateScriptsTests
    {
        [Fact]
        public void WritesCreateScriptAndLogsFunctionWithoutText()
        {
            SMOHelpers.CreateScripts(Shop.Open(), Shop.Ignore);

            // The function comes first, since the computed Total calls fnOrderTotal, and Total is
            // added before IX_Orders_Total indexes it. In the stub, the header and the OBJECT_ID
            // guard appear only with IncludeHeaders and IncludeIfNotExists set, and the qualified
            // REFERENCES target only with SchemaQualifyForeignKeysReferences set. The foreign key
            // and the check take WITH NOCHECK from DriWithNoCheck, while the stub's default
            // constraints never do.
            Assert.Equal(new[]
            {
                "--Create UDF",
                "/****** Object:  UserDefinedFunction [dbo].[fnOrderTotal] ******/",
                "IF OBJECT_ID(N'[dbo].[fnOrderTotal]') IS NULL",
                "EXEC sp_executesql N'CREATE FUNCTION [dbo].[fnOrderTotal](@Qty int, @Price money) RETURNS money AS BEGIN RETURN @Qty * @Price END'",
                "--Create ComputedColumns",
                "ALTER TABLE [dbo].[Orders] ADD [Total] AS ([dbo].[fnOrderTotal]([Qty],[Price]))",
                "--Create PKs",
                "ALTER TABLE [dbo].[Customer] ADD CONSTRAINT [PK_Customer] PRIMARY KEY ([Id])",
                "ALTER TABLE [dbo].[Orders] ADD CONSTRAINT [PK_Orders] PRIMARY KEY ([Id])",
                "--Create Indexes",
                "ALTER TABLE [dbo].[Customer] ADD CONSTRAINT [UQ_Customer_Code] UNIQUE ([Code])",
                "CREATE INDEX [IX_Orders_CustomerId] ON [dbo].[Orders] ([CustomerId])",
                "CREATE INDEX [IX_Orders_Total] ON [dbo].[Orders] ([Total])",
                "--Create FKs",
                "ALTER TABLE [dbo].[Orders] WITH NOCHECK ADD CONSTRAINT [FK_Orders_Customer] FOREIGN KEY ([CustomerId]) REFERENCES [dbo].[Customer] ([Id])",
                "--Create Checks and Defaults",
                "ALTER TABLE [dbo].[Customer] ADD CONSTRAINT [DF_Customer_Created] DEFAULT (getdate()) FOR [Created]",
                "ALTER TABLE [dbo].[Orders] WITH NOCHECK ADD CONSTRAINT [CK_Orders_Qty] CHECK ([Qty]>(0))",
                "ALTER TABLE [dbo].[Orders] ADD CONSTRAINT [DF_Orders_Status] DEFAULT ('new') FOR [Status]"
            }, Shop.Lines("Create.sql"));
            // In the stub, ScriptCreate throws for a function whose text is null or empty. Here
            // that function is expected to be missing from Create.sql and named on this file's
            // only line.
            Assert.Equal(new[] { "User Defined Function:fnSecret" }, Shop.Lines("ErrorsCreate.txt"));
        }
    }

    public class ApplicationWindowTests
    {
        [Fact]
        public void ListsForcedMessagesUnlessDetailsAreShown()
        {
            // Called only to set the working directory to a copy of localhost.xml; the database it
            // returns is unused.
            Shop.Open();
            using (ApplicationWindow window = new ApplicationWindow())
            {
                // Button.PerformClick raises Click only when the button can be selected, which
                // requires the window to be visible. Controls[name] finds each control by the Name
                // set in InitializeComponent.
                window.Show();
                ListBox messages = (ListBox)window.Controls["lstMessages"];
                Button createScripts = (Button)window.Controls["btnCreateScripts"];
                // Login and password stay empty, since the stub listener lets any login in.
                window.Controls["txtServer"].Text = "localhost";
                window.Controls["txtDatabase"].Text = "Nope";

                createScripts.PerformClick();
                // An unknown database must give exactly one message and leave no Scripts folder
                // behind.
                Assert.Equal("Database Nope not found on localhost", Assert.Single(messages.Items));
                Assert.False(Directory.Exists("Scripts"));

                window.Controls["txtDatabase"].Text = "Shop";
                createScripts.PerformClick();
                // Without details, section messages such as "Drop FKs" reach the list, while
                // per-object ones do not. Contains passes whether or not earlier messages were
                // cleared between clicks.
                Assert.True(messages.Items.Contains("Drop FKs"));
                Assert.False(messages.Items.Contains("Drop FK_Orders_Customer"));

                ((CheckBox)window.Controls["chkShowDetails"]).Checked = true;
                createScripts.PerformClick();
                // With details on, the per-object message appears, and the scripts land under the
                // directory set by Shop.Open.
                Assert.True(messages.Items.Contains("Drop FK_Orders_Customer"));
                Assert.True(File.Exists(Path.Combine("Scripts", "Create.sql")));
            }
        }
    }
}
