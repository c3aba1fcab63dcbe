/*
 * Moves and turns the owner's transform, either at once or over frames through a single coroutine
 * run on the owner. Initialize must come first, because every other method reads the owner's
 * transform. Each call that starts motion first stops the running one. It then records the pose
 * the motion will end on in TargetPos and TargetRot, so SkipMove can jump straight there. The
 * coroutines yield, then step by TimeWrapper.deltaTime each frame, and clear the running-work
 * field when they finish; IsMove reports that field.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// デイシーンのキャラやアイテムの移動・回転。
	/// </summary>
	/// <remarks>
	/// 持ち主の MonoBehaviour で Initialize し、移動と回転は持ち主のコルーチンで毎フレーム進める。
	/// TargetPos / TargetRot は移動・回転が行き着く位置と向き。
	/// </remarks>
	public class DyMoveObject
	{
		private MonoBehaviour m_owner = null;
		private Transform m_trans = null;
		/// <summary>
		/// The coroutine now running on the owner, or null when idle. Start sets it, and Stop or
		/// the coroutine's own end clears it.
		/// </summary>
		private IEnumerator m_work = null;

		/// <summary>
		/// 動かすトランスフォーム
		/// </summary>
		public Transform Trans
		{
			get { return m_trans; }
		}

		/// <summary>
		/// 移動・回転中か
		/// </summary>
		public bool IsMove
		{
			get { return m_work != null; }
		}

		/// <summary>
		/// 行き着く位置
		/// </summary>
		public Vector3 TargetPos { get; private set; }

		/// <summary>
		/// 行き着く向き
		/// </summary>
		public Quaternion TargetRot { get; private set; }

		/// <summary>
		/// 持ち主を設定する
		/// </summary>
		public void Initialize(MonoBehaviour _owner)
		{
			m_owner = _owner;
			m_trans = _owner.transform;
			// Until a move starts, the targets are the current pose, so SkipMove right after
			// Initialize leaves the object where it is.
			TargetPos = m_trans.position;
			TargetRot = m_trans.rotation;
		}

		/// <summary>
		/// 移動を止めて、今の位置と向きを行き先にする
		/// </summary>
		public void Reset()
		{
			Stop();
			TargetPos = m_trans.position;
			TargetRot = m_trans.rotation;
		}

		/// <summary>
		/// 指定座標に一瞬で移動する
		/// </summary>
		public void Locate(Vector3 _pos, Quaternion _rot)
		{
			// Stopping first keeps a running coroutine from pulling the object away from the new
			// pose on the next frame.
			Stop();
			m_trans.position = _pos;
			m_trans.rotation = _rot;
			TargetPos = _pos;
			TargetRot = _rot;
		}

		/// <summary>
		/// 指定トランスフォームの位置と向きに一瞬で移動する
		/// </summary>
		public void Locate(Transform _trans)
		{
			Locate(_trans.position, _trans.rotation);
		}

		/// <summary>
		/// 指定座標に一瞬で移動する (向きはそのまま)
		/// </summary>
		public void Locate(Vector3 _pos)
		{
			Locate(_pos, m_trans.rotation);
		}

		/// <summary>
		/// 指定座標を向く (水平の回転だけ、一瞬で)
		/// </summary>
		public void LookAt(Vector3 _target)
		{
			Stop();
			Quaternion rot = GetLookRotation(m_trans.position, _target, m_trans.rotation);
			m_trans.rotation = rot;
			TargetPos = m_trans.position;
			TargetRot = rot;
		}

		/// <summary>
		/// 経路に沿って moveSpeed (距離/秒) で移動し、進む方向へ rollSpeed (度/秒) で向きを変える。
		/// 着いたら最後の点の向きになる。
		/// </summary>
		public void SetMove(Transform[] _targetList, float _moveSpeed, float _rollSpeed)
		{
			if (_targetList == null || _targetList.Length == 0)
			{
				return;
			}
			// Only the last waypoint's pose becomes the target; the points before it are only
			// passed through.
			Transform last = _targetList[_targetList.Length - 1];
			Start(CoroutineMove(_targetList, _moveSpeed, _rollSpeed, true), last.position, last.rotation);
		}

		/// <summary>
		/// 経路に沿って speed (距離/秒) で移動する (向きは変えない)
		/// </summary>
		public void SetSimpleMove(Transform[] _targetList, float _speed)
		{
			if (_targetList == null || _targetList.Length == 0)
			{
				return;
			}
			Transform last = _targetList[_targetList.Length - 1];
			// The target rotation is the current one because this move never turns the object.
			Start(CoroutineMove(_targetList, _speed, 0f, false), last.position, m_trans.rotation);
		}

		/// <summary>
		/// 移動・回転を即完了させる
		/// </summary>
		public void SkipMove()
		{
			Stop();
			// For a path move this lands on the last waypoint's position and rotation and skips
			// the points between.
			m_trans.position = TargetPos;
			m_trans.rotation = TargetRot;
		}

		/// <summary>
		/// 指定座標の方向へ rollSpeed (度/秒) で回転する
		/// </summary>
		public void SetRoll(Vector3 _position, float _rollSpeed)
		{
			Quaternion rot = GetLookRotation(m_trans.position, _position, m_trans.rotation);
			Start(CoroutineRoll(rot, _rollSpeed), m_trans.position, rot);
		}

		/// <summary>
		/// 今の向きから angle 度 (Y軸まわり) を rollSpeed (度/秒) で回転する
		/// </summary>
		public void SetRoll(float _angle, float _rollSpeed)
		{
			// Multiplying on the right turns about the object's own local Y axis rather than world
			// Y.
			Quaternion rot = m_trans.rotation * Quaternion.Euler(0f, _angle, 0f);
			Start(CoroutineRoll(rot, _rollSpeed), m_trans.position, rot);
		}

		private void Start(IEnumerator _work, Vector3 _targetPos, Quaternion _targetRot)
		{
			// Any previous work is stopped before the targets change, so two coroutines never
			// drive the same transform.
			Stop();
			TargetPos = _targetPos;
			TargetRot = _targetRot;
			m_work = _work;
			m_owner.StartCoroutine(m_work);
		}

		private void Stop()
		{
			if (m_work != null)
			{
				// Unity's null check is also false for a destroyed owner; in that case only the
				// field is cleared.
				if (m_owner != null)
				{
					m_owner.StopCoroutine(m_work);
				}
				m_work = null;
			}
		}

		private static Quaternion GetLookRotation(Vector3 _from, Vector3 _to, Quaternion _default)
		{
			Vector3 dir = _to - _from;
			// Height is dropped so the result turns only about the vertical axis. A target
			// straight above or below gives a zero vector, and then _default is kept, since
			// LookRotation cannot use a zero vector.
			dir.y = 0f;
			if (dir.sqrMagnitude <= 0f)
			{
				return _default;
			}
			return Quaternion.LookRotation(dir);
		}

		/// <summary>
		/// from から to へ最大 maxDegrees 度だけ回した向き
		/// </summary>
		private static Quaternion RotateTowards(Quaternion _from, Quaternion _to, float _maxDegrees)
		{
			float angle = Quaternion.Angle(_from, _to);
			// At or within the allowed angle it snaps to _to. Otherwise it slerps by the allowed
			// share of the angle, so 90 degrees apart with 30 allowed slerps at 1/3 and turns
			// exactly 30 degrees.
			if (angle <= _maxDegrees || angle <= 0f)
			{
				return _to;
			}
			return Quaternion.Slerp(_from, _to, _maxDegrees / angle);
		}

		private IEnumerator CoroutineMove(Transform[] _targetList, float _moveSpeed, float _rollSpeed, bool _isRoll)
		{
			for (int i = 0; i < _targetList.Length; ++i)
			{
				Vector3 target = _targetList[i].position;
				while (m_trans.position != target)
				{
					// Yielding before each step means the first movement happens on the frame
					// after the call.
					yield return null;
					float delta = TimeWrapper.deltaTime;
					Vector3 pos = m_trans.position;
					if (_isRoll)
					{
						// The heading is recomputed from the current position every frame, so the
						// object turns toward whichever waypoint it is approaching.
						Quaternion rot = GetLookRotation(pos, target, m_trans.rotation);
						m_trans.rotation = RotateTowards(m_trans.rotation, rot, _rollSpeed * delta);
					}
					float distance = Vector3.Distance(pos, target);
					float step = _moveSpeed * delta;
					// Snapping when the rest of the distance fits in this frame's step avoids
					// overshooting, and the loop then moves on to the next waypoint. For example,
					// speed 2 and delta 0.5 give a step of 1, so 0.5 left snaps.
					if (distance <= step)
					{
						m_trans.position = target;
						break;
					}
					// Otherwise the object moves exactly one step along the line: 10 away with a
					// step of 1 covers one tenth of the offset.
					m_trans.position = pos + (target - pos) * (step / distance);
				}
			}

			// 着いたら最後の点の向きへ
			if (_isRoll)
			{
				// TargetRot is read live here; it holds the last waypoint's rotation, set by
				// Start.
				while (m_trans.rotation != TargetRot)
				{
					yield return null;
					m_trans.rotation = RotateTowards(m_trans.rotation, TargetRot, _rollSpeed * TimeWrapper.deltaTime);
				}
			}
			// Clearing the field at the natural end makes IsMove false without calling Stop.
			m_work = null;
		}

		private IEnumerator CoroutineRoll(Quaternion _rot, float _rollSpeed)
		{
			while (m_trans.rotation != _rot)
			{
				yield return null;
				m_trans.rotation = RotateTowards(m_trans.rotation, _rot, _rollSpeed * TimeWrapper.deltaTime);
			}
			m_work = null;
		}
	}
}
