/*
 * Holds one entry of the file list: a path and its processing status. It raises change
 * notifications so that bound views and the owning settings object can react. Status itself is
 * left out of JSON. It is stored through StatusText under the JSON name "Status", as the name of
 * the enum member.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using PropertyChanged;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BatchScriptProcessor;

[AddINotifyPropertyChangedInterface]
public class BSPFile : INotifyPropertyChanged

{
   public string Filename
   {
      get => field;
      // The ordinal comparison skips notifications when the path is unchanged. On a real change,
      // both derived path properties are announced too, because they have no setters of their own
      // to raise events.
      set
      {
         if (String.Equals(field, value, StringComparison.Ordinal))
            return;

         field = value;
         OnPropertyChanged(nameof(OnlyFilename));
         OnPropertyChanged(nameof(OnlyPath));
         OnPropertyChanged(nameof(Filename));
      }
   }

   [JsonIgnore]
   [PublicAPI]
   public string OnlyFilename => Path.GetFileName(Filename);

   [JsonIgnore]
   [PublicAPI]
   public string? OnlyPath => Path.GetDirectoryName(Filename);

   [JsonIgnore]
   public FileStatus Status
   {
      get => field;
      set
      {
         if (field == value)
            return;

         // ReSharper disable once RedundantCheckBeforeAssignment
         field = value;
         OnPropertyChanged(nameof(StatusText));
         OnPropertyChanged(nameof(Status));
      }
   }

   [PublicAPI]
   [JsonProperty("Status")]
   public string StatusText
   {
      get => EnumUtils.EnumHelper.GetName(Status);
      set
      {
         if (string.Equals(StatusText, value, StringComparison.Ordinal))
            return;

         // Assigning Status already raises the StatusText notification, so listeners see both
         // names.
         Status = EnumUtils.EnumHelper.Parse<FileStatus>(value);
         OnPropertyChanged(nameof(StatusText));
      }
   }

   public event PropertyChangedEventHandler? PropertyChanged;

   protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

   protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this, eventArgs);
}
