/*
 * Finds .cal files in four TRX folders under ProgramData and rewrites each one whose first three
 * lines begin with 0, 1 and 2. Each such file is read into memory, deleted, and rewritten with one
 * invariant-culture "frequency,amplitude" line per entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CalFileConverter
{
    class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Searching for .cal files with outdated formats...");

            // the folder that holds ProgramData: the first argument, else the system drive
            var root = args.Length > 0 ? args[0] : Path.GetPathRoot(Environment.SystemDirectory);

            // get all relevant cal files
            var paths =
                new[] { "TRX1", "TRX2", "TRX3", "TRX4" }
                    .SelectMany(x =>
                        Directory.GetFiles(Path.Combine(root, "ProgramData",
                            "Keysight", "S9100A", x), "*.cal"))
                    .Where(IsOldFileFormat);

            // The query is lazy, so each file is checked just before it is converted.
            // Directory.GetFiles throws if any of the four folders is missing.
            foreach (var path in paths)
                ConvertOldCalFile(path);

            Console.WriteLine("Finished!");
        }

        /// <summary>
        /// A file with fewer than three lines returns false, because ReadLine yields null at end of
        /// stream. The &amp;&amp; chain stops reading at the first mismatch.
        /// </summary>
        static bool IsOldFileFormat(string path)
        {
            // old cal files start with the keys 0, 1 and 2 in the first column

            string NextToken(TextReader r) => ReadLine(r, 0);

            using (var sr = new StreamReader(path))
                return
                    NextToken(sr) == "0"
                    && NextToken(sr) == "1"
                    && NextToken(sr) == "2";
        }

        /// <summary>
        /// ReadOldCalFile returns a finished list, so its reader is closed before the file is
        /// deleted and rewritten.
        /// </summary>
        static void ConvertOldCalFile(string path)
        {
            Console.Write("Found old cal file: " + path + ".\nConverting...\n");

            //read old cal file
            var values = ReadOldCalFile(path);

            // delete file
            File.Delete(path);

            // write new cal file
            WriteNewCalFile(values, path);
        }

        static IEnumerable<(double Frequency, float Amplitude)> ReadOldCalFile(string filePath)
        {
            string NextToken(TextReader r) => ReadLine(r, 1);

            using (var sr = new StreamReader(filePath))
            {
                var ret = new List<(double freq, float amp)>();
                // The first line's second column holds the entry count. A missing line gives null
                // here, and int.Parse then throws.
                var count = int.Parse(NextToken(sr));

                for (int i = 0; i < count; i++)
                {
                    ret.Add((double.Parse(NextToken(sr), CultureInfo.InvariantCulture), float.Parse(NextToken(sr), CultureInfo.InvariantCulture)));
                    sr.ReadLine();
                }

                return ret;
            }
        }

        static void WriteNewCalFile(IEnumerable<(double Frequency, float Amplitude)> values, string path)
        {
            using (var sw = new StreamWriter(path))
            {
                foreach (var (freq, amp) in values)
                    sw.WriteLine(FormattableString.Invariant($"{freq},{amp}"));
            }
        }

        /// <summary>
        /// A line without column i returns "" through the caught IndexOutOfRangeException.
        /// </summary>
        static string ReadLine(TextReader r, int i)
        {
            try
            {
                return r.ReadLine()?.Split(',')[i];
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
