/*
 * Reads and writes single values in a sectioned text settings file by loading every line, finding
 * the key with one shared scan, and, on a write, rewriting the whole file. Both public methods
 * rely on FindKey, which returns the key's line index and also reports where the matching
 * section's content ends, so new keys can be placed inside their section. Section and key names
 * match without regard to case.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VTCM_Manager
{
    /// <summary>
    /// Settings file of the program: [SECTION] lines, each followed by its KEY=VALUE lines.
    /// </summary>
    public class IniFile
    {
        private string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }
        /// <summary>
        /// Writes the Value of Key in Section; the file, the Section and the Key are added when missing.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = new List<string>();
            if (File.Exists(path))
            {
                lines.AddRange(File.ReadAllLines(path));
            }
            int nSectionEnd;
            int nKey = FindKey(lines, Section, Key, out nSectionEnd);
            if (nKey != -1)
            {
                lines[nKey] = Key + "=" + Value;
            }
            else if (nSectionEnd != -1)
            {
                // Inserts after the section's last non-blank line, so blank separator lines stay
                // below it: for "[A]","x=1","","[B]" the new key lands at index 2.
                lines.Insert(nSectionEnd, Key + "=" + Value);
            }
            else
            {
                // The section is missing, which includes a missing file, so it is appended at the
                // end.
                lines.Add("[" + Section + "]");
                lines.Add(Key + "=" + Value);
            }
            File.WriteAllLines(path, lines.ToArray());
        }
        /// <summary>
        /// Returns the Value of Key in Section, "" when the file, the Section or the Key is missing.
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            List<string> lines = new List<string>(File.ReadAllLines(path));
            int nSectionEnd;
            int nKey = FindKey(lines, Section, Key, out nSectionEnd);
            if (nKey == -1)
            {
                return "";
            }
            string sLine = lines[nKey];
            // Everything after the first '=' is the value: "k = a=b" yields "a=b".
            return sLine.Substring(sLine.IndexOf('=') + 1).Trim();
        }
        private int FindKey(List<string> lines, string Section, string Key, out int nSectionEnd)
        {
            bool bInSection = false;
            nSectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string sLine = lines[i].Trim();
                if (sLine.StartsWith("["))
                {
                    // Every bracketed line resets the state, so keys match only between their own
                    // header and the next one.
                    bInSection = string.Equals(sLine, "[" + Section + "]", StringComparison.OrdinalIgnoreCase);
                    if (bInSection)
                    {
                        nSectionEnd = i + 1;
                    }
                }
                else if (bInSection)
                {
                    int nEq = sLine.IndexOf('=');
                    // nEq > 0 skips lines with no '=' or a leading '=', which have no key.
                    if (nEq > 0 && string.Equals(sLine.Substring(0, nEq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                    // Blank lines don't move the section end.
                    if (sLine.Length > 0)
                    {
                        nSectionEnd = i + 1;
                    }
                }
            }
            return -1;
        }
    }
}
