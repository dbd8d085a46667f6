/*
 * Reads and writes the ARMAppConfig settings as XML through XmlSerializer, at a single fixed path
 * that both static methods share. Loading gives null on failure, and saving gives false on
 * failure.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ARMCustGUI {
    public class ARMAppConfigFile {
        public ARMAppConfigFile() {
        }

        static string filename = @"c:\ACC\Config\ARMAppConfig.xml";

        public static ARMAppConfig LoadConfig() {
            ARMAppConfig cfg = null;
            try {
                XmlSerializer ser = new XmlSerializer(typeof(ARMAppConfig));
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
                    cfg = (ARMAppConfig)ser.Deserialize(fs);
                }
            } catch { }
            return (cfg);
        }

        public static bool SaveConfig(ARMAppConfig cfg) {
            try {
                XmlSerializer ser = new XmlSerializer(typeof(ARMAppConfig));
                // Passing false overwrites any existing file instead of appending to it.
                using (TextWriter textWriter = new StreamWriter(filename, false)) {
                    ser.Serialize(textWriter, cfg);
                }
            } catch (Exception) { return false; }

            return (true);
        }
    }
}
