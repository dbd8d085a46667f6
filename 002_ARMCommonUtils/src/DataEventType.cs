/*
 * Classifies an event from its tags into flags by substring matching on tag names. InitEventType
 * clears every flag, then sets each flag whose keyword appears in any tag name, so several flags
 * can be true at once. IsTest is cleared but not set by this code.
 */
using System;
using System.Collections.Generic;

namespace ARMCommonUtils
{
    [Serializable]
    public class DataEventType
    {
        private void ClearProperties()
        {
            IsInitialized = false;
            IsRescue = false;
            IsCharge = false;
            IsBatteryChange = false;
            IsTest = false;
            IsError = false;
        }

        public DataEventType()
        {
            IsInitialized = false;
        }

        public bool InitEventType(List<DataTag> tags)
        {
            ClearProperties();

            // Null or empty input leaves every flag false, including IsInitialized, and returns
            // false.
            if (tags == null || tags.Count <= 0)
                return false;

            foreach (DataTag tag in tags)
            {
                if (tag.dataName.Contains("ERROR"))
                    IsError = true;
                if (tag.dataName.Contains("COMPRESS"))
                    IsRescue = true;
                // AC_PLUGGED also covers AC_PLUGGED_IN and any other name containing it.
                if (tag.dataName.Contains("CHARGE") || tag.dataName.Contains("AC_PLUGGED"))
                    IsCharge = true;
                if (tag.dataName.Contains("BATTERY_PLUGGED") || tag.dataName.Contains("BATTERY_UNPLUGGED"))
                    IsBatteryChange = true;
            }

            IsInitialized = true;
            return true;
        }

        public Boolean IsInitialized { get; set; }        
        public Boolean IsRescue { get; set; }
        public Boolean IsCharge { get; set; }
        public Boolean IsBatteryChange { get; set; }
        public Boolean IsTest { get; set; }
        public Boolean IsError { get; set; }
    }
}
