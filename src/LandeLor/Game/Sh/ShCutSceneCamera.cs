/*
 * Manages cut-scene cameras in a single layout or a split upper and lower layout. m_divRoot holds
 * one root per CameraDivType and m_cameraInfoTable one entry per CameraId, so enum values index
 * the arrays directly. PreProcess resets culling, receiver transforms and the single layout before
 * a cut scene; PostProcess resets culling and hides every root afterward. Cameras are posed by
 * writing to each entry's receiver transform.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShCutSceneCamera : MonoBehaviour 
	{
		public enum CameraId
		{
			Single,
			Double_Upper,
			Double_Lower,
		}

		public enum CameraDivType
		{
			Single,
			Double,
		}
		
		[System.Serializable]
		private class CameraInfo
		{
			public string 			name;
			public Transform		receiverTform;
			public Camera			camera;
		}

		[SerializeField]
		private GameObject[]	m_divRoot;
		[SerializeField]
		private CameraInfo[]	m_cameraInfoTable;

		public CameraDivType	cameraDivType { get; private set; }
		public bool				isSingleCamera { get { return cameraDivType == CameraDivType.Single; } }
		
		private System.Action<int, Transform> mTformSetter;

		private void Awake()
		{
			Activate(CameraDivType.Single);
		}

		private void ForEach(System.Action<CameraInfo> action) 
		{
			for(int i=0; i<m_cameraInfoTable.Length; ++i) {
				action(m_cameraInfoTable[i]);
			}				
		}

		public void PreProcess()
		{
			ResetCullingMask();
			ResetTransform();
			Activate(CameraDivType.Single);
		}

		public void PostProcess()
		{
			ResetCullingMask();
			Deactivate();
		}

		/// <summary>
		/// Every layer is rendered except layer 26.
		/// </summary>
		public void ResetCullingMask()
		{
			ForEach(ci => {
				ci.camera.cullingMask = -1;
				ci.camera.cullingMask &= ~(1 << 26);
			});
		}

		public void SetCullingMask(int culling)
		{
			ForEach(ci => {
				ci.camera.cullingMask = culling;
			});
		}

		public void SetCullingMask(CameraId camId, int cullingMask)
		{
			int index = (int)camId;
			m_cameraInfoTable[index].camera.cullingMask = cullingMask;
		}

		/// <summary>
		/// Reads only entry 0, the Single camera.
		/// </summary>
		public int GetCullingMask()
		{
			return m_cameraInfoTable[0].camera.cullingMask;
		}

		public void SetFOV(CameraId camId, float fovy)
		{
			int index = (int)camId;
			var camInfo = m_cameraInfoTable[index];
			camInfo.camera.fieldOfView = fovy;
		}

		public Camera GetCamera(CameraId camId)
		{
			int index = (int)camId;
			return m_cameraInfoTable[index].camera;
		}

		/// <summary>
		/// The source's world position and rotation become the receiver's local pose.
		/// </summary>
		public void SetTransform(CameraId camId, Transform tform)
		{
			int index = (int)camId;
			var ci = m_cameraInfoTable[index];
			ci.receiverTform.localPosition = tform.position;
			ci.receiverTform.localRotation = tform.rotation;
		}

		public void ResetTransform()
		{
			ForEach(ci => {
				ci.receiverTform.localPosition = Vector3.zero;
				ci.receiverTform.localRotation = Quaternion.identity;
				ci.receiverTform.localScale = Vector3.one;
			});
		}

		/// <summary>
		/// Relies on exactly two roots: activating index 0 disables index 1, and the other way
		/// round.
		/// </summary>
		public void Activate(CameraDivType cdt)
		{
			m_divRoot[(int)cdt].SetActive(true);
			m_divRoot[1 - (int)cdt].SetActive(false);
			cameraDivType = cdt;
		}

		public void Deactivate()
		{
			for(int i=0; i<m_divRoot.Length; ++i) {
				m_divRoot[i].SetActive(false);
			}
		}

		public void SetClearFlag(CameraClearFlags clearFlags)
		{
			ForEach(ci => {
				ci.camera.clearFlags = clearFlags;
			});
		}
	}	
}
