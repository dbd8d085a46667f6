// Stand-in for System.Management's WMI searcher (Mono throws NotImplementedException there):
// "SELECT * FROM Win32_PnPEntity [WHERE Caption LIKE '...']" over the plug-and-play entries
// that running stand-in RMU units register (stubs/RmuUnit). Only the members the program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string scope;
        private readonly string query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.scope = scope;
            this.query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s+LIKE\s+'([^']*)')?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ManagementException("Invalid query");
            List<ManagementObject> found = new List<ManagementObject>();
            // Any class other than Win32_PnPEntity yields an empty collection here, whereas WMI
            // would return that class's instances.
            if (!m.Groups[1].Value.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
                return new ManagementObjectCollection(found);

            Regex like = null;
            if (m.Groups[2].Success)
                like = new Regex("^" + Regex.Escape(m.Groups[3].Value).Replace("%", ".*").Replace("_", ".") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Dictionary<string, string> entry in PnPEntities.Running())
            {
                string value;
                if (like != null && (!entry.TryGetValue(m.Groups[2].Value, out value) || !like.IsMatch(value)))
                    continue;
                found.Add(new ManagementObject(entry));
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, string> properties;

        internal ManagementObject(Dictionary<string, string> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                string value;
                if (!properties.TryGetValue(propertyName, out value))
                    throw new ManagementException("Not found");
                // Every value comes back as a string, unlike WMI, which returns numeric properties
                // as numbers.
                return value;
            }
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The entries of the stand-in units that are running: one file per unit, "Key=Value" lines,
    /// in RMU_PNP_DIR (default &lt;temp&gt;/rmu-pnp); an entry whose process is gone is skipped.
    /// </summary>
    internal static class PnPEntities
    {
        public static IEnumerable<Dictionary<string, string>> Running()
        {
            string dir = Environment.GetEnvironmentVariable("RMU_PNP_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Path.GetTempPath(), "rmu-pnp");
            if (!Directory.Exists(dir))
                yield break;
            foreach (string file in Directory.GetFiles(dir, "*.pnp").OrderBy(f => f))
            {
                Dictionary<string, string> entry = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0)
                            entry[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                }
                catch (IOException)
                {
                    continue;
                }
                string pid;
                if (entry.TryGetValue("Pid", out pid) && Directory.Exists("/proc/" + pid))
                    yield return entry;
            }
        }
    }
}
