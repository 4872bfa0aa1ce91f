/*
 * Supplies message text from an INI-style file and keeps a counter shared by the whole process.
 * GetResourceStrings parses the file once per AppDomain, under gLock, into a dictionary keyed by
 * section and tag. GetRString looks a tag up there and fills in the placeholders %1 to %5. The
 * unload counter lives in an environment variable, so every AppDomain of the process reads and
 * increments the same value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace DotNetAdapterManagedSupport
{
    partial class ManagedToUnmanagedUtilities
    {
        // The strings file ships beside this library (the code base: the location may be a shadow copy). Lines: "[SECTION]", "TAG = text" or TAG = "text"; ';' starts a comment.
        private const string kStringsFileName = "DotNetAdapterStrings.ini";

        // Statics are per AppDomain, but the count must be the same in every AppDomain of the process:
        // assembly info is created in the configuration AppDomain and checked in the engine's. The
        // process environment holds it.
        private const string kUnloadAllModulesCountVariableName = "TestStandDotNetAdapterUnloadAllModulesCount";

        private static Dictionary<string, string> gResourceStrings = null;
        private static object gLock = new object();

        public static string GetRString(string sectionName, string tagName, string formatString1, string formatString2, string formatString3, string formatString4, string formatString5)
        {
            string text = null;
            // Section and tag are joined with a newline, which no line read from the file
            // contains, so two different pairs cannot form the same key; the lookup is
            // case-sensitive.
            if (!GetResourceStrings().TryGetValue(sectionName + "\n" + tagName, out text))
            {
                ThrowManagedTEException("The string " + tagName + " of the section " + sectionName + " is missing from " + kStringsFileName + ".", TEError.kTEErrorOperationFailed);
            }

            string[] formatStrings = { formatString1, formatString2, formatString3, formatString4, formatString5 };
            // Each %n is replaced by argument n, and a null argument by nothing. Replacement is a
            // single pass over the stored text, so a %1 inside an argument is not expanded again.
            // Example: "Cannot load %1" with formatString1 "a.dll" gives "Cannot load a.dll"; %0
            // and %6 are left as they are.
            return Regex.Replace(text, "%([1-5])", match => formatStrings[match.Groups[1].Value[0] - '1'] ?? String.Empty);
        }

        public static void IncrementUnloadAllModulesCount()
        {
            lock (gLock)
            {
                // The read and the write happen under gLock, so two threads of this AppDomain
                // cannot read the same count and lose an increment.
                Environment.SetEnvironmentVariable(kUnloadAllModulesCountVariableName, (GetUnloadAllModulesCount() + 1).ToString(CultureInfo.InvariantCulture));
            }
        }

        public static int GetUnloadAllModulesCount()
        {
            string count = Environment.GetEnvironmentVariable(kUnloadAllModulesCountVariableName);
            // An unset variable counts as 0; text that is not an integer makes Int32.Parse throw.
            return (count == null) ? 0 : Int32.Parse(count, CultureInfo.InvariantCulture);
        }

        private static Dictionary<string, string> GetResourceStrings()
        {
            lock (gLock)
            {
                // The file is loaded on first use; if reading it throws, gResourceStrings stays
                // null and the next call tries again.
                if (gResourceStrings == null)
                {
                    Dictionary<string, string> resourceStrings = new Dictionary<string, string>();
                    string sectionName = String.Empty;
                    // The code base is an escaped URI; its local path gives the directory in which
                    // the file is looked for.
                    string filePath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ManagedToUnmanagedUtilities).Assembly.EscapedCodeBase).LocalPath), kStringsFileName);

                    foreach (string fileLine in File.ReadAllLines(filePath))
                    {
                        string line = fileLine.Trim();
                        int equalsIndex = line.IndexOf('=');

                        // The header check comes first, so "[A=B]" names the section "A=B"; lines
                        // before any header are stored under an empty section name.
                        if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                        {
                            sectionName = line.Substring(1, line.Length - 2);
                        }
                        else if (equalsIndex > 0 && !line.StartsWith(";", StringComparison.Ordinal))
                        {
                            // The text is everything after the first '=', so it may itself contain
                            // '=' or a later ';'. A surrounding pair of quotes is removed, while a
                            // lone quote stays.
                            string text = line.Substring(equalsIndex + 1).Trim();
                            if (text.Length >= 2 && text.StartsWith("\"", StringComparison.Ordinal) && text.EndsWith("\"", StringComparison.Ordinal))
                            {
                                text = text.Substring(1, text.Length - 2);
                            }

                            // A later line with the same section and tag replaces an earlier one.
                            // Example: under [ERR_DESCR], the line LOAD = "Cannot load %1" stores
                            // Cannot load %1 under the key ERR_DESCR, newline, LOAD.
                            resourceStrings[sectionName + "\n" + line.Substring(0, equalsIndex).Trim()] = text;
                        }
                    }

                    // The dictionary is published only when complete, so no caller sees it partly
                    // filled.
                    gResourceStrings = resourceStrings;
                }

                return gResourceStrings;
            }
        }
    }
}
