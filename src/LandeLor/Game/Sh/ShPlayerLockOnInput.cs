/*
 * Runs a touch-driven lock-on and fire cycle as a state machine: each Update calls whichever of
 * Update_Idle, Update_Input or Update_Fire mUpdate currently holds. Idle waits for a touch while a
 * controllable player is neither freezing nor reloading, then locks once. Input rescans every
 * weapon rapidTime while the touch is held. Fire requests fire each frame until the weapon has no
 * lock-on target left, then ends fire and resets to Idle. Every state fetches the player again
 * each frame instead of caching it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor
{
	namespace Game
	{
		namespace Sh
		{
			public class ShPlayerLockOnInput
			{
				/// <summary>
				/// Current state method; Reset sets it to Update_Idle, so it is never null after
				/// construction.
				/// </summary>
				System.Action mUpdate = null;
				/// <summary>
				/// Seconds collected in Update_Input toward the next rescan.
				/// </summary>
				float mTime = 0;

				public ShPlayerLockOnInput()
				{
					Reset();
				}

				public void Reset()
				{
					mTime = 0;
					mUpdate = Update_Idle;
				}

				public void Update()
				{
					mUpdate();
				}

				private void Update_Idle()
				{
					if (InputManager.isTouchEmpty) return;

					var player = ShPlayerController.Instance.GetControlablePlayer();
					if (null == player) return;

					if (player.isFreezing) return;

					if (player.weapon.isReloading) return;

					// A failed lock keeps the Idle state, so the same touch is tried again next
					// frame.
					if (Lock() == false) return;

					// CheckAllLock is true only while lockOnTargetCount is above zero; in that
					// case scanning is skipped and firing starts at once.
					if (CheckAllLock())
					{
						mUpdate = Update_Fire;
						return;
					}

					// Zeroed so the first rescan waits a full rapidTime after the initial lock.
					mTime = 0;
					mUpdate = Update_Input;
				}

				private void Update_Input()
				{
					var player = ShPlayerController.Instance.GetControlablePlayer();
					if (null == player)
					{
						Reset();
						return;
					}

					// Lifting the touch ends scanning and moves to Fire even when nothing new was
					// locked.
					if (InputManager.isTouchEmpty)
					{
						mUpdate = Update_Fire;
						return;
					}

					mTime += ShTimeBehaviour.deltaTime;
					if (mTime < player.weapon.rapidTime) return;
					// Subtracting keeps the surplus: with rapidTime 0.1 and mTime reaching 0.13, a
					// scan runs and 0.03 carries into the next interval.
					mTime -= player.weapon.rapidTime;

					if (Lock() == false) return;

					if (CheckAllLock())
					{
						mUpdate = Update_Fire;
						return;
					}

					// 指定時間をスキャンし、ロック可能なものをロックしたらあとはFireを待つ。
				}

				/// <summary>
				/// With no player this state just returns and stays in Fire, so it does not Reset
				/// as the other states do.
				/// </summary>
				private void Update_Fire()
				{
					var player = ShPlayerController.Instance.GetControlablePlayer();
					if (null == player) return;

					// Fire start is requested again on every frame that a lock-on target remains.
					if (player.weapon.hasLockOnTarget)
					{
						player.RequestFireStart();
						return;
					}

					player.RequestFireEnd();
					Reset();
					return;
				}

				private bool CheckAllLock()
				{
					var player = ShPlayerController.Instance.GetControlablePlayer();
					if (null == player) return false;

					if (player.weapon.lockOnTargetCount <= 0) return false;

					return true;
				}

				/// <summary>
				/// Casts three parallel segments from the muzzle to the touch point on the XZ plane
				/// (centre, and 0.3 units to each side), merges the bullets and enemies they touch
				/// without duplicates, and returns whatever the weapon's AddLockTargetList returns.
				/// </summary>
				private bool Lock()
				{
					var player = ShPlayerController.Instance.GetControlablePlayer();
					if (null == player) return false;

					if (player.weapon.isLockOnWeapon == false) return false;

					var touch_position = ShPlayerController.Instance.touchWorldPosition;
					// Flattens the touch point to y = 0 so the segment lies in the same plane as
					// the muzzle XZ position.
					touch_position.y = 0;

					var start_position = player.GetMuzzlePositionXZ();
					var end_position = touch_position;

					var bullets = LanbeTix.SingletonBehaviour<ShBulletManager>.Instance.SearchContactDestroyableBullets(start_position, end_position);
					var enemies = ShEnemyController.Instance.SearchContactEnemies(start_position, end_position);

					var direction = end_position - start_position;
					direction.Normalize();

					// Crossing a horizontal direction with up gives the horizontal perpendicular;
					// if the touch is on the muzzle the direction is zero, the offset is zero and
					// all three scans are identical.
					var cross = Vector3.Cross(direction, Vector3.up);
					cross = cross.normalized * 0.3f;

					var start_positionR = start_position + cross;
					var end_positionR = end_position + cross;

					var bulletsR = LanbeTix.SingletonBehaviour<ShBulletManager>.Instance.SearchContactDestroyableBullets(start_positionR, end_positionR);
					var enemiesR = ShEnemyController.Instance.SearchContactEnemies(start_positionR, end_positionR);

					var start_positionL = start_position - cross;
					var end_positionL = end_position - cross;

					var bulletsL = LanbeTix.SingletonBehaviour<ShBulletManager>.Instance.SearchContactDestroyableBullets(start_positionL, end_positionL);
					var enemiesL = ShEnemyController.Instance.SearchContactEnemies(start_positionL, end_positionL);

					List<ShBulletObjectEnemy> bullets_all = new List<ShBulletObjectEnemy>(32);
					List<ShEnemyObject> enemies_all = new List<ShEnemyObject>(32);

					// 重複を省く
					AddBullet(bullets_all, bullets);
					AddBullet(bullets_all, bulletsR);
					AddBullet(bullets_all, bulletsL);
					// An empty merge is passed on as null rather than as an empty list.
					if (bullets_all.IsEmpty()) bullets_all = null;

					AddEnemy(enemies_all, enemies);
					AddEnemy(enemies_all, enemiesR);
					AddEnemy(enemies_all, enemiesL);
					if (enemies_all.IsEmpty()) enemies_all = null;

					return player.weapon.AddLockTargetList(enemies_all, bullets_all);
				}

				/// <summary>
				/// Appends only items not already in listAll; a null input list is ignored.
				/// </summary>
				private void AddEnemy(List<ShEnemyObject> listAll, List<ShEnemyObject> list)
				{
					if (null == list) return;
					for (int i = 0; i < list.Count; ++i)
					{
						var target = list[i];
						if (listAll.Contains(target)) continue;
						listAll.Add(target);
					}
				}

				private void AddBullet(List<ShBulletObjectEnemy> listAll, List<ShBulletObjectEnemy> list)
				{
					if (null == list) return;
					for (int i = 0; i < list.Count; ++i)
					{
						var target = list[i];
						if (listAll.Contains(target)) continue;
						listAll.Add(target);
					}
				}
			}
		}
	}
}
