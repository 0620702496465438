/*
 * Tests Program.Main run over a fresh temporary root holding TRX1 to TRX4 folders: old-style
 * index,value files are rewritten into value pairs, files already in pair form stay byte for byte,
 * and an old file with no values makes Main throw and stays as it was.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace CalFileConverter.Tests
{
    public class ProgramTests
    {
        static string Trx(string root, int n) => Path.Combine(root, "ProgramData", "Keysight", "S9100A", "TRX" + n);

        static string MakeRoot()
        {
            // A Guid-named root keeps each test's files apart.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            for (int n = 1; n <= 4; n++)
                Directory.CreateDirectory(Trx(root, n));
            return root;
        }

        [Fact]
        public void ConvertsOldFilesAndLeavesNewOnes()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // comma decimals: the files keep dots
            var root = MakeRoot();
            var old = Path.Combine(Trx(root, 1), "a.cal");
            var current = Path.Combine(Trx(root, 3), "b.cal");
            File.WriteAllText(old, "0,2\n1,1000000.5\n2,-10.25\n3,x\n4,2000000\n5,-11\n6,x\n");
            File.WriteAllText(current, "1000000,-10\n2000000,-11\n");

            Program.Main(new[] { root });

            Assert.Equal(new[] { "1000000.5,-10.25", "2000000,-11" }, File.ReadAllLines(old));
            // ReadAllText makes even the trailing newline count.
            Assert.Equal("1000000,-10\n2000000,-11\n", File.ReadAllText(current));
        }

        [Fact]
        public void OldFileWithoutValuesThrowsAndStays()
        {
            var root = MakeRoot();
            var path = Path.Combine(Trx(root, 2), "c.cal");
            File.WriteAllText(path, "0\n1\n2\n");

            // ThrowsAny also accepts subclasses of FormatException.
            Assert.ThrowsAny<FormatException>(() => Program.Main(new[] { root }));
            Assert.Equal("0\n1\n2\n", File.ReadAllText(path));
        }
    }
}
