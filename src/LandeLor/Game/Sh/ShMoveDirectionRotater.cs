/*
 * Turns the object to face the direction it moved since the previous frame. It checks in
 * LateUpdate so that movement made in Update is included.
 */
using UnityEngine;


namespace LandeLor.Game.Sh
{
	/// ポジションの移動から向きを割り出す
	/// 対象Objectの移動軌跡に合わせて回転を変更する
	public class ShMoveDirectionRotater : MonoBehaviour
	{
		private Vector3 mPrevPosition;	//!< 前のフレームの位置

		private void Start()
		{
			this.mPrevPosition = this.transform.position;
		}

		private void LateUpdate()
		{
			var diff = this.transform.position - mPrevPosition;
			// Ignores moves under about 0.003 units, keeping the last rotation while the object is
			// stationary.
			if (diff.sqrMagnitude > 0.00001f)
			{
				transform.rotation = Quaternion.FromToRotation(Vector3.forward, diff.normalized);
			}
			this.mPrevPosition = this.transform.position;
		}
	} // class ShMoveDirectionRotater
} // namespace LandeLor.Game.Sh
