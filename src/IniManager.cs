/*
 * Keeps one .ini path; each read or write loads every line and scans sections for the key, and a
 * write then replaces, inserts or appends one line and saves the whole list back. Section and key
 * names match ignoring case and surrounding spaces.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BriroNix
{
    /// <summary>
    /// Reads and writes one key of a Windows-style .ini file ([Section] lines, then key=value
    /// lines). The file is read on every call and written back whole.
    /// </summary>
    public class IniManager
    {
        private readonly string sFileName;

        public IniManager(string sFileName)
        {
            this.sFileName = sFileName;
        }

        /// <summary>
        /// Gives sDefault when the file, the section or the key is missing.
        /// </summary>
        public string ReadIniFile(string sSection, string sKey, string sDefault)
        {
            List<string> lines = ReadLines();
            int i = FindKey(lines, sSection, sKey);
            // Only the first '=' splits, so a line "a = x=1 " yields "x=1".
            return i < 0 ? sDefault : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        public void WriteIniFile(string sSection, string sKey, object value)
        {
            List<string> lines = ReadLines();
            string sLine = sKey + "=" + Convert.ToString(value);
            int i = FindKey(lines, sSection, sKey);
            if (i >= 0)
                lines[i] = sLine;
            else
            {
                int iSection = lines.FindIndex(l => IsSection(l, sSection));
                if (iSection < 0)
                {
                    // No such section: the header and the key are appended at the end of the file.
                    lines.Add("[" + sSection + "]");
                    lines.Add(sLine);
                }
                else
                {
                    // Stops at the next '[' line or at the end, so the key becomes the section's
                    // last line.
                    int iEnd = iSection + 1;
                    while (iEnd < lines.Count && !lines[iEnd].TrimStart().StartsWith("["))
                        iEnd++;
                    lines.Insert(iEnd, sLine);
                }
            }
            File.WriteAllLines(sFileName, lines);
        }

        private List<string> ReadLines()
        {
            // A missing file acts as empty: reads return sDefault and the first write creates it.
            return File.Exists(sFileName) ? new List<string>(File.ReadAllLines(sFileName)) : new List<string>();
        }

        private static bool IsSection(string sLine, string sSection)
        {
            return sLine.Trim().Equals("[" + sSection + "]", StringComparison.OrdinalIgnoreCase);
        }

        private static int FindKey(List<string> lines, string sSection, string sKey)
        {
            bool bInSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string s = lines[i].Trim();
                // Every header flips bInSection, so keys above the first header are never found;
                // lines without '=' are skipped and the first matching key wins.
                if (s.StartsWith("["))
                    bInSection = IsSection(s, sSection);
                else if (bInSection && s.Contains("=") && s.Substring(0, s.IndexOf('=')).Trim().Equals(sKey, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
