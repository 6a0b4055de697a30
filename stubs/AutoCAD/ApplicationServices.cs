// Stand-in for AutoCAD's application services (accoremgd and acmgd): the application, its drawings
// and their events. AutoCAD itself can't be had here; a host (a test, the example) drives this one
// by opening drawings, ending commands and changing system variables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["CMDNAMES"] = "",
            ["WSCURRENT"] = "Drafting & Annotation",
        };

        /// <summary>
        /// Settable so that a host can start afresh with no drawings open.
        /// </summary>
        public static DocumentCollection DocumentManager { get; set; } = new DocumentCollection();

        public static event EventHandler<SystemVariableChangedEventArgs> SystemVariableChanged;

        /// <summary>
        /// An unknown name throws, as it does in AutoCAD.
        /// </summary>
        public static object GetSystemVariable(string name) => variables[name];

        public static void SetSystemVariable(string name, object value)
        {
            variables[name] = value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name));
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// The windowed part of the application: it shows the plug-ins' WPF windows and hands on the
    /// messages that AutoCAD's window receives.
    /// </summary>
    public static class Application
    {
        public static event EventHandler<PreTranslateMessageEventArgs> PreTranslateMessage;

        public static bool? ShowModalWindow(Window window) => window.ShowDialog();

        public static void ShowModelessWindow(Window window) => window.Show();
    }

    public class PreTranslateMessageEventArgs : EventArgs
    {
        public PreTranslateMessageEventArgs(MSG message) => Message = message;

        public MSG Message { get; }

        public bool Handled { get; set; }
    }

    public class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents = new List<Document>();

        public Document MdiActiveDocument { get; set; }

        public event EventHandler<DocumentCollectionEventArgs> DocumentCreated;

        /// <summary>
        /// Opens a drawing and makes it the active one. A missing file throws; a file that is
        /// read-only or locked by another program opens read-only.
        /// </summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Drawing not found", fileName);
            var doc = new Document(this, Path.GetFullPath(fileName), forReadOnly || !CanWrite(fileName));
            documents.Add(doc);
            MdiActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }

        static bool CanWrite(string fileName)
        {
            try
            {
                using (File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal void Close(Document doc)
        {
            documents.Remove(doc);
            if (MdiActiveDocument == doc)
                MdiActiveDocument = documents.LastOrDefault();
        }

        public IEnumerator GetEnumerator() => documents.GetEnumerator();
    }

    public class Document
    {
        readonly DocumentCollection owner;

        internal Document(DocumentCollection owner, string name, bool isReadOnly)
        {
            this.owner = owner;
            Name = name;
            IsReadOnly = isReadOnly;
        }

        public string Name { get; }

        public bool IsReadOnly { get; }

        public Editor Editor { get; } = new Editor();

        /// <summary>
        /// What was sent to the command line, in order, for the host to run.
        /// </summary>
        public List<string> SentStrings { get; } = new List<string>();

        public event EventHandler<CommandEventArgs> CommandEnded;

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => SentStrings.Add(command);

        /// <summary>
        /// Called by the host when a command has finished in this drawing.
        /// </summary>
        public void RaiseCommandEnded(string globalCommandName) => CommandEnded?.Invoke(this, new CommandEventArgs(globalCommandName));

        public void CloseAndDiscard() => owner.Close(this);
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) => Document = document;

        public Document Document { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) => GlobalCommandName = globalCommandName;

        public string GlobalCommandName { get; }
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name) => Name = name;

        public string Name { get; }
    }
}
