using System.Collections.Generic;
using System.Xml.Serialization;
using ARMFormsCtlLibrary.Forms;        

namespace ARMCustGUI {
	/// <summary>
	/// Read and written as a whole by XmlSerializer, which needs this public parameterless
	/// constructor and stores every public read/write property.
	/// </summary>
	public class ARMAppConfig {
		/// <summary>
		/// The serializer runs this constructor before reading, so these values stay when the file
		/// has no matching element. BTPairings is not created here and stays null unless the file
		/// has it.
		/// </summary>
		public ARMAppConfig() { 
			PreviousDirs = new List<string>();
            ReportTranslationFile = @"c:\acc\config\ReportXlate.json";
        }
		public string ReportTranslationFile { get; set; }

		/// <summary>
		/// Position of splitter between the main window console and the log window.
		/// </summary>
		public int SplitterMainDistance { get; set; }
		/// <summary>
		/// Position of splitter between the events console and the configuration data.
		/// </summary>
		public int SplitterEventsDistance { get; set; }
		/// <summary>
		/// Position of the splitter in the report viewer.
		/// </summary>
		public int SplitterViewerDistance { get; set; }

		/// <summary>
		/// Last selected working directory.
		/// </summary>
		public string WorkingDirectory { get; set; }

		/// <summary>
		/// Directories that were previously in the list.
		/// </summary>
		public List<string> PreviousDirs { get; set; }

        public bool ReportUsePCTime { get; set; }
		/// <summary>
		/// Units that reports are sent to.
		/// </summary>
		public bool ReportUseStdUnits { get; set; }
		/// <summary>
		/// Website that tells the app what the latest version is.
		/// </summary>
		public string VersionCheckLink { get; set; }
		/// <summary>
		/// Web site or file that has the latest release, if it needs updating.
		/// </summary>
		public string FileDownloadLink { get; set; }

		/// <summary>
		/// Bluetooth port name to use for pairing.
		/// Device name is first character.
		/// </summary>
		public List<BTPairingInfo> BTPairings { get; set; }
	}
}
