// Stand-in for SMO's Scripter: writes each object's create or drop batch from the catalog.
using System.Collections.Specialized;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>
    /// What Scripter writes. ScriptDrops chooses drop batches over create batches.
    /// </summary>
    public class ScriptingOptions
    {
        public bool IncludeIfNotExists { get; set; }

        public bool IncludeHeaders { get; set; }

        public bool ScriptDrops { get; set; }

        public bool DriForeignKeys { get; set; }

        public bool DriWithNoCheck { get; set; }

        public bool DriChecks { get; set; }

        public bool DriDefaults { get; set; }

        public bool SchemaQualifyForeignKeysReferences { get; set; }
    }

    public class Scripter
    {
        private ScriptingOptions options = new ScriptingOptions();

        public Scripter(Server server)
        {
        }

        public ScriptingOptions Options
        {
            get { return options; }
        }

        /// <summary>
        /// One T-SQL batch for each object, in the order given.
        /// </summary>
        public StringCollection Script(SqlSmoObject[] objects)
        {
            StringCollection batches = new StringCollection();
            for (int i = 0; i < objects.Length; i++)
            {
                batches.Add(options.ScriptDrops ? objects[i].ScriptDrop(options) : objects[i].ScriptCreate(options));
            }
            return batches;
        }
    }
}
