/*
 * Shows a script file in a read-only FastColoredTextBox and drives AutoCAD from it, either by
 * stepping through it line by line in debug mode or by letting captured keystrokes edit it. On
 * load the mode flags are copied from Program and the file at Settings.ScriptFilename is read. In
 * debug mode comment lines are stripped; otherwise a leading description header is split off into
 * Description. In debug mode Execute sends the bookmarked line to the active document and moves
 * CurrentLine and the bookmark on, while DoKeyPress adds or removes characters in the text. Update
 * writes the text back with the header restored and then sends rerun, which Cancel sends directly.
 */
using FastColoredTextBoxNS;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BatchScriptProcessor
{
    public partial class CaptureView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bindable properties below; each setter returns early on an equal
        /// value, so PropertyChanged fires only on a real change.
        /// </summary>
        private bool _inCapture;
        private bool _inDebug;
        private BSPSettings _settings;
        private string _description;
        private int _currentLine;
        private bool _canExecute;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool InCapture
        {
            get => _inCapture;
            set
            {
                if (_inCapture == value)
                {
                    return;
                }

                _inCapture = value;
                OnPropertyChanged();
            }
        }

        public bool InDebug
        {
            get => _inDebug;
            set
            {
                if (_inDebug == value)
                {
                    return;
                }

                _inDebug = value;
                OnPropertyChanged();
            }
        }

        public BSPSettings Settings
        {
            get => _settings;
            set
            {
                if (Equals(_settings, value))
                {
                    return;
                }

                _settings = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                {
                    return;
                }

                _description = value;
                OnPropertyChanged();
            }
        }

        public int CurrentLine
        {
            get => _currentLine;
            set
            {
                if (_currentLine == value)
                {
                    return;
                }

                _currentLine = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Recomputed on load in debug mode and by Execute after every step; it is false once
        /// CurrentLine has moved past the last line.
        /// </summary>
        public bool CanExecute
        {
            get => _canExecute;
            set
            {
                if (_canExecute == value)
                {
                    return;
                }

                _canExecute = value;
                OnPropertyChanged();
            }

        }

        /// <summary>
        /// Set once in the constructor from Host.Child and used by every method that reads or
        /// changes the script text.
        /// </summary>
        private FastColoredTextBox scriptwindow;
        /// <summary>
        /// Two escape characters, which cancel any command in progress, followed by BATCHSCR and a
        /// space; Update and Cancel send it to start that command again.
        /// </summary>
        private string rerun = $"{(char)27}{(char)27}BATCHSCR ";

        public CaptureView(BSPSettings settings)
        {
            InitializeComponent();
            // Host must hold a FastColoredTextBox, since the next lines use the cast result
            // directly.
            scriptwindow = this.Host.Child as FastColoredTextBox;
            scriptwindow.ShowFoldingLines = false;
            scriptwindow.ShowLineNumbers = true;
            this.Settings = settings;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The modes are taken from Program each time the control loads, not passed in through
            // the constructor.
            this.InDebug = Program.InDebug;
            this.InCapture = Program.InCapture;

            try
            {
                var program = File.ReadAllText(this.Settings.ScriptFilename);
                string[] lines = null;
                if (this.InDebug)
                {

                    // Every line starting with ';' is dropped, including a ';DESCRIPTION:' header,
                    // so each remaining line is a command Execute can send; Description is left as
                    // it was.
                    lines = program
                        .Replace("\r", "")
                        .Split('\n')
                        .Where((l) => !l.StartsWith(";"))
                        .ToArray();
                    program = string.Join("\n", lines);
                }
                else
                {
                    // Carriage returns are already gone, so this splits on '\n' only, and even an
                    // empty file gives one empty element, so lines[0] exists. E.g.
                    // ';DESCRIPTION:Purge\nZOOM E' gives Description 'Purge' and text 'ZOOM E'.
                    lines = program.Replace("\r", "").Split(['\r', '\n']);
                    if (lines[0].StartsWith(";DESCRIPTION:"))
                    {
                        this.Description = lines[0].Replace(";DESCRIPTION:", "");
                        program = string.Join("\n", lines.Skip(1));
                    }
                    else
                    {
                        this.Description = "";
                    }
                }

                this.scriptwindow.Text = program;
                this.scriptwindow.ReadOnly = true;
                if (Program.InDebug)
                {
                    this.scriptwindow.Bookmarks.Clear();
                    // The bookmark marks the next line to run; Execute starts enabled when there
                    // is a line.
                    this.scriptwindow.Bookmarks.Add(0);
                    this.CanExecute = scriptwindow.Lines.Count > 0;
                }
            }
            catch (Exception ex)
            {
                // Ignore errors
            }
        }

        /// <summary>
        /// Mirrors keystrokes into the text: backspace removes the last character and does nothing
        /// on empty text, escape is ignored, and any other character is appended.
        /// </summary>
        public void DoKeyPress(char ch)
        {
            switch (ch)
            {
                case '\b':
                    string text = scriptwindow.Text;

                    if (!string.IsNullOrEmpty(text))
                    {
                        // Remove last character from current text
                        text = text.Substring(0, text.Length - 1);
                        // Read-only is lifted only for this assignment and restored right after,
                        // matching the state set on load.
                        scriptwindow.ReadOnly = false;
                        scriptwindow.Text = text;
                        scriptwindow.ReadOnly = true;
                    }
                    break;
                case '\u001b':
                    break;
                default:
                    scriptwindow.ReadOnly = false;
                    scriptwindow.Text = scriptwindow.Text + ch;
                    scriptwindow.ReadOnly = true;
                    break;
            }
        }

        /// <summary>
        /// Saves the edited text over the script file, putting the description header back as its
        /// first line followed by CRLF, then re-runs the command; with an empty Description the
        /// text is written as it stands.
        /// </summary>
        private void Update(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(this.Description))
                {
                    File.WriteAllText(this.Settings.ScriptFilename, scriptwindow.Text);
                }
                else
                {
                    var text = ";DESCRIPTION:" + this.Description + "\r\n" + scriptwindow.Text;
                    File.WriteAllText(this.Settings.ScriptFilename, text);
                }
            }
            catch (Exception ex)
            {
                // The edits stay here, and nothing is re-run.
                System.Windows.MessageBox.Show($"Could not save the script.\r\n{ex.Message}", "Script Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            // Runs only once the save succeeded.
            AcadApp.DocumentManager.MdiActiveDocument.SendStringToExecute(rerun, true, false, false);
        }

        private void Execute(object sender, System.Windows.RoutedEventArgs e)
        {
            // CurrentLine must be a valid index into Lines, and CanExecute turns false once it
            // passes the end; stray carriage returns are removed before sending.
            var command = scriptwindow.Lines[this.CurrentLine].Replace("\r", "");

            if (!string.IsNullOrEmpty(command))
            {
                // The trailing space ends the command input; only this call echoes the command,
                // unlike the rerun sends.
                AcadApp.DocumentManager.MdiActiveDocument.SendStringToExecute(command + " ", true, false, true);
            }

            scriptwindow.Bookmarks.Clear();
            // E.g. with three lines, running index 2 makes CurrentLine 3, so CanExecute becomes
            // false and no bookmark is placed.
            this.CurrentLine += 1;
            this.CanExecute = this.CurrentLine < scriptwindow.Lines.Count;
            if (this.CanExecute)
            {
                scriptwindow.Bookmarks.Add(this.CurrentLine);
            }
        }

        private void Cancel(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sends the same rerun string as Update but saves no edits first.
            AcadApp.DocumentManager.MdiActiveDocument.SendStringToExecute(rerun, true, false, false);
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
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
}
