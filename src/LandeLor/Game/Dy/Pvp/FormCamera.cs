/*
 * Positions a camera a fixed distance behind a look-at point, along the back direction of the
 * rotation in formationSetting, and animates its orthographic size and position between long and
 * short framings. SwitchCameraMode captures the current values and the targets, then Update runs
 * m_updaterRange each frame until the eased interpolation ends. m_updaterMove chains touch states
 * from idle to drag to inertia and back. Touch screen positions are turned into world points with
 * two ScreenToWorldPoint passes.
 */
namespace LandeLor.Game.Dy.Pvp
{
	using UnityEngine;


	public class FormCamera : MonoBehaviour
	{
		//---

		public enum CameraMode {
			Long,
			Short,
		}

		//---

		public FormationSetting formationSetting {get; set;}

		/// <summary>
		/// Taken from the same GameObject in Awake, so transform.position below is this camera's
		/// position; most methods return early or give zero while it is null.
		/// </summary>
		public Camera myCamera {get; private set;}
		GameObject m_moveTrackObj;

		//---

		Vector3 m_dragStartPos = Vector3.zero;
		Vector3 m_dragLatestPos = Vector3.zero;

		Vector3 m_inertiaVec = Vector3.zero;
		Vector3 m_inertiaDir = Vector3.zero;
		float m_inertiaVelocity;


		/// <summary>
		/// Idle switches to Drag when touch 0 begins or moves, Drag switches to Inertia when the
		/// touch ends or is lost, and Inertia returns to Idle on its next call.
		/// </summary>
		System.Action m_updaterMove;


		/// <summary>
		/// Switch state: base values are captured when a switch starts, targets come from
		/// formationSetting, and elapsed and total time drive the rate; all are zeroed when a
		/// switch finishes.
		/// </summary>
		float		m_rangeBaseRange;
		float		m_rangeTargetRange;
		float		m_rangeSwitchDeltaTime;
		float		m_rangeSwitchTime;
		Vector3		m_rangeBasePos = Vector3.zero;
		Vector3		m_rangeTargetPos = Vector3.zero;

		System.Action m_updaterRange;

		//---

		void Awake()
		{
			myCamera = GetComponent<Camera>();

			m_updaterMove = UpdateMove_Idle;
			m_updaterRange = UpdateRange_Idle;

			// If formationSetting is still null here, CalcPositionByLookAt returns Vector3.zero
			// and the camera is placed at the origin.
			SetPositionByLookAt( Vector3.zero );
			ClearTraceObject();
		}

		void Update()
		{

			{// range
				if( m_updaterRange != null )	m_updaterRange();
			}
		}

		public void SetTraceObject( GameObject _obj )
		{
			m_moveTrackObj = _obj;
		}

		public void ClearTraceObject()
		{
			m_moveTrackObj = null;
		}

		//--------

		void UpdateMove_Idle()
		{
			var touchInfo = LanbeTix.InputManager.Instance.GetTouchInfo(0);

			if( touchInfo != null ) {

				if( touchInfo.isBegan ||touchInfo.isMoved ) {
					m_dragStartPos = (myCamera.transform.localPosition);
					m_dragLatestPos = m_dragStartPos;
					m_updaterMove = new System.Action( UpdateMove_Drag );
				}

			}


		}

		void UpdateMove_Drag()
		{
			var touchInfo = LanbeTix.InputManager.Instance.GetTouchInfo(0);

			if( touchInfo != null && touchInfo.state != LanbeTix.TouchState.ENDED ) {
				// ドラッグ中
				Vector3 prePos = CalcWorldPosByScreenPos( touchInfo.nativePrevPosition );
				Vector3 nowPos = CalcWorldPosByScreenPos( touchInfo.nativePosition );

				// Both touch positions go through the same projection, so moveVec is this frame's
				// finger motion in world space; for example, (1,0,2) to (1.5,0,2) adds 0.5 in x to
				// m_dragLatestPos.
				Vector3 moveVec = nowPos - prePos;
				m_dragLatestPos += moveVec;

				// カメラ位置にドラッグ量を反映
				SetPositionByLookAt( m_dragLatestPos );
			} else {
				// ドラッグ終了
				m_updaterMove = new System.Action( UpdateMove_Inertia );
			}
		}

		void UpdateMove_Inertia()
		{
			m_updaterMove = new System.Action( UpdateMove_Idle );
		}

		//------

		public void SwitchCameraMode( CameraMode _mode, float _time = 0 )
		{
			// どうししようもない状況ならバグと割り切って何もしない
			if( formationSetting == null )			return;
			if( myCamera == null )					return;

			m_updaterRange = new System.Action( UpdateRange_Switch );

			m_rangeSwitchTime = _time;
			m_rangeSwitchDeltaTime = 0;

			m_rangeBaseRange = 0;
			m_rangeTargetRange = 0;

			// Only an orthographic camera gets targets; otherwise the ranges stay at the zeros set
			// above.
			if( myCamera.orthographic ) {
				m_rangeBaseRange = myCamera.orthographicSize;
				m_rangeBasePos = myCamera.transform.localPosition;

				switch( _mode ) {
					case CameraMode.Long :
						m_rangeTargetRange = formationSetting.cameraLongSize;
						Vector3 longLookAt = formationSetting.cameraLongLookAt + formationSetting.cameraLongOffsetPos;
						m_rangeTargetPos = CalcPositionByLookAt( longLookAt );
						break;
					case CameraMode.Short :
						m_rangeTargetRange = formationSetting.cameraShortSize;
						Vector3 shortLookAt = formationSetting.cameraShortLookAt + formationSetting.cameraShortOffsetPos;
						m_rangeTargetPos = CalcPositionByLookAt( shortLookAt );
						break;
				}
			} else {
			}

			// With no duration, the switch runs once right here: the rate is 1, so size and
			// position reach the targets and the updater returns to Idle in this call.
			if( _time <= 0 ) {
				// 一発で
				m_updaterRange();
			}
		}


