/*
 * Shows a help video beside a topic tree read from VideoHelp.json, which sits in the executing
 * assembly's folder. If the file is absent, the tree starts empty. The constructor marks top-level
 * topics as expanded roots, preselects the second-level topic named Introduction and points
 * VideoSource at VideoHelp.mp4 in the same folder, and Window_Loaded starts playback. A 250 ms
 * timer copies the media position, in milliseconds, into SliderPosition, and the slider seeks the
 * player only while that timer is stopped, as it is while the left button is held on the slider.
 * Choosing a topic that has an Offset seeks to that time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace BatchScriptProcessor;

public partial class VideoViewer : INotifyPropertyChanged
{
    #region Settings Properties

    /// <summary>
    /// HelpData does not override Equals, so only assigning a different instance raises the event.
    /// </summary>
    public HelpData HelpFiles
    {
        get => _pHelpFiles;
        set
        {
            if (Equals(_pHelpFiles, value))
                return;
            _pHelpFiles = value;
            OnPropertyChanged();
        }
    }

    public string VideoSource
    {
        get => _pVideoSource;
        set
        {
            if (string.Equals(_pVideoSource, value, StringComparison.Ordinal))
                return;
            _pVideoSource = value;
            OnPropertyChanged();
        }
    }

    public bool Playing
    {
        get => _pPlaying;
        set
        {
            if (_pPlaying == value)
                return;
            _pPlaying = value;
            OnPropertyChanged();
        }
    }

    public bool ShowMedia
    {
        get => _pShowMedia;
        set
        {
            if (_pShowMedia == value)
                return;
            _pShowMedia = value;
            OnPropertyChanged();
        }
    }

    public string HelpText
    {
        get => _pHelpText;
        set
        {
            if (string.Equals(_pHelpText, value, StringComparison.Ordinal))
                return;
            _pHelpText = value;
            OnPropertyChanged();
        }
    }

    private HelpData _pHelpFiles;
    private string _pVideoSource;
    private bool _pPlaying;
    private bool _pShowMedia;
    private string _pHelpText;

    #endregion

    #region Constructor

    public VideoViewer()
    {
        var helpPath =
            Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "VideoHelp.json");
        // A missing file yields an empty topic list rather than null, so the code below can
        // enumerate HelpFiles.HelpFiles without a check.
        if (File.Exists(helpPath))
        {
            HelpFiles = JsonConvert.DeserializeObject<HelpData>(File.ReadAllText(helpPath));
        }
        else
        {
            HelpFiles = new HelpData { HelpFiles = [] };
        }

        // Only top-level entries get IsRoot and IsExpanded. Nested entries keep false, so a nested
        // entry with children counts as IsSubRoot.
        HelpFiles.HelpFiles.Apply(hf =>
        {
            hf.IsRoot     = true;
            hf.IsExpanded = true;
        });
        // The search covers only the children of top-level entries, not the top level itself or
        // deeper levels. The first exact ordinal match for the name wins, and if there is no match
        // nothing is preselected.
        var sel = HelpFiles.HelpFiles.SelectMany(hf => hf.SubHelp).FirstOrDefault(hf => hf.Name == "Introduction");
        if (sel != null)
        {
            sel.IsSelected = true;
        }
        // Like the JSON file, the video is resolved from the folder of the executing assembly.
        VideoSource    = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "VideoHelp.mp4");
        ShowMedia      = true;
        InitializeComponent();
        // Polls the playback position every 250 ms. It is started only in MediaOpened, once the
        // slider range is known, and stopped when the window closes.
        timer          = new DispatcherTimer();
        timer.Interval = TimeSpan.FromMilliseconds(250);
        timer.Tick    += timer_Tick;
        Closed        += (s, e) => timer.Stop();
    }

    #endregion

    #region Event Methods

    /// <summary>
    ///     Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    ///     Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    /// <param name="propertyName">
    ///     The name of the property that has been changed.
    /// </param>
    protected void OnPropertyChanged(
        [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null
    )
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    ///     Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    /// <param name="eventArgs">
    ///     The <see cref="PropertyChangedEventArgs"/> instance containing the
    ///     event data.
    /// </param>
    [System.Diagnostics.DebuggerNonUserCode]
    protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }

    #endregion

    #region Timer Methods

    private DispatcherTimer timer;

    #endregion

    #region Event Handlers

    /// <summary>
    /// Playing is kept in step with the player, so the slider mouse handlers know whether to resume
    /// after a drag.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        MediaPlayer.Play();
        Playing = true;
    }

    /// <summary>
    /// Setting Value here raises SliderPosition_ValueChanged, which ignores the change because the
    /// timer is running; otherwise every poll would seek the player to its own position.
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
        SliderPosition.Value = MediaPlayer.Position.TotalMilliseconds;
    }

    private void Play_Click(object sender, RoutedEventArgs e)
    {
        MediaPlayer.Play();
        Playing = true;
    }

    private void Pause_Click(object sender, RoutedEventArgs e)
    {
        MediaPlayer.Pause();
        Playing = false;
    }

    /// <summary>
    /// NaturalDuration is known only once the media is open, so the slider range is set and polling
    /// starts here. Value is set while the timer is still off, so ValueChanged seeks to the current
    /// position, which leaves playback where it is.
    /// </summary>
    private void MediaPlayer_MediaOpened(object sender, RoutedEventArgs e)
    {
        SliderPosition.Maximum = MediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
        SliderPosition.Value   = MediaPlayer.Position.TotalMilliseconds;
        timer.Start();
    }

    /// <summary>
    /// Stopping the timer ends polling and puts SliderPosition_ValueChanged into seek mode for the
    /// drag. Playing itself is left unchanged, so the mouse-up handler resumes only a video that
    /// was playing before.
    /// </summary>
    private void SliderPosition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        timer.Stop();
        if (Playing)
            MediaPlayer.Pause();
    }

    /// <summary>
    /// Restarting the timer ends seek mode, and polling continues from the position reached by
    /// dragging.
    /// </summary>
    private void SliderPosition_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        timer.Start();
        if (Playing)
            MediaPlayer.Play();
    }

    private void SliderPosition_ValueChanged(
        object sender,
        RoutedPropertyChangedEventArgs<double> e
    )
    {
        // timer.IsEnabled tells the two sources of change apart: while the timer runs, a change
        // came from timer_Tick and is ignored; otherwise it moves the player. For example, a value
        // of 90000 seeks to 1 minute 30 seconds.
        if (!timer.IsEnabled)
        {
            MediaPlayer.Position = TimeSpan.FromMilliseconds(SliderPosition.Value);
        }
    }

    #endregion

    #region JSON Classes

    /// <summary>
    /// Root object of VideoHelp.json; its list holds the top-level topics.
    /// </summary>
    public class HelpData : INotifyPropertyChanged
    {
        public List<HelpFile> HelpFiles
        {
            get => _pHelpFiles;
            set
            {
                if (Equals(_pHelpFiles, value))
                    return;
                _pHelpFiles = value;
                OnPropertyChanged();
            }
        }

        private List<HelpFile> _pHelpFiles;

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">
        ///     The name of the property that has been changed.
        /// </param>
        protected void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null
        )
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="eventArgs">
        ///     The <see cref="PropertyChangedEventArgs"/> instance containing the
        ///     event data.
        /// </param>
        [System.Diagnostics.DebuggerNonUserCode]
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// A single topic node. Name, Filename, Text, Offset and SubHelp are filled from the JSON,
    /// while IsRoot, IsExpanded and IsSelected are also set by the VideoViewer constructor for the
    /// tree.
    /// </summary>
    public class HelpFile : INotifyPropertyChanged
    {
        public string Name
        {
            get => _pName;
            set
            {
                if (string.Equals(_pName, value, StringComparison.Ordinal))
                    return;
                _pName = value;
                OnPropertyChanged();
            }
        }

        public string Filename
        {
            get => _pFilename;
            set
            {
                if (string.Equals(_pFilename, value, StringComparison.Ordinal))
                    return;
                _pFilename = value;
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get => _pText;
            set
            {
                if (string.Equals(_pText, value, StringComparison.Ordinal))
                    return;
                _pText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The time in the video where the topic starts. Null means selecting the topic does not
        /// seek.
        /// </summary>
        public TimeSpan? Offset
        {
            get => _pOffset;
            set
            {
                if (Nullable.Equals(_pOffset, value))
                    return;
                _pOffset = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// IsSubRoot and IsChild are computed from SubHelp, so replacing the list notifies them as
        /// well. Adding or removing items in the same list raises nothing.
        /// </summary>
        public List<HelpFile> SubHelp
        {
            get => _pSubHelp;
            set
            {
                if (Equals(_pSubHelp, value))
                    return;
                _pSubHelp = value;
                OnPropertyChanged(nameof(IsSubRoot));
                OnPropertyChanged(nameof(IsChild));
                OnPropertyChanged(nameof(SubHelp));
            }
        }

        public bool IsSelected
        {
            get => _pIsSelected;
            set
            {
                if (_pIsSelected == value)
                    return;
                _pIsSelected = value;
                OnPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get => _pIsExpanded;
            set
            {
                if (_pIsExpanded == value)
                    return;
                _pIsExpanded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// IsSubRoot depends on IsRoot, so it is notified together with it.
        /// </summary>
        public bool IsRoot
        {
            get => _pIsRoot;
            set
            {
                if (_pIsRoot == value)
                    return;
                _pIsRoot = value;
                OnPropertyChanged(nameof(IsSubRoot));
                OnPropertyChanged(nameof(IsRoot));
            }
        }

        /// <summary>
        /// True for a non-root entry that has children. IsChild is true for any entry without
        /// children, roots included, so a root with an empty SubHelp is both IsRoot and IsChild.
        /// </summary>
        public bool IsSubRoot => !IsRoot && SubHelp.Any();

        public bool IsChild => !SubHelp.Any();

        /// <summary>
        /// Starting SubHelp as an empty list means IsSubRoot and IsChild have a list to read when
        /// the JSON omits SubHelp.
        /// </summary>
        public HelpFile()
        {
            SubHelp = [];
        }

        private string _pName;
        private string _pFilename;
        private string _pText;
        private TimeSpan? _pOffset;
        private List<HelpFile> _pSubHelp;
        private bool _pIsSelected;
        private bool _pIsExpanded;
        private bool _pIsRoot;

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">
        ///     The name of the property that has been changed.
        /// </param>
        protected void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null
        )
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="eventArgs">
        ///     The <see cref="PropertyChangedEventArgs"/> instance containing the
        ///     event data.
        /// </param>
        [System.Diagnostics.DebuggerNonUserCode]
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    #endregion

    /// <summary>
    /// Only a HelpFile with an Offset moves the video; selecting a topic without one keeps the
    /// current position.
    /// </summary>
    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        if (e.NewValue is HelpFile item)
        {
            if (item.Offset.HasValue)
            {
                SetOffset(item.Offset.Value);
            }
        }
    }

    /// <summary>
    /// Sets the player position directly, and the next timer_Tick moves the slider to match.
    /// </summary>
    public void SetOffset(TimeSpan value)
    {
        MediaPlayer.Position = value;
    }
}
