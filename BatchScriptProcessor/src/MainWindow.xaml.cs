/*
 * Provides the main window of a batch script processor, where the user browses a folder for files
 * matching an extension filter, builds a list of files to process with a status for each, edits a
 * script, and then closes the window after asking for a run, a capture or a step-through. Most
 * state lives in the shared Settings object (current directory, filter, recursion flag, file list,
 * sort order, script file name), and the window's properties raise PropertyChanged so bindings
 * follow it. RefreshFiles fills the browse list, and RefreshFilesToProcess rebuilds the sorted
 * FilesToProcess view from Settings.Files after each list change. IgnoreScriptChange and
 * ScriptModified track unsaved script edits, and CheckScriptModified guards each action that
 * replaces the script or leaves the window. Without a license, the file list is capped at five
 * entries.
 */
namespace BatchScriptProcessor;

using FastColoredTextBoxNS;
using Microsoft.Win32;
using MahApps.Metro.Controls;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;

using PropertyChanged;
using EnumUtils;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.ObjectModel;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow: MetroWindow, INotifyPropertyChanged
{
	#region Windows variables

	/// <summary>
	/// Editor hosted in the XAML Host element; its Text holds the script without the description
	/// header line.
	/// </summary>
	FastColoredTextBox scriptwindow;
	/// <summary>
	/// While true, editor and Description changes do not set ScriptModified, so that loading or
	/// clearing a script is not counted as an edit.
	/// </summary>
	bool IgnoreScriptChange;
	/// <summary>
	/// Window handle passed to the licensing calls; it stays zero until Window_Loaded assigns it.
	/// </summary>
	IntPtr hwnd;

    #endregion
    #region Private variables

    System.Windows.Threading.DispatcherTimer timer;
	/// <summary>
	/// Cancels the recursive directory scan that is in progress when a newer RefreshFiles starts.
	/// </summary>
	System.Threading.CancellationTokenSource cancelrecurse = null;

    /// <summary>
    /// True only while Schedule calls RunScript, which then skips its prompts and keeps the
    /// scheduled time.
    /// </summary>
    bool InScheduled;

    #endregion
    #region Properties

    public BSPSettings Settings
	{
		get => settings;
        // CurrentDirectory and Filter read through settings, so their bindings are notified as
        // well when the object is replaced.
        set
		{
			if (Equals(settings, value))
				return;
			settings = value;
			OnPropertyChanged(nameof(CurrentDirectory));
			OnPropertyChanged(nameof(Filter));
			OnPropertyChanged(nameof(Settings));
		}
	}
	private BSPSettings settings;

	public bool ShowWhitespace { get => showwhitespace; set { if (showwhitespace == value) return; showwhitespace = value; OnPropertyChanged(); } }
    bool showwhitespace;

	public bool ShowEOL { get => showeol; set { if (showeol == value) return; showeol = value; OnPropertyChanged(); } }
    bool showeol;

    public string ScriptDescription { get => scriptdescription; set { if (string.Equals(scriptdescription, value, StringComparison.Ordinal)) return; scriptdescription = value; OnPropertyChanged(); } }
    string scriptdescription;

	public bool DoRunScript { get => dorunscript; set { if (dorunscript == value) return; dorunscript = value; OnPropertyChanged(); } }
    bool dorunscript;

	public string[] StatusValues { get => statusvalues; set { if (Equals(statusvalues, value)) return; statusvalues = value; OnPropertyChanged(); } }
	string[] statusvalues;

    public ObservableCollection<QuickScript> QuickScripts { get => quickscripts; set { if (Equals(quickscripts, value)) return; quickscripts = value; OnPropertyChanged(); } }
    ObservableCollection<QuickScript> quickscripts;

	public bool ScriptModified { get => scriptmodified; set { if (scriptmodified == value) return; scriptmodified = value; OnPropertyChanged(); } }
    bool scriptmodified;

	public bool IsLicensed { get => islicensed; set { if (islicensed == value) return; islicensed = value; OnPropertyChanged(); } }
    bool islicensed;

	#region Dependents

	#region Files

	public ObservableCollection<FileInfo> Files { get => files; private set { if (Equals(files, value)) return; files = value; OnPropertyChanged(); } }
    ObservableCollection<FileInfo> files;

	public ObservableCollection<BSPFile> FilesToProcess { get => filestoprocess; private set { if (Equals(filestoprocess, value)) return; filestoprocess = value; OnPropertyChanged(); } }
    ObservableCollection<BSPFile> filestoprocess;

		#endregion
	#region Script

	public string Description
		{
			get => description;
			set
			{
				if (string.Equals(description, value, StringComparison.Ordinal))
					return;
				description = value;
				// Raised before PropertyChanged so an edited description marks the script modified
				// like a text edit does.
				OnDescriptionChanged();
				OnPropertyChanged();
			}
		}
		string description;

		public QuickScript SelectedQuickScript
		{
			get => selectedquickscript;
			set
			{
				if (Equals(selectedquickscript, value))
					return;
				// Stored before the script is loaded, so the selection changes even when
				// OnSelectedQuickScriptChanged goes on to refuse or fail the load.
				selectedquickscript = value;
				OnSelectedQuickScriptChanged();
				OnPropertyChanged();
			}
		}
		QuickScript selectedquickscript;
		
		#endregion

	public bool IsRefreshing { get => isrefreshing; set { if (isrefreshing == value) return; isrefreshing = value; OnPropertyChanged(); } }
    bool isrefreshing;

    #endregion

    #endregion
    #region Constructor

    public MainWindow(BSPSettings settings)
	{
        // Construction fills controls that would otherwise fire change handlers, so script changes
        // are ignored from here on.
        IgnoreScriptChange = true;
		try
		{
            Program.Log("Initialize MainWindow");
            this.Settings = settings;

            Program.Log("Initialize Component");
            InitializeComponent();

			Files = new ObservableCollection<FileInfo>();
			FilesToProcess = new ObservableCollection<BSPFile>();
			QuickScripts = new ObservableCollection<QuickScript>();

            Program.Log("Check licensing");
            // Licensing is checked before the title is set, because the title shows the trial
            // marker for unlicensed use.
            IsLicensed = Licensing.IsLicensed(hwnd, false);
			if (IsLicensed)
				Title = $"Batch Script Processor v{Program.Version}";
			else
				Title = $"Batch Script Processor v{Program.Version} - Trial Mode";

            Program.Log("Set scriptwindow settings");
            // The editor is a WinForms control inside a WPF host, so it has to be fetched from
            // Host.Child and cast.
            scriptwindow = Host.Child as FastColoredTextBox;
			scriptwindow.TextChanged += ScriptWindow_TextChanged;
			scriptwindow.ShowFoldingLines = false;
			scriptwindow.ShowLineNumbers = true;

			// Convert the enums into a list of strings with some exceptions
			StatusValues = EnumUtils.EnumHelper
				.GetNames<FileStatus>()
				.Except(new[]{"Max", "Canceled"})
				.ToArray();

			Program.Log("Initialize MainWindow done");

        }
		catch (Exception ex)
		{
			// Exceptions are only logged, so the window still opens with whatever parts were set
			// up.
			Program.Log("Exception: " + ex.ToString());
		}
        IgnoreScriptChange = true;

    }

    #endregion
    #region Events

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Program.Log("Window_Loaded");
        try
        {
            hwnd = new WindowInteropHelper(this).Handle;

            // Trial mode keeps only the first five saved files, matching the cap that every add
            // path applies.
            if (!IsLicensed)
            {
                while (Settings.Files.Count > 5)
                    Settings.Files.RemoveAt(Settings.Files.Count - 1);
            }

            Program.Log("ConvertEols");
            ShowEOL = Settings.ShowEOL;
            ShowWhitespace = Settings.ShowWhitespace;

            Program.Log("Check scripts locations");
            if (Directory.Exists(Program.QuickScriptsLocation))
            {
                // A quick script is any *.scr file in the quick-scripts folder; its shown
                // description comes from a ";DESCRIPTION:" first line, otherwise from the file
                // name without extension.
                var scripts = Directory.EnumerateFiles(Program.QuickScriptsLocation, "*.scr");
                var quick = new List<QuickScript>();
				foreach(var script in scripts)
				{
					var qs = new QuickScript();
					qs.Filename = script;
					qs.Description = Path.GetFileNameWithoutExtension(script);
					try
					{
						// An empty or unreadable file throws here (for example, fl[0] on zero
						// lines), and the exception is swallowed so the script is still listed
						// under its file name.
						var fl = File.ReadAllLines(script);
						if (fl[0].StartsWith(";DESCRIPTION:"))
						{
							var desc = fl[0].Replace(";DESCRIPTION:", "");
							if (!string.IsNullOrEmpty(desc))
								qs.Description = desc;
						}
					}
					catch (Exception ex) { }
					quick.Add(qs);
				}
                // Case-insensitive ordering by full path, so "b.scr" and "A.scr" in one folder
                // list as A then b.
                quick.Sort(delegate (QuickScript q1, QuickScript q2)
                { return string.Compare(q1.Filename, q2.Filename, true); });
                quick.Apply(q =>
                {
                    QuickScripts.Add(q);
                });
            }

            if (string.IsNullOrEmpty(Settings.ScriptFilename))
            {
                NewScript(null, null);
            }
            else
            {
                // Setting SelectedQuickScript loads the script through
                // OnSelectedQuickScriptChanged; only a script outside the quick list is read
                // directly.
                var quickscript = QuickScripts.FirstOrDefault(qs => string.Compare(qs.Filename, Settings.ScriptFilename, true) == 0);
                if (quickscript == null)
                {
                    Program.Log("ReadScript");
					ReadScript();
                }
                else
                {
					SelectedQuickScript = quickscript;
                }
            }

            if (!IsLicensed)
            {
                // Unlicensed users get the license dialog once, a second after load; the tick
                // stops the timer before showing it.
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += delegate (object s, EventArgs ew)
                {
                    timer.Stop();
                    License(null, null);
                };

                timer.Start();
            }

            // Assigning Filter refreshes the file list through its setter, so RefreshFiles is
            // called directly only when the filter is kept.
            if (String.IsNullOrWhiteSpace(Filter))
                Filter = ".dwg,.dxf";
			else
				RefreshFiles();

            // RefreshFilesToProcess chooses its ordering by one of four sort names, so a default
            // is set before the first call.
            if (String.IsNullOrEmpty(Settings.Sort))
				Settings.Sort = "FilenameDirectoryStatus";

            RefreshFilesToProcess();

			if (string.IsNullOrEmpty(Settings.CurrentDirectory))
			{
                // Without a saved directory, browsing starts in a "Samples" folder under the
                // working directory, or in the working directory itself if that folder is absent.
                CurrentDirectory = Path.Combine(Environment.CurrentDirectory, "Samples");

                if (!Directory.Exists(CurrentDirectory))
                    CurrentDirectory = Environment.CurrentDirectory;
            }

        }
		catch(Exception ex)
		{
            Program.Log("Exception: " + ex.ToString());
            MessageBox.Show(ex.ToString());
        }
    }

	#region CurrentDirectory
	public string CurrentDirectory
	{
		get => Settings.CurrentDirectory;
		set
		{
			// An unchanged value returns early so the folder is not listed again.
			if (String.Equals(CurrentDirectory, value, StringComparison.Ordinal))
				return;
			Program.Log($"CurrentDirectory set {value}");
			Settings.CurrentDirectory = value;
			RefreshFiles();
			OnPropertyChanged();
		}
	}

	#endregion

	# region Filter

	/// <summary>
	/// Comma-separated list of extensions with leading dots, such as ".dwg,.dxf", stored in
	/// Settings.
	/// </summary>
	public string Filter
	{
		get => Settings.Filter;
		set
		{
			if (String.Equals(Filter, value, StringComparison.Ordinal))
				return;
			Program.Log($"Filter set {value}");
			Settings.Filter = value;
			RefreshFiles();
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Lists the files of CurrentDirectory whose extension is in Filter. The recursive mode walks
	/// subfolders breadth-first on a worker task and swaps in a new Files collection when done. The
	/// flat mode lists folders first, then files, both in natural name order.
	/// </summary>
	private void RefreshFiles()
	{
        Program.Log($"RefreshFiles {CurrentDirectory}");
        if (String.IsNullOrEmpty(CurrentDirectory))
			return;
		Files.Clear();

        // The filter is lowercased before splitting: ".DWG,.dxf" becomes [".dwg", ".dxf"], and an
        // extension must equal one entry exactly.
        var filters = Filter.ToLower().Split(',');

		if (Settings.Recursive)
		{
			// Only the latest scan may publish results, so the previous one is cancelled before a
			// new token is made.
			if(cancelrecurse != null)
                cancelrecurse.Cancel();
			cancelrecurse = new CancellationTokenSource();
			var token = cancelrecurse.Token;
			IsRefreshing = true;

			// Filled only by the worker and read by the continuation after the worker finishes, so
			// the two never touch it at once.
			List<FileInfo> allfiles = new List<FileInfo>();

			Task.Run(() =>
			{
				allfiles.Clear();
				var directories = new Queue<DirectoryInfo>();
				var di = new DirectoryInfo(CurrentDirectory);
				directories.Enqueue(di);
				while (directories.Count > 0)
				{
					// Cancellation is checked once per folder; throwing with the task's own token
					// makes the task end as Canceled, and the continuation then skips it.
					if (token.IsCancellationRequested)
					{
						token.ThrowIfCancellationRequested();
					}
					di = directories.Dequeue();
					try
					{
						// Folders that can't be listed throw and are skipped by the empty catch,
						// so one denied folder doesn't stop the walk.
						var fsi = di.EnumerateFileSystemInfos("*.*").ToArray();
						var fi = fsi.Where(fsi => !fsi.Attributes.HasFlag(FileAttributes.Directory))
							.Select(fsi => new FileInfo(fsi)).Where(fi => filters.Contains(fi.Extension));
						allfiles.AddRange(fi);
						fsi.Where(fsi => fsi.Attributes.HasFlag(FileAttributes.Directory))
							.Select(fsi => new DirectoryInfo(fsi.FullName)).Apply(d => directories.Enqueue(d));
					}
					catch (Exception ex) { }
				}
			}, token).ContinueWith(t =>
			{
				// This is run on the UI thread
				if (!t.IsCanceled)
				{
					// A new collection replaces Files instead of adding items one by one, so the
					// list gets a single change notification.
					Files = new ObservableCollection<FileInfo>(allfiles);
					IsRefreshing = false;
                }
			}, TaskScheduler.FromCurrentSynchronizationContext());

		}
		else
		{
			try
			{
				var di = new DirectoryInfo(CurrentDirectory);
                // Folders pass the extension test so the user can browse into them;
                // OrderBy(!IsDirectory) sorts false first, putting folders ahead of files.
                var fs = di.EnumerateFileSystemInfos("*.*")
					.Select(fsi => new FileInfo(fsi))
					.Where(fi => fi.IsDirectory || filters.Contains(fi.Extension))
					.OrderBy(fi => !fi.IsDirectory)
					.ThenBy(fi => fi.Name, new NaturalStringComparer());

                Program.Log($"Files: {string.Join(",", fs.Select(fi => fi.Name))}");

                Files.Clear();
				// The query runs again here because fs is lazy; its earlier use only built the log
				// line.
				fs.Apply(fn => Files.Add(fn));
			}
			catch (Exception ex)
			{
                Program.Log($"Exception: {ex}");
            }
		}
	}
	#endregion
	#region Files To Process

	/// <summary>
	/// Rebuilds FilesToProcess from Settings.Files using the name in Settings.Sort and the
	/// SortReversed direction. File name and path compare naturally (so "a2" comes before "a10"),
	/// and Status compares by enum value.
	/// </summary>
	private void RefreshFilesToProcess()
	{
		FilesToProcess.Clear();
		IEnumerable<BSPFile> q = null;
		if(Settings.SortReversed)
		{
			switch(Settings.Sort)
			{
				case "FilenameDirectoryStatus":
                    q = Settings.Files.OrderByDescending(f => f.OnlyFilename, new NaturalStringComparer()).ThenByDescending(f => f.OnlyPath, new NaturalStringComparer()).ThenByDescending(f => f.Status);
					break;
				case "DirectoryFilenameStatus":
                    q = Settings.Files.OrderByDescending(f => f.OnlyPath, new NaturalStringComparer()).ThenByDescending(f => f.OnlyFilename, new NaturalStringComparer()).ThenByDescending(f => f.Status);
                    break;
				case "StatusFilenameDirectory":
                    q = Settings.Files.OrderByDescending(f => f.Status).ThenByDescending(f => f.OnlyFilename, new NaturalStringComparer()).ThenByDescending(f => f.OnlyPath, new NaturalStringComparer());
                    break;
				case "StatusDirectoryFilename":
                    q = Settings.Files.OrderByDescending(f => f.Status).ThenByDescending(f => f.OnlyPath, new NaturalStringComparer()).ThenByDescending(f => f.OnlyFilename, new NaturalStringComparer());
                    break;
			}
		}
		else
		{
            switch (Settings.Sort)
            {
                case "FilenameDirectoryStatus":
                    q = Settings.Files.OrderBy(f => f.OnlyFilename, new NaturalStringComparer()).ThenBy(f => f.OnlyPath, new NaturalStringComparer()).ThenBy(f => f.Status);
                    break;
                case "DirectoryFilenameStatus":
                    q = Settings.Files.OrderBy(f => f.OnlyPath, new NaturalStringComparer()).ThenBy(f => f.OnlyFilename, new NaturalStringComparer()).ThenBy(f => f.Status);
                    break;
                case "StatusFilenameDirectory":
                    q = Settings.Files.OrderBy(f => f.Status).ThenBy(f => f.OnlyFilename, new NaturalStringComparer()).ThenBy(f => f.OnlyPath, new NaturalStringComparer());
                    break;
                case "StatusDirectoryFilename":
                    q = Settings.Files.OrderBy(f => f.Status).ThenBy(f => f.OnlyPath, new NaturalStringComparer()).ThenBy(f => f.OnlyFilename, new NaturalStringComparer());
                    break;
            }
		}
		q.Apply(fn => FilesToProcess.Add(fn));
    }
    #endregion
    #region Tabs
    public void SwitchTabs(int i)
	{
		// Only records the tab index in Settings.
		Settings.CurrentTab = i;
	}

	#endregion
	#region File Processing

	/// <summary>
	/// Replaces Settings.Files from a chosen list file. .grp, .xml and .json files also carry the
	/// script name and timing settings and reread the script; any other extension is read as plain
	/// paths, one per line. Unlicensed loads stop adding after five files.
	/// </summary>
	private void LoadGroup(object sender, RoutedEventArgs e)
	{
		// A loaded .json, .xml or .grp list replaces the script file name and rereads the script,
		// so unsaved edits are offered for saving first.
		if (!CheckScriptModified())
			return;

		var dialog = new OpenFileDialog
		{
			Filter = "Batch Script Files (*.json,*.xml,*.grp,*.lst,*.txt)|*.json;*.xml;*.grp;*.lst;*.txt|All Files (*.*)|*.*",
			CheckFileExists = true,
			RestoreDirectory = true
		};

		var result = dialog.ShowDialog();
		if (!result.HasValue || !result.Value)
			return;

		// Lowercased so extension matching ignores case; on a case-insensitive file system, the
		// stream still opens the same file.
		var filename = dialog.FileName.ToLower();
		if (Path.GetExtension(filename) == ".grp")
		{
			using (var sr = new StreamReader(filename))
			{
				var line = sr.ReadLine();
				// Layout: a header line that must match one of two texts, then the script path,
				// MaxTime, AlarmTime, and one file per line as a five-digit status code, one
				// separator character, and the path.
				if (line != "BatchScr V2 Script File" && line != "BatchScr V2.6.5 Script File")
					return;
				line = sr.ReadLine();
				Settings.ScriptFilename = line;
				line = sr.ReadLine();
				Settings.MaxTime = Convert.ToInt32(line);
				line = sr.ReadLine();
				Settings.AlarmTime = Convert.ToInt32(line);
                Settings.Files.Clear();
                // At end of file, ReadLine returns null, which IsNullOrEmpty skips via continue,
                // and the loop test then exits.
                while (line != null)
				{
					line = sr.ReadLine();
					if (string.IsNullOrEmpty(line))
						continue;
					var type = line.Substring(0, 5);
                    var file = new BSPFile();
                    file.Filename = line.Substring(6);
					switch (type)
					{
						case "00000":
							file.Status = FileStatus.Error;
							break;
						case "00001":
                            file.Status = FileStatus.FailedToOpen;
							break;
						case "00002":
                            file.Status = FileStatus.TimeoutExpired;
							break;
						case "00003":
                            file.Status = FileStatus.Locked;
							break;
						case "00004":
                            file.Status = FileStatus.ToDo;
							break;
						case "00005":
                            file.Status = FileStatus.Done;
							break;
					}
					if (IsLicensed || Settings.Files.Count < 5)
						Settings.Files.Add(file);
                }
			}
			ReadScript();
		}
		else if (Path.GetExtension(filename) == ".xml")
		{
			var root = XDocument.Load(filename).Root;
			Settings.ScriptFilename = root.Element("Script").Value;
            Settings.MaxTime = Convert.ToInt32(root.Element("MaxTime").Value);
			Settings.AlarmTime = Convert.ToInt32(root.Element("AlarmTime").Value);
            ShowWhitespace = Convert.ToBoolean(root.Element("ShowWhitespace").Value);
            ShowEOL = Convert.ToBoolean(root.Element("ShowEOL").Value);
            Settings.WarnOfScriptDialogCommandReplacements = Convert.ToBoolean(root.Element("WarnDialogCmdReplacement").Value);
            Settings.WarnOfScriptDialogCommands = Convert.ToBoolean(root.Element("WarnDialogCommand").Value);
            Settings.WarnOfScriptMissingSave = Convert.ToBoolean(root.Element("WarnNoSave").Value);
			Settings.Files.Clear();
			foreach(var file in root.Elements("File"))
            {
                var bspfile = new BSPFile { Filename = file.Value, Status = EnumHelper.Cast<FileStatus>(Convert.ToInt32(file.Attribute("Status").Value), FileStatus.ToDo) };
                if (IsLicensed || Settings.Files.Count < 5)
					Settings.Files.Add(bspfile);
			}
			ReadScript();
		}
        else if (Path.GetExtension(filename) == ".json")
        {
			try
			{
				// Uses the original dialog path, not the lowercased one, and reads the BSPState
				// layout that SaveGroup writes.
				var state = JsonConvert.DeserializeObject<BSPState>(File.ReadAllText(dialog.FileName));
                Settings.Files.Clear();
                foreach (var file in state.Files)
					if (IsLicensed || Settings.Files.Count < 5)
						Settings.Files.Add(file);
                Settings.ScriptFilename = state.ScriptFilename;
				ShowWhitespace = state.ShowWhitespace;
				ShowEOL = state.ShowEOL;
                Settings.AlarmTime = state.AlarmTime;
                Settings.MaxTime = state.MaxTime;
                Settings.WarnOfScriptDialogCommandReplacements = state.WarnOfScriptDialogCommandReplacements;
                Settings.WarnOfScriptDialogCommands = state.WarnOfScriptDialogCommands;
                Settings.WarnOfScriptMissingSave = state.WarnOfScriptMissingSave;

                ReadScript();
            }
			catch (Exception ex)
			{
				// On failure the script is not reread, but any files already added stay in
				// Settings.Files.
				MessageBox.Show("Could not read configuration file correctly.", "BSP State File Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
        }
        else
        {
			// The reader detects the encoding from a byte order mark, and the script stays as it
			// is.
			using (var sr = new StreamReader(filename, true))
			{
                Settings.Files.Clear();
                var line = sr.ReadLine();
				while (line != null)
				{
					// Empty lines and lines beginning with '@' are not file names and are skipped.
					if (line.StartsWith("@") || string.IsNullOrEmpty(line))
						line = sr.ReadLine();
					else
					{
                        var bspfile = new BSPFile();
                        bspfile.Filename = line;
                        bspfile.Status = FileStatus.ToDo;
                        if (IsLicensed || Settings.Files.Count < 5)
							Settings.Files.Add(bspfile);
						line = sr.ReadLine();
					}
				}
			}
		}
		RefreshFilesToProcess();
    }

	/// <summary>
	/// Writes the file list and script-related settings as indented JSON in the BSPState shape that
	/// the .json branch of LoadGroup reads back.
	/// </summary>
	private void SaveGroup(object sender, RoutedEventArgs e)
	{
		var dialog = new SaveFileDialog
		{
			Filter = "BSP JSON Files (*.json)|*.json|All Files (*.*)|*.*",
			CheckPathExists = true,
			OverwritePrompt = true,
			RestoreDirectory = true
		};
		var result = dialog.ShowDialog();
		if (!result.HasValue || !result.Value)
			return;
		try
		{
            var state = new BSPState();

            state.Files = Settings.Files.ToArray();
			state.ScriptFilename = Settings.ScriptFilename;
			state.ShowWhitespace = ShowWhitespace;
			state.ShowEOL = ShowEOL;
			state.AlarmTime = Settings.AlarmTime;
			state.MaxTime = Settings.MaxTime;
			state.WarnOfScriptDialogCommandReplacements = Settings.WarnOfScriptDialogCommandReplacements;
			state.WarnOfScriptDialogCommands = Settings.WarnOfScriptDialogCommands;
			state.WarnOfScriptMissingSave = Settings.WarnOfScriptMissingSave;

            File.WriteAllText(dialog.FileName, JsonConvert.SerializeObject(state, Formatting.Indented));
        }
		catch (Exception ex)
		{
			MessageBox.Show($"Could not save the list.\r\n{ex.Message}", "BSP State File Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}

    private void Add(string filename)
    {
        if (Settings.Files.Any(f=>f.Filename == filename))
            return;
        if ((IsLicensed || Settings.Files.Count < 5))
        {
            var item = new BSPFile();
            item.Filename = Path.Combine(Settings.CurrentDirectory, filename);
            item.Status = FileStatus.ToDo;

            Settings.Files.Add(item);
        }
    }

    private void Add(object sender, RoutedEventArgs e)
	{
        // Folders in the selection are skipped; only files are added.
        foreach (FileInfo fi in DrawingsList.SelectedItems)
        {
            if (!fi.IsDirectory)
                Add(fi.FullName);
        }

        RefreshFilesToProcess();
    }

    private void AddAll(object sender, RoutedEventArgs e)
	{
		// Adds every file currently in the browse list, including files from subfolders when the
		// scan was recursive.
		Files.Where(fi => !fi.IsDirectory)
			.Apply(fi =>
			{
                Add(fi.FullName);

            });
        RefreshFilesToProcess();
    }

    private void Remove(object sender, RoutedEventArgs e)
	{
		// Copied to an array first, because removing from Settings.Files changes the selection
		// being enumerated.
		foreach (var item in FilesList.SelectedItems.OfType<BSPFile>().ToArray())
            Settings.Files.Remove(item);

		RefreshFilesToProcess();
    }

    private void RemoveAll(object sender, RoutedEventArgs e)
	{
		Settings.Files.Clear();
		RefreshFilesToProcess();
    }

    /// <summary>
    /// Resets statuses only; the order is not rebuilt.
    /// </summary>
    private void AllToDo(object sender, RoutedEventArgs e)
	{
		Settings.Files.Apply(f => f.Status = FileStatus.ToDo);
	}

	private void RemoveDone(object sender, RoutedEventArgs e)
	{
		// Removes only the Done files shown in FilesList, working from a copied array so the
		// removals don't disturb the enumeration.
		foreach (var df in FilesList.Items.OfType<BSPFile>().ToArray().Where(f => f.Status == FileStatus.Done))
            Settings.Files.Remove(df);

        RefreshFilesToProcess();
    }

    private void SetStatus(object sender, RoutedEventArgs e)
	{
		// The clicked menu item's header text is parsed to a FileStatus, ignoring case.
		var statuschange = EnumUtils.EnumHelper.TryParse<FileStatus>((e.Source as MenuItem).Header as string, true);
		// Check to see if we have a selection
		var list = FilesList.SelectedItems.OfType<BSPFile>().ToArray();
		// With no selection, the status applies to every listed file.
		if (list.Length == 0)
			list = Settings.Files.ToArray();
		foreach (var file in list)
			file.Status = statuschange;
    }
	#endregion
	#region Script Window
	private void ScriptWindow_TextChanged(object sender, FastColoredTextBoxNS.TextChangedEventArgs e)
	{
		if (!IgnoreScriptChange)
			ScriptModified = true;
	}
	
	void OnDescriptionChanged()
	{
		if (!IgnoreScriptChange)
			ScriptModified = true;
	}

    /// <summary>
    /// Clears the editor and the script name; the null name makes a later save ask for a file
    /// through SaveScriptAs.
    /// </summary>
    private void NewScript(object sender, RoutedEventArgs e)
    {
		if (!CheckScriptModified())
			return;
        IgnoreScriptChange = true;
        Description = "";
		scriptwindow.Text = "";
		Settings.ScriptFilename = null;
		// A new script counts as unsaved, so replacing it or leaving the window asks the user to
		// save it first.
		ScriptModified = true;
        IgnoreScriptChange = false;
    }

    private bool ReadScript()
    {
        // Loading is not an edit, so changes made while reading must not set ScriptModified. If
        // the read fails, the previous text and ScriptModified stay as they were, and false is
        // returned.
        IgnoreScriptChange = true;
        var read = false;
        try
        {
            // An optional ";DESCRIPTION:" first line moves into Description and is removed from
            // the editor text; SaveScript writes it back the same way.
            var text = File.ReadAllText(Settings.ScriptFilename);
            var lines = text.Split(new char[]{ '\r', '\n'});
            if (lines[0].StartsWith(";DESCRIPTION:"))
            {
                Description = lines[0].Replace(";DESCRIPTION:", "");
                // For ";DESCRIPTION:Plot\r\nZOOM E", the first line has 17 characters; skipping
                // "\r\n" gives i = 19, and the editor gets "ZOOM E". Blank lines right after the
                // header are dropped as well.
                int i = lines[0].Length;
                while (i < text.Length && (text[i] == '\r' || text[i] == '\n'))
                    i++;
                text = text.Substring(i);
            }
            else
                Description = "";
			scriptwindow.Text = text;
			ScriptModified = false;
            read = true;
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Could not read the script.\r\n{ex.Message}", "Script Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        IgnoreScriptChange = false;
        return read;
	}

    /// <summary>
    /// Returns true when the caller may replace or leave the script. Cancel returns false, and No
    /// discards the edits. Yes saves first, and returns false if ScriptModified is still set
    /// afterwards because the save failed or Save As was cancelled.
    /// </summary>
    private bool CheckScriptModified()
	{
		if (ScriptModified)
		{
			var result = MessageBox.Show("The script has been modified.\r\nWould you like to save it first?", "Script Modified", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
			if (result == MessageBoxResult.Cancel)
				return false;
			if (result == MessageBoxResult.Yes)
			{
				SaveScript(null, null);
				if (ScriptModified)
					return false;
			}
		}
		return true;
	}


	private void LoadScript(object sender, RoutedEventArgs e)
	{
		if (!CheckScriptModified())
			return;

		var dialog = new OpenFileDialog
		{
			Filter = "Script Files (*.scr)|*.scr|All Files (*.*)|*.*",
			CheckFileExists = true,
			RestoreDirectory = true
		};
		var result = dialog.ShowDialog();
		if (!result.HasValue || !result.Value)
			return;
		// The editor keeps the previous script when the chosen one can't be read, so its name
		// stays too.
		var previous = Settings.ScriptFilename;
		Settings.ScriptFilename = dialog.FileName;
		if (!ReadScript())
			Settings.ScriptFilename = previous;
	}

	/// <summary>
	/// Writes the description as a ";DESCRIPTION:" first line and then the editor text, and updates
	/// the description of a matching quick script.
	/// </summary>
	private void SaveScript(object sender, RoutedEventArgs e)
	{
		// An unnamed script goes through Save As, which sets the name and calls back here, so this
		// branch runs at most once per save.
		if (string.IsNullOrEmpty(Settings.ScriptFilename))
		{
			// Default behaviour
            SaveScriptAs(sender, e);
            return;
		}
		try
		{
            if (string.IsNullOrEmpty(Description))
			    File.WriteAllText(Settings.ScriptFilename, scriptwindow.Text);
			else
			{
                var text = ";DESCRIPTION:" + Description + "\r\n" + scriptwindow.Text;
                File.WriteAllText(Settings.ScriptFilename, text);
            }
			// Cleared only after the write succeeds, so CheckScriptModified can tell a failed save
			// from a good one.
			ScriptModified = false;
			
            var quickscript = QuickScripts.FirstOrDefault(qs => string.Compare(qs.Filename, Settings.ScriptFilename, true) == 0);
			if(quickscript != null)
			{
				quickscript.Description = Description;
				// As in Window_Loaded, an empty description shows the file name without extension.
				if (string.IsNullOrEmpty(quickscript.Description))
					quickscript.Description = Path.GetFileNameWithoutExtension(Settings.ScriptFilename);
			}
        }
		catch(Exception ex)
		{
			MessageBox.Show($"Could not save the script.\r\n{ex.Message}", "Script Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}

    private void SaveScriptAs(object sender, RoutedEventArgs e)
    {
        var dialog = new SaveFileDialog
        {
			InitialDirectory = Path.GetDirectoryName(Settings.ScriptFilename),
			FileName = Path.GetFileName(Settings.ScriptFilename),
            Filter = "Script Files (*.scr)|*.scr|All Files (*.*)|*.*",
            CheckPathExists = true,
            OverwritePrompt = true,
            RestoreDirectory = true
        };
        var result = dialog.ShowDialog();
        if (!result.HasValue || !result.Value)
            return;
        Settings.ScriptFilename = dialog.FileName;
        SaveScript(sender, e);
    }
	#endregion

	/// <summary>
	/// Capture works from a saved script file, so an unnamed script is refused before anything else
	/// is asked.
	/// </summary>
	private void Capture(object sender, RoutedEventArgs e)
	{
		// Check we have a saved script file
		if(String.IsNullOrEmpty(Settings.ScriptFilename))
			MessageBox.Show("Capture requires the script to be saved to a file.", "Batch Script Processor");
		else
		{
			if (!CheckScriptModified())
				return;
			// The window closes right after Program.StartCapture is called.
			Program.StartCapture();
			Close();
		}
	}

    /// <summary>
    /// Loads the chosen quick script unless the user keeps the current unsaved edits; if reading
    /// fails, the previous script name is restored.
    /// </summary>
    private void OnSelectedQuickScriptChanged()
    {
		if (!CheckScriptModified())
			return;
		var previous = Settings.ScriptFilename;
		Settings.ScriptFilename = SelectedQuickScript.Filename;
		if (!ReadScript())
			Settings.ScriptFilename = previous;
    }

    #region Controls Events

    #region Menu bar

	public void License(object sender, RoutedEventArgs e)
	{
		// Shows the license dialog, then sets the licensed flag and the title from its result.
		IsLicensed = Licensing.ShowLicense(hwnd);
        if (IsLicensed)
            Title = $"Batch Script Processor v{Program.Version}";
        else
			Title = $"Batch Script Processor v{Program.Version} - Trial Mode";
	}

	private void Help(object sender, RoutedEventArgs e)
	{
		new VideoViewer().ShowDialog();
    }

	#endregion

	/// <summary>
	/// Asks for a start time and, if confirmed, runs the script as a scheduled run. The chosen time
	/// is stored even when the dialog is cancelled.
	/// </summary>
	private void Schedule(object sender, RoutedEventArgs e)
	{
		var sd = new ScheduleDialog();
		sd.Owner = this;
		if (Settings.ScheduleToRunAt != null)
		{
			var time = Settings.ScheduleToRunAt.Value;
			// A past time becomes five minutes from now with the seconds removed: at 10:02:37 the
			// default is about 10:07:00.
			if (time < DateTime.Now)
			{
				sd.RunAt = DateTime.Now + TimeSpan.FromMinutes(5) - TimeSpan.FromSeconds(DateTime.Now.Second);
			}
			else
			{
				// A future time only has its seconds removed, so 14:30:45 is offered as 14:30:00.
				if (time.Second > 0)
					time -= TimeSpan.FromSeconds(time.Second);

				sd.RunAt = time;
			}
		}

		var result = sd.ShowDialog();
		Settings.ScheduleToRunAt = sd.RunAt;
		if (result.HasValue && result.Value)
		{
			// Set only for the length of the call, so RunScript can tell a scheduled run from a
			// button press.
			InScheduled = true;
			RunScript(null, null);
			InScheduled = false;
		}
	}

	private void RunScript(object sender, RoutedEventArgs e)
	{


        if (!InScheduled)
        {
            if (!Settings.Files.Any(f => f.Status == FileStatus.ToDo))
            {
                MessageBox.Show("No files to process", "Batch Script Processor");
                return;
            }
        }


        if (!InScheduled && !CheckScriptModified())
			return;

		// Lowercased so each command search below ignores case.
		var text = scriptwindow.Text.ToLower();
		if (!InScheduled && Settings.WarnOfScriptMissingSave)
		{
			// A plain substring test: any "qsave" or "saveas" text, even inside a comment, counts
			// as a save command.
			if (!text.Contains("qsave") && !text.Contains("saveas"))
				if (MessageBox.Show("The script does not contain a QSAVE or SAVEAS command.\r\n" +
					"Any changes made during the script will not be saved.\r\n" +
					"Do you wish to continue?", "Script Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
					return;

		}

		if (!InScheduled && Settings.WarnOfScriptDialogCommands)
		{
			// Scripts with these commands get a warning that they open dialogs.
			var commands = new string[] { "preferences", "options" };
			var found = new List<string>();
			foreach (var cmd in commands)
			{
				if (text.Contains(cmd))
					found.Add(cmd);
			}
			if (found.Count > 0)
			{
				var build = "The following commands will show a dialog that will stop the script:\r\n";
				foreach (var fcmd in found)
					build += $"  {fcmd}\r\n";
				build += "Do you wish to continue?";
				if (MessageBox.Show(build, "Script Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
					return;
			}
		}

        if (!InScheduled && Settings.WarnOfScriptDialogCommandReplacements)
        {
            // A command counts when the character before it is not '-': "layer" is reported,
            // "-layer" is not, and each command is listed once however often it occurs.
            var commands = new string[] { "plot", "layer" };
            var found = new List<string>();
            foreach(var cmd in commands)
			{
                int index = 0;
				while(true)
				{
					var i = text.IndexOf(cmd, index);
					if (i == -1)
						break;
					if (i == 0 || text[i-1] != '-')
						if (!found.Contains(cmd))
                    		found.Add(cmd);
					// The search continues after the match, so every occurrence is checked.
					index = i + cmd.Length;
				}
            }
            if (found.Count > 0)
            {
                var build = "There are commands present which will show a dialog which will stop the script.\r\n" +
					"These commands have equivalents which will work within a script.\r\n" +
					"Change:\r\n";
                foreach (var fcmd in found)
                    build += $"  {fcmd} to -{fcmd}\r\n";
                build += "Do you wish to continue?";
                if (MessageBox.Show(build, "Script Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return;
            }
        }
        // A run from the Run Script button starts at once; only a scheduled run waits.
        if (!InScheduled)
            Settings.ScheduleToRunAt = null;
        // Set before Close, so the flag is already true once the window has closed.
        DoRunScript = true;

        Close();
	}

    private void CloseWindow(object sender, RoutedEventArgs e) => Close();
    #endregion

    #region Misc events

	private void ExplorerTreeView_ExplorerError(object sender, ExplorerErrorEventArgs e)
	{
        Program.Log($"ExplorerTreeView_ExplorerError {e.Exception.ToString()}");
        MessageBox.Show(e.Exception.Message, "BSP File Error", MessageBoxButton.OK, MessageBoxImage.Error);
    }

	private void Favorites(object sender, RoutedEventArgs e)
	{
		// Prefers a per-user recents folder under application data, and otherwise the Links folder
		// next to the user's Favorites folder.
		var folder = System.IO.Path.GetFullPath(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CADfx", "QFP Recents"));
        if (!System.IO.Directory.Exists(folder))
		{
            folder = System.IO.Path.GetFullPath(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Favorites), "..\\Links"));
        }
        CurrentDirectory = folder;
    }

    private void DrawingsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
		// Reacts only to a single selected folder entry; double-clicking a file does nothing.
		if (DrawingsList.SelectedItems.Count != 1)
			return;
        var fi = DrawingsList.SelectedItems[0] as FileInfo;
		if(fi.IsDirectory)
		{
            // A folder entry with a ".lnk" extension is a shell shortcut, and its target becomes
            // the current directory.
            if (fi.Extension == ".lnk")
			{
				// We have a link
				try
				{
					ShellLink sl = new ShellLink(fi.FullName);
					CurrentDirectory = sl.Target;
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
			else
				CurrentDirectory = fi.FullName;
        }
    }

    /// <summary>
    /// Opens the sort menu stored in FilesList's resources; marking the event handled stops further
    /// processing of the click.
    /// </summary>
    private void FilenameHeaderMouseUp(object sender, MouseButtonEventArgs e)
    {
		((ContextMenu)FilesList.Resources["FilenameHeaderMenu"]).IsOpen = true;
		e.Handled = true;
    }

    private void FilenameHeaderMenuItemClick(object sender, RoutedEventArgs e)
    {
		// The menu item's Tag is either "Reverse", which flips the direction, or one of the four
		// sort names RefreshFilesToProcess knows.
		var tag = (sender as FrameworkElement).Tag as string;
		if(tag == "Reverse")
			Settings.SortReversed = !Settings.SortReversed;
		else
			Settings.Sort = tag;
		RefreshFilesToProcess();
    }
    #endregion

    private void ShowFilterDialog(object sender, RoutedEventArgs e)
	{
		var fd = new FilterDialog();
		fd.Owner = this;
		fd.Filter = Settings.Filter;
		fd.Recursive = Settings.Recursive;
		var result = fd.ShowDialog();
		if (result.HasValue && result.Value)
		{
			// Writes Settings directly instead of the Filter property, so one explicit
			// RefreshFiles covers both the filter and the recursion change.
			Settings.Filter = fd.Filter;
			Settings.Recursive = fd.Recursive;
			RefreshFiles();
		}
	}

	private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
	{
		// Known link targets switch tabs or open the license or video dialogs; any other URI is
		// opened by the shell.
		switch(e.Uri.ToString())
		{
			case "filestab":
				SwitchTabs(1);
				break;
			case "scripttab":
				SwitchTabs(2);
				break;
			case "settingstab":
				SwitchTabs(3);
				break;
			case "lic":
				License(null, null);
				break;
			case "videohelp":
				new VideoViewer().ShowDialog();
				break;
            default:
    			Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
	    		break;
		}
		e.Handled = true;
	}

	/// <summary>
	/// Checks for unsaved edits, then calls Program.StartStepThru and closes the window.
	/// </summary>
	void StepThru(object sender, RoutedEventArgs e)
	{
		if(!CheckScriptModified())
			return;
		Program.StartStepThru();
		Close();
	}
	#endregion

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// CallerMemberName fills in the calling property's name, so setters can call this without
	/// arguments.
	/// </summary>
	protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
	}

	protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
	{
		PropertyChanged?.Invoke(this, eventArgs);
	}
}
