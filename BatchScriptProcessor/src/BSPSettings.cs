/*
 * Keeps the application's persisted settings and file list, and writes them back to a JSON file
 * whenever anything changes. Instances come from Load or Create, and both call SetupHandlers with
 * the target path. After that, property changes, collection changes and changes on any listed file
 * each trigger a full rewrite through Save. Setters compare before assigning, so an equal value
 * causes neither a notification nor a disk write.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using PropertyChanged;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BatchScriptProcessor;

[AddINotifyPropertyChangedInterface]
public class BSPSettings : INotifyPropertyChanged

{
   /// <summary>
   /// The setter is private and is not called in this class, so the handlers wired in SetupHandlers
   /// stay on the live collection instance. Equals on the collection compares references.
   /// </summary>
   public ObservableCollection<BSPFile> Files
   {
      get => field;
      private set
      {
         if (Equals(field, value))
            return;

         field = value;
         OnPropertyChanged(nameof(Files));
      }
   } = [];

   public string? ScriptFilename
   {
      get => field;
      set
      {
         if (string.Equals(field, value, StringComparison.Ordinal))
            return;

         field = value;
         OnPropertyChanged(nameof(ScriptFilename));
      }
   }

   public bool ShowWhitespace
   {
      get => field;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(ShowWhitespace));
      }
   } = true;

   public bool ShowEOL
   {
      get => field;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(ShowEOL));
      }
   } = true;

   /// <summary>
   /// Defaults such as 40 here and 60 for MaxTime apply on Create. They also apply to any key
   /// missing from a loaded JSON file, because deserialization starts from a new instance that has
   /// these initializers.
   /// </summary>
   public int AlarmTime
   {
      get;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(AlarmTime));
      }
   } = 40;

   public int MaxTime
   {
      get => field;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(MaxTime));
      }
   } = 60;

   public bool WarnOfScriptMissingSave
   {
      get; 
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(WarnOfScriptMissingSave));
      }
   } = true;

   public bool WarnOfScriptDialogCommands
   {
      get;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(WarnOfScriptDialogCommands));
      }
   } = true;

   public bool WarnOfScriptDialogCommandReplacements
   {
      get; 
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(WarnOfScriptDialogCommandReplacements));
      }
   } = true;

   [PublicAPI]
   public int CurrentTab
   {
      get => field;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(CurrentTab));
      }
   }

   [PublicAPI]
   public Rect Location
   {
      get => field;
      set
      {
         if (Rect.Equals(field, value))
            return;

         field = value;
         OnPropertyChanged(nameof(Location));
      }
   }

   [PublicAPI]
   public string? CurrentDirectory
   {
      get => field;
      set
      {
         if (string.Equals(field, value, StringComparison.Ordinal))
            return;

         field = value;
         OnPropertyChanged(nameof(CurrentDirectory));
      }
   }

   [PublicAPI]
   public string? Filter
   {
      get => field;
      set
      {
         if (string.Equals(field, value, StringComparison.Ordinal))
            return;

         field = value;
         OnPropertyChanged(nameof(Filter));
      }
   }

   [PublicAPI]
   public bool Recursive
   {
      get => field;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(Recursive));
      }
   }

   [PublicAPI]
   public string? Sort
   {
      get => field;
      set
      {
         if (string.Equals(field, value, StringComparison.Ordinal))
            return;

         field = value;
         OnPropertyChanged(nameof(Sort));
      }
   }

   [PublicAPI]
   public bool SortReversed
   {
      get => field;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(SortReversed));
      }
   }

   [PublicAPI]
   public bool ProcessReadOnlyOrLockedFiles
   {
      get => field;
      set
      {
         if (field == value)
            return;

         field = value;
         OnPropertyChanged(nameof(ProcessReadOnlyOrLockedFiles));
      }
   }

   [PublicAPI]
   public DateTime? ScheduleToRunAt
   {
      get => field;
      set
      {
         // Nullable.Equals treats two nulls as equal, so clearing an already empty schedule raises
         // nothing.
         if (Nullable.Equals(field, value))
            return;

         field = value;
         OnPropertyChanged(nameof(ScheduleToRunAt));
      }
   }
   /// <summary>
   /// Wires autosave. Each lambda captures the filename, so every later change is written to the
   /// same path that was given to Load or Create. Calling this more than once on an instance
   /// attaches the handlers again, and each change is then saved more than once.
   /// </summary>
   private void SetupHandlers(string filename)
   {
      PropertyChanged += (s, e) => Save(filename);

      Files.CollectionChanged += (s, e) =>
                                 {
                                    // NewItems is null for events such as Remove or Reset, which
                                    // add no items but still fall through to the save below.
                                    if(e.NewItems is not null)
                                       foreach (var t in e.NewItems.OfType<INotifyPropertyChanged>())
                                          t.PropertyChanged += (s2, e2) => Save(filename);

                                    Save(filename);
                                 };
      // Items already present, such as those filled in by deserialization before this call, get
      // their handler here. They raised no CollectionChanged after the wiring.
      foreach (var n in Files.OfType<INotifyPropertyChanged>())
         n.PropertyChanged += (s2, e2) => Save(filename);
   }

   public static BSPSettings Load(string filename)
   {
      // Handlers are attached only after deserialization, so filling the object from disk does not
      // trigger saves back to the same file.
      BSPSettings result = JsonConvert.DeserializeObject<BSPSettings>(File.ReadAllText(filename))!;
      result.SetupHandlers(filename);
      return result;
   }

   public static BSPSettings Create(string filename)
   {
      // A fresh instance keeps its defaults and is not written until its first change.
      BSPSettings result = new();
      result.SetupHandlers(filename);
      return result;
   }
   /// <summary>
   /// Serializes the whole object as indented JSON and overwrites the file in one call. Each file's
   /// status is included through StatusText.
   /// </summary>
   public void Save(string filename) => File.WriteAllText(filename, JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented));

   public event PropertyChangedEventHandler? PropertyChanged;

   protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

   protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this, eventArgs);
}
