/*
 * Makes an object bob up and down. Play starts a loop in which each cycle picks a random signed
 * amplitude of 0.1 to 0.3 and a period of 4 to 6 seconds. Every frame it adds only the change of a
 * sine wave to localPosition.y, so other movement of y is kept. Stop switches back to an empty
 * update without restoring y.
 */
using System;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShPlayerFloating : LandeLor.Core.PausableBehaviour
    {
        private System.Action mUpdate;

        private ShDemoTimer mTimer;

        private float mHeight;
        private float mPrevPosition;

        protected override void PausableAwake()
        {
            mUpdate = Update_Idle;
            mTimer = new ShDemoTimer();
        }

        protected override void PausableUpdate()
        {
            mUpdate();
        }

        private void Update_Idle()
        {
        }

        private void Update_Float()
        {
            // One full sine turn over the timer's span, e.g. at rate 0.25 with height 0.2 the
            // offset is 0.2, and at rate 0.5 it is back to 0.
            float rad = mTimer.ElapsedRate01() * UnityEngine.Mathf.PI * 2.0f;
            float next = UnityEngine.Mathf.Sin(rad) * mHeight;
            float velocity = next - mPrevPosition;
            mPrevPosition = next;

            if (mTimer.IsElapsed())
            {
                Next();
            }
            UnityEngine.Vector3 position = transform.localPosition;
            position.y += velocity;

            transform.localPosition = position;
        }

        private void Next()
        {
            mPrevPosition = 0.0f;
            float sign = RandomUtil.RandomSign();
            mHeight = UnityEngine.Random.Range(0.1f, 0.3f) * sign;
            float time = UnityEngine.Random.Range(4.0f, 6.0f);
            mTimer.Begin(time);
        }

        public void Play()
        {
            Next();
            mUpdate = Update_Float;
        }

        public void Stop()
        {
            mUpdate = Update_Idle;
        }
    }
}
