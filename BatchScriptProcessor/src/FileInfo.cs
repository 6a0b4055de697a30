namespace BatchScriptProcessor;

/// <summary>
/// An entry of the drawings list: a file, a folder, or a shortcut that double-click follows like a
/// folder.
/// </summary>
public class FileInfo
{
    public FileInfo(FileSystemInfo info)
    {
        Name = info.Name;
        FullName = info.FullName;
        // Lower case, as the filters compare it.
        Extension = info.Extension.ToLower();
        IsDirectory = info.Attributes.HasFlag(FileAttributes.Directory) || Extension == ".lnk";
    }

    public string Name { get; }

    public string FullName { get; }

    public string Extension { get; }

    public bool IsDirectory { get; }
}
