/*
 * Turns the object every frame to face a target, which is the main camera when none is set. It
 * then applies the rotation the object had at Awake on top, so its authored orientation is kept.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>立体ビルボード</summary>
	public class DyBillboard : MonoBehaviour
	{
		[SerializeField] private Transform m_target = null;	// 対象とするオブジェクト(無しでカメラ)
		[SerializeField] private bool m_isValidY = false;	// Yを反映するか

		private Transform m_transform = null;
		private Quaternion m_baseRot;

		/// <summary>表示対象を設定</summary>
		public void SetTarget(Transform target) { m_target = target; }
		
		private void Awake()
		{
			// ターゲットがいない場合はメインを入れる
			if ( m_target == null ) {
				m_target = Camera.main.transform;
			}
			m_transform = this.transform;
			m_baseRot = m_transform.rotation;
		}

		private void Update()
		{
			Vector3 targetPos = m_target.position;
			if ( !m_isValidY ) {
				// The target's height is replaced with the object's own height, so the object only
				// turns around the vertical axis.
				targetPos.y = m_transform.position.y;
			}
			
			// 対象をみる
			m_transform.LookAt(targetPos);

			// 基本回転を加算
			m_transform.rotation *= m_baseRot;
		}
	}
}
