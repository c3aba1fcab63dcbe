/*
 * Each frame, scales the object's x and y by a factor that grows with its distance to a target,
 * which is the main camera when none is set; z keeps its original value.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>寄ると大きさは変えないボタン用のスクリプト</summary>
	public class DyButtonSize : MonoBehaviour
	{
		[SerializeField] private Transform m_target = null;	// 対象とするオブジェクト(無しでカメラ)
		[SerializeField] private float m_baseDistance;	// 倍率変更を開始する距離
		[SerializeField] private float m_zoomRate;		// どのくらいの倍率で補正するか

		private Transform m_transform = null;
		private Vector3 m_baseScale;

		private void Awake()
		{
			if ( m_target == null ) {
				m_target = Camera.main.transform;
			}
			m_transform = this.transform;
			m_baseScale = m_transform.localScale;
		}

		private void Update()
		{
			float distance = Vector3.Distance(m_target.position, m_transform.position);
			float scale = 1.0f;

			// 距離が一定距離以上なら倍率に対応して補正
			if ( distance > m_baseDistance ) {
				// For example, with m_baseDistance 10 and m_zoomRate 0.1, a distance of 15 gives a
				// scale of 1 + 5 × 0.1 = 1.5. At or below the base distance the scale stays at 1.
				scale = 1.0f + (distance - m_baseDistance) * m_zoomRate;
			}

			// 大きさを調節
			m_transform.localScale = new Vector3(m_baseScale.x * scale, m_baseScale.y * scale, m_baseScale.z);
		}
	}
}
