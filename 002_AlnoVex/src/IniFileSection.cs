/*
 * Holds one bracketed INI section with its name=value entries in file order, reads them from an
 * open reader and writes them back out.
 */
using System;
using System.IO;

namespace AlnoVex
{
    class IniFileSection
    {
        public String sectionName;
        System.Collections.ArrayList data = new System.Collections.ArrayList();

        /// <summary>
        /// These characters are stripped from both ends of a header line, so "[ seq ]" gives the
        /// name "seq".
        /// </summary>
        public static char[] trimSection = { '[', ']', ' ', '\t' };



        /// <summary>
        /// Called with the header line already read. Consumes lines until the next line that starts
        /// with "[", and returns that line so the caller can start the next section; returns null
        /// at the end of the stream. Every other line, blank ones included, becomes an entry; a
        /// blank line gives an empty name and empty content.
        /// </summary>
        public string read(string nameLine, StreamReader reader)
        {
            sectionName = nameLine.Trim(trimSection);
            while (!reader.EndOfStream)
            {
                String line = reader.ReadLine();
                if (line != null)
                {
                    if (line.StartsWith("["))
                    {
                        return line;
                    }
                    else
                    {
                        IniFileData datum = IniFileData.read(line);
                        if (datum != null)
                        {
                            data.Add(datum);
                        }

                    }
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the content of the first entry whose name is exactly equal (case-sensitive), or
        /// null.
        /// </summary>
        internal string GetString(string key)
        {
            for (int i = 0; i < data.Count; i++)
            {
                IniFileData datum = (IniFileData)data[i];
                if (datum.dataName.Equals(key))
                {
                    return datum.content;
                }
            }
            return null;
        }

        /// <summary>
        /// Every entry with the key is updated, so duplicates all get the value; a new entry is
        /// appended only if none matched.
        /// </summary>
        internal void Write(string key, string value)
        {
            bool found = false;
            for (int i = 0; i < data.Count; i++)
            {
                IniFileData datum = (IniFileData)data[i];
                if (datum.dataName.Equals(key))
                {
                    datum.content = value;
                    found = true;
                }
            }
            if (!found)
            {
                IniFileData datum = new IniFileData();
                datum.dataName = key;
                datum.content = value;
                data.Add(datum);
            }
        }

        /// <summary>
        /// Writes the header, then one name=value line per entry; an entry that came from a blank
        /// line is written as a lone "=".
        /// </summary>
        internal void Save(StreamWriter wr)
        {
            wr.WriteLine("[" + sectionName + "]");
            for (int i = 0; i < data.Count; i++)
            {
                IniFileData datum = (IniFileData)data[i];
                wr.WriteLine(datum.dataName + '=' + datum.content);
            }
        }
    }
}
