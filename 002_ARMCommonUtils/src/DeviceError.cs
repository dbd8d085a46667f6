/*
 * Plain data holder for one device error or warning: module and error text, numeric module and
 * error codes, timestamp, raw value, severity, persistence and service flags. Each instance also
 * carries its own table mapping code strings to true or false.
 */
using System;
using System.Collections.Generic;

namespace ARMCommonUtils
{
    /// <summary>
    /// Defines an ARM Error/Warning
    /// </summary>
    public class DeviceError
    {
        public string moduleName { get; set; }
        public string error { get; set; }
        public Int64 moduleCode { get; set; }
        public Int64 errorCode { get; set; }
        public DateTime timestamp { get; set; }
        public Int64 rawErrorValue { get; set; }
        public Int64 severity { get; set; }
        public Int64 persistent { get; set; }
        public bool requiresService { get; set; }
        public bool unitCanPerformRescue { get; set; }
        /// <summary>
        /// Keys are compared as exact strings, so "020" and "20" are different entries; the indexer
        /// throws for an absent code, whereas TryGetValue does not.
        /// </summary>
        public Dictionary<string, bool> serviceRescueLookupTable = new Dictionary<string, bool>()
        {
            //Error and warning codes that can be performed by a service and rescue during a warning/error state
            {"35", false }, {"36", false }, {"39", false }, {"54", true }, {"81", false }, {"82", false }, {"83", false }, {"84", false }, {"92", true },
            {"91", true }, {"113", false }, {"115", false }, {"1111", false }, {"1112", false }, {"1110", false }, {"151", true }, {"152", true }, {"153", true },
            {"154", true }, {"161", false }, {"171", true }, {"020", false },
        };
    }
}
