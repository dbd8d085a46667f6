using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ArmAPI;
using ARMFormsCtlLibrary;
using ARMFormsCtlLibrary.Forms;

namespace ARMCustGUI {
	/// <summary>
	/// The extract panel of the main window: finds units, downloads their files and hands them
	/// to the events table.
	/// </summary>
	public partial class FormMain {
		CtlExtractCustom ctlExtract = new CtlExtractCustom { Dock = DockStyle.Fill };

		/// <summary>
		/// The panel gets its settings from the config and a new collector writing under the
		/// working directory (as the tables read it); the collector starts searching for units
		/// once the window has a handle for its events to reach.
		/// </summary>
		void StartExtractPanel() {
			if (config.BTPairings == null)
				config.BTPairings = new List<BTPairingInfo>();
			ctlExtract.WorkingDirectory = ctlEventTable.WorkingDirectory;
			ctlExtract.VersionCheckLink = config.VersionCheckLink;
			ctlExtract.FileDownloadLink = config.FileDownloadLink;
			ctlExtract.BTPairings = config.BTPairings;
			ctlExtract.OnUpdateFilesCollected += ctlEventTable.SetRMCFileForDisplay;
			ctlExtract.OnUpdateWorkingDirChanged += ExtractWorkingDirChanged;
			splitMain.Panel1.Controls.Add(ctlExtract);
			ctlExtract.InitializeControl(new ARMCollector { WorkingDirectory = ctlExtract.WorkingDirectory });
		}

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			if (!string.IsNullOrEmpty(config.VersionCheckLink))
				ctlExtract.InitialCheckForUpdates();
		}

		/// <summary>
		/// The new folder joins the folders the tables search, and both tables reload from it.
		/// </summary>
		void ExtractWorkingDirChanged(string newDir) {
			List<string> dirs = ctlEventTable.HistoricWorkingDirs;
			if (!dirs.Contains(newDir))
				dirs.Add(newDir);
			ctlEventTable.WorkingDirectory = ctlReportTable.WorkingDirectory = newDir;
			ctlEventTable.UpdateWorkingDir(newDir);
			ctlReportTable.UpdateWorkingDir(newDir);
			config.WorkingDirectory = newDir;
			config.PreviousDirs = dirs;
		}
	}
}
