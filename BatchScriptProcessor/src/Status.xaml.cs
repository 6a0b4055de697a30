/*
 * Drives the progress window for a batch run. For each item, DoNext resets the flags, shows a
 * one-based position and the filename, loads the limits from Program.Settings and starts a
 * one-second countdown timer. Each tick raises TimeoutVal; from TimeoutAlarm on, the window
 * flashes and InAlarm is set, and at TimeoutMax the timer stops, TimedOut is set and the cancel
 * path runs as if the button were pressed. Cancelling sends two escape characters to the
 * processing document and, once per item, schedules either BSP_DO_NEXT or BATCHSCR on the base
 * document half a second later.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BatchScriptProcessor;

public partial class Status : INotifyPropertyChanged
{
    #region Private Variables

    /// <summary>
    /// Limits Button_Click to scheduling the delayed follow-up command once per item. DoNext and
    /// Stop clear it, so repeated clicks only resend the escape characters.
    /// </summary>
    private bool              sent;
    private FlashWindowHelper flash;

    #endregion

    #region Constructor

    public Status()
    {
        InitializeComponent();
        // The timer is created here but only started by DoNext, after the limits have been loaded
        // from settings. TimeoutAlarm stays 0 until then.
        timer                = new DispatcherTimer();
        timer.Interval       = TimeSpan.FromSeconds(1);
        timer.Tick          += Timer_Tick;
        sent                 = false;
        TimeoutVal           = 0;
        TimeoutMax           = 100;
        TotalCount           = 10;
        flash                = new FlashWindowHelper(this);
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

    #region Settings Properties

    public int CurrentIndex
    {
        get => _pCurrentIndex;
        set
        {
            if (_pCurrentIndex == value)
                return;
            _pCurrentIndex = value;
            OnPropertyChanged();
        }
    }

    public int TotalCount
    {
        get => _pTotalCount;
        set
        {
            if (_pTotalCount == value)
                return;
            _pTotalCount = value;
            OnPropertyChanged();
        }
    }

    public string CurrentFilename
    {
        get => _pCurrentFilename;
        set
        {
            if (string.Equals(_pCurrentFilename, value, StringComparison.Ordinal))
                return;
            _pCurrentFilename = value;
            OnPropertyChanged();
        }
    }

    public int TimeoutMax
    {
        get => _pTimeoutMax;
        set
        {
            if (_pTimeoutMax == value)
                return;
            _pTimeoutMax = value;
            OnPropertyChanged();
        }
    }

    public int TimeoutAlarm
    {
        get => _pTimeoutAlarm;
        set
        {
            if (_pTimeoutAlarm == value)
                return;
            _pTimeoutAlarm = value;
            OnPropertyChanged();
        }
    }

    public int TimeoutVal
    {
        get => _pTimeoutVal;
        set
        {
            if (_pTimeoutVal == value)
                return;
            _pTimeoutVal = value;
            OnPropertyChanged();
        }
    }

    public bool Canceled
    {
        get => _pCanceled;
        set
        {
            if (_pCanceled == value)
                return;
            _pCanceled = value;
            OnPropertyChanged();
        }
    }

    public bool TimedOut
    {
        get => _pTimedOut;
        set
        {
            if (_pTimedOut == value)
                return;
            _pTimedOut = value;
            OnPropertyChanged();
        }
    }

    public bool InAlarm
    {
        get => _pInAlarm;
        set
        {
            if (_pInAlarm == value)
                return;
            _pInAlarm = value;
            OnPropertyChanged();
        }
    }

    private int _pCurrentIndex;
    private int _pTotalCount;
    private string _pCurrentFilename;
    private int _pTimeoutMax;
    private int _pTimeoutAlarm;
    private int _pTimeoutVal;
    private bool _pCanceled;
    private bool _pTimedOut;
    private bool _pInAlarm;

    #endregion

    #region Timer Methods

    private DispatcherTimer timer;

    #endregion

    #region Private Methods

    /// <summary>
    /// Runs once a second while the timer is enabled. With AlarmTime 45 and MaxTime 60, ticks 45 to
    /// 59 each flash the window and tick 60 cancels. The alarm check comes first, so a tick that
    /// reaches both limits still flashes.
    /// </summary>
    private void Timer_Tick(object sender, EventArgs e)
    {
        TimeoutVal++;
        if (TimeoutVal >= TimeoutAlarm)
        {
            flash.FlashApplicationWindow();
            InAlarm = true;
        }

        if (TimeoutVal >= TimeoutMax)
        {
            // TimedOut must be set before Button_Click, because the delayed callback reads it to
            // choose the command. Stopping the timer first prevents more ticks while that command
            // is pending.
            timer.Stop();
            TimedOut = true;
            Button_Click(null, null);
        }
    }

    #endregion

    #region Public Methods

    public void DoNext(BSPFile file, int index, int count)
    {
        flash.StopFlashing();
        timer.Stop();
        InAlarm      = false;
        sent         = false;
        TimedOut     = false;
        Canceled     = false;
        // The index passed in is zero-based, so index 0 with count 5 is shown as 1 of 5.
        CurrentIndex = index + 1;
        TotalCount   = count;
        CurrentFilename = file.Filename;
        TimeoutMax      = Program.Settings.MaxTime;
        TimeoutAlarm    = Program.Settings.AlarmTime;
        TimeoutVal      = 0;
        timer.Start();
    }

    /// <summary>
    /// Unlike DoNext, this leaves Canceled, TimedOut and the item fields as they are and does not
    /// restart the timer.
    /// </summary>
    public void Stop()
    {
        flash.StopFlashing();
        timer.Stop();
        InAlarm      = false;
        TimeoutMax   = Program.Settings.MaxTime;
        TimeoutAlarm = Program.Settings.AlarmTime;
        TimeoutVal   = 0;
        sent         = false;
    }

    #endregion

    #region Event Handlers

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (Program.ProcessingDocument == null)
            return;

        Canceled = true;
        // The escape characters are queued on every call, even when the follow-up has already been
        // scheduled.
        Program.ProcessingDocument.SendStringToExecute(
            "\u001B\u001B",
            true,
            false,
            false
        );
        if (sent)
            return;

        sent = true;
        // This local timer hides the countdown field. The lambda captures the local, so the timer
        // stops itself on its first tick and fires once.
        var timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromSeconds(.5);
        timer.Tick += (s, ee) =>
        {
            try
            {
                timer.Stop();
                // BSP_DO_NEXT is chosen after an automatic timeout from Timer_Tick, and BATCHSCR
                // after a user click or mouse press.
                if (TimedOut)
                    Program.BaseDocument.SendStringToExecute(
                        $"BSP_DO_NEXT ",
                        true,
                        false,
                        false
                    );
                else
                    Program.BaseDocument.SendStringToExecute(
                        $"BATCHSCR ",
                        true,
                        false,
                        false
                    );
            }
            catch (Exception)
            {
            }
        };
        timer.Start();
    }

    /// <summary>
    /// A mouse press anywhere in the window, caught in the preview phase, counts as pressing the
    /// cancel button.
    /// </summary>
    private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        Button_Click(sender, e);
    }

    #endregion
}
