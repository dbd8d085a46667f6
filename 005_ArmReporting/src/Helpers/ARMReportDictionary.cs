/*
 * Keeps a language's named strings, each holding English text and a translation, in one list that
 * can be written to indented JSON in JsonString and read back from JSON text. Loading replaces the
 * whole list and takes Language from the English text of an entry named "LANGUAGE", or "??" when
 * there is none. Lookups match Name exactly and use the first matching entry.
 */
using System.Collections.Generic;

namespace ARMReporting.Helpers
{
    public class ARMReportDictionary
    {
        public string Language { get; set; }
        public int MyProperty { get; set; }

        public string JsonString { get; set; }

        /// <summary>
        /// Backing list that the lookups and the test methods use directly, while AddNewString goes
        /// through Strings.
        /// </summary>
        private List<AppString> strings = new List<AppString>();

        public ARMReportDictionary()
        {
            // Pointing Strings at the same list lets AddNewString add entries that the lookups can
            // then find; without it, Strings would be null and AddNewString would throw.
            Strings = strings;
        }

        public List<AppString> Strings { get; set; }

        public void AddNewString(AppString appStr)
        {
            Strings.Add(appStr);
        }

        /// <summary>
        /// For testing purposes
        /// </summary>
        public void TestTranslation()
        {
            Language = "Japanese";
            // Entries are appended without clearing, so a second call adds duplicates, and only
            // the first copy is ever found.
            strings.Add(new AppString()
            {
                Name = "AppTitle",
                EnglishString = "ACC Event Connect",
                Translation = "アセチルサリチル酸"
            });
            strings.Add(new AppString()
            {
                Name = "TimeWarning",
                EnglishString = "Are you sure you wish to change the clock on the device?",
                Translation = "セチ ルサリ  リチル酸"
            });
        }

        /// <summary>
        /// For stress test purposes
        /// </summary>
        public void StressTest()
        {
            Language = "Japanese";
            // Adds 10000 entries named Stress_0 through Stress_9999.
            for (int t = 0; t < 10000; t++)
            {
                strings.Add(new AppString()
                {
                    Name = "Stress_" + t.ToString(),
                    EnglishString = "Eng_" + t.ToString(),
                    Translation = "アセチルサ" + t.ToString()
                });
            }
        }

        public void StoreInformation()
        {
            // JsonString is a snapshot and reflects later additions only after another call.
            JsonString = Newtonsoft.Json.JsonConvert.SerializeObject(strings, Newtonsoft.Json.Formatting.Indented);
        }

        public void LoadInformation(string str)
        {
            List<AppString> appStr = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AppString>>(str);
            // Both fields are replaced together so they keep sharing one list. Empty or "null"
            // JSON text gives an empty list.
            strings = appStr ?? new List<AppString>();
            Strings = strings;
            // The language name is read from the entry's EnglishString, not its Translation.
            AppString langString = LookupString("LANGUAGE");
            if (langString != null)
            {
                Language = langString.EnglishString;
            }
            else
            {
                Language = "??";
            }
        }

        public AppString LookupString(string name)
        {
            if (strings == null)
            {
                return null;
            }
            // String == is an ordinal, case-sensitive compare, and Find returns null when nothing
            // matches.
            return strings.Find(e => e.Name == name);
        }

        public string LookupTranslation(string name)
        {
            if (strings == null)
            {
                return "NOT FOUND";
            }
            AppString app = strings.Find(e => e.Name == name);
            if (app != null)
            {
                // A found entry whose Translation is null returns null, not "NOT FOUND".
                return app.Translation;
            }
            return "NOT FOUND";
        }
    }

    public class AppString
    {
        public string Name { get; set; }
        public string EnglishString { get; set; }
        public string Translation { get; set; }
    }
}
