/*
 * Fades the alpha of this object's Renderer material. Play applies the start alpha and arms the
 * fade, and each Update adds deltaTime (which a subclass may override) and writes the interpolated
 * alpha until the rate reaches 1.
 */
using UnityEngine;

namespace LandeLor.Core
{
	/// <summary>
	/// マテリアルの α を時間で変化させる(Play で startAlpha から endAlpha へ fadeTime 秒で).
	/// 経過時間は deltaTime で決まるので、派生クラスで差し替えられる.
	/// </summary>
	public class AlphaFadingComponent : MonoBehaviour
	{
		[SerializeField]
		float m_fadeTime = 1f;

		[SerializeField]
		float m_startAlpha = 0f;

		[SerializeField]
		float m_endAlpha = 1f;

		float mTime;

		/// <summary>α を変えるマテリアル.</summary>
		public Material material { get; protected set; }

		/// <summary>フェード中か.</summary>
		public bool isPlaying { get; private set; }

		/// <summary>1フレームの経過時間.</summary>
		public virtual float deltaTime
		{
			get { return Time.deltaTime; }
		}

		protected virtual void Awake()
		{
			Renderer r = GetComponent<Renderer>();
			if (null != r)
			{
				material = r.material;
			}
		}

		protected virtual void Update()
		{
			if (!isPlaying)
			{
				return;
			}
			mTime += deltaTime;
			// A fade time of zero or less jumps to the end alpha on the first Update; otherwise
			// 0.5 s into a 1 s fade from 0 to 1 gives alpha 0.5.
			float rate = (m_fadeTime <= 0f) ? 1f : Mathf.Clamp01(mTime / m_fadeTime);
			ApplyAlpha(Mathf.Lerp(m_startAlpha, m_endAlpha, rate));
			if (rate >= 1f)
			{
				isPlaying = false;
			}
		}

		/// <summary>フェードを始める.</summary>
		public void Play()
		{
			mTime = 0f;
			isPlaying = true;
			ApplyAlpha(m_startAlpha);
		}

		void ApplyAlpha(float alpha)
		{
			if (null == material)
			{
				return;
			}
			Color c = material.color;
			c.a = alpha;
			material.color = c;
		}
	}
}
