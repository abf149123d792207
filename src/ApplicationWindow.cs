using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace BellaNor.Tools.MigrateDataFilesScripts
{
	/// <summary>
	/// Callback for progress text; force requests display even when messages are otherwise
	/// suppressed.
	/// </summary>
	public delegate void Feedback(string text, bool force);

	/// <summary>
	/// Gathers the server, login, database and new collation, and runs the three jobs.
	/// </summary>
	public partial class ApplicationWindow : Form
	{
		public ApplicationWindow()
		{
			InitializeComponent();
		}

		private void btnCreateScripts_Click(object sender, EventArgs e)
		{
			lstMessages.Items.Clear();
			Server server = new Server(new ServerConnection(txtServer.Text, txtLogin.Text, txtPassword.Text));
			Database db = server.Databases[txtDatabase.Text];
			if (db == null)
			{
				Feedback("Database " + txtDatabase.Text + " not found on " + txtServer.Text, true);
				return;
			}
			SMOHelpers.ExportImport(db, Feedback, chkSkipEmptyTables.Checked);
			SMOHelpers.DropScripts(db, Feedback, txtNewCollation.Text);
			SMOHelpers.CreateScripts(db, Feedback);
			Feedback("Scripts written to " + Path.GetFullPath("Scripts"), true);
		}

		/// <summary>
		/// Lists the text when force is true or "Show details" is checked, and repaints the list
		/// so it shows during the run.
		/// </summary>
		private void Feedback(string text, bool force)
		{
			if (force || chkShowDetails.Checked)
			{
				lstMessages.Items.Add(text);
				lstMessages.TopIndex = lstMessages.Items.Count - 1;
				lstMessages.Refresh();
			}
		}
	}
}
