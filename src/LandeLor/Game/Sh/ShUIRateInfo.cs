/*
 * Moves a float from its current value toward a target at a fixed rate, driven by the caller
 * invoking Update every frame. While moving, each step lerps by the timer's elapsed fraction and
 * reports the value through the image callback. On arrival it snaps to the target, calls the end
 * callback and goes idle. Set jumps to a value immediately and fires both callbacks.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShUIRateInfo
    {
        public ShUIRateInfo(Action<float> imageUpdate, Action<float> changeEnd)
        {
            mTimer = new ShTimer();
            mAction = Action_Idle;
            mImageUpdate = imageUpdate;
            mChangeEnd = changeEnd;
            target  = 0f;
            start   = 0f;
            // Starting at -1 means a first Change or Set to 0 is not skipped by the equality
            // check.
            current = -1f;
            speed   = 1f / 0.7f;
        }

        private Action mAction;
        private ShTimer mTimer;
        private Action<float> mImageUpdate;
        private Action<float> mChangeEnd;
        public float speed { get; set; }
        public float current { get; private set; }
        public float start { get; private set; }
        public float target { get; private set; }

        public void Update()
        {
            mAction();
        }

        private void Action_Idle()
        {
        }

        private void Action_Exec()
        {
            current = Mathf.Lerp(start, target, mTimer.ElapsedRate01());
            mImageUpdate(current);

            if (mTimer.IsElapsed())
            {
                current = target;
                mChangeEnd(current);
                mAction = Action_Idle;
            }
        }

        public bool Change(float target_)
        {
            if (current == target_) { return false; }

            // Duration is the distance divided by speed; with the default speed of 1/0.7, going
            // from 0 to 1 takes 0.7 s and going from 0.5 to 1 takes 0.35 s.
            float len = Mathf.Abs((target_ - current) / speed);
            mTimer.Begin(len);
            start = current;
            target = target_;
            mAction = Action_Exec;
            return true;
        }

        public void Set(float target_)
        {
            // An equal value returns without callbacks and without stopping a Change that is in
            // progress.
            if (current == target_) { return; }
            //動作停止して、値を設定する.
            mAction = Action_Idle;
            start = target_;
            target = target_;
            current = target_;

            mImageUpdate(current);
            mChangeEnd(current);
        }
    }
}
