using System;
using System.IO;
using System.Linq;
using System.Text;

using Xunit;

namespace BatchScriptProcessor.Tests
{
    public class ShellLinkTests
    {
        [Fact]
        public void ShortcutGivesTheFolderItPointsAt()
        {
            // A header that says only link info follows, then the info: its size, header size,
            // flags (a local path), volume id, base path and path suffix offsets, then the strings.
            var strings = Encoding.Default.GetBytes("C:\\Plans\0\0");
            var header = new byte[0x4C];
            BitConverter.GetBytes(0x4C).CopyTo(header, 0);
            BitConverter.GetBytes(2).CopyTo(header, 0x14);
            var info = new[] { 0x1C + strings.Length, 0x1C, 1, 0, 0x1C, 0, 0x1C + strings.Length - 1 }
                .SelectMany(BitConverter.GetBytes).Concat(strings);
            var filename = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(filename, header.Concat(info).ToArray());
                Assert.Equal("C:\\Plans", new ShellLink(filename).Target);

                File.WriteAllText(filename, "C:\\Plans");
                Assert.Throws<InvalidDataException>(() => new ShellLink(filename));
            }
            finally
            {
                File.Delete(filename);
            }
        }
    }
}
