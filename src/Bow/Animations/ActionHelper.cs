/*
 * Runs a batch of AvatarAction objects on one shared timeline. Add queues actions. Run starts a
 * coroutine that starts each action once elapsed time passes its Delay. Stop cancels that
 * coroutine and every queued action, clears the list and then runs the optional stop action. The
 * timeline ends when elapsed time reaches the largest Delay + Duration among the queued actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bow.Animations
{
    public class ActionHelper
    {
        /// <summary>
        /// Coroutine Task that drives RunList; it is null until Run is called and is set back to
        /// null by Stop.
        /// </summary>
        Task _listTask;
        List<AvatarAction> _actionList = new List<AvatarAction>();///   执行列表

        AvatarAction _currentAction;
        AvatarAction _stopAction;

        public ActionHelper()
        {
        }

        public void Add(AvatarAction action)
        {
            _actionList.Add(action);
        }

        public void SetStopAction(AvatarAction action)
        {
            _stopAction = action;
        }

        public void Stop()
        {
            if (_listTask != null)
            {
                _listTask.Stop();
                _listTask = null;
            }

            foreach (AvatarAction action in _actionList)
            {
                action.Stop();
            }

            // After clearing, a later Run has nothing to play unless actions are added again.
            _actionList.Clear();

            if (_stopAction != null)
            {
                _stopAction.Run();
            }
        }

        public void Pause()
        {

        }

        public void Resume()
        {

        }

        public void Run()
        {
            _listTask = new Task(RunList(), true);            
        }

        private IEnumerator RunList()
        {
            float currentTime = 0;
            AvatarAction lastAction = null;

            // Starting at -1 lets any action, even one with zero delay and duration, set the end
            // time; with an empty list the while loop below never runs.
            float actingTime = -1;

            foreach (AvatarAction action in _actionList)
            {
                if (actingTime < (action.Duration + action.Delay))
                {
                    actingTime = action.Duration + action.Delay;
                    lastAction = action;
                }
            }

            while (currentTime < actingTime)
            {
                // Time advances before the check, and the check is strict. An action with Delay 0
                // starts on the first frame, while Delay 0.3 starts on the first frame where the
                // summed deltaTime exceeds 0.3. The IsRunning test keeps each action from starting
                // twice.
                currentTime += Time.deltaTime;

                foreach (AvatarAction action in _actionList)
                {
                    float delay = action.Delay;
                    if (delay < currentTime && !action.IsRunning)
                    {
                        action.Run();
                        lastAction = action;
                        _currentAction = action;
                    }
                }

                yield return null;
            }
        }
    }
}
