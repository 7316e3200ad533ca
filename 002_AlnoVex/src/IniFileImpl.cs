using System;
using System.IO;
using System.Text;

namespace AlnoVex
{
    /// <summary>
    /// Minimal INI reader and writer. Sections and keys keep file order, and lookups return the
    /// first match.
    /// </summary>
    internal class IniFileImpl
    {

        public enum MODE
        {
            READ, WRITE
        }
        private String filename;
        System.Collections.ArrayList sections = new System.Collections.ArrayList();

        /// <summary>
        /// WRITE mode does not read the existing file, so Save() replaces the whole file with only
        /// the entries written in this session.
        /// </summary>
        public static IniFileImpl Open(String fname, MODE mode)
        {
            IniFileImpl ini = new IniFileImpl();
            ini.filename = fname;
            if (mode == MODE.READ)
            {
                ini.Read(fname);
            }
            return ini;
        }

        private void Read(String fname)
        {
            StreamReader sReader = new StreamReader(fname);
            String line = sReader.ReadLine();
            // Lines are matched untrimmed, so a section header must start at column 0. An empty
            // file has no first line.
            // The loop ends when no line is left, so a header on the last line is read too. Each
            // section reader consumes its own lines and returns the next header line, or null.
            while (line != null)
            {
                if (line.StartsWith("["))
                {
                    IniFileSection section = new IniFileSection();
                    line = section.read(line, sReader);
                    sections.Add(section);
                }
                else
                    line = sReader.ReadLine();
            }
            sReader.Close();
        }

        /// <summary>
        /// Returns null when either the section or the key is absent.
        /// </summary>
        internal string GetString(string section, string key)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                IniFileSection s = (IniFileSection)sections[i];
                if (s.sectionName.Equals(section))
                {
                    return s.GetString(key);
                }
            }
            return null;
        }

        internal void Save()
        {
            StreamWriter sWriter = new StreamWriter(filename);
            for (int i = 0; i < sections.Count; i++)
            {
                IniFileSection s = (IniFileSection)sections[i];
                s.Save(sWriter);
            }
            sWriter.Close();
        }

        /// <summary>
        /// Updates the key in every section with a matching name, and creates the section on first
        /// use.
        /// </summary>
        internal void Write(String section, String key, String value)
        {
            bool found = false;
            for (int i = 0; i < sections.Count; i++)
            {
                IniFileSection s = (IniFileSection)sections[i];
                if (s.sectionName.Equals(section))
                {
                    s.Write(key, value);
                    found = true;
                }
            }
            if (!found)
            {
                IniFileSection s = new IniFileSection();
                s.sectionName = section;
                sections.Add(s);
                s.Write(key, value);
            }
        }
    }
}
