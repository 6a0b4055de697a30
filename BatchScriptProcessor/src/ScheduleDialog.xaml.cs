/*
 * Holds an optional run time in RunAt and raises PropertyChanged on each real change of it, so
 * that a binding can follow it; its button accepts the dialog by setting DialogResult to true.
 */
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BatchScriptProcessor
{
    /// <summary>
    /// Interaction logic for ScheduleDialog.xaml
    /// </summary>
    public partial class ScheduleDialog : MetroWindow, INotifyPropertyChanged
    {
        private DateTime? _runAt;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime? RunAt
        {
            get => _runAt;
            set
            {
                // Setting the same value again, two nulls included, raises no event.
                if (Nullable.Equals(_runAt, value))
                {
                    return;
                }

                _runAt = value;
                OnPropertyChanged();
            }
        }

        public ScheduleDialog()
        {
            InitializeComponent();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// CallerMemberName fills in the caller's name, so RunAt's setter reports RunAt.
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
