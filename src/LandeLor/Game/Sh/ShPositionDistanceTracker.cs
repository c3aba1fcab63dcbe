/*
 * Moves the object each Update to the position that trackParent.GetAwayPosition returns for its
 * current position and distance. LateUpdate records the transform every frame. While tracking is
 * disabled, Update restores that recorded pose, undoing any other movement from earlier in the
 * frame.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
/// @brief ある位置をトレースする
/// @note
/// 追跡対象から、常に指定された距離を保って追跡する。
/// 左右への追跡
/// 上下への追跡
public class ShPositionDistanceTracker : MonoBehaviour
{
	// public
	//! 基準となる位置を見るオブジェクト
	public ShPositionHistory trackParent;
	//! 追跡の距離
	public float distance;
	public bool enableTracking;
	//! 前のフレームの位置
	Vector3 mPrevPosition;
	Quaternion mPrevRotation;

	void Start()
	{
		// A distance of 0 or less is replaced by the starting distance to trackParent.
		if(null != trackParent && 0f >= distance)
		{
			//追跡対象との距離が指定されていない場合には初期時点での距離を固定値として記憶しておく
			var diff = this.transform.position - trackParent.transform.position;
			distance = diff.magnitude;
		}
		// Start turns tracking on regardless of the inspector value.
		enableTracking = true;
		this.mPrevPosition = this.transform.position;
		this.mPrevRotation = this.transform.rotation;
	}

	void Update()
	{
		if(null == trackParent)
			return;
		if(!enableTracking)
		{
			StayTransform();
			return;
		}
		var posi = trackParent.GetAwayPosition(transform.position, distance);
		transform.position = posi;
	}

	void LateUpdate()
	{
		this.mPrevPosition = this.transform.position;
		this.mPrevRotation = this.transform.rotation;
	}

	public void StayTransform()
	{
		this.transform.position = mPrevPosition;
		this.transform.rotation = mPrevRotation;
	}

	public void SetEnableTracking(bool enabled_)
	{
		this.enableTracking = enabled_;
	}
} // class ShPositionDistanceTracker
} // namespace LandeLor.Game.Sh
