/*
 * Turns a head bone toward a world point, a followed Transform or a fixed angle offset, easing
 * each frame from the rotation it applied last. When an eye controller is attached, it hands small
 * turns to the eyes. SetTarget, StartChaseTarget and SetDirectAngle arm the look-at. LateUpdate
 * then adds the wanted angles onto the bone's current local rotation, clamps them to the neck
 * ranges and slerps toward them. After Clear it eases back until within 0.1 degrees, and the
 * result is mirrored onto the Transform given to Setup, busy or not.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;

	/// <summary>
	/// 主人公用首回し.
	/// </summary>
	public class DyPlayerNeckRoll : MonoBehaviour
	{
		private const float EYE_RANGE_X = 15.0f;
		private const float EYE_RANGE_Y = 40.0f;
		private const float EYE_OFFSET_SIZE = 0.01f;

		/// <summary>
		/// 複写先のTransform.
		/// </summary>
		public Transform copyTargetTform { get; private set; }

		/// <summary>
		/// LookAtかどうか.
		/// </summary>
		public bool IsLookAt
		{
			get { return m_isLookAt; }
		}

		/// <summary>
		/// 頭のボーン.
		/// </summary>
		public Transform m_head = null;

		/// <summary>
		/// 横方向の可動域.
		/// 左方向と右方向で取るためインスペクタ値の倍になります.
		/// </summary>
		public float m_rangeAngleH = 0.0f;
		/// <summary>
		/// 縦方向の可動域.
		///  上方向のみ.
		/// </summary>
		public float m_rangeAngleT = 0.0f;
		/// <summary>
		///  縦方向の可動域.
		///  下方向のみ.
		/// </summary>
		public float m_rangeAngleB = 0.0f;

		/// <summary>
		/// 元に戻る速度.
		/// </summary>
		public float m_rollSpeed = 0;

		/// <summary>
		/// Pitch, in degrees, that the eyes absorb before the neck turns; Awake overwrites any
		/// inspector value with EYE_RANGE_X.
		/// </summary>
		public float m_eyeAngleX = EYE_RANGE_X;

		/// <summary>
		/// Yaw the eyes absorb before the neck turns, reset to EYE_RANGE_Y in Awake.
		/// </summary>
		public float m_eyeAngleY = EYE_RANGE_Y;

		/// <summary>
		/// 頭のボーン.
		/// </summary>
		public Transform Head
		{
			get { return m_head; }
		}

		public Vector3 TargetPos
		{
			get { return m_targetPos; }
		}

		private Transform m_transform = null;

		private Transform m_chaseTrans = null;

		/// <summary>
		/// 眼球の計算をするのに使う基準.
		/// </summary>
		private Vector3 m_centerEyeOffset;

		private Vector3 m_targetPos = Vector3.zero;

		/// <summary>
		/// Rotation applied last frame; LateUpdate slerps from here instead of from the freshly
		/// posed bone, so motion stays continuous.
		/// </summary>
		private Quaternion m_currentRot;

		/// <summary>
		/// Offsets from SetDirectAngle, added to the bone's pose each frame rather than used as
		/// absolute angles.
		/// </summary>
		private Vector3 m_directAngle = Vector3.zero;

		/// <summary>
		/// Eye offset goal, 0.01 per full eye range; LateUpdate lerps the eye controller's
		/// offsetRange toward it.
		/// </summary>
		private Vector2 m_eyeOffsetRange = Vector2.zero;

		/// <summary>
		/// Seconds left before the head starts moving; while positive, LateUpdate uses a zero time
		/// step.
		/// </summary>
		private float m_wait = 0.0f;

		/// <summary>
		/// LookAt中
		/// </summary>
		private bool m_isLookAt = false;

		/// <summary>
		/// True while LateUpdate must keep driving the bone; it stays true after look-at ends until
		/// the rotation settles.
		/// </summary>
		private bool m_isBusy = false;

		private bool m_isDirectAngle = false;

		/// <value>The eye control.</value>
		public LandeLor.Game.Common.PlayerEyeController EyeControl
		{
			private get;
			set;
		}

		/// <summary>
		/// 速度変更したいとき用の倍率.
		/// </summary>
		/// <value>The roll speed rate.</value>
		public float RollSpeedRate
		{
			get;
			set;
		}

		/// <summary>
		/// 眼球の計算の基準位置.
		/// </summary>
		/// <value>The eye center.</value>
		public Vector3 EyeCenter
		{
			get
			{
				// World position of m_centerEyeOffset in this bone's local space, so the look
				// origin follows the head.
				var v = m_transform.TransformPoint(m_centerEyeOffset);
				return v;
			}
		}

		private void Awake()
		{
			m_transform = this.transform;
			m_currentRot = m_transform.localRotation;
			m_isDirectAngle = false;

			m_chaseTrans = null;
			m_eyeAngleX = EYE_RANGE_X;
			m_eyeAngleY = EYE_RANGE_Y;
			RollSpeedRate = 1.0f;
			m_centerEyeOffset = new Vector3(0.0f, 0.07f, 0.13f);
		}

		private void LateUpdate()
		{
			// Idle: the bone keeps whatever rotation it already has this frame, and only the copy
			// runs.
			if (m_isBusy == false)
			{
				CopyToTarget();
				return;
			}

			if (m_chaseTrans != null)
			{
				m_targetPos = m_chaseTrans.position;
			}

			//狙いの角度.
			var tgtRot = Quaternion.identity;
			if (m_isLookAt == false)
			{
				// Not looking: the target is the bone's own rotation at this point of the frame,
				// so the slerp eases back from m_currentRot to it.
				tgtRot = m_transform.localRotation;
				m_eyeOffsetRange.x = m_eyeOffsetRange.y = 0;

			}
			else
			{
				// Base pose; the computed look angles are added onto it.
				var rot = m_transform.localRotation.eulerAngles;

				var tgtAngle = Vector3.zero;
				//-180it is 180.
				if (m_isDirectAngle == false)
				{
					//ターゲットを見る
					var pos = EyeCenter;
					var dv = (m_targetPos - pos);
					// Direction expressed in this bone's local space, so its Euler angles are
					// relative to the present pose.
					dv = m_transform.InverseTransformVector(dv);
					tgtRot = Quaternion.LookRotation(dv);
					tgtAngle = tgtRot.eulerAngles;
					tgtAngle.x = DyUtility.CorrectionAngle(tgtAngle.x, -180);
					tgtAngle.y = DyUtility.CorrectionAngle(tgtAngle.y, -180);


					//眼球に通常動作を任せる差.
					if (EyeControl != null)
					{
						var befReduce = tgtAngle;

						// ReduceAngle moves each angle toward zero by the eye range: with
						// m_eyeAngleX at 15, a pitch of 25 leaves 10 for the neck, and a pitch of
						// -10 leaves 0.
						tgtAngle.x = ReduceAngle(tgtAngle.x, m_eyeAngleX);
						tgtAngle.y = ReduceAngle(tgtAngle.y, m_eyeAngleY);

						var eyeDif = befReduce - tgtAngle;

						// The axes cross over: the horizontal eye offset comes from yaw. In the
						// pitch-25 case, eyeDif.x is 15, so offsetRange.y = 15/15 * 0.01 = 0.01.
						m_eyeOffsetRange.x = (eyeDif.y / m_eyeAngleY) * EYE_OFFSET_SIZE;
						m_eyeOffsetRange.y = (eyeDif.x / m_eyeAngleX) * EYE_OFFSET_SIZE;
					}
					tgtAngle += rot;
					tgtAngle.x = DyUtility.CorrectionAngle(tgtAngle.x, -180);
					tgtAngle.y = DyUtility.CorrectionAngle(tgtAngle.y, -180);

					//それぞれが取れる範囲に限界.
					tgtAngle.x = Mathf.Clamp(tgtAngle.x, -m_rangeAngleT, m_rangeAngleB);
					tgtAngle.y = Mathf.Clamp(tgtAngle.y, -m_rangeAngleH, m_rangeAngleH);
					// Roll is not look-driven here; it keeps the pose's z.
					tgtAngle.z = rot.z;
				}
				else
				{
					tgtAngle = m_directAngle;

					// Direct offsets are summed with the pose; z is not clamped, unlike x and y.
					tgtAngle.x = DyUtility.CorrectionAngle(tgtAngle.x + rot.x, -180);
					tgtAngle.y = DyUtility.CorrectionAngle(tgtAngle.y + rot.y, -180);
					tgtAngle.z = DyUtility.CorrectionAngle(tgtAngle.z + rot.z, -180);

					//それぞれが取れる範囲に限界.
					tgtAngle.x = Mathf.Clamp(tgtAngle.x, -m_rangeAngleT, m_rangeAngleB);
					tgtAngle.y = Mathf.Clamp(tgtAngle.y, -m_rangeAngleH, m_rangeAngleH);
				}

				tgtRot = Quaternion.Euler(tgtAngle);

			}

			//待っている時間を減算.
			var dt = LanbeTix.TimeWrapper.deltaTime;
			m_wait -= dt;
			// While the wait lasts, a zero step makes the slerp below return m_currentRot, holding
			// the head still.
			if (0.0f < m_wait)
			{
				dt = 0.0f;
			}

			//差分が小さいなら終了させる.
			var dif = Quaternion.Angle(m_currentRot, tgtRot);

			//回転させる.
			var span = (m_rollSpeed * RollSpeedRate * dt);
			// Fraction of the remaining turn covered this frame, not a fixed speed: m_rollSpeed 5
			// at 0.02 s covers 10%, so motion slows near the target.
			span = Mathf.Clamp01(span);
			// Busy ends only once look-at is off and the remaining turn is 0.1 degrees or less.
			m_isBusy = (m_isLookAt || (0.1f < dif));
			m_transform.localRotation = Quaternion.Slerp(m_currentRot, tgtRot, span);

			//眼球を動かす.
			if (EyeControl != null)
			{
				// When the controller is not in manual mode, its line-of-sight power and offset
				// are reset first, so the lerp starts from zero.
				if (EyeControl.manualMode == false)
				{
					EyeControl.lineOfSightPower = Vector2.one;
					EyeControl.offsetRange = Vector2.zero;
				}
				if (m_isBusy)
				{
					EyeControl.manualMode = true;
					EyeControl.offsetRange = Vector2.Lerp(EyeControl.offsetRange, m_eyeOffsetRange, span);
				}
				else
				{
					// Control goes back to the eye controller once the head has settled.
					EyeControl.manualMode = false;
				}
			}
			m_currentRot = m_transform.localRotation;

			//コピー先へコピー.
			CopyToTarget();
		}

		/// <summary>
		/// 目的に対する親に伝播させる.
		/// </summary>
		private void CopyToTarget()
		{
			// Mirrors this bone's local position, rotation and scale onto the copy target; with no
			// target set, this does nothing.
			if (null != copyTargetTform)
			{
				copyTargetTform.localPosition = this.transform.localPosition;
				copyTargetTform.localRotation = this.transform.localRotation;
				copyTargetTform.localScale = this.transform.localScale;
			}
		}

		/// <summary>
		/// ターゲットを向かせる.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="wait">Wait.</param>
		public void SetTarget(Vector3 pos, float wait = 0)
		{
			m_isDirectAngle = false;

			m_chaseTrans = null;
			m_targetPos = pos;
			// Delay in seconds before the head starts turning.
			m_wait = wait;
			this.StartLookAt();
		}

		/// <summary>
		/// LookAtを開始させる.
		/// </summary>
		private void StartLookAt()
		{
			m_isLookAt = true;
			// The start rotation is resampled only when idle; mid-motion, easing continues from
			// m_currentRot.
			if (m_isBusy == false)
			{
				m_currentRot = m_transform.localRotation;
				m_isBusy = true;
			}
		}

		/// <summary>
		/// ターゲットを追跡する.
		/// </summary>
		/// <param name="target">Target.</param>
		public void StartChaseTarget(Transform target)
		{
			m_isDirectAngle = false;

			// LateUpdate reads this Transform's position into m_targetPos on every busy frame.
			m_chaseTrans = target;

			this.StartLookAt();
		}

		/// <summary>
		/// 一時停止的な.
		/// </summary>
		public void Clear()
		{
			// m_isBusy is left set, so LateUpdate eases the head back to the pose before going
			// idle.
			m_isLookAt = false;
			m_chaseTrans = null;
			m_isDirectAngle = false;
		}

		/// <summary>
		/// タイトル回帰用のリセット.
		/// </summary>
		public void Reset()
		{
			m_isLookAt = false;
			// Unlike Clear, busy is dropped at once, so no easing back happens and the next
			// LateUpdate only copies.
			m_isBusy = false;
			m_isDirectAngle = false;
			if (EyeControl != null)
			{
				EyeControl.manualMode = false;
				EyeControl.ResetParameter();
			}
			m_chaseTrans = null;
		}

		/// <summary>
		/// 方向向き指定を使うか.
		/// </summary>
		/// <value><c>true</c> if is direct angle; otherwise, <c>false</c>.</value>
		public bool IsDirectAngle
		{
			get { return m_isDirectAngle; }
		}

		/// <summary>
		/// 方向向き指定.
		/// </summary>
		/// <param name="neckV">Neck v.</param>
		/// <param name="neckH">Neck h.</param>
		/// <param name="neckT">Neck t.</param>
		/// <param name="eyeX">Eye x.</param>
		/// <param name="eyeY">Eye y.</param>
		public void SetDirectAngle(float neckV, float neckH, float neckT = 0, float eyeX = 0, float eyeY = 0)
		{
			m_directAngle.x = neckV;
			m_directAngle.y = neckH;
			m_directAngle.z = neckT;

			// The eye offset is set once here; the direct-angle path in LateUpdate does not
			// recompute it.
			m_eyeOffsetRange.x = eyeX * EYE_OFFSET_SIZE;
			m_eyeOffsetRange.y = eyeY * EYE_OFFSET_SIZE;

			m_isDirectAngle = true;
			m_isLookAt = true;

			if (m_isBusy == false)
			{
				m_currentRot = m_transform.localRotation;
				m_isBusy = true;
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="copyTarget">Copy target.</param>
		public void Setup(Transform copyTarget)
		{
			copyTargetTform = copyTarget;
			// Enables the component so LateUpdate runs.
			this.enabled = true;
		}

		/// <summary>
		/// Moves value toward zero by reduce without crossing zero.
		/// </summary>
		private static float ReduceAngle(float value, float reduce)
		{
			if (value < 0)
			{
				value = Mathf.Min(value + reduce, 0);
			}
			else
			{
				value = Mathf.Max(value - reduce, 0);
			}

			return value;
		}
	}
}
