using System.Text;

namespace BatchScriptProcessor;

/// <summary>
/// Reads a Windows shortcut (.lnk) file for the path it points at, as the file format lays it
/// out: a 76-byte header whose flags say which parts follow, an optional list of shell items, then
/// the link info that holds the target's path on a local volume or a network share.
/// </summary>
public class ShellLink
{
    private const uint HasLinkTargetIDList = 1;
    private const uint HasLinkInfo = 2;
    private const int VolumeIDAndLocalBasePath = 1;

    public ShellLink(string filename)
    {
        using var reader = new BinaryReader(File.OpenRead(filename));
        if (reader.ReadUInt32() != 0x4C)
            throw new InvalidDataException($"{filename} is not a shortcut.");
        reader.BaseStream.Seek(0x14, SeekOrigin.Begin);
        var flags = reader.ReadUInt32();
        reader.BaseStream.Seek(0x4C, SeekOrigin.Begin);
        if ((flags & HasLinkTargetIDList) != 0)
            reader.BaseStream.Seek(reader.ReadUInt16(), SeekOrigin.Current);
        if ((flags & HasLinkInfo) == 0)
            throw new InvalidDataException($"{filename} holds no target path.");

        var size = reader.ReadInt32();
        var info = new byte[size];
        reader.BaseStream.Seek(-4, SeekOrigin.Current);
        reader.Read(info, 0, size);

        int Int(int offset) => BitConverter.ToInt32(info, offset);
        var suffix = Ansi(info, Int(0x18));
        if ((Int(0x08) & VolumeIDAndLocalBasePath) != 0)
        {
            Target = Ansi(info, Int(0x10)) + suffix;
        }
        else
        {
            // The network link keeps the share's name at its own offset, counted from its start.
            var link = Int(0x14);
            var share = Ansi(info, link + Int(link + 0x08));
            Target = suffix.Length == 0 ? share : share + "\\" + suffix;
        }
    }

    public string Target { get; }

    private static string Ansi(byte[] bytes, int offset)
    {
        var end = Array.IndexOf(bytes, (byte)0, offset);
        return Encoding.Default.GetString(bytes, offset, end - offset);
    }
}
