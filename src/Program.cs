using System;
using System.IO;

namespace BmCom
{
    /// <summary>
    /// The program-wide values that BmComApp and CharSetHandler use.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The folder of the settings file and Charset.txt: the folder the program runs from. The
        /// callers join a file name straight to it, so it ends with a directory separator, which
        /// BaseDirectory does not always have.
        /// </summary>
        public static string SystemFilePath =
            AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        /// <summary>
        /// The culture read from the settings, handed on by the BmComApp constructor.
        /// </summary>
        public static string CultureNew;
    }
}
