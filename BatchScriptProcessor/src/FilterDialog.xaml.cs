/*
 * Dialog that collects a filter string and a recursive flag through bindable properties, which
 * raise PropertyChanged only when their value changes. The button handler sets DialogResult to
 * true and closes the window, so a caller using ShowDialog gets true and can then read Filter and
 * Recursive. Closing the window any other way does not set the result to true.
 */
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace BatchScriptProcessor
{
    /// <summary>
    /// Interaction logic for FilterDialog.xaml
    /// </summary>
    public partial class FilterDialog : MetroWindow, INotifyPropertyChanged
    {
        private string _filter;
        private bool _recursive;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Filter
        {
            get => _filter;
            set
            {
                if (string.Equals(_filter, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _filter = value;
                OnPropertyChanged();
            }
        }

        public bool Recursive
        {
            get => _recursive;
            set
            {
                if (_recursive == value)
                {
                    return;
                }

                _recursive = value;
                OnPropertyChanged();
            }
        }

        public FilterDialog()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// CallerMemberName supplies the property name, so Filter and Recursive call this without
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
}
