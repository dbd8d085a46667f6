using System;
using System.Windows.Forms;

namespace ARMCustGUI {
	/// <summary>
	/// Main window: the extract panel on the left, the events and reports panels in the middle
	/// and the report viewer on the right.
	/// </summary>
	public partial class FormMain : Form {
		ARMAppConfig config;
		SplitContainer splitMain = new SplitContainer { Dock = DockStyle.Fill };
		SplitContainer splitViewer = new SplitContainer { Dock = DockStyle.Fill };
		SplitContainer splitEvents = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };

		public FormMain() {
			Text = "ARM";
			Width = 1500;
			Height = 900;
			splitViewer.Panel1.Controls.Add(splitEvents);
			splitMain.Panel2.Controls.Add(splitViewer);
			Controls.Add(splitMain);

			config = ARMAppConfigFile.LoadConfig();
			if (config == null) {
				config = new ARMAppConfig {
					SplitterMainDistance = 480,
					SplitterEventsDistance = 420,
					SplitterViewerDistance = 480,
					WorkingDirectory = @"c:\acc"
				};
			}
			InitEventsAndReports();
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			splitMain.SplitterDistance = config.SplitterMainDistance;
			splitEvents.SplitterDistance = config.SplitterEventsDistance;
			splitViewer.SplitterDistance = config.SplitterViewerDistance;
			StartExtractPanel();
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			ctlExtract.CleanupControl();
			config.SplitterMainDistance = splitMain.SplitterDistance;
			config.SplitterEventsDistance = splitEvents.SplitterDistance;
			config.SplitterViewerDistance = splitViewer.SplitterDistance;
			SaveEventsAndReports();
			ARMAppConfigFile.SaveConfig(config);
			base.OnFormClosing(e);
		}
	}
}
