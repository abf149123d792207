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
}
