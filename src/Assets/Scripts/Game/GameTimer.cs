/*
 * Counts down once per frame: while running, Update subtracts Time.deltaTime and raises
 * TimeReached when the time hits zero. It can also raise a TimerWarningEvent for each step in the
 * last WarningStart seconds.
 */
using System;
using UnityEngine;

public class GameTimer : MonoBehaviour
{
    public event EventHandler TimeReached;

    private float _timerMax = 3f;
    private float _timer;
    private bool _isRunning;

    public bool EnableWarnings;
    private int _warningStart = 3;
    private int _lastWarning;

    public float TimeLeft
    {
        get { return _timer; }
        set { _timer = value; }
    }

    public float TimerMax
    {
        get { return _timerMax; }
        // Setting the maximum also refills the remaining time, so assign TimerMax before Run to
        // start a fresh countdown.
        set
        {
            _timer = value;
            _timerMax = value;
        }
    }

    public int WarningStart
    {
        get { return _warningStart; }
        set
        {
            _lastWarning = value;
            _warningStart = value;
        }
    }

    public void Run()
    {
        _isRunning = true;
    }

    public void Stop()
    {
        // Unlike Pause, this refills the time and rewinds the warnings, so a later Run starts
        // over.
        _timer = TimerMax;
        _lastWarning = WarningStart;
        _isRunning = false;
    }

    public void Pause()
    {
        _isRunning = false;
    }

    public void Restart()
    {
        _timer = TimerMax;
        _lastWarning = WarningStart;
        _isRunning = true;
    }

    public void Update()
    {
        if (!_isRunning) return;

        _timer -= Time.deltaTime;

        if (_timer <= 0)
        {
            _isRunning = false;
            TimeReached(this, EventArgs.Empty);
        }
        else if (EnableWarnings && _timer <= _lastWarning)
        {
            // At most one warning fires per frame; with WarningStart 3 the events carry 3, 2 and 1
            // as the timer drops past each value.
            Events.Instance.Raise(new TimerWarningEvent(_lastWarning));
            _lastWarning--;
        }

        // Action runs on every running frame, including the frame that expired the timer.
        if (Action != null)
            Action();
    }

    public System.Action Action;
}
