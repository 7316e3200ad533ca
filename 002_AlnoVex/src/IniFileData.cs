/*
 * Parses one "name=value" line of an INI file into a name and a content string.
 */
using System;

namespace AlnoVex
{
    class IniFileData
    {
        public String dataName;
        public String content;

        public static IniFileData read(String line)
        {
            String[] split = line.Split('=');
            if (split != null && split.Length != 0)
            {
                IniFileData datum = new IniFileData();
                datum.dataName = split[0];
                // Only the first two pieces are used, so "a=b=c" keeps content "b"; a line without
                // '=' gets empty content.
                if (split.Length > 1)
                    datum.content = split[1];
                else
                    datum.content = "";
                return datum;
            }
            else return null;
        }
    }
}
