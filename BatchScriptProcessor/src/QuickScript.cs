/*
 * Holds a filename and description that raise PropertyChanged only when a value actually changes.
 * Each setter compares ordinally, returns early on equal values, and otherwise stores the value
 * and raises the event through the virtual event-args overload, which subclasses can override.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BatchScriptProcessor
{
    public class QuickScript : INotifyPropertyChanged
    {
        private string filename;
        private string description;

        public string Filename
        {
            get { return filename; }
            set
            {
                // Ordinal comparison means a case-only edit, such as "a.bat" to "A.bat", still
                // raises the event, while setting null over null does not.
                if (string.Equals(filename, value, StringComparison.Ordinal))
                {
                    return;
                }
                filename = value;
                OnPropertyChanged(nameof(Filename));
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (string.Equals(description, value, StringComparison.Ordinal))
                {
                    return;
                }
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name only when the caller omits it; the setters pass it
        /// explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // If nothing has subscribed, no event is raised.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
