/*
 * Holds one event's data as plain settable properties, and adds a Yes/No text form of the Reported
 * flag.
 */
using System;
using System.Drawing;

namespace ARMFormsCtlLibrary
{
    public class EventItem
    {
        public string  ConfigFile { get; set; }
        public string  HistoryFile { get; set; }
        public string  LogFile { get; set; }
        /// <summary>
        /// Nothing here keeps this value in step with the separate Day and Time strings.
        /// </summary>
        public DateTime ActualDateTime { get; set; }
        public string Day { get; set; }
        public string Type { get; set; }
        public string Time { get; set; }
        public string Duration { get; set; }
        public bool Reported { get; set; }
        /// <summary>
        /// Computed on each read, so it always follows Reported: true gives "Yes" and false gives
        /// "No".
        /// </summary>
        public string ReportedText
        {
            get
            {
                if (Reported == true )
                { return "Yes"; }
                else
                { return "No"; }
            }
        }
        public bool Rescue { get; set; }
        public bool Error { get; set; }
        public bool ReportSel { get; set; }
        public Color BackColor { get; set; }
    }
}
