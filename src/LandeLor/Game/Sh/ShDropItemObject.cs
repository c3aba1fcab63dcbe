/*
 * Drives one pooled drop item through two timed motions: a splash away from its spawn point, then
 * a pull toward a target player. Begin shows the child object that matches the item type, picks a
 * random splash end point and starts the splash timer. Each paused-aware update runs the current
 * phase delegate; when the pull finishes it raises onAbsorb and reports completion, and the item
 * frees itself and deactivates. Until then the item takes the camera's inverse character rotation
 * every frame.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// ドロップアイテム
	/// </summary>
	public class ShDropItemObject : ShObject
	{
		/// <summary>
		/// Indexed by DropItemType value; Begin turns on only the entry whose index equals the
		/// requested type.
		/// </summary>
		public GameObject[] itemObjects;

		// Linked List.
		public LinkedListNode<ShDropItemObject> node { get; set; }

		// オブジェクト情報.
		public DropItemType itemType { get; set; }
		public ShEnemyObject enemy { get; set; }

		protected override void DoObjectAwake()
		{
			mTimer = new ShDemoTimerWithoutScale();
		}

		/// <summary>
		/// The phase delegate returns true only when the pull has finished, which frees the item.
		/// </summary>
		protected override void PausableUpdate()
		{
			if (mUpdate())
			{
				Kill();
			}
			else
			{
				transform.localRotation = SingletonBehaviour<ShCameraManager>.Instance.inverseCharacterRotation;
			}
		}

		// スプラッシュアップ.
		private bool Update_Splash()
		{
			// Ease-out so the item moves fast at first and settles at the splash end point.
			float interpolation = LanbeTix.Math.Tween.EasingOutQuad(0f, 1f, mTimer.ElapsedRate01());
			transform.position = Vector3.Lerp(mStartPosition, mEndPosition, interpolation);
			if (mTimer.IsElapsed())
			{
				// プレイヤー方向に吸引.
				mStartPosition = transform.position;
				// The pull duration is distance divided by the configured speed, so an item 6
				// units away with speed 12 takes 0.5 seconds; the target can keep moving during
				// that time.
				float time = (transform.position - GetTargetPosition()).magnitude / mTargetPlayer.config.dropItemSpeed;
				mTimer.Begin(time); 
				mUpdate   = Update_Absorb;
			}
			return false;
		}

		// 吸引.
		private bool Update_Absorb()
		{
			Vector3 targetPosition = GetTargetPosition();
			// Ease-in cubic starts slowly and speeds up, and the end point is re-read each frame
			// so the item follows a moving player.
			float interpolation = LanbeTix.Math.Tween.EasingInCubic(0f, 1f, mTimer.ElapsedRate01());
			Vector3 absorbPosition = Vector3.Lerp(mStartPosition, targetPosition, interpolation);
			transform.position = absorbPosition;

			if (mTimer.IsElapsed())
			{
				if (false == mTargetPlayer.IsDead())
				{
					// The pickup effect is skipped for a dead player, but onAbsorb is still
					// raised.
					SingletonBehaviour<ShFxController>.Instance.Emit(FxID.ItemGet, mTargetPlayer.GetDamageFxPosition(), false);
				}

				if(onAbsorb != null){
					onAbsorb(this);
				}
				return true;
			}
			return false;
		}

		public override void Free()
		{
			base.Free();
			gameObject.SetActive(false);
		}

		private void Kill()
		{
			Free();
		}

		/// <summary>
		/// While the player lives, remembers their position; once dead, aims 3 units along z past
		/// that last remembered spot.
		/// </summary>
		private Vector3 GetTargetPosition()
		{
			if (mTargetPlayer.IsDead())
			{
				Vector3 toPosition = mLastLivingPlayerPosition;
				toPosition.z += 3f;
				return toPosition;
			}
			else
			{
				mLastLivingPlayerPosition = mTargetPlayer.currentPosition;
				return mTargetPlayer.currentPosition;
			}
		}
			
		// 始め.
		public void Begin(DropItemType itemType, Vector3 position, ShPlayer targetPlayer, float angle = 0f, float lengthScale = 1f)
		{
			gameObject.SetActive(true);
			for (int i = 0; i < itemObjects.Length; ++i)
			{
				if (itemType == (DropItemType)i)
				{
					itemObjects[i].SetActive(true);
				}
				else
				{
					itemObjects[i].SetActive(false);
				}
			}

			mTargetPlayer     = targetPlayer;
			mStartPosition    = position;
			Quaternion axis   = Quaternion.AngleAxis(angle, Vector3.up);
			Vector3 direction = axis * Vector3.forward * lengthScale;
			// The splash distance is a random length between the player config's min and max,
			// multiplied by lengthScale.
			mEndPosition      = position + direction * UnityEngine.Random.Range(targetPlayer.config.dropItemSplashMinLength, targetPlayer.config.dropItemSplashMaxLength);
			transform.position = position;
			mUpdate = Update_Splash;
			mTimer.Begin(targetPlayer.config.dropItemSplashTime);
		}

		// 吸引を呼んだ時のコールバック.
		public Action<ShDropItemObject> onAbsorb { get; set; }

		// 情報
		protected Vector3 mStartPosition;
		private Vector3 mEndPosition;
		private ShDemoTimerWithoutScale mTimer;
		private ShPlayer mTargetPlayer;
		private Vector3 mLastLivingPlayerPosition;
		private System.Func<bool> mUpdate;
	}
}
