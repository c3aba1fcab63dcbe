/*
 * Manages the enemies of one battle. It loads enemy prefabs through GameAssetManager, builds one
 * ShEnemyPool per allocated enemy ID, and spawns pooled enemies when the mission event controller
 * passes in wave enemy data. It also answers targeting, area and counting queries over the enemies
 * currently out. Load runs coroutines that fill mPrefabDic and the shared path animator prefab,
 * and CreatePool reads both by ID, so it belongs after loading ends. Spawned enemies join
 * mActiveEnemyList and keep their own node, so removal needs no search. Begin turns on the
 * per-frame updater, and calls such as SetPause or ToFormation fan out to every active enemy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LanbeTix;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;


namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 敵キャラ管理
	/// </summary>
	public class ShEnemyController : PausableBehaviour
	{
		/// <summary>
		/// ロードしたアセットの情報
		/// </summary>
		private class LoadAssetInfo
		{
			/// <summary>
			/// 敵ID
			/// </summary>
			public int id;

			/// <summary>
			/// ハッシュケース
			/// </summary>
			public int hashcode;

			/// <summary>
			/// constructor
			/// </summary>
			public LoadAssetInfo(int enemyId_, int hashcode_)
			{
				// Stored in mLoadAssetDic under id; hashcode is the handle returned by
				// GameAssetManager.Load, and Unload passes it back to release the asset.
				this.id = enemyId_;
				this.hashcode = hashcode_;
			}
		}

		/// <summary>
		/// インスタンス
		/// </summary>
		private static ShEnemyController mInstance = null;
		/// <summary>
		/// Set by PausableAwake to the controller that woke most recently; it is null before that.
		/// </summary>
		public static ShEnemyController Instance { get { return mInstance; } }

		//---------------------------------
		// 外部セット
		//---------------------------------

		/// <summary>
		/// ワープポイントデータの親Transform
		/// </summary>
		public Transform warpPointDataTform;

		/// <summary>
		/// 敵キャラ用カメラ範囲データ
		/// </summary>
		[SerializeField]
		private BoxCollider effectiveArea;

		/// <summary>
		/// 枠内ダメージ有効判定データ
		/// </summary>
		[SerializeField]
		private BoxCollider damageArea;

		/// <summary>
		/// 跳弾フィールドの判定データ
		/// </summary>
		[SerializeField]
		private BoxCollider reflectionArea;

		/// <summary>
		/// 防衛ラインラインの突破判定データ
		/// </summary>
		[SerializeField]
		private BoxCollider[] defenceLineCollisionTable;

		/// <summary>
		/// 移動経路アニメーション再生用のコンポーネント
		/// </summary>
		private ShEnemyActionPathAnimator childPathAnimatorPrefab { get; set; }

		/// <summary>
		/// 敵の挙動制御の進行速度
		/// </summary>
		[Range(0.0f, 3.0f)]
		public float actionAnimationSpeed = 1.0f;

		/// <summary>
		/// 敵発射制御オブジェクト
		/// </summary>
		public ShEnemyFireController fireController;

		/// <summary>
		/// 現在の更新デリゲート
		/// </summary>
		private Action mUpdater;

		//---------------------------------
		// 内部
		//---------------------------------

		/// <summary>
		/// 現在発生中の敵キャラリスト
		/// </summary>
		private LinkedList<ShEnemyObject> mActiveEnemyList;

		/// <summary>
		/// ワープポイントリスト
		/// </summary>
		private List<Transform> mWarpPointList;

		/// <summary>
		/// 各種敵キャラのプールデータ
		/// </summary>
		private Dictionary<int, ShEnemyPool> mPoolDic;

		/// <summary>
		/// 現在有効なボスオブジェクト
		/// </summary>
		private ShEnemyBossObject mBossObject;

		/// <summary>
		/// 各敵キャラの出撃カウント
		/// </summary>
		private Dictionary<int, int> mAppearedDic;

		/// <summary>
		/// 現在設定されているウェーブの総出撃数
		/// </summary>
		private int mWaveTotalEnemyCount;

		/// <summary>
		/// 出撃数
		/// </summary>
		private int mWaveCreatedEnemyCount;

		/// <summary>
		/// ロードしたアセットのリスト
		/// </summary>
		private Dictionary<int, LoadAssetInfo> mLoadAssetDic;

		/// <summary>
		/// 現在ロード中のボスID
		/// </summary>
		private int mCurrentBossId;

		/// <summary>
		/// プレハブのＤｉｃｔｉｏｎａｒｙ
		/// </summary>
		private Dictionary<int, ShEnemyObject> mPrefabDic;

		/// <summary>
		/// すべての出撃数
		/// </summary>
		public int generatedCount { get; private set; }

		/// <summary>
		/// ボスが脱出してゲームオーバーになったか
		/// </summary>
		public bool isBossEscaped { get; private set; }

		/// <summary>
		/// チュートリアルなど強制的に全部のダメージを無効にするか
		/// </summary>
		public bool forceZeroDamage { get; set; }

		#region プロパティ
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// 出撃中の数を取得する
		/// </summary>
		public int	activeEnemyCount	{	get { return mActiveEnemyList.Count; }	}

		/// <summary>
		/// ボス戦かどうか
		/// </summary>
		public bool isBossBattle
		{
			// True exactly while the current wave has spawned a boss. MissionWaveCallback clears
			// mBossObject at each new wave, and the as cast in MissionEnemyCallback leaves it null
			// when the boss is not a ShEnemyBossObject.
			get
			{
				if (null == mBossObject) {
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// ボスが死亡しているか
		/// </summary>
		public bool isBossDead
		{
			get
			{
				// Outside a boss battle this reports false without touching the null boss
				// reference.
				if (isBossBattle) {
					return mBossObject.isDead;
				}
				return false;
			}
		}
		#endregion プロパティ

		/// <summary>
		/// 起動
		/// </summary>
		protected override void PausableAwake()
		{
			// warpPointDataTform must already be assigned, since MakeWarpPoint enumerates its
			// children here.
			ShEnemyController.mInstance = this;
			MakeWarpPoint();

			mPoolDic = new Dictionary<int, ShEnemyPool>();
			mActiveEnemyList = new LinkedList<ShEnemyObject>();
			mUpdater = null;

			mLoadAssetDic = new Dictionary<int, LoadAssetInfo>(16);
			mAppearedDic = new Dictionary<int, int>(16);

			// Any fire controller assigned in the inspector is replaced by a fresh one.
			fireController = new ShEnemyFireController();
			forceZeroDamage = false;
			mPrefabDic = new Dictionary<int, ShEnemyObject>();

			return;
		}

		/// <summary>
		/// 更新
		/// </summary>
		protected override void PausableUpdate()
		{
			// mUpdater stays null until Begin installs Update_Game, so nothing runs here before
			// that.
			if (null != mUpdater) {
				mUpdater();
			}

			// 危険地帯に敵がいれば危険地帯をＯＮ
			if (null != ShScene.Instance.dangerAreaManager) {
				// Every active enemy, dead or alive, is handed to the danger area manager each
				// frame; no filtering happens here.
				ForEachActiveEnemy(this.AddDanger);
			}

			return;
		}

		/// <summary>
		///  待機更新関数
		/// </summary>
		private void Update_Idle()
		{
		}

		/// <summary>
		/// 稼働更新関数
		/// </summary>
		private void Update_Game()
		{
			// isAllLifeEmpty becomes true only after every wave has been generated and every
			// active enemy has empty health. If all waves are generated and no enemy is active,
			// the loop never runs and the value stays true. The first enemy with health left ends
			// the scan.
			this.isAllLifeEmpty = false;
			if (LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.IsGeneratedAllWaves()) {
				this.isAllLifeEmpty = true;
				foreach (ShEnemyObject eobj in mActiveEnemyList) {
					if (eobj.isEmptyHealth) {
						continue;
					}
					this.isAllLifeEmpty = false;
					break;
				}
			}
			return;
		}

		/// <summary>
		/// デリゲート関数
		/// </summary>
		private void AddDanger(ShEnemyObject enemy)
		{
			// Only reached from PausableUpdate, after dangerAreaManager was checked for null.
			ShScene.Instance.dangerAreaManager.AddEnemy(enemy);
			return;
		}

		/// <summary>
		/// ワープポイントを作る
		/// </summary>
		private void MakeWarpPoint()
		{
			mWarpPointList = new List<Transform>();
			// Enumerating a Transform yields only its direct children, in hierarchy order, so
			// deeper nested points are not collected.
			foreach (Transform tf in warpPointDataTform) {
				mWarpPointList.Add(tf);
			}
			return;
		}

		#region ワープ関連
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// ワープポイントのランダムを拾う
		/// </summary>
		/// <returns></returns>
		public Vector3 RandomWarpPoint()
		{
			// The int overload of Random.Range excludes its upper bound, so with three points
			// index is 0, 1 or 2. An empty list makes the indexing throw.
			int index = UnityEngine.Random.Range(0, mWarpPointList.Count);
			Transform tf = mWarpPointList[index];
			return tf.position;
		}

		#endregion ワープ関連

		#region プール関連
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// 敵キャラ出現プールの作成
		/// </summary>
		public void CreatePool()
		{
			// Old pools are disposed and spawn counts cleared first. Then one pool is built for
			// each allocation entry the mission event controller supplies.
			ReleasePool();
			mAppearedDic.Clear();
			LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.ForEachAllocData(this.CreatePool);

			return;
		}

		/// <summary>
		/// 敵キャラプールの開放
		/// </summary>
		public void ReleasePool()
		{
			// Returns at once if PausableAwake has not created the dictionary yet.
			if (null == mPoolDic) {
				return;
			}
			foreach (ShEnemyPool pool in mPoolDic.Values) {
				pool.Dispose();
			}
			mPoolDic.Clear();

			return;
		}

		/// <summary>
		/// プールの作成
		/// </summary>
		private void CreatePool(ShMissionEnemyAllocData allocData)
		{
			// mPrefabDic must already hold allocData.id from loading, or the indexer throws
			// KeyNotFoundException. A repeated id makes the later mPoolDic.Add throw. Capacity
			// comes from allocData.count. For a prefab named P with id 12, the pool is named "P -
			// (12)" and Create receives "ID[0012]".
			ShEnemyPool pool = new ShEnemyPool();
			ShEnemyObject prefab = mPrefabDic[allocData.id];
			pool.prefab = prefab;
			pool.capacity = allocData.count;
			pool.name = prefab.name + " - (" + allocData.id + ")";
			pool.Create(string.Format("ID[{0:D4}]", allocData.id), gameObject);

			// 移動経路アニメーションを作って、紐づける処理
			pool.ForEach((enemy) => {
				// Each pooled enemy gets its own instance of the path animator prefab registered
				// during loading, named action and parented under the enemy.
				ShEnemyActionPathAnimator pathAnimator = UnityEngine.Object.Instantiate<ShEnemyActionPathAnimator>(childPathAnimatorPrefab);
				pathAnimator.name = "action";
				pathAnimator.transform.SetParent(enemy.transform);
				enemy.SetActionPathAnimator(pathAnimator);
			});

			// 登録
			mPoolDic.Add(allocData.id, pool);

			// The record is told about every enemy ID that gets a pool.
			ShScene.Instance.record.RegisterEnemy(allocData.id);

			return;
		}

		#endregion プール関連

		#region 状態関連
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// 初期待機
		/// </summary>
		public void Standby()
		{
			StandbyDefenceLine();
			return;
		}

		/// <summary>
		/// ゲーム開始
		/// </summary>
		public void Begin()
		{
			// Any damage suppression set earlier is cleared before the game updater starts.
			forceZeroDamage = false;
			mUpdater = this.Update_Game;
			return;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public void Reset()
		{
			// メモリに残っている画面に映っているものの処理
			ForEachActiveEnemy((enemy) => {
				// Each active enemy returns its UI first, while it is still in the list.
				enemy.ReturnUI();
			});

			// プールを戻す
			foreach (ShEnemyPool pool in mPoolDic.Values) {
				// FreeAll takes back the pooled objects; the active list is cleared afterwards so
				// it no longer refers to them.
				pool.FreeAll();
			}
			generatedCount = 0;

			mWaveCreatedEnemyCount = 0;
			mWaveTotalEnemyCount = 0;
			mActiveEnemyList.Clear();
			mAppearedDic.Clear();

			return;
		}

		/// <summary>
		/// リストからのデアクティブ
		/// </summary>
		public void DeactiveFromList(ShEnemyObject enemy)
		{
			// Uses the node stored when MissionEnemyCallback or Alloc added the enemy, so no
			// search is needed.
			mActiveEnemyList.Remove(enemy.activeListNode);
			return;
		}

		#endregion 状態関連

		#region 個別敵キャラ処理
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// 残っているザコをすべて破壊する
		/// </summary>
		public void KillAllNormalEnemies(ShPlayer killer = null)
		{
			// A copy is walked so the active list may change during Kill without breaking the
			// loop. Bosses are skipped. Each other enemy first drops its item for killer, which
			// may be null, and is then killed.
			List<ShEnemyObject> killList = new List<ShEnemyObject>(this.mActiveEnemyList);
			foreach (ShEnemyObject eobj in killList) {
				if (eobj.isBoss) {
					continue;
				}
				eobj.DropItem(killer);
				eobj.Kill(killer);
			}
			killList.Clear();
			return;
		}

		/// <summary>
		/// 敵を消す
		/// </summary>
		public void EraseAll(ShPlayer killer = null)
		{
			// Walks a copy for the same reason as KillAllNormalEnemies, but bosses are not spared
			// here.
			List<ShEnemyObject> killList = new List<ShEnemyObject>(this.mActiveEnemyList);

			foreach (ShEnemyObject eobj in killList) {
				eobj.Erase();
			}
			killList.Clear();
			return;
		}

		/// <summary>
		/// リストから１つ適当に選ぶ
		/// </summary>
		public ShEnemyObject RandomEnemy()
		{
			// Needs at least one active enemy: with an empty list, Random.Range(0, 0) returns 0
			// and indexing the empty copy throws. Dead enemies still in the list can be picked.
			List<ShEnemyObject> list = new List<ShEnemyObject>();
			foreach (ShEnemyObject eobj in mActiveEnemyList) {
				list.Add(eobj);
			}
			int index = UnityEngine.Random.Range(0, mActiveEnemyList.Count);
			ShEnemyObject enemy = list[index];
			return enemy;
		}

		/// <summary>
		/// 位置情報を基にして近い敵のリストを作る
		/// </summary>
		public List<ShEnemyObject> MakeNearEnemyList(Vector3 position, int count)
		{
			// count only sets the starting capacity; every living enemy is returned, nearest
			// first. The squared distance is stored in each enemy's sortValue and compared. For
			// example, offsets (3,0,4) and (1,0,1) give 25 and 2, so the second enemy sorts first.
			// List.Sort is not stable, so equal distances have no fixed order.
			List<ShEnemyObject> result = new List<ShEnemyObject>(count);
			foreach (ShEnemyObject enemy in mActiveEnemyList) {
				if (enemy.isDead) {
					continue;
				}
				Vector3 distance = enemy.position - position;
				enemy.sortValue = distance.sqrMagnitude;
				result.Add(enemy);
			}
			result.Sort((ShEnemyObject a, ShEnemyObject b) => {
				if (a.sortValue < b.sortValue) {
					return -1;
				}
				if (b.sortValue < a.sortValue) {
					return 1;
				}
				return 0;
			});
			return result;
		}

		/// <summary>
		/// 生き残っている敵のリストを作る
		/// </summary>
		public List<ShEnemyObject> MakeAliveEnemyList(int count = 32)
		{
			// Order follows the active list, which is the order enemies were added; count is only
			// the starting capacity.
			List<ShEnemyObject> result = new List<ShEnemyObject>(count);
			foreach (ShEnemyObject enemy in mActiveEnemyList) {
				if (enemy.isDead) {
					continue;
				}
				result.Add(enemy);
			}
			return result;
		}

		/// <summary>
		/// 生き残っている敵のリストを作る(前に近い順)
		/// </summary>
		public List<ShEnemyObject> MakeAliveForwardEnemyList(int count = 32)
		{
			// Keeps living enemies whose XZ box overlaps the damage area, in active list order.
			// count again only sizes the new list.
			List<ShEnemyObject> result = MakeAliveEnemyList();

			List<ShEnemyObject> newlist = new List<ShEnemyObject>(count);
			Transform player_form = ShPlayerController.Instance.GetFormationTransform(PlayerFormId.Front_Center);
			for (int index = 0; index < result.Count; index++) {
				ShEnemyObject enemy = result[index];
				if (false == ContainsDamageArea(enemy)) {
					continue;
				}
				newlist.Add(enemy);
			}
			result.Clear();
			result = null;

			return newlist;
		}

		/// <summary>
		/// SPの対象かどうか調べる
		/// </summary>
		/// <returns></returns>
		public bool IsSpLockTarget(ShPlayer player, ShEnemyObject enemy)
		{
			// An enemy is excluded if it carries flag 2 or 8, or flag 16 while the player is not
			// on the center form line; every other enemy can be locked.
			if (EnemyFlags1.HasFlag(enemy, 2)) {
				return false;
			}
			if (EnemyFlags1.HasFlag(enemy, 8)) {
				return false;
			}
			if (false == player.isCenterFormLine && EnemyFlags1.HasFlag(enemy, 16)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 生き残っている敵のリストを作る(前に近い順)
		/// </summary>
		public List<ShEnemyObject> MakeSpTargetList(ShPlayer player, int count)
		{
			// Starts from the living enemies inside the damage area and keeps those that
			// IsSpLockTarget accepts for this player.
			List<ShEnemyObject> targetlist = MakeAliveForwardEnemyList(count);
			List<ShEnemyObject> retList = new List<ShEnemyObject>(count);
			for (int i = 0; i < targetlist.Count; i++) {
				if (IsSpLockTarget(player, targetlist[i])) {
					retList.Add(targetlist[i]);
				}
			}
			return retList;
		}


		/// <summary>
		/// 生き残っている敵のリストを作る(前に近い順)
		/// </summary>
		public List<ShEnemyObject> MakeAliveForwardEnemyListWithFunc(int count, Func<ShEnemyObject, bool> func)
		{
			List<ShEnemyObject> result = MakeAliveForwardEnemyList(count);
			// With a null predicate, the damage-area list is returned unfiltered; otherwise only
			// enemies for which func returns true are copied.
			if (null != func) {
				List<ShEnemyObject> retList = new List<ShEnemyObject>(count);
				for (int i = 0; i < result.Count; i++) {
					if (func(result[i])) {
						retList.Add(result[i]);
					}
				}
				return retList;
			}
			return result;
		}

		/// <summary>
		/// 敵キャラを検索するときの条件
		/// </summary>
		private bool IsSearchTarget(ShPlayer searchPlayer, ShEnemyObject enemy, float zlimit)
		{
			// 生きていない
			if (enemy.isDead) {
				// The checks run in this order: death, flags 2 and 16 from the enemy database
				// entry, the invincible state, the z limit, and last the damage area overlap.
				// Enemies whose enableDamageArea is false skip the overlap test and stay eligible
				// wherever they are.
				return false;
			}

			// 無敵
			if (EnemyFlags1.HasFlag(enemy.enemyDB.flags1, 2)) {
				return false;
			}

			// ターゲットが中央のみのやつ
			if (EnemyFlags1.HasFlag(enemy.enemyDB.flags1, 16)) {
				// A null searchPlayer lets center-only enemies pass.
				if (null != searchPlayer && false == searchPlayer.isCenterFormLine) {
					return false;
				}
			}

			// 無敵状態だったりする判定
			if (true == enemy.invincible) {
				return false;
			}

			// 指定の位置より先にいるやつ対象外
			if (enemy.position.z >= zlimit) {
				// Enemies at or beyond zlimit are rejected, so with the default limit 0 only
				// enemies at negative z qualify.
				return false;
			}

			// 突破したやつは特例で
			if (enemy.enableDamageArea) {
				// ダメージ範囲内でなければ対象外
				if (false == ContainsDamageArea(enemy)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 一番遠い敵キャラを探す(XZ平面)
		/// </summary>
		public ShEnemyObject SearchFarEnemyXZ(ShPlayer searchPlayer, Vector3 posi, float zlimit = 0.0f)
		{
			// Returns null both for an empty list and when no enemy passes IsSearchTarget.
			if (mActiveEnemyList.IsEmpty()) {
				return null;
			}

			ShEnemyObject retenemy = null;
			// Starting from 0 with a strict comparison, an enemy exactly at posi in XZ is never
			// chosen, and on ties the first in list order wins. Height is ignored by zeroing
			// dist.y, so an offset of (3,7,4) counts as 25.
			float mindist = 0;
			foreach (ShEnemyObject enemy in mActiveEnemyList) {

				// 一般的条件
				if (false == IsSearchTarget(searchPlayer, enemy, zlimit)) {
					continue;
				}

				// 距離を調べる
				Vector3 dist = enemy.position - posi;
				dist.y = 0;
				float len = dist.sqrMagnitude;
				if (mindist < len) {
					retenemy = enemy;
					mindist = len;
				}
			}
			return retenemy;
		}

		/// <summary>
		/// 一番近い敵キャラを探す(XZ平面)
		/// 指定のZより先にいる対象は対象外
		/// </summary>
		public ShEnemyObject SearchNearEnemyXZ(ShPlayer searchPlayer, Vector3 posi, float zlimit = 0.0f)
		{
			if (mActiveEnemyList.IsEmpty()) {
				return null;
			}

			ShEnemyObject retenemy = null;
			// Starting at 10000, only an enemy whose squared XZ distance is below 10000, that is
			// closer than 100 units, can be returned. On ties the earlier enemy in the list is
			// kept.
			float mindist = 10000;

			foreach (ShEnemyObject enemy in mActiveEnemyList) {

				// 一般的条件
				if (false == IsSearchTarget(searchPlayer, enemy, zlimit)) {
					continue;
				}

				// 距離を調べる
				Vector3 dist = enemy.position - posi;
				dist.y = 0;
				float len = dist.sqrMagnitude;
				if (mindist > len) {
					retenemy = enemy;
					mindist = len;
				}
			}
			return retenemy;
		}

		/// <summary>
		/// すべて破壊済みか
		/// </summary>
		public bool IsAllDestroyed()
		{
			// True only when the mission controller has generated all waves and no enemy remains
			// in the active list, dead or not.
			if (false == LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.IsGeneratedAllWaves()) {
				return false;
			}
			if (0 < mActiveEnemyList.Count) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 残存HPが０かどうか
		/// </summary>
		public bool isAllLifeEmpty { get; private set; }

		/// <summary>
		/// 与えられた線上にいる敵キャラたちを調べる
		/// </summary>
		public List<ShEnemyObject> SearchContactEnemies(Vector3 position)
		{
			// Matches living enemies whose groundPosition lies within 1 unit of position, since
			// the squared distance is compared with 1. Returns null, not an empty list, when
			// nothing matches.
			List<ShEnemyObject> contactList = new List<ShEnemyObject>(32);
			foreach (ShEnemyObject enemy in mActiveEnemyList) {
				if (enemy.isDead) {
					continue;
				}
				if ((position - enemy.groundPosition).sqrMagnitude < 1.0f) {
					contactList.Add(enemy);
				}
			}
			if (0 == contactList.Count) {
				return null;
			}
			return contactList;
		}

		/// <summary>
		/// 与えられた線上にいる敵キャラたちを調べる(敵キャラのcenterPositionを使用しています)
		/// </summary>
		public List<ShEnemyObject> SearchContactEnemies(Vector3 start, Vector3 end)
		{
			List<ShEnemyObject> contactList = new List<ShEnemyObject>(32);

			// The ray runs from start toward end, and each collider is tested only up to the
			// segment length, so enemies beyond end are missed. For example, start (0,0,0) and end
			// (0,0,10) test 10 units along +z. Returns null when nothing is hit.
			Vector3 vector = end - start;
			float scale = vector.magnitude;
			Ray ray = new Ray(start, vector.normalized);

			foreach (ShEnemyObject enemy in mActiveEnemyList) {
				if (enemy.isDead) {
					continue;
				}

				RaycastHit hit;
				if (false == enemy.collision.enemyCollider.Raycast(ray, out hit, scale)) {
					continue;
				}
				contactList.Add(enemy);
			}

			if (0 == contactList.Count) {
				return null;
			}
			return contactList;
		}

		/// <summary>
		/// ダメージエリアに入っているか
		/// </summary>
		public bool ContainsDamageArea(ShEnemyObject enemy)
		{
			// The enemy's box is its collider bounds scaled by localScale and offset by position,
			// ignoring rotation. For example, position (0,0,5), bounds min (-1,0,-1) and scale 2
			// give min (-2,0,3). Only X and Z are tested, and touching edges count as inside.
			Vector3 min = enemy.position + Vector3.Scale(enemy.collision.colliderBounds.min, enemy.transform.localScale);
			Vector3 max = enemy.position + Vector3.Scale(enemy.collision.colliderBounds.max, enemy.transform.localScale);

			if (max.x < damageArea.bounds.min.x) {
				return false;
			}
			if (damageArea.bounds.max.x < min.x) {
				return false;
			}
			if (max.z < damageArea.bounds.min.z) {
				return false;
			}
			if (damageArea.bounds.max.z < min.z) {
				return false;
			}
			return true;
		}

		// 防衛ラインラインの突破判定
		private void StandbyDefenceLine()
		{
			// Each non-null defence line collider is placed at the configured defenceLineZ on its
			// local z, with local x and y set to 0.
			for (int index = 0; index < defenceLineCollisionTable.Length; index++) {
				if (null == defenceLineCollisionTable[index]) {
					continue;
				}
				Transform tf = defenceLineCollisionTable[index].transform;
				tf.localPosition = new Vector3(0, 0, ShScene.battleDb.config.defenceLineZ);
			}
		}

		/// <summary>
		/// 防衛ラインに入っているか
		/// </summary>
		public bool ContainsDefenceLine(ShEnemyObject _enemy)
		{
			// Uses the same XZ box overlap as ContainsDamageArea against each non-null defence
			// line; the first overlap returns true.
			Vector3 min = _enemy.position + Vector3.Scale(_enemy.collision.colliderBounds.min, _enemy.transform.localScale);
			Vector3 max = _enemy.position + Vector3.Scale(_enemy.collision.colliderBounds.max, _enemy.transform.localScale);

			for (int index = 0; index < defenceLineCollisionTable.Length; index++) {
				if (null == defenceLineCollisionTable[index]) {
					continue;
				}
				BoxCollider col = defenceLineCollisionTable[index];

				if (max.x < col.bounds.min.x) {
					continue;
				}
				if (col.bounds.max.x < min.x) {
					continue;
				}
				if (max.z < col.bounds.min.z) {
					continue;
				}
				if (col.bounds.max.z < min.z) {
					continue;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 跳弾フィールドとの判定
		/// </summary>
		public bool CheckReflection(Vector3 posi_, ref Vector3 dir)
		{
			// Reads reflectionArea through the static Instance rather than this object. Each axis
			// on which posi lies outside the box flips that component of dir: with box x from -5
			// to 5 and posi x 6, dir.x goes from 2 to -2. X and z can both flip in one call, and y
			// is never changed. The result says whether any flip happened.
			bool hit = false;
			if (ShEnemyController.Instance.reflectionArea.bounds.min.x > posi_.x) {
				dir.x *= -1;
				hit = true;
			}
			if (ShEnemyController.Instance.reflectionArea.bounds.max.x < posi_.x) {
				dir.x *= -1;
				hit = true;
			}
			if (ShEnemyController.Instance.reflectionArea.bounds.min.z > posi_.z) {
				dir.z *= -1;
				hit = true;
			}
			if (ShEnemyController.Instance.reflectionArea.bounds.max.z < posi_.z) {
				dir.z *= -1;
				hit = true;
			}
			return hit;
		}

		#endregion 個別敵キャラ処理

		#region イベントメッセージ
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// ゲームクリア
		/// </summary>
		public void GameClear()
		{
			// Only normal enemies are killed, with no player credited; bosses are untouched.
			KillAllNormalEnemies(null);
			return;
		}

		//=============================================
		// ウェーブ
		//=============================================

		/// <summary>
		/// ウェーブデータが設定された
		/// </summary>
		public void MissionWaveCallback(ShMissionEventWaveData waveData)
		{
			// Each new wave stores its enemy total and clears the boss reference, so isBossBattle
			// is false until this wave spawns a boss.
			mWaveTotalEnemyCount = waveData.GetTotalEnemyCount();

			mBossObject = null;
			return;
		}

		/// <summary>
		/// グループウェーブが設定された
		/// </summary>
		public void MissionGroupCallback(ShMissionWaveGroupData groupData)
		{
			// No group-level work is done here.
			return;
		}

		/// <summary>
		///  敵出撃データが設定された
		/// </summary>
		public void MissionEnemyCallback(ShMissionWaveEnemyData wed)
		{
			// Entries above the sortie's play area difficulty are dropped before any pool lookup.
			if (wed.difficulty > ShScene.sortieData.playAreaID.difficulty) {
				return;
			}

			ShEnemyPool pool = null;
			if (mPoolDic.ContainsKey(wed.id)) {
				pool = mPoolDic[wed.id];
			}
			// An ID with no pool spawns nothing and changes no counts.
			if (null == pool) {
				return;
			}

			// When Alloc returns null, nothing is spawned or counted.
			ShEnemyObject enemy = pool.Alloc();
			if (null != enemy) {
				// 敵キャラ
				DbBattleEnemy ebe = LanbeTix.SingletonBehaviour<Database>.Instance.battle.FindEnemyData(wed.id);
				// A boss turns on the formation UI and becomes the boss reference.
				if (wed.IsBoss()) {
					LanbeTix.SingletonBehaviour<ShUIFormationController>.Instance.enableShow = true;
					enemy.enableCheckOutOfRange = false;
					mBossObject = enemy as ShEnemyBossObject;
				}
				else {
					enemy.enableCheckOutOfRange = true;
				}
				enemy.enableCheckOutOfRange = false;

				enemy.groupId = wed.groupId;

				// The node, controller and area are set before SetWaveEnemyData and Begin, so the
				// enemy is already in the active list and linked to this controller when its own
				// setup runs.
				enemy.activeListNode = mActiveEnemyList.AddLast(enemy);
				enemy.controller = this;

				enemy.effectiveArea = effectiveArea;

				enemy.SetWaveEnemyData(wed);
				enemy.Begin(ebe);

				// 出現数を登録
				if (0 > wed.count) {
					// 無限沸きは無条件
				}
				else {
					// A negative wed.count marks an endless spawn, which is not counted. Otherwise
					// the wave spawn total and this ID's appearance count each rise by one; a
					// second spawn of ID 7 moves its entry from 1 to 2.
					mWaveCreatedEnemyCount += 1;

					// 出現種別
					if (mAppearedDic.ContainsKey(wed.id)) {
						int cnt = mAppearedDic[wed.id];
						cnt += 1;
						mAppearedDic[wed.id] = cnt;
					}
					else {
						mAppearedDic.Add(wed.id, 1);
					}
				}
			}
		}

		#endregion イベントメッセージ

		/// <summary>
		/// 出現数を取得させる
		/// </summary>
		public int GetAppearedCount(int enemyId)
		{
			// IDs not spawned since the last CreatePool or Reset report 0.
			if (mAppearedDic.ContainsKey(enemyId)) {
				return mAppearedDic[enemyId];
			}
			return 0;
		}

		/// <summary>
		/// プールが存在しているか
		/// </summary>
		public bool ExistPool(int enemyId)
		{
			if (mPoolDic.ContainsKey(enemyId)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 強制的に確保
		/// </summary>
		public ShEnemyObject Alloc(int enemyId)
		{
			// Unlike MissionEnemyCallback, this skips the difficulty check and wave data and
			// leaves the spawn counts untouched. The enemy gets its color and transform reset and
			// range checking turned on. Returns null when there is no pool or Alloc yields
			// nothing.
			ShEnemyPool pool = null;
			if (mPoolDic.ContainsKey(enemyId)) {
				pool = mPoolDic[enemyId];
			}
			if (null == pool) {
				return null;
			}

			ShEnemyObject enemy = pool.Alloc();
			if (null == enemy) {
				return null;
			}
			enemy.controller = this;

			enemy.effectiveArea = effectiveArea;

			enemy.activeListNode = mActiveEnemyList.AddLast(enemy);
			enemy.enableCheckOutOfRange = true;
			enemy.ResetColor();
			enemy.ResetTransform();

			return enemy;
		}

		/// <summary>
		/// 敵の３Ｄモデルプレハブを取得する
		/// </summary>
		public GameObject GetEnemyModelPrefab(int enemyId)
		{
			// Only pools whose prefab is a ShEnemy_Child_Default yield a model. The result is the
			// GameObject holding the first Animator found in the prefab's hierarchy.
			ShEnemyPool pool = null;
			if (mPoolDic.ContainsKey(enemyId)) {
				pool = mPoolDic[enemyId];
			}
			if (null == pool) {
				return null;
			}
			ShEnemy_Child_Default enemy = pool.prefab as ShEnemy_Child_Default;
			if (null == enemy) {
				return null;
			}

			Animator animator = enemy.GetComponentInChildren<Animator>();
			return animator.gameObject;
		}

		/// <summary>
		/// ボスの脱出フラグをセットする
		/// </summary>
		public void SetBossEscaped()
		{
			isBossEscaped = true;
		}

		/// <summary>
		/// ボス死亡時の制御
		/// </summary>
		public void SetBossDead()
		{
			// Only in the last wave does a boss death stop mission events, kill the remaining
			// normal enemies and end the boss battle; in earlier waves only the escape flag is
			// cleared.
			isBossEscaped = false;
			if (LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.isLastWave) {
				LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.Stop();
				KillAllNormalEnemies();
				ShScene.Instance.playerController.EndBossBattle();
			}
		}

		/// <summary>
		/// 出撃している敵キャラのＨＰを残存Ｈｐリストから補充する
		/// </summary>
		public void ResetActiveEnemyHealth()
		{
			// ResetHealth runs for every enemy in the list, living or dead.
			foreach (ShEnemyObject enemy in mActiveEnemyList) {
				enemy.ResetHealth();
			}
		}

		/// <summary>
		/// 番号が同一の敵が存在するか
		/// </summary>
		public bool IsGroupExisting(int targetGroup)
		{
			// Every enemy in the list counts, including dead ones.
			int count = 0;
			foreach (ShEnemyObject enemy in mActiveEnemyList) {
				if (enemy.groupId == targetGroup) {
					count++;
				}
			}

			if (0 < count) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 全アクティブな敵キャラに対して処理を行う
		/// </summary>
		public void ForEachActiveEnemy(Action<ShEnemyObject> action)
		{
			// LinkedList enumeration throws if the list changes during the walk, so action must
			// not add or remove active enemies.
			foreach (ShEnemyObject enemy in mActiveEnemyList) {
				action(enemy);
			}

			return;
		}

		/// <summary>
		/// ダメージ判定の範囲にいる敵キャラのみの処理を行う
		/// </summary>
		public void ForEachInDamageArea(Action<ShEnemyObject> action)
		{
			// Uses the same XZ overlap as ContainsDamageArea, so height never excludes an enemy.
			foreach (ShEnemyObject ene in mActiveEnemyList) {
				if (ContainsDamageArea(ene)) {
					action(ene);
				}
			}
		}

		/// <summary>
		/// HPが０の敵キャラを殺してあげる
		/// </summary>
		public void ForEachDeadStart(ShPlayer killPlayer)
		{
			// Kills only enemies whose health is empty and that are not yet dead, crediting
			// killPlayer.
			ForEachActiveEnemy((ShEnemyObject enemy) => {
				if (false == enemy.isEmptyHealth) {
					return;
				}
				if (enemy.isDead) {
					return;
				}
				enemy.Kill(killPlayer);
			});
		}

		/// <summary>
		/// 生き残っている子どもたちをすべて数える
		/// </summary>
		public int GetLivingChildCount()
		{
			// Counts non-boss enemies that are not dead; health is not checked.
			int count = 0;
			ForEachActiveEnemy((ene) => {
				if (ene.isBoss) {
					return;
				}
				if (ene.isDead) {
					return;
				}
				count++;
			});

			return count;
		}

		/// <summary>
		/// 生き残っている全エネミーをすべて数える
		/// </summary>
		public int GetLivingAllEnemyCount()
		{
			// Bosses are included, and only health decides: enemies with empty health are skipped
			// whether or not they are dead.
			int count = 0;
			ForEachActiveEnemy((ene) => {
				if (ene.isEmptyHealth) {
					return;
				}
				count++;
			});

			return count;
		}

		#region シーン制御関連
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// ポーズ状態のフラグを切り替える
		/// </summary>
		public void SetPause(bool paused)
		{
			// Unpausing always restores speed 1, whatever value in the 0 to 3 range was set
			// before. Every active enemy's shots and animation follow the flag.
			actionAnimationSpeed = (paused) ? (0.0f) : (1.0f);
			ForEachActiveEnemy((enemy) => {
				enemy.pauseShot = paused;
				enemy.PauseAnim(paused);
			});
		}

		/// <summary>
		/// フォーメーション状態に切り替える
		/// </summary>
		public void ToFormation()
		{
			ForEachActiveEnemy((enemy) => {
				enemy.ToFormation();
			});
		}

		/// <summary>
		/// 一時停止状態に切り替える
		/// </summary>
		public void ToPause()
		{
			ForEachActiveEnemy((enemy) => {
				enemy.ToPause();
			});
		}

		/// <summary>
		/// ゲーム状態に切り替える
		/// </summary>
		public void ToGame()
		{
			ForEachActiveEnemy((enemy) => {
				enemy.ToGame();
			});
		}

		/// <summary>
		/// 非表示状態にする場合のダメージ表示の非表示処理
		/// </summary>
		public void HideDamageDisplay()
		{
			ForEachActiveEnemy((enemy) => {
				enemy.HideUIDamage();
			});
		}
		#endregion シーン制御関連

		#region アセットのロード
		//---------------------------------
		// 
		//---------------------------------

		/// <summary>
		/// ロード中か
		/// </summary>
		public bool isLoading { get; private set; }

		/// <summary>
		/// ロード
		/// </summary>
		public void Load()
		{
			// isLoading stays true until Co_Load finishes the child load and any boss loads.
			// CreatePool reads what this loads, so it belongs after isLoading turns false.
			isLoading = true;
			StartCoroutine(Co_Load());
		}

		/// <summary>
		/// アンロード
		/// </summary>
		public void Unload(bool onlyBoss)
		{
			// With onlyBoss, only entries that ShConst.IsBossID accepts are released; otherwise
			// every loaded asset is. Entries are collected first and removed after the loop,
			// because removing from a Dictionary while enumerating it throws. mPrefabDic is
			// cleared in both cases, child prefabs included, so a later Load must register them
			// again.
			if (null == mLoadAssetDic) {
				return;
			}

			List<LoadAssetInfo> removelist = new List<LoadAssetInfo>(10);

			foreach (LoadAssetInfo info in mLoadAssetDic.Values) {
				if (onlyBoss) {
					if (false == ShConst.IsBossID(info.id)) {
						continue;
					}
				}

				// アンロード
				LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Unload(info.hashcode, true);
				removelist.Add(info);
			}

			// ※リソースをUnityEngine.Object.Destroyしたケースを想定して不要なプレハブをリストから外す
			// プレハブのＤｉｃｔｉｏｎａｒｙ
			mPrefabDic.Clear();

			for (int index = 0; index < removelist.Count; index++) {
				mLoadAssetDic.Remove(removelist[index].id);
			}
		}

		/// <summary>
		/// ロードする
		/// </summary>
		IEnumerator Co_Load()
		{
			// 子供の読み込み
			yield return StartCoroutine(Co_LoadChild());

			// ボスの読み込み
			if (LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.existBoss) {
				// The boss step runs only when the mission reports a boss, and only after child
				// loading has completed.
				yield return StartCoroutine(Co_LoadBoss());
			}

			// ロード終了
			isLoading = false;
			yield break;
		}

		/// <summary>
		/// 子どもの読み込み
		/// </summary>
		IEnumerator Co_LoadChild()
		{
			// The asset ID is split into a group and an index by dividing by 10000: 23045 gives
			// group 2 and index 3045. The callback is set before Load so that the loaded objects
			// reach Co_LoadedEnemyChild. The ID is recorded once for Unload, and the coroutine
			// then waits until the asset manager stops loading.
			int enemyAssetId = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.enemyAssetId;
			int group = enemyAssetId / 10000;
			int index = enemyAssetId % 10000;
			LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedEnemyChild;
			int hashcode = LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.EnemyChildAsset, group, index);

			if (false == mLoadAssetDic.ContainsKey(enemyAssetId)) {
				mLoadAssetDic.Add(enemyAssetId, new LoadAssetInfo(enemyAssetId, hashcode));
			}

			while (LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// 敵キャラ本体ロードの完了
		/// </summary>
		IEnumerator Co_LoadedEnemyChild(UnityEngine.Object[] objlist)
		{
			for (int index = 0; index < objlist.Length; index++) {
				// Only objects whose name begins with enasset_ and that carry a ShEnemyAsset with
				// an actionPath are used. The last such asset sets the shared path animator
				// prefab.
				if (!objlist[index].name.StartsWith("enasset_")) { continue; }

				// Assetを取得
				GameObject go = objlist[index] as GameObject;
				if (null == go) {
					continue;
				}
				ShEnemyAsset enasset = go.GetComponent<ShEnemyAsset>();
				if (null == enasset) {
					continue;
				}

				if (null == enasset.actionPath) {
					continue;
				}
				childPathAnimatorPrefab = enasset.actionPath;

				// リスト登録
				for (int en = 0;en < enasset.enemyObjects.Length; en++) {
					ShEnemyObject eobj = enasset.enemyObjects[en];
					// The enemy ID is the third underscore-separated part of the object name, so
					// a_b_105 gives 105. A part that does not parse leaves 0, and fewer than three
					// parts throws IndexOutOfRangeException. A repeated ID makes mPrefabDic.Add
					// throw.
					string[] splits = eobj.name.Split('_');
					int enemyId;
					int.TryParse(splits[2], out enemyId);
					RegisterEnemyPrefab(enemyId, eobj);
				}
			}
			yield return null;
		}

		/// <summary>
		/// ボスの読み込み処理
		/// </summary>
		IEnumerator Co_LoadBoss()
		{
			// ボス検索
			int bossId = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.FirstAppearBossId();
			// Loads bosses one at a time until the mission controller returns a negative ID.
			// mCurrentBossId is set before each Load because Co_LoadedEnemyBoss reads it to key
			// the loaded prefab. The loop waits for each load to end before asking for the next
			// ID.
			while (0 <= bossId) {
				mCurrentBossId = bossId;
				int bossIndex = ShConst.GetBossIndex(bossId);
				int bossAssetId = ShConst.GetBossAssetID(bossId);
				LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_LoadedEnemyBoss;
				ShMissionEnemyGroupData egd = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.GetEnemyGroupInfo(bossId);
				// egd.variation is passed in a one-element array, and the load is recorded under
				// bossAssetId rather than bossId.
				int hashcode = LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.BattleEnemy, 1, bossIndex, new int[] { egd.variation }, GameAssetManager.AssetQuality.High);
				if (false == mLoadAssetDic.ContainsKey(bossAssetId)) {
					mLoadAssetDic.Add(bossAssetId, new LoadAssetInfo(bossAssetId, hashcode));
				}

				while (LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.isLoading) {
					yield return null;
				}

				// 追加ロード？
				bossId = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.NextAppearBossId();
			}
		}

		/// <summary>
		/// ボスの読み込み
		/// </summary>
		IEnumerator Co_LoadedEnemyBoss(UnityEngine.Object[] objlist)
		{
			// Only the first loaded object is used. Its prefab is registered under mCurrentBossId,
			// and its cut scene, script and effect model go to the cut scene controller along with
			// the demo id.
			GameObject go = objlist[0] as GameObject;
			if (null == go) {
				yield break;
			}
			ShEnemyAssetBoss bossAsset = go.GetComponent<ShEnemyAssetBoss>();

			RegisterEnemyPrefab(mCurrentBossId, bossAsset.enemyObject);

            UnityEngine.Object[] cutlist = new UnityEngine.Object[] { bossAsset.bsapCutScene, bossAsset.bsapScript, bossAsset.fxMdl };
			LanbeTix.SingletonBehaviour<ShCutSceneController>.Instance.RegisterData(cutlist);
			LanbeTix.SingletonBehaviour<ShCutSceneController>.Instance.bsatDemoId = bossAsset.bsatDemoId;
		}

		/// <summary>
		/// 敵キャラのプレハブを登録する
		/// </summary>
		private void RegisterEnemyPrefab(int enemyId, ShEnemyObject eobj)
		{
			// Null objects are skipped; Dictionary.Add throws if the ID is already registered.
			if (null == eobj) { return; }
			mPrefabDic.Add(enemyId, eobj);
		}

		/// <summary>
		/// 敵キャラのプレハブを登録する
		/// </summary>
		private void RegisterEnemyPrefab(int enemyId, UnityEngine.Object prefabObj)
		{
			// Takes a raw loaded object and registers it only when it is a GameObject carrying a
			// ShEnemyObject; anything else is ignored.
			GameObject go = prefabObj as GameObject;
			if (null == go) {
				return;
			}
			ShEnemyObject eobj = go.GetComponent<ShEnemyObject>();
			if (null == eobj) {
				return;
			}
			mPrefabDic.Add(enemyId, eobj);
		}
		#endregion アセットのロード

	}

}		// end of namespace
