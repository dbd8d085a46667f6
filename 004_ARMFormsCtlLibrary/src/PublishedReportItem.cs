using System.Drawing;

namespace ARMFormsCtlLibrary
{
    /// <summary>
    /// One published PDF report, as shown in a row of the report list.
    /// </summary>
    public class PublishedReportItem
    {
        /// <summary>
        /// Full path of the report file.
        /// </summary>
        public string ReportName { get; set; }
        /// <summary>
        /// File name of the report, without its folder.
        /// </summary>
        public string ShortReportName { get; set; }
        public string Time { get; set; }
        public string Day { get; set; }
        public string GenDate { get; set; }
        public string SN { get; set; }
        public Color BackColor { get; set; }
    }
}
