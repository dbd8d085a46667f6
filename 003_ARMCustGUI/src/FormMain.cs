using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ArmAPI;
using ARMFormsCtlLibrary;
using ARMFormsCtlLibrary.Forms;

namespace ARMCustGUI {
	/// <summary>
	/// Main window: the extract panel on the left, the events and reports panels in the middle
	/// and the report viewer on the right.
	/// </summary>
	public class FormMain : Form {
		ARMAppConfig config;
		SplitContainer splitMain = new SplitContainer { Dock = DockStyle.Fill };
		SplitContainer splitViewer = new SplitContainer { Dock = DockStyle.Fill };
		SplitContainer splitEvents = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
		CtlExtractCustom ctlExtract = new CtlExtractCustom { Dock = DockStyle.Fill };

		public FormMain() {
			Text = "ARM";
			Width = 1400;
			Height = 900;
			splitViewer.Panel1.Controls.Add(splitEvents);
			splitMain.Panel2.Controls.Add(splitViewer);
			Controls.Add(splitMain);

			config = ARMAppConfigFile.LoadConfig();
			if (config == null) {
				config = new ARMAppConfig {
					SplitterMainDistance = 420,
					SplitterEventsDistance = 420,
					SplitterViewerDistance = 480,
					WorkingDirectory = @"c:\acc"
				};
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			splitMain.SplitterDistance = config.SplitterMainDistance;
			splitEvents.SplitterDistance = config.SplitterEventsDistance;
			splitViewer.SplitterDistance = config.SplitterViewerDistance;
			StartExtractPanel();
		}

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			if (!string.IsNullOrEmpty(config.VersionCheckLink))
				ctlExtract.InitialCheckForUpdates();
		}

		/// <summary>
		/// The extract panel gets its settings from the config and a new collector writing under
		/// the working directory; the collector starts searching for units once the window has a
		/// handle for its events to reach.
		/// </summary>
		void StartExtractPanel() {
			if (config.BTPairings == null)
				config.BTPairings = new List<BTPairingInfo>();
			ctlExtract.WorkingDirectory = config.WorkingDirectory;
			ctlExtract.VersionCheckLink = config.VersionCheckLink;
			ctlExtract.FileDownloadLink = config.FileDownloadLink;
			ctlExtract.BTPairings = config.BTPairings;
			ctlExtract.OnUpdateWorkingDirChanged += ExtractWorkingDirChanged;
			splitMain.Panel1.Controls.Add(ctlExtract);
			ctlExtract.InitializeControl(new ARMCollector { WorkingDirectory = config.WorkingDirectory });
		}

		/// <summary>
		/// The folder left behind joins PreviousDirs once.
		/// </summary>
		void ExtractWorkingDirChanged(string newDir) {
			if (!string.IsNullOrEmpty(config.WorkingDirectory) && !config.PreviousDirs.Contains(config.WorkingDirectory))
				config.PreviousDirs.Add(config.WorkingDirectory);
			config.WorkingDirectory = newDir;
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			ctlExtract.CleanupControl();
			config.SplitterMainDistance = splitMain.SplitterDistance;
			config.SplitterEventsDistance = splitEvents.SplitterDistance;
			config.SplitterViewerDistance = splitViewer.SplitterDistance;
			ARMAppConfigFile.SaveConfig(config);
			base.OnFormClosing(e);
		}
	}
}
