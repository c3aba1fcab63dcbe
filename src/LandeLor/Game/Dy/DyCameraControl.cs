/*
 * Drives the scene camera through a mode state machine. STOP holds the pose, MOVE and ROLL orbit a
 * target with drag-controlled angles, AUTO tweens pose and field of view, ACTIVE orbits an
 * arbitrary transform, and MOTION_ROLL layers roll onto an externally set pose. Setup methods fill
 * one of two ControlParam slots and make it current; UpdateTouch turns input into that slot's
 * weights, and UpdateCamera turns the weights into position and rotation. Every position write
 * goes through SetCameraPos so that m_lastPos matches, because Update restores the position from
 * m_lastPos at the start of each frame.
 */
using UnityEngine;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Dy
{
	/// <summary>カメラコントロール</summary>
	public class DyCameraControl : MonoBehaviour
	{
		public static int MODE_COUNT = Utility.EnumCount<eMode>();

		private const float WEIGHT_ROLL_RATE = 0.2f;	// 回転カメラの百分率
		/// <summary>
		/// These are gains per unit of touch delta. A drag of 100 adds 0.1 to a roll weight and
		/// 0.16 to a move weight before the weight is clamped to 0..1.
		/// </summary>
		private const float WEIGHT_ROLLX_ADD = 0.001f;	// X移動の補正係数
		private const float WEIGHT_ROLLY_ADD = 0.001f;	// Y移動の補正係数
		private const float WEIGHT_MOVE_RATE = 0.8f;	// 移動時の百分率
		private const float WEIGHT_MOVEX_ADD = 0.0016f;	// X移動の補正係数
		private const float WEIGHT_MOVEY_ADD = 0.0016f;	// Y移動の補正係数

		/// <summary>
		/// Field of view limits in degrees: pinch zoom and GetFovForCharacter clamp into 30..70,
		/// and SetCamera starts from 60.
		/// </summary>
		private const float CONTROL_FOV_START = 60.0f;	// 初期
		private const float CONTROL_FOV_MIN = 30.0f;	// 最小
		private const float CONTROL_FOV_MAX = 70.0f;	// 最大

		/// <summary>
		/// SetCamera uses these angles in degrees to bias the starting move weights for character
		/// shots; START_ROLL_Y also scales pinch input in UpdateTouch.
		/// </summary>
		private const float START_ROLL_X = 5.0f;	// 開始時のロール
		private const float START_ROLL_Y = 40.0f;	// （片側回転方向しか
		/// <summary>
		/// GetFovForCharacter adds this margin to the widest member angle before doubling it; a
		/// lone member gets the smaller margin.
		/// </summary>
		private const float START_FOV_MARGIN = 13.0f;	// マージン
		private const float START_FOV_MARGIN_ALONE = 12.0f;	// マージン（1人
		private const float START_FOV_MIN = 30.0f;		// 最小FOV

		private const float FOV_SPECIAL_EVENT = 50.0f;	// 特殊ミッションのFOV
		public const float FOV_HUMAN = 45.0f;			// 寄った時のFOV

		/// <summary>
		/// These are the ApproachCharacter settings: tween length in seconds, how far short of the
		/// eye point the camera stops, and how high above it the camera ends.
		/// </summary>
		private const float APPROACH_SECOND = 0.5f;		// 近づく時間
		private const float APPROACH_DISTANCE = 1.8f;	// 近づく距離
		private const float APPROACH_OFFSET_Y = 0.3f;	// 近づく高さ

		// 移動モード
		public enum eMode {
			STOP = 0,	// ストップ
			MOVE,		// 移動
			ROLL,		// 回転
			AUTO,		// 自動
			/// <summary>
			/// ACTIVE orbits the ActiveParam target. MOTION_ROLL applies drag roll in LateUpdate
			/// onto the rotation already on the transform.
			/// </summary>
			ACTIVE,
			MOTION_ROLL,
		}

		// アクティブモード切り替えのパラメータ
		public class ActiveParam {
			/// <summary>
			/// These fields hold orbit state for ACTIVE mode. The object is shared by reference
			/// with the caller of InitActiveCamera, so touch input changes the caller's object.
			/// Angles are in degrees, and the radius is kept within its min and max by
			/// UpdateActiveTouch.
			/// </summary>
			public float m_angleX = 0;			// 現在の角度
			public float m_angleXMin = 0;		// 最小
			public float m_angleXMax = 0;		// 最大
			public float m_angleY = 0;			// 現在の角度
			public float m_radius = 0;			// 現在の距離
			public float m_radiusMin = 0;		// 最小
			public float m_radiusMax = 0;		// 最大
			public float m_angleSpeed = 0;		// 角度速度
			public float m_radiusSpeed = 0;		// 距離速度
			public Vector3 m_targetOffset;		// 対象オフセット
			public Transform m_targetTrans;		// 対象トランスフォーム
		}

		// 移動に必要なパラメータ
		private class ControlParam {
			/// <summary>
			/// These fields describe one orbit setup. The camera sits m_radius from m_targetPos,
			/// placed first by the move angles and then by m_baseRot. The 0..1 weights pick angles
			/// between the DyCameraSetting limits, and m_moveX to m_rollY cache the angles last
			/// computed.
			/// </summary>
			public Vector3 m_targetPos;				// 中心位置
			public DyCameraSetting m_setting;		// 設定
			public Quaternion m_baseRot;			// 基本回転
			public float m_radius = 0.0f;			// 基本距離
			public Vector2 m_moveWeight;			// 移動百分率
			public Vector2 m_rollWeight;			// 主観視百分率
			public float m_moveX = 0.0f;			// x移動角
			public float m_moveY = 0.0f;			// y移動角
			public float m_rollX = 0.0f;			// 回転量
			public float m_rollY = 0.0f;			// 回転量
		}

		// カメラ
		private Camera m_camera = null;			// カメラ
		private Transform m_cameraTrans = null;	// カメラ座標
		/// <summary>
		/// Update writes this back to the transform every frame, so a position set directly on
		/// m_cameraTrans elsewhere is lost on the next Update.
		/// </summary>
		private Vector3 m_lastPos;

		// シェイク
		private DyCameraShake m_shake = null;	// カメラシェイク

		/// <summary>
		/// There are two independent orbit setups. The setup methods write the slot given by
		/// controlNo, which must be 0 or 1, and make it current. Input handling and UpdateCamera
		/// act only on the current slot.
		/// </summary>
		private ControlParam[] m_controlParam = new ControlParam[2];	// 操作パラメータ
		private int m_currentControlParam = 0;	// 操作パラメータ現在の操作
		
		// 自動移動用
		private Vector3 m_autoTargetPos;		// 目標位置
		private Quaternion m_autoTargetRot;		// 目標回転
		private Vector3 m_autoStartPos;			// 移動元位置
		private Quaternion m_autoStartRot;		// 移動元回転
		/// <summary>
		/// A weight of 1 means no tween is pending. MoveCamera resets this weight to 0,
		/// MoveCameraFov does the same for m_fovWeight, and UpdateAuto raises each weight by its
		/// speed per second.
		/// </summary>
		private float m_autoWeight = 1.0f;		// 補間係数
		private float m_autoSpeed = 0;			// 速度
		private bool m_isAutoLinear;			// リニア
		private float m_fovStart = 0;
		private float m_fovTarget = 0;
		private float m_fovWeight = 1.0f;
		private float m_fovSpeed = 0;
		private bool m_isFovLinear;
		/// <summary>
		/// Called when both tweens finish. It is cleared only if it returns true; otherwise it
		/// stays set and runs again after the next tween.
		/// </summary>
		private System.Func<bool> m_autoCallback = null;	// 自動操作後に呼び出す関数(位置、アップデート関数更新のため）

		// 近づく機能
		private Vector3 m_approachPos;		// 近づく前の座標
		private Quaternion m_approachRot;	// 近づく前の回転
		/// <summary>
		/// This is non-zero only while an approach is active, which is what IsApproachCharacter
		/// tests. SetCamera, SetCameraFov and ReverseFromCharacter set it back to 0.
		/// </summary>
		private float m_approachFov = 0;	// 近づく前の視野角

		private ActiveParam m_activeParam = null;	// アクティブ用のパラメータ
		
		// フラグ
		private eMode m_mode;
		/// <summary>
		/// UpdateAuto switches to this mode when a tween ends and then resets it to STOP. A tween
		/// therefore ends in STOP unless something such as ReverseFromCharacter set another mode
		/// first.
		/// </summary>
		private eMode m_afterAutoMode = eMode.STOP;		// 自動移動終了後のモード
		public eMode Mode { get { return m_mode; } set { m_mode = value; } }
		/// <summary>移動可能か</summary>
		public bool IsViewMode { get { return m_mode == eMode.MOVE; } }
		public Transform CameraTrans { get { return m_cameraTrans; } }
		public DyCameraShake CameraShake { get { return m_shake; } }

		// イベントフラグ
		public bool IsTouched { get; private set; }

		/// <summary> 完了時に呼ぶ関数を設定 </summary>
		public System.Func<bool> AutoCallback { set { m_autoCallback = value; } }
		
		/// <summary> 現在のコントロールパラメータ番号を設定 </summary>
		public int CurrentControlParam {
			set { m_currentControlParam = value; }
		}

		/// <summary> カメラ座標を設定（カメラ更新のバグを防ぐ） </summary>
		private void SetCameraPos(Vector3 pos)
		{
			m_cameraTrans.position = pos;
			m_lastPos = pos;
		}

		private void Awake()
		{
			// Registers this controller with the scene singleton when one exists.
			if (DyScene.Instance != null ) {
				DyScene.Instance.CameraControl = this;
			}
		}

		private void Start()
		{
			// カメラ取得
			m_camera = GetComponent<Camera>();
			// Uses a Camera on this object, falling back to Camera.main. The shake component is
			// looked up on that camera and can be null.
			if ( m_camera == null ) {
				m_camera = UnityEngine.Camera.main;
			}
			m_shake = m_camera.GetComponent<DyCameraShake>();
			m_cameraTrans = m_camera.transform;
			
			// 移動初期化
			m_autoWeight = m_fovWeight = 1.0f;
			m_autoCallback= null;

			// コントロールパラメータの初期化
			for(int i = 0; i < m_controlParam.Length; ++i) {
				// Both slots must exist before SetEmptyCamera or any setup method reads them.
				m_controlParam[i] = new ControlParam();
			}

			// Parks the camera until a setup method gives it a pose.
			SetEmptyCamera();
		}

		private void Update()
		{
			// Cleared every frame and set by the input handlers, so it reports input from this
			// frame only.
			IsTouched = false;
			m_cameraTrans.position = m_lastPos;	// ポジション上書きで起きるバグを防ぐため

			// In STOP nothing runs, so the camera holds whatever pose was last written.
			if ( m_mode == eMode.STOP ) {
				return;
			}

			// アクティブモードの場合
			if ( m_mode == eMode.ACTIVE ) {
				UpdateActiveTouch();
				UpdateActiveCamera();
				return;
			}

			// 移動の場合
			if ( m_mode == eMode.AUTO ) {
				UpdateAuto();
			} else if (m_mode != eMode.MOTION_ROLL) {
				// MOTION_ROLL is excluded here because LateUpdate handles it, after other scripts
				// have written this frame's pose.
				UpdateTouch();
				UpdateCamera();
			}
		}

		private void LateUpdate()
		{
			// Running in LateUpdate lets the roll be multiplied onto the rotation set earlier in
			// the frame.
			if( m_mode == eMode.MOTION_ROLL ) {
				UpdateTouch();
				UpdateMotionRollCamera();
			}
		}

		/// <summary>設定から、移動を開始</summary>
		/// <param name="cameraSet">設定の入った親Tra</param>
		public void SetCamera(Transform cameraSet, DyPlayerManager pm = null, DyGroupSetting.GroupState group = null, int cameraNo = 0, int controlNo = 0)
		{
			// The slot is chosen by controlNo and must be 0 or 1; cameraNo selects which child of
			// cameraSet holds the setting.
			ControlParam param = m_controlParam[controlNo];	// 開始する番号の中身を利用

			// パラメータを取得
			cameraSet = cameraSet.GetChild(cameraNo);
			param.m_setting = cameraSet.GetComponent<DyCameraSetting>();

			Vector3 cameraPos = cameraSet.position;
			// With a child named target, the camera orbits that point at its current distance.
			// Without one, it orbits a point one unit ahead with radius 1, which keeps the camera
			// at cameraSet's position.
			Transform target = cameraSet.Find("target");
			if ( target != null ) {
				param.m_targetPos = target.position;
				param.m_radius = Vector3.Distance(cameraPos, param.m_targetPos);
			} else {
				param.m_targetPos = cameraSet.TransformPoint(Vector3.forward);
				param.m_radius = 1.0f;
			}
			// This rotation points from the target to the camera. An offset of (0, 0, radius)
			// rotated by it therefore lands back on cameraPos when the move angles are zero.
			param.m_baseRot = Quaternion.LookRotation(cameraPos - param.m_targetPos);

			// 使用状態の設定
			bool isCharacterSetting = ( pm != null ) && ( group != null );
			float addMoveX = 0.0f;
			float addRollY = 0.0f;
			// A player manager and a group are both required. The target is then moved to the
			// group's average position, and the starting move weights are offset by fixed angles.
			if ( isCharacterSetting ) {
				// キャラに補正をかける
				param.m_targetPos = GetTargetForCharacter(param.m_targetPos, pm, group);
				float leftMove = Mathf.Abs(param.m_setting.LeftMoveAngle);
				float rightMove = Mathf.Abs(param.m_setting.RightMoveAngle);
				// The sign of the 40-degree yaw bias comes from comparing the absolute left and
				// right move angles: it is -40 when the left angle is smaller and +40 otherwise.
				if ( leftMove < rightMove ) {
					addRollY = -START_ROLL_Y;
				} else {
					addRollY = START_ROLL_Y;
				}
				addMoveX = START_ROLL_X;
			}

			// ロールを補正
			param.m_rollWeight.x = InverseLerpAngle(param.m_setting.TopRollAngle, param.m_setting.BottomRollAngle, 0.0f);
			param.m_rollWeight.y = InverseLerpAngle(param.m_setting.LeftRollAngle, param.m_setting.RightRollAngle, 0.0f);

			// 移動を補正
			param.m_moveWeight.x = InverseLerpAngle(param.m_setting.TopMoveAngle, param.m_setting.BottomMoveAngle, addMoveX);
			param.m_moveWeight.y = InverseLerpAngle(param.m_setting.RightMoveAngle, param.m_setting.LeftMoveAngle, addRollY);

			// カメラ視野角を補正
			m_camera.fieldOfView = CONTROL_FOV_START;
			// 一度補正をかけることで値を確定させる
			m_currentControlParam = controlNo;
			// The slot is switched before this call so the camera is placed from the new
			// parameters. GetFovForCharacter below measures angles from that new position, so this
			// call has to come first.
			UpdateCamera();

			// キャラクター用の視野角補正
			if ( isCharacterSetting ) {
				m_camera.fieldOfView = GetFovForCharacter(param.m_targetPos, pm, group);
			}

			// 寄る機能はここでリセット
			m_approachFov = 0;
			// Setting ROLL last replaces any AUTO or other mode, so drag input controls the roll
			// weights from the next frame.
			m_mode = eMode.ROLL;
			m_currentControlParam = controlNo;
		}

		/// <summary>キャラ用の位置を補正</summary>
		private Vector3 GetTargetForCharacter(Vector3 basePos, DyPlayerManager pm, DyGroupSetting.GroupState group)
		{
			// With one member or none, the setting's own target is kept.
			if ( group.Member.Count <= 1 ) {
				return basePos;
			}

			// グループ内のキャラクターの座標を平均取る
			Vector3 ret = Vector3.zero;
			for ( int i = 0; i < group.Member.Count; ++i ) {
				int id = group.Member[i];
				var player = pm.GetPlayerScriptBase(id);
				ret += player.transform.position;
			}
			// For example, members at (0, 0, 0) and (2, 0, 4) with a basePos.y of 1.5 give (1,
			// 1.5, 2).
			ret /= group.Member.Count;
			ret.y += basePos.y;

			return ret;
		}

		/// <summary>キャラ用の視野角補正</summary>
		private float GetFovForCharacter(Vector3 cameraPos, DyPlayerManager pm, DyGroupSetting.GroupState group)
		{
			// Only horizontal angles count, because y is zeroed on both vectors; the result is the
			// widest angle between the target direction and any member.
			Vector3 baseVector = cameraPos - m_cameraTrans.position;
			baseVector.y = 0.0f;
			float ret = float.MinValue;

			for ( int i = 0; i < group.Member.Count; ++i ) {
				int id = group.Member[i];
				DyPlayerBase playerBase = pm.GetPlayerScriptBase(id);
				Vector3 playerVector = playerBase.Trans.position - m_cameraTrans.position;
				playerVector.y = 0.0f;
				float angle = Vector3.Angle(baseVector, playerVector);
				if ( angle > ret ) {
					ret = angle;
				}
			}

			// 補正をかける
			float margin;
			if ( group.Member.Count > 1 ) {
				margin = START_FOV_MARGIN;
			} else {
				margin = START_FOV_MARGIN_ALONE;
			}
			// The widest angle is treated as a half-angle, so the margin is added and the sum
			// doubled. For example, a widest angle of 10 with two members gives (10 + 13) × 2 =
			// 46. A lone member straight ahead gives 24, which is clamped up to 30.
			ret = ( ret + margin ) * 2.0f;

			// 最小最大を制限
			ret = Mathf.Clamp(ret, CONTROL_FOV_MIN, CONTROL_FOV_MAX);

			return ret;
		}

		/// <summary>対象に近づけるようにカメラ移動を開始</summary>
		public void ApproachCharacter(DyPlayer player, bool isZoom)
		{
			// 初期状態を保存
			m_approachPos = m_cameraTrans.position;
			// The saved pose is what ReverseFromCharacter returns to, and a non-zero m_approachFov
			// marks the approach as active. m_afterAutoMode is not changed here, so when the tween
			// ends the mode becomes whatever that field holds, which is STOP by default.
			m_approachRot = m_cameraTrans.rotation;
			m_approachFov = m_camera.fieldOfView;

			// 設定
			Vector3 playerPos = player.NeckRoll.EyeCenter;
			Vector3 targetVec = playerPos - m_approachPos;
			float distance = targetVec.magnitude;
			// In the move branch, the end point lies on the line to the eye, APPROACH_DISTANCE
			// short of it. For a distance of 5, the factor is (5 - 1.8) / 5 = 0.64, so the camera
			// travels 3.2 units; its height is then set to the eye height plus 0.3.
			if ( !isZoom ) {
				// 近づく座標を求める
				Vector3 endPos = m_approachPos + targetVec * ((distance - APPROACH_DISTANCE) / distance);
				endPos.y = playerPos.y + APPROACH_OFFSET_Y;

				// 延長線上での回転を求める
				targetVec = playerPos - endPos;
				// The look direction is recomputed from endPos because its height was changed.
				Quaternion endRot = Quaternion.LookRotation(targetVec);

				// カメラが動きながら近ずく
				MoveCamera(endPos, endRot, APPROACH_SECOND);
				// さらに視野角が変わっていく
				MoveCameraFov(FOV_HUMAN, APPROACH_SECOND);
			} else {
				// 回転のみ
				Quaternion endRot = Quaternion.LookRotation(targetVec);
				// The zoom branch keeps the position and only rotates toward the eye.
				MoveCamera(m_approachPos, endRot, APPROACH_SECOND);
				// さらに視野角が変わっていく
				float fov = 81.0f / distance;
				// A distance of 3 gives a field of view of 27. This value is not clamped to the
				// 30..70 control range.
				MoveCameraFov(fov, APPROACH_SECOND);
			}
		}

		/// <summary>対象から離れる</summary>
		public void ReverseFromCharacter()
		{
			// Does nothing unless an approach is active.
			if ( !IsApproachCharacter ) {
				return;
			}
			MoveCamera(m_approachPos, m_approachRot, APPROACH_SECOND);
			MoveCameraFov(m_approachFov, APPROACH_SECOND);
			// After tweening back, the mode resumes ROLL on the current slot, which the approach
			// left unchanged.
			m_afterAutoMode = eMode.ROLL;
			m_approachFov = 0;
		}

		/// <summary>対象に近づいている</summary>
		public bool IsApproachCharacter { get { return m_approachFov > 0; } }

		/// <summary>空のカメラを設定</summary>
		public void SetEmptyCamera()
		{
			// Parks the camera 1000 units below the origin with identity rotation.
			SetCameraPos(new Vector3(0.0f, -1000.0f, 0.0f));
			m_cameraTrans.rotation = Quaternion.identity;
		}

		/// <summary>現在のカメラから固定カメラを開始</summary>
		public void StartRollFromCurrent(float top, float bottom, float left, float right, bool isInCameraMotion, int controlNo = 0)
		{
			// 既に目標のモードの場合
			eMode targetMode = eMode.ROLL;
			if ( isInCameraMotion ) {
				targetMode = eMode.MOTION_ROLL;
			}
			// Returns early when already in the requested roll mode, so the slot and its weights
			// are not reset.
			if ( targetMode == m_mode ) {
				return;
			}

			// A synthetic orbit is built: a target one unit ahead, radius 1, and a base rotation
			// from that target back to the camera. With zero move angles, UpdateCamera then
			// reproduces the current position.
			ControlParam param = m_controlParam[controlNo];	// コントロールを更新

			// 固定カメラのモードにするために偽の情報で上書き
			param.m_targetPos = m_cameraTrans.TransformPoint(Vector3.forward);
			param.m_radius = 1.0f;
			param.m_baseRot = Quaternion.LookRotation(m_cameraTrans.position - param.m_targetPos);
			// When the slot has no setting yet, a DyCameraSetting is added to this object and
			// reused on later calls.
			if ( param.m_setting == null ) {
				// 設定が無い場合最初検知用の設定を付加
				param.m_setting = gameObject.AddComponent<DyCameraSetting>();
			}
			param.m_setting.TopMoveAngle = 0.0f;
			param.m_setting.BottomMoveAngle = 0.0f;
			param.m_setting.LeftMoveAngle = 0.0f;
			param.m_setting.RightMoveAngle = 0.0f;
			// Top and left are negated so that callers pass positive extents for both sides. For
			// example, top 20 and bottom 20 give limits of -20..20 and a starting weight of 0.5.
			param.m_setting.TopRollAngle = -top;
			param.m_setting.BottomRollAngle = bottom;
			param.m_setting.LeftRollAngle = -left;
			param.m_setting.RightRollAngle = right;

			// ロールを補正
			param.m_moveWeight = Vector2.zero;
			// Move weights and move angles are all zero, so the position stays fixed and drag only
			// changes the roll.
			param.m_rollWeight.x = InverseLerpAngle(param.m_setting.TopRollAngle, param.m_setting.BottomRollAngle, 0.0f);
			param.m_rollWeight.y = InverseLerpAngle(param.m_setting.LeftRollAngle, param.m_setting.RightRollAngle, 0.0f);

			// 開始
			if ( !isInCameraMotion ) {
				m_mode = eMode.ROLL;
			}else {
				m_mode = eMode.MOTION_ROLL;
			}
			m_currentControlParam = controlNo;
		}

		/// <summary>現在のカメラから固定カメラを引き継ぎ、目標を少しずらす</summary>
		/// <param name="offset">ずらす量</param>
		public void ContinueRollFromCurrent(Vector3 offset, bool isInCameraMotion, int controlNo = 0)
		{
			ControlParam param = m_controlParam[controlNo];
			// Only the target moves, while radius, base rotation and weights are kept. The next
			// UpdateCamera therefore shifts the camera by the same offset. MOTION_ROLL does not
			// read the target.
			param.m_targetPos += offset;

			// 開始
			if ( !isInCameraMotion ) {
				m_mode = eMode.ROLL;
			}else {
				m_mode = eMode.MOTION_ROLL;
			}
			m_currentControlParam = controlNo;
		}

		/// <summary>現在のカメラから固定カメラを引き継ぎ、目標を少しずらす (今のロールのモードと操作を引き継ぐ)</summary>
		/// <param name="offset">ずらす量</param>
		public void ContinueRollFromCurrent(Vector3 offset)
		{
			// Keeps the current roll mode and slot.
			ContinueRollFromCurrent(offset, m_mode == eMode.MOTION_ROLL, m_currentControlParam);
		}

		/// <summary>特殊イベント用のFOVを設定</summary>
		public void SetCameraSpecialEvent()
		{
			SetCameraFov(FOV_SPECIAL_EVENT);
		}

		/// <summary>視野角を設定</summary>
		public void SetCameraFov(float fov = FOV_HUMAN)
		{
			m_camera.fieldOfView = fov;
			// Setting a field of view directly ends approach tracking, so ReverseFromCharacter
			// then does nothing.
			m_approachFov = 0;
		}

		/// <summary>座標を、指定の座標に固定</summary>
		public void SetFixCamera(Transform cameraTrans)
		{
			SetFixCamera(cameraTrans.position, cameraTrans.rotation);
		}

		/// <summary>座標を、指定の座標に固定</summary>
		public void SetFixCamera(Vector3 pos, Quaternion rot)
		{
			SetFixCamera(pos);
			m_cameraTrans.rotation = rot;
		}
		public void SetFixCamera(Vector3 pos)
		{
			SetCameraPos(pos);
			// STOP keeps Update from moving the camera away from this pose.
			m_mode = eMode.STOP;
		}

		/// <summary>座標を指定回転に移動</summary>
		public void MoveCamera(Transform targetTrans, float second, bool isLinear = false)
		{
			MoveCamera(targetTrans.position, targetTrans.rotation, second, isLinear);
		}

		/// <summary>座標を指定回転に移動</summary>
		public void MoveCamera(Vector3 targetPos, float second, bool isLinear = false)
		{
			MoveCamera(targetPos, m_cameraTrans.rotation, second, isLinear);
		}

		/// <summary>指定位置を見たまま移動</summary>
		/// <param name="viewTarget">視線</param>
		/// <param name="second">秒数</param>
		public void MoveLookAt(Vector3 viewTarget, float second, bool isLinear = false)
		{
			// 回転を取得（一発でできる関数が無かったので、一度ベクトルを作る）
			Vector3 vector = viewTarget - m_cameraTrans.position;
			Quaternion targetRot = Quaternion.LookRotation(vector);
			MoveCamera(m_cameraTrans.position, targetRot, second, isLinear);
		}

		/// <summary>座標を指定座標、回転に移動</summary>
		public void MoveCamera(Vector3 targetPos, Quaternion targetRot, float second, bool isLinear = false)
		{
			// 一瞬で移動
			if ( second <= 0.0f ) {
				// A duration of zero or less applies the pose at once and enters STOP, so
				// UpdateAuto no longer advances a FOV tween started earlier.
				SetCameraPos(targetPos);
				m_cameraTrans.rotation = targetRot;
				m_mode = eMode.STOP;
				return;
			}

			m_autoTargetPos = targetPos;
			m_autoTargetRot = targetRot;
			m_autoStartPos = m_cameraTrans.position;
			m_autoStartRot = m_cameraTrans.rotation;
			m_autoWeight = 0.0f;
			// The weight advances by 1/second each second. For example, 0.5 seconds gives a speed
			// of 2.
			m_autoSpeed = 1.0f / second;
			m_isAutoLinear = isLinear;
			m_mode = eMode.AUTO;
		}

		/// <summary>指定座標にFOVが移動</summary>
		public void MoveCameraFov(float targetFov, float second, bool isLinear = false)
		{
			// 一瞬で移動
			if ( second <= 0.0f ) {
				// As with MoveCamera, a duration of zero or less applies at once and enters STOP.
				m_camera.fieldOfView = targetFov;
				m_mode = eMode.STOP;
				return;
			}

			m_fovStart = m_camera.fieldOfView;
			m_fovTarget = targetFov;
			m_fovWeight = 0.0f;
			m_fovSpeed = 1.0f / second;
			m_isFovLinear = isLinear;
			// Position and FOV tweens run side by side in UpdateAuto, and AUTO lasts until both
			// weights reach 1.
			m_mode = eMode.AUTO;
		}

		/// <summary>Fov取得</summary>
		public float GetCameraFov()
		{
			return m_camera.fieldOfView;
		}

		/// <summary>移動中</summary>
		public bool IsMoving { get { return m_mode == eMode.AUTO; } }

		/// <summary>LerpAngleの逆を行う、Fromのところ</summary>
		private float InverseLerpAngle(float from, float to, float value)
		{
			// When both limits are zero there is no range, and 0 is returned without measuring.
			if ( from == 0.0f && to == 0.0f ) {
				return 0.0f;
			}
			float f = Mathf.Abs(Mathf.DeltaAngle(from, value));
			float t = Mathf.Abs(Mathf.DeltaAngle(to, value));
			// The result is the share of the angular distance lying on the from side. For example,
			// from -30 and to 30 at a value of 5 give 35 / (35 + 25) = 0.583.
			float result = f / (f + t);
			result = Mathf.Clamp01(result);
			return result;
		}

		/// <summary>アクティブ機能を初期化</summary>
		public void InitActiveCamera(ActiveParam param)
		{
			// The object is kept by reference, so later changes by either side are seen by the
			// other.
			m_activeParam = param;
		}

		/// <summary>アクティブカメラ開始</summary>
		public void StartActiveCamera()
		{
			// InitActiveCamera must have been called first. The camera is placed at once instead
			// of waiting for the next Update.
			m_mode = eMode.ACTIVE;
			UpdateActiveCamera();
		}

		/// <summary>アクティブのパラメータを渡す</summary>
		public ActiveParam GetActiveParam()
		{
			return m_activeParam;
		}

		/// <summary>通常タッチ入力の操作更新</summary>
		private void UpdateTouch()
		{
			// ポインタが上にいるとき
			if ( Utility.IsPointerOverGameObject() || ( DyScene.Instance.FlowerMenu !=null && DyScene.Instance.FlowerMenu.IsSlide ) || (DyScene.Instance.CommonMenu != null && DyScene.Instance.CommonMenu.slideMgr.isOpenMenu) || (DyScene.Instance.CommonMenu4Menu != null && DyScene.Instance.CommonMenu4Menu.slideMgr.isOpenMenu)) {
				// Input is ignored while the pointer is over UI or while any of the menus is
				// sliding or open.
				return;
			}

			// ピンチ入力
			if ( m_mode != eMode.MOTION_ROLL && InputManager.Instance.PinchDelta != 0.0f ) {
				float fov = m_camera.fieldOfView;
				// Pinching out lowers the field of view. For example, a PinchDelta of 0.1
				// subtracts 4 degrees before clamping to 30..70.
				float add = START_ROLL_Y * InputManager.Instance.PinchDelta;
				add = -add;
				fov = Mathf.Clamp(fov + add, CONTROL_FOV_MIN, CONTROL_FOV_MAX);
				m_camera.fieldOfView = fov;
				IsTouched = true;
			}

			// 入力がないとき
			TouchInfo touch = InputManager.Instance.GetTouchInfo(0);
			if ( touch == null || !touch.isMoved ) {
				return;
			}
			IsTouched = true;
			ControlParam param = m_controlParam[m_currentControlParam];

			// 主観モードの場合
			if ( m_mode == eMode.ROLL || m_mode == eMode.MOTION_ROLL ) {
				// Vertical drag changes the pitch weight and horizontal drag changes the yaw
				// weight. For example, a delta.y of 100 adds 0.1 to m_rollWeight.x.
				param.m_rollWeight.x += touch.delta.y * WEIGHT_ROLLY_ADD;
				param.m_rollWeight.y += touch.delta.x * WEIGHT_ROLLX_ADD;
				param.m_rollWeight.x = Mathf.Clamp01(param.m_rollWeight.x);
				param.m_rollWeight.y = Mathf.Clamp01(param.m_rollWeight.y);
			}
			// カメラ移動の場合
			else if ( m_mode == eMode.MOVE ) {
				param.m_moveWeight.x += touch.delta.y  * WEIGHT_MOVEX_ADD;
				// The horizontal drag sign is inverted for movement compared with roll.
				param.m_moveWeight.y += -touch.delta.x * WEIGHT_MOVEY_ADD;
				param.m_moveWeight.x = Mathf.Clamp01(param.m_moveWeight.x);
				param.m_moveWeight.y = Mathf.Clamp01(param.m_moveWeight.y);
			}
		}

		/// <summary>カメラ座標更新</summary>
		private void UpdateCamera()
		{
			ControlParam param = m_controlParam[m_currentControlParam];
			if ( param.m_setting == null ) {
				return;
			}

			// 回転と移動を合成
			param.m_moveX = Mathf.Lerp(param.m_setting.TopMoveAngle, param.m_setting.BottomMoveAngle, param.m_moveWeight.x);
			param.m_moveY = Mathf.Lerp(param.m_setting.RightMoveAngle, param.m_setting.LeftMoveAngle, param.m_moveWeight.y);
			param.m_rollX = Mathf.Lerp(param.m_setting.TopRollAngle, param.m_setting.BottomRollAngle, param.m_rollWeight.x);
			param.m_rollY = Mathf.Lerp(param.m_setting.LeftRollAngle, param.m_setting.RightRollAngle, param.m_rollWeight.y);
			// The offset is turned by the move angles in the base frame and then into world space
			// by m_baseRot, and the camera is placed at the target plus that offset.
			Vector3 offset = new Vector3(0.0f, 0.0f, param.m_radius);
			Quaternion rot = Quaternion.Euler(param.m_moveX, param.m_moveY, 0.0f);
			offset = rot * offset;
			offset = param.m_baseRot * offset;
			SetCameraPos(param.m_targetPos + offset);
			// The camera looks back along -offset at the target, and the roll is applied in that
			// local frame, so the view turns without the camera moving.
			rot = Quaternion.LookRotation(-offset);
			Quaternion rollRot = Quaternion.Euler(param.m_rollX, param.m_rollY, 0.0f);
			m_cameraTrans.rotation = rot * rollRot;
		}

		/// <summary>カメラ座標更新</summary>
		private void UpdateMotionRollCamera()
		{
			ControlParam param = m_controlParam[m_currentControlParam];
			if ( param.m_setting == null ) {
				return;
			}

			// 回転を合成
			param.m_rollX = Mathf.Lerp(param.m_setting.TopRollAngle, param.m_setting.BottomRollAngle, param.m_rollWeight.x);
			param.m_rollY = Mathf.Lerp(param.m_setting.LeftRollAngle, param.m_setting.RightRollAngle, param.m_rollWeight.y);
			Quaternion rollRot = Quaternion.Euler(param.m_rollX, param.m_rollY, 0.0f);
			// The roll is applied on top of the rotation already on the transform rather than on a
			// stored base, so it combines with whatever rotation is there.
			m_cameraTrans.rotation = m_cameraTrans.rotation * rollRot;
		}

		/// <summary>
		/// These return the angles last computed for the current slot by UpdateCamera or
		/// UpdateMotionRollCamera.
		/// </summary>
		public float GetMoveX { get { return m_controlParam[m_currentControlParam].m_moveX; } }
		public float GetMoveY { get { return m_controlParam[m_currentControlParam].m_moveY; } }
		public float GetRollX { get { return m_controlParam[m_currentControlParam].m_rollX; } }
		public float GetRollY { get { return m_controlParam[m_currentControlParam].m_rollY; } }

		/// <summary>自動移動の更新</summary>
		private void UpdateAuto()
		{
			float delta = Time.deltaTime;
			bool isEnd = true;
			// The check comes before the increment, so a tween that crosses 1 still counts as
			// running that frame, and the mode changes on the next frame.
			if ( m_autoWeight < 1.0f ) {
				m_autoWeight += m_autoSpeed * delta;
				float w = m_autoWeight;
				if ( !m_isAutoLinear ) {
					// The curve is OutExpo unless linear was requested. In linear mode a weight
					// past 1 is clamped by the Lerp calls, so the camera lands on the target.
					w = Tween.Evaluate(Tween.EasingFunc.OutExpo, 0.0f, 1.0f, m_autoWeight);
				}
				SetCameraPos(Vector3.Lerp(m_autoStartPos, m_autoTargetPos, w));
				m_cameraTrans.rotation = Quaternion.Lerp(m_autoStartRot, m_autoTargetRot, w);
				isEnd = false;
			}
			if ( m_fovWeight < 1.0f ) {
				m_fovWeight += m_fovSpeed * delta;
				float w = m_fovWeight;
				if ( !m_isFovLinear ) {
					w = Tween.Evaluate(Tween.EasingFunc.OutExpo, 0.0f, 1.0f, m_fovWeight);
				}
				m_camera.fieldOfView = Mathf.Lerp(m_fovStart, m_fovTarget, w);
				isEnd = false;
			}
			// 移動が完了した場合
			if ( isEnd ) {
				// The completion mode is applied once, then reset to STOP for the next tween.
				m_mode = m_afterAutoMode;
				m_afterAutoMode = eMode.STOP;
				// The callback runs only after both tweens finish.
				if ( m_autoCallback != null && m_autoCallback() ) {
					m_autoCallback = null;
				}
			}
		}

		/// <summary>アクティブタッチ操作アップデート</summary>
		private void UpdateActiveTouch()
		{
			// ポインタが上にいるとき
			if ( Utility.IsPointerOverGameObject() ) {
				return;
			}

			// ピンチ入力
			if ( InputManager.Instance.PinchDelta != 0.0f ) {
				// A pinch changes the radius and returns, so a drag in the same frame is ignored.
				float add = InputManager.Instance.PinchDelta * m_activeParam.m_radiusSpeed;
				m_activeParam.m_radius += add;
				m_activeParam.m_radius = Mathf.Clamp(m_activeParam.m_radius, m_activeParam.m_radiusMin, m_activeParam.m_radiusMax);
				IsTouched = true;
				return;
			}

			// 入力がないとき
			TouchInfo touch = InputManager.Instance.GetTouchInfo(0);
			if ( touch == null || !touch.isMoved ) {
				return;
			}
			IsTouched = true;
			m_activeParam.m_angleX += touch.delta.y * m_activeParam.m_angleSpeed;
			// Pitch is clamped to its range, while yaw has no bound and can wrap around the
			// target.
			m_activeParam.m_angleX = Mathf.Clamp(m_activeParam.m_angleX, m_activeParam.m_angleXMin, m_activeParam.m_angleXMax);
			m_activeParam.m_angleY -= touch.delta.x * m_activeParam.m_angleSpeed;
		}

		/// <summary>アクティブ座標更新</summary>
		private void UpdateActiveCamera()
		{
			// The orbit is built in m_targetTrans's local space, so it follows the target's
			// position, rotation and scale. m_targetOffset is then added in world space.
			Vector3 offset = new Vector3(0.0f, 0.0f, m_activeParam.m_radius);
			Quaternion rot = Quaternion.Euler(m_activeParam.m_angleX, m_activeParam.m_angleY, 0.0f);
			offset = rot * offset;
			rot = Quaternion.LookRotation(-offset);
			rot = m_activeParam.m_targetTrans.rotation * rot;
			offset = m_activeParam.m_targetTrans.TransformPoint(offset);
			offset += m_activeParam.m_targetOffset;
			SetCameraPos(offset);
			m_cameraTrans.rotation = rot;
		}

		/// <summary>モード切り替え</summary>
		public eMode ChangeMode()
		{
			// Toggles between MOVE and ROLL; any other mode, AUTO or ACTIVE included, switches to
			// MOVE.
			if ( m_mode == eMode.MOVE ) {
				m_mode = eMode.ROLL;
			} else {
				m_mode = eMode.MOVE;
			}

			return m_mode;
		}
	}
}
