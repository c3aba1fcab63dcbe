/*
 * Measures elapsed time against a target on the ShTimeBehaviour clock by storing only a start
 * time. Begin sets it, Pause shifts it forward by the paused span, and ForceElapsed moves it back
 * so the timer appears further along. Every query derives from the difference between the current
 * clock and that start.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShTimer
    {
        public ShTimer( float target ) { isPaused = false; Begin( target ); }

        public ShTimer() : this( 1f )
        {}
        
        public float targetTime { get; private set; }

        public bool isPaused { get; private set; }
        public bool isInfinity
        {
        	get
        	{
        		// A negative target is treated as endless.
        		if( targetTime < 0f ){ return true; }
        		return false;
        	}
        }

        public void Begin( float target )
        {
            targetTime = target;
            mStartTime = GetTime();
        }

        // 終了しているか。
        public bool IsElapsed()
        {
            if( isPaused == true ){ return false; }

            float current = GetElapsedTime();
            
            // フレーム丸め。誤差が量子化単位の半分以内であれば、成功と見なす。
            const float quantizationTime = 0.016f; // 1/60f的な
            // Adds half a frame (0.008) as tolerance: with a target of 1.0, an elapsed 0.993
            // becomes 1.001 and counts as done.
            current += ( quantizationTime * 0.5f );

            if( current >= targetTime ){ return true; }
            return false;
        }

        // 進行度を求めます。
        public float ElapsedRate()
        {
        	if( targetTime <= 0f ){ return 1f; }
        	return GetElapsedTime() / targetTime;
        }

        public float ElapsedRate01()
        {
            return Mathf.Clamp01( GetElapsedTime() / targetTime );
        }

        // 経過時間を求めます。
        public float GetElapsedTime()
        {
            var time = GetTime();
            return time - mStartTime;
        }

        // 目標達成までの残り時間を求めます。
        public float GetRemainingTime()
        {
            var time = targetTime - GetElapsedTime();
            // Example: a target of 2 and an elapsed 2.5 give -0.5, which is clamped to 0.
            time = Mathf.Clamp( time , 0f , targetTime );
            return time;
        }

        public void Pause( bool paused )
        {
        	isPaused = paused;

            if( paused == true ){ mPauseStartTime = GetTime(); }
            else
            {
                // 停止中の時間を足して、開始時間を生やしていく。
                float pauseTime = ( GetTime() - mPauseStartTime );
                // Shifting the start by the paused span, e.g. 3 s, keeps that span out of the
                // elapsed time.
                mStartTime += pauseTime;
            }
        }

        virtual protected float GetTime()
        {
            // Uses ShTimeBehaviour.time, which keeps running during a scene pause, so this timer
            // only stops through its own Pause.
            return ShTimeBehaviour.time;
        }

        public void ForceElapsed( float remainingTime = 0f )
        {
        	if( remainingTime < 0f){ remainingTime = 0f; }

        	float currentTime = ( targetTime - remainingTime );
        	// Example: a target of 1 and a remaining 0.3 place the start 0.7 s in the past.
        	mStartTime = GetTime() - currentTime;
        }

        private float mStartTime;
        private float mPauseStartTime;
    }
}
