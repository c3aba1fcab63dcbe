/*
 * Keeps the ordered list of targets a lock-on weapon has locked. Each entry links an enemy or
 * enemy bullet to an optional on-screen mark and to its own list node. The number of entries is
 * capped by the weapon's remaining bullets, so Initialize must set the weapon before any
 * AddTarget. A firing weapon takes GetFirstTargetObject and then RemoveTarget, consuming targets
 * oldest first.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh {
	public class ShPlayerWeaponLockOnObject {
		/// <summary>
		/// Set from AddLast, so RemoveTarget unlinks the entry directly without searching.
		/// </summary>
		public LinkedListNode<ShPlayerWeaponLockOnObject> node;
		public ShEnemyObject              targetEnemy;
		public ShBulletObjectEnemy        targetBullet;
		public ShUILockOn                 uiLockOn;
	}

	public class ShPlayerWeaponLockOn {
		private LinkedList<ShPlayerWeaponLockOnObject> mLockList;

		public ShPlayerWeaponLockOn() {
			mLockList = new LinkedList<ShPlayerWeaponLockOnObject>();
		}

		public ShPlayerWeapon weapon { get; private set; }

		public int lockCount {
			get {
				return mLockList.Count;
			}
		}

		public void Initialize( ShPlayerWeapon we ) {
			weapon = we;
		}

		public void ClearLockList() {
			foreach( var lockOn in mLockList ) {
				if( null == lockOn.uiLockOn ) {
					continue;
				}
				// Clearing frees each mark, while RemoveTarget only hides it.
				lockOn.uiLockOn.Free();
			}
			mLockList.Clear();
		}

		public ShPlayerWeaponLockOnObject GetFirstTargetObject() {
			if( mLockList.IsEmpty() ) {
				return null;
			}

			var node = mLockList.First;
			return node.Value;
		}

		/// <summary>
		/// True means full. For example, 5 remaining bullets with 5 locks leaves 0, so a sixth
		/// target is refused.
		/// </summary>
		private bool CheckLockLimit() {
			var remainLockCount = weapon.remainBulletCount - mLockList.Count;
			if( remainLockCount <= 0 ) {
				//MaxMagazineCountを超えてロックできないようにする
				return true;
			}
			return false;
		}

		public bool AddTarget( ShBulletObjectEnemy bullet, bool dispLockMark ) {
			if( CheckLockLimit() ) {
				return false;
			}

			var obj = new ShPlayerWeaponLockOnObject();
			obj.targetBullet = bullet;

			// Without a mark the entry still counts toward the limit.
			if( dispLockMark ) {
				obj.uiLockOn = LanbeTix.SingletonBehaviour<ShUILockOnController>.Instance.Alloc();
				obj.uiLockOn.Play( bullet );
			} else {
				obj.uiLockOn = null;
			}

			obj.node = mLockList.AddLast( obj );

			return true;
		}

		public bool AddTarget( ShEnemyObject enemy, bool dispLockMark ) {
			if( CheckLockLimit() ) {
				return false;
			}

			var obj = new ShPlayerWeaponLockOnObject();
			obj.targetEnemy = enemy;
			if( dispLockMark ) {
				obj.uiLockOn = LanbeTix.SingletonBehaviour<ShUILockOnController>.Instance.Alloc();
				obj.uiLockOn.Play( enemy );
			} else {
				obj.uiLockOn = null;
			}
			obj.node = mLockList.AddLast( obj );

			return true;
		}

		/// <summary>
		/// 特定の対象をリストから削除する
		/// </summary>
		/// <param name="lockOnObject"></param>
		public void RemoveTarget( ShPlayerWeaponLockOnObject lockOnObject ) {
			if( null == lockOnObject ) {
				return;
			}
			// LinkedList.Remove throws InvalidOperationException when the node is not in this
			// list, so an entry must not be removed twice or after ClearLockList.
			mLockList.Remove( lockOnObject.node );
			if( null != lockOnObject.uiLockOn ) {
				lockOnObject.uiLockOn.Hide();
			}
		}
	}
}
