/*
 * Fades a material's color from fromColor to toColor over fadeTime seconds, restarting each time
 * the component is enabled. Subclasses can override deltaTime to speed up, slow or pause the fade.
 */
using UnityEngine;

namespace LandeLor.Game
{
	/// <summary>
	/// レンダラのマテリアルの色を、開始色から終了色へ時間をかけて変える.
	/// </summary>
	public class ColorFadingComponent : MonoBehaviour
	{
		/// <summary>開始色.</summary>
		public Color fromColor = Color.white;

		/// <summary>終了色.</summary>
		public Color toColor = Color.white;

		/// <summary>変化にかける時間(秒).</summary>
		public float fadeTime = 1f;

		/// <summary>変化させるマテリアル.</summary>
		public Material material;

		private float m_time;

		/// <summary>経過時間(継承先で時間の流れを変える).</summary>
		public virtual float deltaTime
		{
			get { return Time.deltaTime; }
		}

		protected virtual void Awake()
		{
			Renderer target = GetComponent<Renderer>();
			if (material == null && target != null)
			{
				// Renderer.material gives this renderer its own material instance, so the fade
				// does not change other objects sharing the asset.
				material = target.material;
			}
		}

		protected virtual void OnEnable()
		{
			// The timer resets and the start color is applied on every enable.
			m_time = 0f;
			if (material != null)
			{
				material.color = fromColor;
			}
		}

		protected virtual void Update()
		{
			if (material == null)
			{
				return;
			}
			m_time += deltaTime;
			// With fadeTime 2 and 0.5 seconds elapsed, rate is 0.25. A zero or negative fadeTime
			// jumps straight to toColor instead of dividing by zero.
			float rate = (0f < fadeTime) ? Mathf.Clamp01(m_time / fadeTime) : 1f;
			material.color = Color.Lerp(fromColor, toColor, rate);
		}
	}
}
