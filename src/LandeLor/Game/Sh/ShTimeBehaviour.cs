/*
 * Keeps a per-scene clock in static properties that any code can read: Start zeroes the counters,
 * and each Update adds the frame's delta to the running totals. The pause flag only stops the
 * NonPaused totals, while time keeps accumulating. SetPause recomputes the pause deltas at once,
 * so reads later in the same frame agree with the new flag.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	// シーンの時間と経過時間を計算します。
	// ポーズ中は、ポーズでない時間、も計算します。
    public class ShTimeBehaviour : SingletonBehaviour<ShTimeBehaviour>
    {
        public static int frame { get; private set; }
        public static float time { get; private set; }
        public static float timeNonPaused { get; private set; }
        public static float timeScaledNonPaused { get; private set; }
        public static float timeScale { get; set; }

        public static float deltaTime { get; private set; }
        public static float deltaTime_Scale { get; private set; }
        public static float deltaTime_Pause { get; private set; }
        public static float deltaTime_PauseScale { get; private set; }

        public static bool isPaused { get; private set; }
        public void SetPause( bool paused )
        {
            isPaused = paused;
        	// Without this call the pause deltas would keep their old value until the next Update.
        	UpdatePauseDeltaTime();
        }

        void Start()
        {
        	isPaused = false;
        	time = 0f;
            timeNonPaused = 0f;
            timeScaledNonPaused = 0f;
            deltaTime = 0f;
            deltaTime_Scale = 0f;
        	deltaTime_Pause = 0f;
            deltaTime_PauseScale = 0f;
        	timeScale = 1f;

        	frame = 0;
        }

        void Update()
        {
            frame += 1;
        	deltaTime = TimeWrapper.deltaTime;
            // Example: a delta of 0.02 with timeScale 0.5 gives 0.01 here and, when not paused,
            // adds 0.01 to timeScaledNonPaused. The scale is read at each Update, so a change
            // takes effect from the next frame.
            deltaTime_Scale = deltaTime * timeScale;

            UpdatePauseDeltaTime();

        	time += deltaTime;
        	timeNonPaused += deltaTime_Pause;
            timeScaledNonPaused += deltaTime_PauseScale;
        }

    	void UpdatePauseDeltaTime()
    	{
            if( isPaused )
            {
            	deltaTime_Pause = 0f;
            	deltaTime_PauseScale = 0f;
            }
            else
            {
            	deltaTime_Pause = deltaTime;
                deltaTime_PauseScale = deltaTime * timeScale;
            }
    	}
    }
}
