/*
 * Scrolls a mesh's texture horizontally at speed units per pause-scaled second. Its alpha fades in
 * over inTime, then holds at 1, or fades out over outTime after Stop. mAction supplies each
 * frame's alpha, and Action_In hands over to Action_Idle once its timer has elapsed.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShBulletScroller : MonoBehaviour
	{
		public float speed = 1f;
		public float inTime;
		public AnimationCurve inAlphaCurve;
		public float outTime;
		public AnimationCurve outAlphaCurve;

		private ShDemoTimer mTimer = new ShDemoTimer();
		private System.Func<float> mAction;
		private Material mMaterial;

		/// <summary>
		/// Unity also calls the public Start as its Start message, which restarts the fade-in.
		/// </summary>
		void Awake()
		{
			var mr = GetComponent<MeshRenderer>();
			mMaterial = mr.material;
			Start();
		}

		void Update()
		{
			var col = mMaterial.color;
			col.a = mAction();
			mMaterial.color = col;

			// offset.x decreases by speed times delta each frame and is passed through Math.Repeat
			// with bounds -1 and 1.
			float val = speed * ShTimeBehaviour.deltaTime_PauseScale;

			var offset = mMaterial.mainTextureOffset;
			offset.x -= val;
			offset.x = Math.Repeat(offset.x, -1, 1);
			mMaterial.mainTextureOffset = offset;
		}

		private float Action_In()
		{
			float t = mTimer.ElapsedRate01();
			// t is read before the hand-off, so the last fade-in frame still evaluates the curve
			// before Idle returns 1.
			if(mTimer.IsElapsed()) {
				mAction = Action_Idle;
			}
			float alpha = inAlphaCurve.Evaluate(t);
			return alpha;
		}
		
		private float Action_Out()
		{
			float t = mTimer.ElapsedRate01();
			float alpha = outAlphaCurve.Evaluate(t);
			return alpha;
		}

		private float Action_Idle()
		{
			return 1;
		}

		public void Start()
		{			
			mAction = Action_In;
			mTimer.Begin(inTime);
		}

		public void Stop()
		{
			mAction = Action_Out;
			mTimer.Begin(outTime);
		}
	}
}
