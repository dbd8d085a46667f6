/*
 * Carries the configuration, processor, paths and option flags for one report in a plain object
 * with settable properties and no logic of its own.
 */
using ARMCommonUtils;
using ArmReporting.Helpers.DataProcessors;
using System.Collections.Generic;

namespace ArmReporting.ViewModels
{
    public class ViewModelReportParams
    {
        /// <summary>
        /// Sets nothing, so every reference property starts null and every flag false until a
        /// caller assigns it.
        /// </summary>
        public ViewModelReportParams()
        {
        }
        public ConfigManager CfgMgr { get; set; }
        public ArmDataReportProcessor ReportProcessor { get; set; }
        public string ReportID { get; set; }
        public bool MetricConvert { get; set; }
        public bool UseLocalTime { get; set; }
        public string ReportDirectory { get; set; }
        public string ReportTranslationFile { get; set; }
        public List<string> HistoricWorkingDirs { get; set; }
        public bool EngineeringReport { get; set; }
    }
}
