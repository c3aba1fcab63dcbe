/*
 * Mirrors another camera: in LateUpdate, after Update scripts have run, the source's position,
 * rotation and field of view are copied onto the Camera on this object. m_srcCamera must be
 * assigned before Awake.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>カメラをコピーする</summary>
	public class DyCameraCopy : MonoBehaviour
	{
		[SerializeField] private Camera m_srcCamera = null;	// カメラ
		private Camera m_camera = null;				// カメラ
		private Transform m_transform = null;		// 自身
		private Transform m_srcTransform = null;	// コピー元

		private void Awake()
		{
			m_transform = this.transform;
			m_srcTransform = m_srcCamera.transform;
			m_camera = GetComponent<Camera>();
		}

		/// <summary>更新順番を一番最後へ</summary>
		private void LateUpdate()
		{
			m_transform.position = m_srcTransform.position;
			m_transform.rotation = m_srcTransform.rotation;
			m_camera.fieldOfView = m_srcCamera.fieldOfView;
		}
	}
}
