/*
 * Plays a door animation in front of a given camera, driven by a per-frame delegate that serves as
 * a state machine. Init parents this object under the camera, freezes the clip at its first frame,
 * and selects a state that keeps a scene camera filter off each frame. Open and Close activate the
 * camera object and select states that start the clip forwards or backwards, then wait on its
 * normalized time before returning to idle.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// 決戦用のプリンセスドア
	/// </summary>
	public class DyPrincessDoor : MonoBehaviour {
		private const float CAMERA_FOV = 54.43f;
		private const float FADE_TIME = 1.0f;

		[SerializeField]
		private Animator m_animator = null;
		[SerializeField]
		private Material m_material = null;

		private Camera m_camera = null;
		private Action m_update = null;

		private float m_colorWeight = 0.0f;
		private Color m_closeColor = Color.white;
		private Color m_openColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		private void Awake() {
			m_update = Update_Idle;
		}

		private void SetActive(bool active) {
			m_camera.gameObject.SetActive(active);
		}

		public void Init(Camera camera) {
			m_camera = camera;
			transform.SetParent(m_camera.transform, false);
			// Fixed field of view set on the supplied camera.
			m_camera.fieldOfView = CAMERA_FOV;
			m_camera.depth = 0.0f;

			m_animator.Play("Take 001", 0, 0.0f);
			m_animator.SetFloat("speed", 0.0f);
			m_material.color = Color.white;
			m_update = Update_PreOpen;
		}

		public void Finish() {
			SetActive(false);
			Destroy(gameObject);
			m_camera.depth = 0.0f;
		}

		public void Open() {
			SetActive(true);
			m_update = Update_Open;
		}

		public bool IsMove {
			// Delegate comparison checks target and method, so this stays true after Init until an
			// Open finishes.
			get { return m_update != Update_Idle; }
		}

		public void Close() {
			SetActive(true);
			m_update = Update_Close;
		}

		private void Update() {
			m_update();
		}

		/// <summary>
		/// 何もしない
		/// </summary>
		private void Update_Idle() {

		}

		private void Update_PreOpen() {
			DyScene.Instance.SchoolManager.CameraFilter.SetActive(false);
		}

		private void Update_Open() {
			// Depth 2 raises the camera's draw order while the door moves. Update_WaitOpen
			// restores 0.
			m_camera.depth = 2.0f;
			DyScene.Instance.SchoolManager.CameraFilter.SetActive(true);
			m_animator.Play("Take 001", 0, 0.0f);
			m_animator.SetFloat("speed", 1.0f);
			m_update = Update_WaitOpen;
		}

		private void Update_WaitOpen() {
			float normTime = m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			if (normTime >= 1.0f) {
				m_animator.SetFloat("speed", 0.0f);
				SetActive(false);
				m_update = Update_Idle;
				m_camera.depth = 0.0f;
			}
		}

		private void Update_Close() {
			m_camera.depth = 2.0f;
			// Starts at the end (time 1) with speed -1 so the clip runs backwards.
			// Update_WaitClose waits for time 0.
			m_animator.Play("Take 001", 0, 1.0f);
			m_animator.SetFloat("speed", -1.0f);
			m_update = Update_WaitClose;
		}

		private void Update_WaitClose() {
			float normTime = m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			if (normTime <= 0.0f) {
				m_animator.SetFloat("speed", 0.0f);
				m_update = Update_Idle;
			}
		}
	}
}
