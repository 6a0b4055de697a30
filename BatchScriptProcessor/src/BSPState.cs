namespace BatchScriptProcessor;

/// <summary>
/// A saved file list: what Save List writes as .json and Load List reads back, the files with
/// their statuses, the script's file name and the settings that go with them.
/// </summary>
public class BSPState
{
    public BSPFile[] Files { get; set; } = [];

    public string? ScriptFilename { get; set; }

    public bool ShowWhitespace { get; set; } = true;

    public bool ShowEOL { get; set; } = true;

    public int AlarmTime { get; set; } = 40;

    public int MaxTime { get; set; } = 60;

    public bool WarnOfScriptMissingSave { get; set; } = true;

    public bool WarnOfScriptDialogCommands { get; set; } = true;

    public bool WarnOfScriptDialogCommandReplacements { get; set; } = true;
}
