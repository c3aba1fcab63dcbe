/*
 * Copies this object's position and rotation onto m_destCamera in every Update; the field of view
 * is not copied.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>カメラアニメーションのコピー</summary>
	public class DyCameraAnimationCopy : MonoBehaviour
	{
		[SerializeField] private Transform m_destCamera = null;	// 移動先のカメラ

		private Transform m_transform = null;

		private void Awake()
		{
			m_transform = this.transform;
		}

		private void Update()
		{
			m_destCamera.position = m_transform.position;
			m_destCamera.rotation = m_transform.rotation;
		}
	}
}
