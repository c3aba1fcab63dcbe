/*
 * Fades the shared material's alpha to zero and back once per m_spanSecond, so every renderer
 * using that material blinks together.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DyFxObjectBlink : MonoBehaviour
	{
		[SerializeField]
		private float m_spanSecond;




		private Material m_material;
		private Color m_startColor;
		private Color m_blinkColor;
		private float m_second;




		#region MonoBehaviour

		private void Awake()
		{
			var mr = GetComponent< Renderer >();
			m_material = mr.sharedMaterial;
			m_startColor = m_material.color;
			m_blinkColor = m_startColor;
			m_blinkColor.a = 0f;
			m_second = 0f;
		}




		private void Update()
		{
			if ( m_spanSecond <= 0f ) { return; }

			m_second += TimeWrapper.deltaTime;

			// Wrapping keeps percent in 0..1. With a 2 s span, 0.5 s gives percent 0.25 and alpha
			// halfway to zero.
			if ( m_second > m_spanSecond ) { m_second -= m_spanSecond; }

			float percent = m_second / m_spanSecond;
			var color =
				percent < 0.5f
				? Color.Lerp( m_startColor, m_blinkColor, percent * 2f )
				: Color.Lerp( m_blinkColor, m_startColor, ( percent - 0.5f ) * 2f );

			m_material.color = color;
		}

		#endregion
	}
}
