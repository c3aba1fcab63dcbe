/*
 * Manages the scene's pooled bullets. It creates the player and enemy BulletPools and hands out
 * bullets from them. Each live bullet is tracked in a player or an enemy LinkedList through its
 * node. Release is deferred: FreeFor* and FreeAll* only queue bullets, and once per frame
 * Update_Main first reports enemy bullets to the scene's danger-area manager, then removes queued
 * bullets from the active lists and returns them to their pools. Setup runs in order: Initialize
 * builds the lists and enemy pools, then RegisterPlayerBulletData and RegisterEnemyExtraPool are
 * called, then PostLoad creates the player pools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh {
	/// <summary>
	/// 弾の管理.
	/// </summary>
	public class ShBulletManager : SingletonBehaviour<ShBulletManager> {
		/// <summary>
		/// 敵の弾一覧.
		/// </summary>
	    public List<BulletPool> enemyPools;

		/// <summary>
		/// Extra enemy pools under caller-chosen int keys, disposed and cleared on each Initialize.
		/// </summary>
		private Dictionary<int, BulletPool> mEnemyExtraPools;
		private List<ShPlayerBulletData> mPlayerBulletDataList;
		/// <summary>
		/// Live bullets in allocation order; each bullet's node points at its own entry, so
		/// removing it needs no search.
		/// </summary>
		private LinkedList<ShBulletObject> mPlayerActiveBullets;
		private LinkedList<ShBulletObject> mEnemyActiveBullets;
		/// <summary>
		/// Bullets waiting for release, emptied by RemoveBullets in each Update_Main.
		/// </summary>
		private List<ShBulletObject> mPlayerRemoveBullets;
		private List<ShBulletObject> mEnemyRemoveBullets;
		/// <summary>
		/// Each distinct player pool listed once, so it can be disposed on the next Initialize.
		/// </summary>
		private List<BulletPool> mPlayerPoolList;
		/// <summary>
		/// Five slots indexed by ShPlayer.index, each holding the pool that player's bullets come
		/// from; several slots may share one pool.
		/// </summary>
		private List<BulletPool> mPlayerPoolIndexList;
		private List<BulletPool> mEnemyPoolList;

		/// <summary>
		/// Holds Update_Idle until Initialize switches it to Update_Main, so no queued bullet is
		/// released before then.
		/// </summary>
		private Action mUpdate;

		public bool isInitialized { get; private set; }

		////////////////////////////////////////////////////////////////////////////////

		protected override void Awake() {
			base.Awake();

			mPlayerBulletDataList = new List<ShPlayerBulletData>();

			mEnemyExtraPools = new Dictionary<int, BulletPool>();

			mUpdate = Update_Idle;
		}

		////////////////////////////////////////////////////////////////////////////////

		private void Update() {
			mUpdate.Invoke();
		}

		private void Update_Idle() {
		}

		private void Update_Main() {
			// Lasers are reported as a continuous danger area from their box bounds and other
			// enemy bullets one by one. This runs before the removal pass, so bullets queued this
			// frame are still reported once more.
			if(null != ShScene.Instance.dangerAreaManager) {
				ForEachActiveEnemyBullets(
					(bullet) => {
						if(bullet is ShBulletObjectEnemy_Laser) {
							BoxCollider collider = bullet.GetBoxColliderComponent();
							if(null != collider) {
								ShScene.Instance.dangerAreaManager.AddContinousDanger(collider.bounds);
							}
						} else {
							ShScene.Instance.dangerAreaManager.AddBullet(bullet);
						}
					}
				);
			}

			RemoveBullets();
		}

		////////////////////////////////////////////////////////////////////////////////

		private void RemoveBullets() {
			RemoveBullets(mEnemyActiveBullets, mEnemyRemoveBullets);
			RemoveBullets(mPlayerActiveBullets, mPlayerRemoveBullets);
		}

		private void RemoveBullets(
			LinkedList<ShBulletObject> activeList,
			List<ShBulletObject> removeList
			) {
			for(int i = 0; i < removeList.Count; ++i) {
				ShBulletObject removeBullet = removeList[i];
				// An entry whose node is already null, such as a bullet queued twice before this
				// pass, is freed again without touching the list.
				if(null == removeBullet.node) {
					removeBullet.Free();
					continue;
				}
				// Remove from the list before Free, because Free clears node.
				activeList.Remove(removeBullet.node);
				removeBullet.Free();
				removeBullet.node = null;
			}
			removeList.Clear();
		}

		////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize() {
			// Fills the shared 361-entry direction table that ShBulletObject.GetAngleDirection
			// reads.
			ShBulletObject.MakeAngleDirection();
			// Clears the registered player bullet data, so RegisterPlayerBulletData calls must
			// come after Initialize and before PostLoad.
			InitializePlayerBullet();
			CreateEnemyBulletPool();
			mUpdate = Update_Main;
			isInitialized = true;
		}

		/// <summary>
		/// 初期化ロード後.
		/// </summary>
		public void PostLoad() {
			// Needs Initialize to have sized mPlayerPoolIndexList, and needs bullet data
			// registered for each starting player's index.
			CreatePlayerBulletPool();
		}

		////////////////////////////////////////////////////////////////////////////////

		private void CreateEnemyBulletPool() {
			// Disposes pools from an earlier Initialize; on the first call there are none. Extra
			// pools registered before this point are lost, so register them afterwards.
			ReleaseBulletExtraPool(mEnemyExtraPools);
			ReleaseBulletPool(mEnemyPoolList);

			mEnemyActiveBullets = new LinkedList<ShBulletObject>();
			mEnemyRemoveBullets = new List<ShBulletObject>(64);
			mEnemyPoolList = new List<BulletPool>(10);

			// The serialized enemyPools entries themselves are created and tracked, so
			// AllocForEnemy indices follow their order in enemyPools.
			for(int i = 0; i < enemyPools.Count; ++i) {
				BulletPool poolPref = enemyPools[i];
				poolPref.Create("enemy-", gameObject);
				mEnemyPoolList.Add(poolPref);
			}
		}

		/// <summary>
		/// 敵の追加弾を登録.
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="pool">プール.</param>
		public void RegisterEnemyExtraPool(int key, BulletPool pool) {
			if(null == pool) {
				return;
			}
			// The first pool registered under a key is kept; later ones for that key are ignored
			// and never created.
			if(mEnemyExtraPools.ContainsKey(key)) {
				return;
			}
			pool.Create("enemy extra-", gameObject);
			mEnemyExtraPools.Add(key, pool);
		}

		private void InitializePlayerBullet() {
			ReleaseBulletPool(mPlayerPoolList);

			mPlayerBulletDataList.Clear();
			mPlayerRemoveBullets = new List<ShBulletObject>();
			mPlayerActiveBullets = new LinkedList<ShBulletObject>();
			mPlayerPoolList = new List<BulletPool>(5);
			mPlayerPoolIndexList = new List<BulletPool>(5);
			// Pre-filled with nulls so CreatePlayerBulletPool can assign by player index 0 to 4; a
			// larger index would throw.
			for(int i = 0; i < 5; ++i) {
				mPlayerPoolIndexList.Add(null);
			}
		}

		private void CreatePlayerBulletPool() {
			ShPlayerController.Instance.ForEachStartPlayer(
				(p) => {
					int playerIndex = p.characterId;
					// A player with a negative characterId gets no pool, and its slot stays null.
					if(0 > playerIndex) {
						return;
					}
					int weaponId = p.charaStatus.equipWeaponID;
					DbWeapon weaponDb = SingletonBehaviour<Database>.Instance.weapon.GetDbData(weaponId);
					WeaponType weaponType = (WeaponType)weaponDb.weapon_type;

					ShPlayerBulletData bulletData = mPlayerBulletDataList[p.index];
					// Weapon levels start at 1 and prefab lists at 0, so level 3 selects
					// bulletPrefabs[2].
					int bulletLv = p.charaStatus.equipWeaponLv - 1;
					BulletPool bulletForPlayer = bulletData.bulletPrefabs[bulletLv];

					bool isNew = false;
					// isNew becomes true when this pool is already listed, for example when two
					// players have the same data and level. Only an unlisted pool is created, so a
					// shared pool is created once.
					for(int i = 0; i < mPlayerPoolList.Count; ++i) {
						if(mPlayerPoolList[i] == bulletForPlayer) {
							isNew = true;
							break;
						}
					}

					if(false == isNew) {
						// Prefix for the pool's objects, built from the weapon type, the weapon
						// group and the level, ending in e.g. "Lv3 - ".
						string prefix = string.Format("{0}_{1}_Lv{2} - ", weaponType, weaponDb.weaponGroup, p.charaStatus.equipWeaponLv);
						bulletForPlayer.Create(prefix, gameObject);
						mPlayerPoolList.Add(bulletForPlayer);
					}

					mPlayerPoolIndexList[p.index] = bulletForPlayer;
				}
			);
		}

		/// <summary>
		/// プレイヤー弾のデータを登録.
		/// </summary>
		/// <param name="pbdPrefab">データ.</param>
		public void RegisterPlayerBulletData(ShPlayerBulletData pbdPrefab) {
			mPlayerBulletDataList.Add(pbdPrefab);
		}

		/// <summary>
		/// 通常弾プレハブ取得.
		/// </summary>
		/// <returns>プレハブ.</returns>
		/// <param name="player">プレイヤー</param>
		/// <param name="isDefault">初期武器を取得.</param>
		public ShPlayerSpShot GetSpShotPrefab(ShPlayer player, bool isDefault = false) {
			int weaponId = player.charaStatus.equipWeaponID;
			if(isDefault) {
				weaponId = 1;
			}
			ShPlayerBulletData bulletData = mPlayerBulletDataList[player.index];

			return bulletData.spShotPrefab;
		}

		private void ReleaseBulletExtraPool(Dictionary<int, BulletPool> extraPoolDic) {
			if(null == extraPoolDic) {
				return;
			}
			if(0 == extraPoolDic.Count) {
				return;
			}

			foreach(BulletPool bulletPool in extraPoolDic.Values) {
				if(null == bulletPool) {
					continue;
				}
				bulletPool.Dispose();
			}
			extraPoolDic.Clear();
		}

		private void ReleaseBulletPool(List<BulletPool> poolList) {
			if(null == poolList) {
				return;
			}

			if(poolList.IsEmpty()) {
				return;
			}

			for(int i = 0; i < poolList.Count; ++i) {
				BulletPool poolPref = poolList[i];
				if(null == poolPref) {
					continue;
				}
				poolPref.Dispose();
			}
			poolList.Clear();
		}

		/// <summary>
		/// プレイヤーの弾をOBJECTプールから取得.
		/// </summary>
		/// <returns>弾OBJECT</returns>
		/// <param name="player">データ.</param>
		public ShBulletObjectPlayer AllocForPlayer(ShPlayer player) {
			// Requires PostLoad to have assigned a pool to player.index.
			BulletPool pool = mPlayerPoolIndexList[player.index];
			ShBulletObjectPlayer bulletObj = pool.Alloc() as ShBulletObjectPlayer;
			// An empty result, or an object that is not a ShBulletObjectPlayer, gives null and is
			// not tracked.
			if(null != bulletObj) {
				bulletObj.node = mPlayerActiveBullets.AddLast(bulletObj);
			}
			return bulletObj;
		}

		/// <summary>
		/// 弾OBJECTをプールに戻す.
		/// </summary>
		/// <param name="obj">弾OBJECT</param>
		public void FreeForPlayer(ShBulletObjectPlayer obj) {
			if(null == obj) {
				return;
			}
			// A bullet with no node is not in the active list, so it is not queued.
			if(null == obj.node) {
				return;
			}
			// The bullet is only queued: it stays active and appears in ForEach results until the
			// next Update_Main. Because of this, bullets can be freed from inside ForEachActive
			// callbacks, since changing a LinkedList during foreach invalidates its enumerator.
			mPlayerRemoveBullets.Add(obj);
		}

		/// <summary>
		/// 敵の弾をOBJECTプールから取得.
		/// </summary>
		/// <returns>弾OBJECT</returns>
		/// <param name="poolIndex">プールのID.</param>
		public ShBulletObjectEnemy AllocForEnemy(int poolIndex) {
			// An index at or past the end of enemyPools, or a pool with no prefab, returns null
			// instead of allocating.
			if(poolIndex >= enemyPools.Count) {
				return null;
			}

			BulletPool pool = enemyPools[poolIndex];
			if(null == pool.prefab) {
				return null;
			}
			ShBulletObjectEnemy bulletObj = pool.Alloc() as ShBulletObjectEnemy;
			if(null != bulletObj) {
				bulletObj.node = mEnemyActiveBullets.AddLast(bulletObj);
			}

			return bulletObj;
		}

		/// <summary>
		/// 敵の弾VARPOOLをOBJECTプールから取得.
		/// </summary>
		/// <returns>弾OBJECT</returns>
		/// <param name="key">VARPOOLをキー.</param>
		public ShBulletObjectEnemy AllocExtraForEnemy(int key) {
			// An unregistered key returns null.
			if(false == mEnemyExtraPools.ContainsKey(key)) {
				return null;
			}

			BulletPool pool = mEnemyExtraPools[key];
			ShBulletObjectEnemy bulletObj = pool.Alloc() as ShBulletObjectEnemy;
			if(null != bulletObj) {
				bulletObj.node = mEnemyActiveBullets.AddLast(bulletObj);
			}

			return bulletObj;
		}

		/// <summary>
		/// 弾OBJECTをプールに戻す.
		/// </summary>
		/// <param name="obj">弾OBJECT</param>
		public void FreeForEnemy(ShBulletObjectEnemy obj) {
			if(null == obj) {
				return;
			}
			if(null == obj.node) {
				return;
			}
			mEnemyRemoveBullets.Add(obj);
		}

		private void FreeAllActiveBullets(LinkedList<ShBulletObject> list, List<ShBulletObject> removeList) {
			// Replaces the queue with every tracked bullet, each listed once, which also drops
			// duplicate entries. Release still waits for the next Update_Main.
			removeList.Clear();
			foreach(ShBulletObject p in list) {
				if(null == p.node) {
					continue;
				}
				removeList.Add(p);
			}
		}

		/// <summary>
		/// プレイヤーの全ての弾を解放.
		/// </summary>
		public void FreeAllForPlayer() {
			FreeAllActiveBullets(mPlayerActiveBullets, mPlayerRemoveBullets);
		}

		/// <summary>
		/// エネミーの全ての弾を解放.
		/// </summary>
		public void FreeAllForEnemy() {
			FreeAllActiveBullets(mEnemyActiveBullets, mEnemyRemoveBullets);
		}

		/// <summary>
		/// プレイヤーとエネミー両方の弾を解放.
		/// </summary>
		public void FreeAll() {
			FreeAllForPlayer();
			FreeAllForEnemy();
		}

		/// <summary>
		/// 敵の弾の総数を返す
		/// </summary>
		/// <returns>弾の数</returns>
		public int GetActiveEnemyBulletCount() {
			// Also counts bullets that are queued but not yet released.
			return mEnemyActiveBullets.Count;
		}

		/// <summary>
		/// 稼動中の敵の弾を処理.
		/// </summary>
		/// <param name="action">ActionDelegate( BulletObject )</param>
		public void ForEachActiveEnemyBullets(Action<ShBulletObjectEnemy> action) {
			// The callback may call FreeForEnemy but must not allocate enemy bullets, because
			// AddLast during this foreach would invalidate the enumerator.
			foreach(ShBulletObjectEnemy p in mEnemyActiveBullets) {
				if(null == p) {
					continue;
				}

				action(p);
			}
		}

		/// <summary>
		/// 稼動中のプレイヤーの弾を処理.
		/// </summary>
		/// <param name="action">ActionDelegate( BulletObject )</param>
		public void ForEachActivePlayerBullets(Action<ShBulletObjectPlayer> action) {
			foreach(ShBulletObjectPlayer p in mPlayerActiveBullets) {
				if(null == p) {
					continue;
				}

				action(p);
			}
		}

		/// <summary>
		/// 全弾の活性表示.
		/// </summary>
		/// <param name="actived">活性か否か.</param>
		public void SetActive(bool actived) {
			// Also applies to queued bullets, which stay listed until released.
			ForEachActiveEnemyBullets(
				(b) => {
					b.gameObject.SetActive(actived);
				}
			);
			ForEachActivePlayerBullets(
				(b) => {
					b.gameObject.SetActive(actived);
				}
			);
		}

		/// <summary>
		/// レーザー上の敵の弾を検索.
		/// </summary>
		/// <param name="start">開始位置</param>
		/// <param name="end">終了位置</param>
		public List<ShBulletObjectEnemy> SearchContactDestroyableBullets(Vector3 start, Vector3 end) {
			List<ShBulletObjectEnemy> list = new List<ShBulletObjectEnemy>(32);
			// The ray points from start toward end, and each box collider is tested only up to the
			// segment length, so bullets past end are skipped. Only lockable bullets are
			// considered.
			Vector3 segment = end - start;
			float length = segment.magnitude;
			Ray ray = new Ray(start, segment.normalized);
			ForEachActiveEnemyBullets(
				(eneBullet) => {
					if(false == eneBullet.isLockable) {
						return;
					}
					RaycastHit tempRayCastHit;
					if(false == eneBullet.boxCollider.Raycast(ray, out tempRayCastHit, length)) {
						return;
					}
					list.Add(eneBullet);
				}
			);

			// Returns null, not an empty list, when nothing is hit.
			if(0 == list.Count) {
				return null;
			}
			return list;
		}
	}
}