		void UpdateRange_Idle()
		{

		}

		void UpdateRange_Switch()
		{


			if( myCamera != null ) {

				// 切り替え中
				bool end = false;

				m_rangeSwitchDeltaTime += LanbeTix.TimeWrapper.deltaTime;
				// Elapsed time is clamped to the total, so the last frame uses a rate of exactly
				// 1.
				if( m_rangeSwitchTime < m_rangeSwitchDeltaTime ) {
					m_rangeSwitchDeltaTime = m_rangeSwitchTime;
					end = true;
				}

				float rate = 1;
				if( 0 < m_rangeSwitchTime ) {
					rate = m_rangeSwitchDeltaTime / m_rangeSwitchTime;
				}

				float ratio;
				ratio = LanbeTix.Math.Tween.EasingOutQuart( 0, 1, rate );

				// 現在値を求める
				float curRange	= m_rangeTargetRange - m_rangeBaseRange;
				curRange		*= ratio;
				curRange		+= m_rangeBaseRange;

				Vector3	curPos	= m_rangeTargetPos - m_rangeBasePos;
				curPos			*= ratio;
				curPos			+= m_rangeBasePos;

				// カメラを更新する
				if( myCamera.orthographic ) {
					myCamera.orthographicSize = curRange;
				} else {
				}

				myCamera.transform.localPosition = curPos;

				if( end == false )	return;
			}

			// Reached when the switch has ended or the camera is gone.
			m_rangeSwitchTime = 0;
			m_rangeSwitchDeltaTime = 0;

			m_rangeBaseRange = 0;
			m_rangeTargetRange = 0;

			m_updaterRange = UpdateRange_Idle;
		}



		/// Lookat位置から、本来のカメラ位置を算出するための関数
		public Vector3 CalcPositionByLookAt( Vector3 _lookAt )
		{
			if( formationSetting != null ) {
				// 後ろ方向
				Vector3 rotatedTransform = -1 * (Quaternion.Euler( formationSetting.cameraTrans.rotate ) * Vector3.forward);
				// カメラの距離反映
				rotatedTransform *= formationSetting.cameraDistance;

				// カメラの位置を反映する
				rotatedTransform += _lookAt;

				return rotatedTransform;
			}
			return Vector3.zero;
		}

		/// カメラを指定位置へ動かす
		public void SetPositionByLookAt( Vector3 _lookAt )
		{
			if( myCamera == null )	return;

			Vector3 rotatedTransform = CalcPositionByLookAt( _lookAt );

			myCamera.transform.localPosition = rotatedTransform;
		}

		/// 座標変換
		public Vector3 CalcWorldPos( LanbeTix.TouchInfo _ti )
		{
			Vector3 vNativeScreen = _ti.nativePosition;

			return CalcWorldPosByScreenPos( vNativeScreen );
		}

		public Vector3 CalcWorldPosByScreenPos( Vector3 _nativeScreenPos )
		{
			if( myCamera == null ) {
				Debug.LogWarning("not exist camera." );
				return Vector3.zero;
			}

			Vector3 vNativeScreen = _nativeScreenPos;
			Camera item = myCamera;

			// The first pass uses a depth of three times the camera height to get a point on the
			// touch ray.
			vNativeScreen.z = Mathf.Abs(transform.position.y) * 3;

			var dip = item.ScreenToWorldPoint(vNativeScreen);

			var end2 = transform.position;

			Vector3 bvec = dip - end2;

			float dot1 = Vector3.Dot( end2, Vector3.up );
			float dot2 = Vector3.Dot( bvec, Vector3.up );
			// Scales the ray by the camera height over the ray's vertical part; the length of the
			// scaled ray becomes the depth for the second pass.
			float dv = dot1 / dot2;

			Vector3 nvec = end2 + (bvec * dv);

			var vMagVec = nvec - end2;
			var mag = vMagVec.magnitude;
			vNativeScreen.z = mag;

			Vector3 v = item.ScreenToWorldPoint( vNativeScreen );
			return v;
		}

		/// ドラッグ可能範囲からはみ出さないように位置を補正する
		Vector3 ClampWorldPos( Vector3 _pos )
		{
			// ドラッグ可能範囲を確認する
			Vector3 rangeMin = formationSetting.dragAreaMin;
			Vector3 rangeMax = formationSetting.dragAreaMax;

			Vector3 pos = _pos;
			// Each axis is clamped on its own to the drag area; formationSetting must be set,
			// because this method does not check it.
			pos.x = Mathf.Clamp( pos.x, rangeMin.x, rangeMax.x );
			pos.y = Mathf.Clamp( pos.y, rangeMin.y, rangeMax.y );
			pos.z = Mathf.Clamp( pos.z, rangeMin.z, rangeMax.z );

			return pos;
		}
	}
}
