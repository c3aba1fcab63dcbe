// Stand-in for picoFSM's CurveScalingComponent (picoFSM library, a Unity plug-in no registry serves): scales its
// transform by a base scale times an AnimationCurve over a set time, after Begin. Compiled into Assembly-CSharp.
using UnityEngine;

namespace picoFSM
{
	/// <summary>
	/// カーブによるスケーリング: Begin(基準スケール) から m_time 秒かけて localScale = 基準 * m_curve(経過率).
	/// </summary>
	public class CurveScalingComponent : MonoBehaviour
	{
		[SerializeField]
		private AnimationCurve m_curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));

		[SerializeField]
		private float m_time = 1f;

		private float mBaseScale = 1f;
		private float mElapsed;
		private bool mPlaying;

		/// <summary>
		/// スケーリング開始.
		/// </summary>
		public void Begin(float baseScale)
		{
			mBaseScale = baseScale;
			mElapsed = 0f;
			mPlaying = true;
			Apply(0f);
		}

		/// <summary>
		/// 経過時間の取得(派生先でゲーム内時間に差し替える).
		/// </summary>
		protected virtual float GetTimeDelta()
		{
			return Time.deltaTime;
		}

		private void Update()
		{
			if (!mPlaying)
			{
				return;
			}
			mElapsed += GetTimeDelta();
			float rate = (0f < m_time) ? Mathf.Clamp01(mElapsed / m_time) : 1f;
			Apply(rate);
			if (1f <= rate)
			{
				mPlaying = false;
			}
		}

		private void Apply(float rate)
		{
			transform.localScale = Vector3.one * (mBaseScale * m_curve.Evaluate(rate));
		}
	}
}
