/*
 * Measures elapsed game time against a fixed duration. Start or Reset records Time.time, and each
 * IsOver or Check call refreshes CurrentTime. Once elapsed time exceeds CD, the timer latches as
 * finished.
 */
using UnityEngine;

/// <summary>
/// 定时器
/// </summary>
namespace Bow.Animations
{
    public class CDTimer
    {
        public CDTimer(float CD)
        {
            this.CD = CD;
        }

        public bool IsOver
        {
            get { return Check(); }
        }

        public float CurrentTime
        {
            get { return _currentTime; }
        }

        public float CDTime
        {
            get { return CD; }
            set { CD = value; }
        }

        public void Start()
        {
            // Start leaves _finished alone, so a timer that has already finished still reports
            // over after Start; Reset also clears it.
            _currentTime = 0;
            _startTime = Time.time;
        }

        public void Reset()
        {
            _currentTime = 0;
            _startTime = Time.time;
            _finished = false;
        }

        public bool Check()
        {
            if (_finished)
            {
                return true;
            }

            // CurrentTime only changes here, so it updates only when IsOver or Check is called,
            // and it stops updating once finished.
            _currentTime = Time.time - _startTime;
            if (_currentTime > CD)
            {
                _finished = true;
                return true;
            }

            return false;
        }

        float CD;
        float _currentTime;
        bool _finished;
        float _startTime;
    }
} //class end
