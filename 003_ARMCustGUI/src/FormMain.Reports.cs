using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ARMFormsCtlLibrary;

namespace ARMCustGUI {
	/// <summary>
	/// The events and reports panels and the report viewer of the main window.
	/// </summary>
	public partial class FormMain {
		CtlEventTable ctlEventTable = new CtlEventTable { Dock = DockStyle.Fill };
		CtlReportTable ctlReportTable = new CtlReportTable { Dock = DockStyle.Fill };
		ReportViewer reportViewer = new ReportViewer { Dock = DockStyle.Fill };
		ToolStrip reportToolStrip;
		int eventsDistance;

		/// <summary>
		/// Events above reports in the middle, the viewer on the right, both tables set from the
		/// app settings.
		/// </summary>
		void InitEventsAndReports() {
			// Mono opens "c:\acc" as a folder of that literal name in the folder APIs; Windows
			// reads either separator.
			string workdir = config.WorkingDirectory.Replace('\\', Path.DirectorySeparatorChar);
			List<string> dirs = config.PreviousDirs ?? new List<string>();
			if (!dirs.Contains(workdir))
				dirs.Add(workdir);

			ctlEventTable.ReportXlateFile = ctlReportTable.ReportXlateFile = config.ReportTranslationFile;
			ctlEventTable.HistoricWorkingDirs = ctlReportTable.HistoricWorkingDirs = dirs;
			ctlEventTable.WorkingDirectory = ctlReportTable.WorkingDirectory = workdir;
			ctlEventTable.ReportPCTime = config.ReportUsePCTime;
			ctlEventTable.ReportStdUnits = config.ReportUseStdUnits;

			ctlEventTable.OnUpdateDocumentCreated += (doc, filename) => {
				// An empty name: the report was not written.
				if (string.IsNullOrEmpty(filename))
					return;
				ctlReportTable.NewReportCreated(filename);
				ShowReport(filename);
			};
			ctlEventTable.OnUpdateResizeClicked += () => splitEvents.Panel2Collapsed = !splitEvents.Panel2Collapsed;
			ctlReportTable.OnUpdateDocumentSelected += ShowReport;
			ctlReportTable.OnUpdateResizeClicked += () => splitEvents.Panel1Collapsed = !splitEvents.Panel1Collapsed;
			ctlReportTable.OnUpdateTableExpanded += ReportTableExpanded;
			ctlReportTable.OnUpdateZoomInClicked += reportViewer.ZoomIn;
			ctlReportTable.OnUpdateZoomOutClicked += reportViewer.ZoomOut;
			ctlReportTable.OnUpdatePrintClicked += reportViewer.Print;
			ctlReportTable.OnUpdateFormAbout += ShowAbout;

			reportToolStrip = ctlReportTable.Controls.OfType<ToolStrip>().First();
			splitEvents.Panel1.Controls.Add(ctlEventTable);
			splitEvents.Panel2.Controls.Add(ctlReportTable);
			splitViewer.Panel2.Controls.Add(reportViewer);
		}

		/// <summary>
		/// The settings the tables hold, back into the app settings before they are saved.
		/// </summary>
		void SaveEventsAndReports() {
			config.ReportTranslationFile = ctlEventTable.ReportXlateFile;
			config.PreviousDirs = ctlEventTable.HistoricWorkingDirs;
			config.WorkingDirectory = ctlEventTable.WorkingDirectory;
			config.ReportUsePCTime = ctlEventTable.ReportPCTime;
			config.ReportUseStdUnits = ctlEventTable.ReportStdUnits;
		}

		/// <summary>
		/// Shows the report in the viewer; the table's zoom and print buttons, hidden until there
		/// is a report, are shown with it.
		/// </summary>
		void ShowReport(string filename) {
			try {
				reportViewer.ShowReport(filename);
			}
			catch (Exception ex) {
				MessageBox.Show("Failed to open report:  " + ex.Message);
				return;
			}
			foreach (string name in new[] { "tsbtnZoomIn", "tsbtnZoomOut", "tsbtnPrint" })
				reportToolStrip.Items[name].Visible = true;
		}

		/// <summary>
		/// A collapsed report table keeps only its toolbar; the events table takes the rest.
		/// </summary>
		void ReportTableExpanded(bool expanded) {
			if (expanded) {
				splitEvents.SplitterDistance = eventsDistance;
			}
			else {
				eventsDistance = splitEvents.SplitterDistance;
				splitEvents.SplitterDistance = splitEvents.Height - splitEvents.SplitterWidth - reportToolStrip.Height;
			}
		}

		void ShowAbout() {
			Assembly asm = Assembly.GetExecutingAssembly();
			string product = asm.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? asm.GetName().Name;
			using (var about = new Form {
				Text = "About " + product,
				FormBorderStyle = FormBorderStyle.FixedDialog,
				MaximizeBox = false,
				MinimizeBox = false,
				ShowInTaskbar = false,
				StartPosition = FormStartPosition.CenterParent,
				ClientSize = new Size(320, 120)
			}) {
				about.Controls.Add(new Label {
					Text = product + Environment.NewLine + "Version " + asm.GetName().Version,
					Location = new Point(20, 20),
					Size = new Size(280, 40)
				});
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(120, 75) };
				about.Controls.Add(ok);
				about.AcceptButton = ok;
				about.ShowDialog(this);
			}
		}
	}
}
