/*
 * Plays camera animation authored in Maya by copying the world position and rotation of a node in
 * an animated hierarchy onto a camera each LateUpdate. Setup or SetupCamera must run first: they
 * find the Animator and the node that is followed. Then either PlayCurrent replays the Animator's
 * current state once with progress callbacks, or Play walks the play list, counting completed
 * cycles of each state. Change queues a jump that waits for the current cycle to finish.
 * m_playIndex picks the mode: -1 means single-state playback and 0 or more means the play list is
 * running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// Mayaで作ったカメラアニメーションの再生.
	/// カメラデータ(Animator付きの階層)の "camera" ノードの動きをカメラの制御ノードに写す.
	/// 再生リスト(ステート名と繰り返し回数)を順に再生することもできる.
	/// </summary>
	public class MayaCameraAnimationController : MonoBehaviour
	{
		/// <summary>カメラデータ内のカメラノード名.</summary>
		private const string CAMERA_NODE_NAME = "camera";

		/// <summary>再生リストの要素.</summary>
		private class PlayData
		{
			public string stateName;	// ステート名
			public int loopCount;		// 繰り返し回数(-1:無限)
		}

		private Camera m_camera;
		private Transform m_cameraTformTarget;
		private Transform m_cameraData;
		private Transform m_cameraNode;
		private Animator m_animator;
		/// <summary>
		/// Kept so every play reapplies it, because the Animator's speed is set again on each
		/// start.
		/// </summary>
		private float m_speed = 1f;

		private readonly List<PlayData> m_playList = new List<PlayData>();
		/// <summary>
		/// Index of the play-list entry now playing; -1 when the play list is not in use.
		/// </summary>
		private int m_playIndex = -1;
		private int m_playedLoop;
		/// <summary>
		/// Cycle count at the last manual restart of a non-looping state, added to the state's own
		/// cycle count so m_playedLoop keeps rising across restarts.
		/// </summary>
		private int m_loopBase;
		/// <summary>
		/// Pending target for Change; -1 means no change is queued.
		/// </summary>
		private int m_changeIndex = -1;
		private Action<int, int> m_onChanged;

		private Action<float, float> m_onPlaying;
		private Action m_onPlayed;

		/// <summary>再生中かどうか.</summary>
		public bool isPlaying { get; private set; }

		/// <summary>現在のアニメーションの再生時間(秒).</summary>
		public float currentPlayedTime { get; private set; }

		/// <summary>現在のアニメーションの長さ(秒).</summary>
		public float currentLength { get; private set; }

		/// <summary>再生リストの最後まで再生した時に呼ばれる.</summary>
		public Action onAnimEnd { get; set; }

		/// <summary>
		/// カメラとカメラデータの設定(カットシーン用).
		/// </summary>
		/// <param name="_camera">カメラ</param>
		/// <param name="_cameraTformTarget">動かすカメラのノード</param>
		/// <param name="_cameraData">カメラデータ(Animator付き)</param>
		public void Setup(Camera _camera, Transform _cameraTformTarget, Transform _cameraData)
		{
			m_camera = _camera;
			m_cameraTformTarget = _cameraTformTarget;
			m_cameraData = _cameraData;
			m_animator = (_cameraData != null) ? _cameraData.GetComponentInChildren<Animator>(true) : null;
			// Depth-first search that checks the root first, so the first match in child order
			// wins; with no match, the Animator's own transform is followed.
			m_cameraNode = FindNode(_cameraData, CAMERA_NODE_NAME);
			if (m_cameraNode == null && m_animator != null)
			{
				m_cameraNode = m_animator.transform;
			}
			isPlaying = false;
		}

		/// <summary>
		/// カメラの設定(このオブジェクトのAnimatorでカメラデータを動かす. 背景用).
		/// </summary>
		/// <param name="_camera">カメラ</param>
		/// <param name="_cameraTformTarget">動かすカメラのノード</param>
		public void SetupCamera(Camera _camera, Transform _cameraTformTarget)
		{
			Setup(_camera, _cameraTformTarget, transform);
		}

		/// <summary>再生速度の設定.</summary>
		public void SetSpeed(float _speed)
		{
			m_speed = _speed;
			if (m_animator != null)
			{
				m_animator.speed = _speed;
			}
		}

		/// <summary>再生リストを空にする.</summary>
		public void ClearPlayList()
		{
			m_playList.Clear();
			m_playIndex = -1;
			m_changeIndex = -1;
		}

		/// <summary>
		/// 再生リストに追加する.
		/// </summary>
		/// <param name="_stateName">ステート名</param>
		/// <param name="_loopCount">繰り返し回数(-1:切り替えるまで繰り返す)</param>
		public void AddPlayList(string _stateName, int _loopCount)
		{
			m_playList.Add(new PlayData { stateName = _stateName, loopCount = _loopCount });
		}

		/// <summary>
		/// 再生リストの指定番号から再生する.
		/// </summary>
		public void Play(int index = 0)
		{
			// Clearing these makes LateUpdate take the play-list path only.
			m_onPlaying = null;
			m_onPlayed = null;
			m_changeIndex = -1;
			StartPlayList(index);
		}

		/// <summary>
		/// 再生リストの指定番号に切り替える. 繰り返し中のアニメーションが一周した所で切り替わる.
		/// </summary>
		/// <param name="_index">再生リストの番号</param>
		/// <param name="_onChanged">切り替わった時に(前の番号, 新しい番号)で呼ばれる</param>
		public void Change(int _index, Action<int, int> _onChanged)
		{
			m_changeIndex = _index;
			m_onChanged = _onChanged;
		}

		/// <summary>
		/// カメラデータの現在のアニメーションを最初から再生する.
		/// </summary>
		/// <param name="_onPlaying">再生中に毎フレーム(再生時間, 長さ)で呼ばれる</param>
		/// <param name="_onPlayed">再生終了時に呼ばれる</param>
		/// <param name="_startTime">開始時間(秒)</param>
		public void PlayCurrent(Action<float, float> _onPlaying, Action _onPlayed, float _startTime = 0f)
		{
			m_onPlaying = _onPlaying;
			m_onPlayed = _onPlayed;
			m_playIndex = -1;
			m_changeIndex = -1;
			if (m_cameraData != null)
			{
				// The data may be inactive, and an inactive Animator does not advance.
				m_cameraData.gameObject.SetActive(true);
			}
			// With nothing to animate, completion is reported at once so callers waiting on
			// _onPlayed are not left hanging.
			if (m_animator == null)
			{
				isPlaying = false;
				if (m_onPlayed != null)
				{
					m_onPlayed();
				}
				return;
			}
			m_animator.speed = m_speed;
			AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
			float length = info.length;
			// The start time is turned into normalized time; e.g. 1.5 s into a 3 s state plays
			// from 0.5.
			m_animator.Play(info.shortNameHash, 0, (0f < length) ? _startTime / length : 0f);
			// A zero-length update makes the state info and the camera node reflect the new state
			// in this same call.
			m_animator.Update(0f);
			isPlaying = true;
			UpdateTime();
		}

		private void StartPlayList(int _index)
		{
			if (m_animator == null || _index < 0 || m_playList.Count <= _index)
			{
				isPlaying = false;
				return;
			}
			m_playIndex = _index;
			m_playedLoop = 0;
			// A fresh entry counts its cycles from zero.
			m_loopBase = 0;
			m_animator.speed = m_speed;
			m_animator.Play(m_playList[_index].stateName, 0, 0f);
			m_animator.Update(0f);
			isPlaying = true;
			UpdateTime();
		}

		private void UpdateTime()
		{
			AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
			currentLength = info.length;
			float loops = Mathf.Floor(info.normalizedTime);
			// For a looping state only the fraction within the current cycle counts, e.g.
			// normalizedTime 2.25 of a 4 s state gives 1 s; a non-looping one stops at its length.
			float rate = info.loop ? info.normalizedTime - loops : Mathf.Min(info.normalizedTime, 1f);
			currentPlayedTime = rate * info.length;
		}

		/// <summary>
		/// Runs after the Animator has evaluated this frame, so the camera gets this frame's pose.
		/// </summary>
		private void LateUpdate()
		{
			if (!isPlaying || m_animator == null)
			{
				return;
			}

			UpdateTime();
			ApplyCamera();

			AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
			if (0 <= m_playIndex)
			{
				UpdatePlayList(info);
				return;
			}

			if (m_onPlaying != null)
			{
				m_onPlaying(currentPlayedTime, currentLength);
			}
			// This ends after the first cycle even for a looping state.
			if (1f <= info.normalizedTime)
			{
				isPlaying = false;
				if (m_onPlayed != null)
				{
					m_onPlayed();
				}
			}
		}

		private void UpdatePlayList(AnimatorStateInfo info)
		{
			// Acts only on the frame a new cycle completes: after a restart at m_loopBase 2,
			// normalizedTime 0.x gives 2 (no change), and 1.0 gives 3.
			int loop = (int)Mathf.Floor(info.normalizedTime) + m_loopBase;
			if (loop <= m_playedLoop)
			{
				return;
			}
			m_playedLoop = loop;

			// 一周した所で切り替え.
			if (0 <= m_changeIndex)
			{
				int prev = m_playIndex;
				int next = m_changeIndex;
				m_changeIndex = -1;
				StartPlayList(next);
				if (m_onChanged != null)
				{
					m_onChanged(prev, next);
				}
				return;
			}

			PlayData data = m_playList[m_playIndex];
			// With loopCount 3, cycles 1 and 2 continue, and reaching 3 moves on.
			if (data.loopCount < 0 || m_playedLoop < data.loopCount)
			{
				// A looping state wraps by itself; a non-looping one must be restarted, and
				// m_loopBase carries the count over.
				if (!info.loop)
				{
					m_animator.Play(data.stateName, 0, 0f);
					m_loopBase = m_playedLoop;
				}
				return;
			}

			if (m_playIndex + 1 < m_playList.Count)
			{
				StartPlayList(m_playIndex + 1);
				return;
			}

			isPlaying = false;
			if (onAnimEnd != null)
			{
				onAnimEnd();
			}
		}

		/// <summary>カメラノードの位置・回転をカメラに写す.</summary>
		private void ApplyCamera()
		{
			if (m_cameraNode == null)
			{
				return;
			}
			// An explicit control node takes precedence over the camera's own transform.
			Transform target = (m_cameraTformTarget != null) ? m_cameraTformTarget : ((m_camera != null) ? m_camera.transform : null);
			if (target == null)
			{
				return;
			}
			target.position = m_cameraNode.position;
			target.rotation = m_cameraNode.rotation;
		}

		private static Transform FindNode(Transform _root, string _name)
		{
			if (_root == null)
			{
				return null;
			}
			if (_root.name == _name)
			{
				return _root;
			}
			for (int i = 0; i < _root.childCount; ++i)
			{
				Transform found = FindNode(_root.GetChild(i), _name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
