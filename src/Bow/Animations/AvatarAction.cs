/*
 * Wraps one timed movement or callback on a GameObject as a Task that does not start by itself.
 * The static constructor maps each AvatarActionType to a coroutine factory in LookupList. The
 * instance constructor builds the coroutine from that map with its Hashtable arguments, and Run or
 * Stop start or cancel the Task. Delay and Duration are only stored here, for a scheduler such as
 * ActionHelper to read. The coroutines read positions, times and flags from the Hashtable by
 * string key and call the finish delegate when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bow.Util;
using UnityEngine;

/// <summary>
/// 提供对动作序列的支持
/// </summary>
namespace Bow.Animations
{
    public class AvatarAction
    {
        /// <summary>
        /// Filled by the static constructor; an action type missing from this map makes the
        /// instance constructor throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<AvatarActionType, ActionDelegate> LookupList;

        protected float _duration;
        protected float _delay;
        protected Task _task;
        protected GameObject _owner;

        public AvatarAction(AvatarActionType actionType, Hashtable data, float duration, float delay, GameObject el,
                            OnFinishFunc func)
        {
            _duration = duration;
            _delay = delay;
            _owner = el;
            // Calling the iterator only creates it, so the Hashtable lookups and casts inside the
            // coroutine run when the Task first advances. The Task is built with false, and Run
            // later calls Start on it.
            _task = new Task(LookupList[actionType](_owner, data, func), false);
            IsRunning = false;
        }

        static AvatarAction()
        {
            Dictionary<AvatarActionType, ActionDelegate> lookup = new Dictionary<AvatarActionType, ActionDelegate>();
            lookup.Add(AvatarActionType.MoveBy, MoveBy);
            lookup.Add(AvatarActionType.ScaleAdd, ScaleBy);
            lookup.Add(AvatarActionType.Callback, Callback);
            lookup.Add(AvatarActionType.AnimatorEffect, RunAnimatorEffectProcess);
            lookup.Add(AvatarActionType.AttackMoveBy, AttackMoveBy);
            lookup.Add(AvatarActionType.CurveMoveBy, RunCurveMoveBy);
            lookup.Add(AvatarActionType.GravityMoveBy, RunGravityMoveBy);
            lookup.Add(AvatarActionType.AttackGravityBy, RunAttackGravityBy);
            lookup.Add(AvatarActionType.RunArrowMoveBy, RunArrowMoveBy);
            LookupList = lookup;
        }


        public bool IsRunning
        {
            get;
            private set;
        }

        public float Duration
        {
            get { return _duration; }
        }

        public float Delay
        {
            get { return _delay; }
        }

        public void Run()
        {
            // Once Stop has cleared _task, Run does nothing, so a stopped action cannot be started
            // again and IsRunning stays false.
            if (_task != null)
            {
                _task.Start();
                IsRunning = true;
            }
        }

        public void Stop()
        {
            if (_task != null)
            {
                _task.Stop();
                _task = null;
                IsRunning = false;
            }
        }

        public delegate void OnFinishFunc();

        public delegate IEnumerator ActionDelegate(GameObject el, Hashtable args, OnFinishFunc func);


        public static IEnumerator RunAttackGravityBy(GameObject el, Hashtable args, OnFinishFunc func)
        {
            yield return null;
        }

        public static IEnumerator RunCurveMoveBy(GameObject el, Hashtable args, OnFinishFunc func)
        {
            // startPoint and endPoint must be boxed Vector3 and duration a boxed float. A missing
            // key or a value boxed as another type throws when the coroutine first runs.
            Vector3 startPoint = (Vector3) args["startPoint"]; //子弹起点位置
            Vector3 endPoint = (Vector3) args["endPoint"]; //子弹终点位置
            float duration = (float) args["duration"];

            Vector3 initialPosition = startPoint;
            Vector3 lastPosition = initialPosition + new Vector3(-0.1f, -0.01f, 0);
            float BezierTime = 0.0f; //贝塞尔曲线函数时间
            float StartPointX = initialPosition.x; //起点坐标X
            float StartPointY = initialPosition.y; //起点坐标Y
            float CurveX = 0f; //贝塞尔曲线中点坐标x
            float CurveY = 0f; //贝塞尔曲线中点坐标y
            float EndPointX = endPoint.x; //终点坐标X
            float EndPointY = endPoint.y; //终点坐标Y
            System.Random random = new System.Random();


            // The control point is random: the ranges passed to RandomUtility.Range are divided by
            // 20, giving x between -2.5 and 5 and y between 0 and 5. These are absolute local
            // coordinates, not offsets from the start or end point.
            float ControlPointX = RandomUtility.Range(-50f, 100f) / 20f;
            float ControlPointY = RandomUtility.Range(0f, 100f) / 20f;

            float timePlus = RandomUtility.Range(-50f, 0f) / 100f;
            float totalTime = 1f + timePlus;
            while (BezierTime < duration)
            {
                BezierTime += Time.deltaTime;
                // Quadratic Bezier with t = elapsed / duration: (1-t)^2 start + 2t(1-t) control +
                // t^2 end. At t = 0.5 the point is 0.25 start + 0.5 control + 0.25 end. Time is
                // added after the loop test, so t can pass 1 on the last frame; the code after the
                // loop sets the end point exactly.
                float percent = BezierTime / duration;
                CurveX = (1 - percent) * (1 - percent) * StartPointX + 2 * percent * (1 - percent) * ControlPointX +
                         percent * percent * EndPointX;
                CurveY = (1 - percent) * (1 - percent) * StartPointY + 2 * percent * (1 - percent) * ControlPointY +
                         percent * percent * EndPointY;
                    
                    // If the object is destroyed mid-flight, the finish delegate still runs before
                    // the coroutine ends.
                    if (el == null){
                     func();
                    yield break;
                    }            

                el.gameObject.transform.localPosition = new Vector3(CurveX, CurveY, 0);
                if (args.Contains("needLookAt") && (bool) args["needLookAt"])
                {
                    // Points the object's x axis along the last step of the path. lastPosition
                    // starts slightly off the start point, so the first frame gets a nonzero
                    // direction.
                    el.gameObject.transform.right = el.gameObject.transform.localPosition - lastPosition;
                    lastPosition = el.gameObject.transform.localPosition;
                }
                yield return null;
            }
            el.gameObject.transform.localPosition = endPoint;
            func();
        }

        public static IEnumerator RunArrowMoveBy(GameObject el, Hashtable args, OnFinishFunc func)
        {
            Vector3 startPoint = (Vector3) args["startPoint"];
            Vector3 endPoint = (Vector3) args["endPoint"];
            float time = (float) args["duration"];
            Vector3 gravitySpeed = new Vector3(0, -34f, 0); //重力加速度

            CDTimer timer = new CDTimer(time);
            timer.Start();

            //计算初速度
            float initialSpeedX = (endPoint.x - startPoint.x) / time;
            // Solves end = start + v0*T + 0.5*g*T^2 for v0, so the projectile reaches endPoint
            // after T seconds. For example, start (0,0), end (10,0), T = 1 and g.y = -34 give v0 =
            // (10, 17).
            float initialSpeedY = (endPoint.y - startPoint.y - gravitySpeed.y * 0.5f * time * time) / time;
            Vector3 initialSpeed = new Vector3(initialSpeedX, initialSpeedY, 0);

            Vector3 currentPosition = startPoint;
            Vector3 currentSpeed = initialSpeed + gravitySpeed;

            el.gameObject.transform.localPosition = startPoint;

            Vector3 lastPosition = currentPosition - new Vector3(0.1f, 0, 0);
            // IsOver refreshes the timer; once it reports over, the loop exits without drawing
            // again, so the last drawn position is from just before T.
            while (!timer.IsOver)
            {
                currentSpeed += gravitySpeed*Time.deltaTime;
                // Position comes from the closed-form trajectory at the timer's elapsed time, not
                // from adding up velocity, so the path traced does not depend on frame rate.
                currentPosition = initialSpeed*timer.CurrentTime + 0.5f*gravitySpeed*timer.CurrentTime*timer.CurrentTime +
                                  startPoint;
                el.gameObject.transform.localPosition = currentPosition;
                // Faces the object along its motion by using the displacement since the last frame
                // as its x axis.
                el.gameObject.transform.right = currentPosition - lastPosition;
                lastPosition = currentPosition;


                yield return null;
            }
            func();
            yield return null;
        }

        public static IEnumerator RunGravityMoveBy(GameObject el, Hashtable args, OnFinishFunc func)
        {
            Vector3 startPoint = (Vector3) args["startPoint"];
            Vector3 endPoint = (Vector3) args["endPoint"];
            float time = (float) args["duration"];
            bool spinning = false; //是否让子弹在抛出过程中旋转

            if (args.Contains("spinning"))
            {
                spinning = (bool) args["spinning"];
            }

            // With gravity of -49, the same start, end and T as above give v0 = (10, 24.5). That
            // is a higher arc than the -34 used by RunArrowMoveBy: a peak of about 6.1 units
            // against 4.25.
            Vector3 gravitySpeed = new Vector3(0, -49, 0); //重力加速度
            float spinningSpeed = 10; //旋转速度

            CDTimer timer = new CDTimer(time);
            timer.Start();

            //计算初速度
            float initialSpeedX = (endPoint.x - startPoint.x) / time;
            float initialSpeedY = (endPoint.y - startPoint.y - gravitySpeed.y * 0.5f * time * time) / time;
            Vector3 initialSpeed = new Vector3(initialSpeedX, initialSpeedY, 0);

            Vector3 currentPosition = startPoint;
            Vector3 currentSpeed = initialSpeed + gravitySpeed;

            el.gameObject.transform.localPosition = startPoint;

            while (!timer.IsOver)
            {
                currentSpeed += gravitySpeed*Time.deltaTime;
                currentPosition = initialSpeed*timer.CurrentTime + 0.5f*gravitySpeed*timer.CurrentTime*timer.CurrentTime +
                                  startPoint;
                el.gameObject.transform.localPosition = currentPosition;
                // With spinning on, turns 10 degrees every frame, so the spin rate depends on
                // frame rate.
                if (spinning)
                {
                    el.gameObject.transform.Rotate(0, 0, spinningSpeed);
                }

                yield return null;
            }

            // Snaps to the exact end point, because the loop stops while elapsed time is still at
            // or under the duration.
            el.gameObject.transform.localPosition = endPoint;
            //还原
            bool resetRotation = false;
            // Optional resetRotation clears any spin built up during the flight; without the key,
            // the final rotation is left as it is.
            if (args.Contains("resetRotation"))
            {
                resetRotation = (bool) args["resetRotation"];
            }
            if (resetRotation)
            {
                el.gameObject.transform.localRotation = Quaternion.identity;
            }

            func();
            yield return null;
        }

        private static IEnumerator SimulateGravity(GameObject el, Hashtable args, OnFinishFunc Func)
        {
            yield return null;
        }

        private static IEnumerator RunAnimatorEffectProcess(GameObject el, Hashtable args, OnFinishFunc func)
        {
            yield return null;
        }

        public static IEnumerator ScaleBy(GameObject el, Hashtable args, OnFinishFunc func)
        {
            // Only time is read here; the whole Hashtable is passed to iTween.ScaleAdd, which
            // reads its own keys from it.
            float duration = (float) args["time"];
            iTween.ScaleAdd(el.gameObject, args);
            // Waits as long as the scale takes, so func runs when it ends; func may be null here.
            yield return new WaitForSeconds(duration);
            if (func != null)
            {
                func();
            }
        }

        public static IEnumerator MoveAdd(GameObject el, Hashtable args, OnFinishFunc func)
        {
            // Requires time (float) and position (Vector3); MoveAdd moves by position as an offset
            // over that time before func runs.
            float duration = (float) args["time"];
            Vector3 position = (Vector3) args["position"];
            iTween.MoveAdd(el.gameObject, position, duration);
            yield return new WaitForSeconds(duration);

            if (func != null)
            {
                func();
            }
        }

        public static IEnumerator AttackMoveBy(GameObject el, Hashtable args, OnFinishFunc func)
        {
            float duration = (float) args["time"];
            Vector3 hit = (Vector3) args["hitPoint"];
            Vector3 offset = (Vector3) args["offSet"];
            // The move ends offSet short of hitPoint, at hitPoint - offSet, after time seconds.
            iTween.MoveTo(el.gameObject, hit - offset, duration);
            yield return new WaitForSeconds(duration);
            if (func != null)
            {
                func();
            }
        }

        public static IEnumerator MoveBy(GameObject el, Hashtable args, OnFinishFunc func)
        {
            if (args.Contains("needLookAt") && (bool) args["needLookAt"])
            {
                // Aims the x axis from the object's world position toward the target position
                // before the move starts.
                el.gameObject.transform.right = ((Vector3) args["position"]) - el.gameObject.transform.position;
            }

            iTween.MoveTo(el.gameObject, args);
            // Waits only one frame before calling func, so func runs while the iTween move is
            // still under way.
            yield return null;
            if (func != null)
            {
                func();
            }
        }

        public static IEnumerator Callback(GameObject el, Hashtable args, OnFinishFunc func)
        {
            // func is called without a null check, so a Callback action needs a non-null finish
            // delegate.
            func();
            yield return null;
        }
    }
}
