/*
 * A scene singleton that owns the players of one sortie and drives them through the battle. The
 * calls are meant to come in order: MakeStartPlayers creates up to five players from the sortie
 * data, and Load fills in their models, animations, weapons and cut scenes in a coroutine until
 * isLoading clears. Standby then places and resets the players, StartAppear plays the entrance,
 * and ChangeInGame switches the per-frame handler to Update_Game. That handler runs the friend and
 * skill managers, touch aiming and the special-shot timer each frame. A special shot is queued by
 * UseSpSkill, started by ExitCutScene once its cut-in ends, and finished by UpdateSpShot. Most
 * queries and broadcasts go through ForEachLivingPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 出撃メンバー(ShPlayer)の管理.
	/// 出撃メンバーの生成と読み込み、隊列(配置と入れ替え)、タッチ入力による操作キャラの射撃、
	/// 必殺技(奥義)の発動、カットシーン・ゲーム進行との連携を受け持つ.
	/// </summary>
	public class ShPlayerController : PausableBehaviour
	{
		/// <summary>
		/// Caps how many players MakeStartPlayers creates, and also sets the starting capacity of
		/// the player lists.
		/// </summary>
		private const int MEMBER_MAX = 5;

		private static ShPlayerController mInstance = null;
		public static ShPlayerController Instance { get { return mInstance; } }

		/// <summary>プレイヤーのひな形(PlayerModelController を持つ).</summary>
		[SerializeField]
		private ShPlayer m_playerPrefab;

		/// <summary>
		/// Shared with every created player, and read here for the fire-target offset and the angle
		/// limit.
		/// </summary>
		[SerializeField]
		private ShPlayerConfig m_config;

		/// <summary>隊列の位置.</summary>
		[SerializeField]
		private ShPlayerFormManager m_formManager;

		/// <summary>武器のひな形(WeaponProcID 順).</summary>
		[SerializeField]
		private ShPlayerWeapon[] m_weaponPrefabs;

		/// <summary>プレイヤーの親.</summary>
		[SerializeField]
		private Transform m_modelRootTform;

		/// <summary>出撃演出の開始位置.</summary>
		[SerializeField]
		private Transform m_startDemoTform;

		/// <summary>射線.</summary>
		[SerializeField]
		private ShPlayerLaserPointer m_laserPointer;

		/// <summary>射線の最長: 射線のメッシュ (15 点) が引けるのは 14 まで.</summary>
		private const float LaserPointerLength = 13.0f;

		/// <summary>出撃演出の時間.</summary>
		[SerializeField]
		private float m_appearDemoTime = 1.0f;

		/// <summary>弾が近距離の威力のままの距離.</summary>
		[SerializeField]
		private float m_damageNearDistance = 2.0f;

		/// <summary>弾が遠距離の威力になる距離.</summary>
		[SerializeField]
		private float m_damageFarDistance = 15.0f;

		/// <summary>タッチ位置のワールド座標を求める時の、カメラからの距離の倍率.</summary>
		[SerializeField]
		private float m_touchDepthScale = 1.5f;

		/// <summary>
		/// Every created player, in creation order, including dead players and the supporter.
		/// DestroyPlayers empties it.
		/// </summary>
		private List<ShPlayer> mStartPlayerList;
		/// <summary>
		/// Players queued for the current special shot. UseSpSkill refuses duplicates, and
		/// ClearSpShot empties the list.
		/// </summary>
		private List<ShPlayer> mSpShotPlayerList;
		private ShPlayerLockOnInput mLockOnInput;
		/// <summary>
		/// The per-frame handler, either Update_Idle or Update_Game. State changes swap it instead
		/// of setting a flag.
		/// </summary>
		private System.Action mUpdate;
		/// <summary>
		/// Set only by a touch that began inside the fire input range. It stays true until
		/// EndTouch, and while it is true the controllable player keeps aiming.
		/// </summary>
		private bool mTouching;
		private bool mEnableInput;
		private bool mDemoPaused;
		private bool mInCutScene;
		/// <summary>
		/// Non-null only while Co_Load waits on a weapon or cut-scene load. Co_LoadedWeapon and
		/// Co_LoadedSpCutScene read it to know which player the assets belong to.
		/// </summary>
		private ShPlayer mWeaponLoadingPlayer;
		/// <summary>
		/// Handles returned by GameAssetManager.Load. Unload releases them. FreeForNextPlay keeps
		/// them.
		/// </summary>
		private List<int> mWeaponHashList;

		public ShPlayerFriendController friend { get; private set; }
		public ShSkillManager skill { get; private set; }
		public ShPlayerConfig config { get { return m_config; } }
		public SortieData sortieData { get { return ShScene.sortieData; } }
		public Transform modelRootTform { get { return m_modelRootTform; } }
		public Transform startDemoTform { get { return m_startDemoTform; } }

		/// <summary>タッチしている位置(地面 y=0 上).</summary>
		public Vector3 touchWorldPosition { get; private set; }

		public bool isLoading { get; private set; }
		public bool isPlayingDemo { get; private set; }

		/// <summary>サポーター(居なければ null).</summary>
		public ShPlayer supporter { get; private set; }

		/// <summary>結果画面の中心に立つプレイヤー.</summary>
		public ShPlayer resultTopPlayer { get; set; }

		/// <summary>必殺技を使えなくする.</summary>
		public bool disableSpShot { get; set; }

		/// <summary>必殺技を使った時の通知.</summary>
		public Action<ShPlayer> onUseSpSkill { get; set; }

		/// <summary>必殺技の射撃中か.</summary>
		public bool spSkillPlaying { get; private set; }

		/// <summary>必殺技を使ったプレイヤー.</summary>
		public List<ShPlayer> spShotPlayers { get { return mSpShotPlayerList; } }
		public bool isEmptySpShotPlayers { get { return (0 == mSpShotPlayerList.Count); } }

		/// <summary>必殺技中の与ダメージ倍率.</summary>
		public float spDamageRatio { get; private set; }

		/// <summary>必殺技中のスコア倍率.</summary>
		public float spScoreRatio { get; private set; }

		public int livingCount
		{
			get
			{
				int count = 0;
				// Counted afresh on each read by walking the list, so the value is never stale but
				// costs a pass over the players.
				ForEachLivingPlayer((p) => { ++count; });
				return count;
			}
		}

		public bool isLivingEmpty { get { return (0 >= livingCount); } }

		//---------------------------------
		// 初期化
		//---------------------------------
		protected override void PausableAwake()
		{
			base.PausableAwake();
			mInstance = this;
			mStartPlayerList = new List<ShPlayer>(MEMBER_MAX);
			mSpShotPlayerList = new List<ShPlayer>(MEMBER_MAX);
			mLockOnInput = new ShPlayerLockOnInput();
			mWeaponHashList = new List<int>(MEMBER_MAX);
			friend = new ShPlayerFriendController();
			skill = new ShSkillManager();
			spDamageRatio = 1.0f;
			spScoreRatio = 1.0f;
			// Starts idle, so no input or special-shot logic runs until ChangeInGame or Continue
			// installs Update_Game.
			mUpdate = Update_Idle;
		}

		private void OnDestroy()
		{
			// Cleared only if this object is still the registered instance, so destroying an older
			// object does not wipe a newer one's registration.
			if (this == mInstance)
			{
				mInstance = null;
			}
		}

		protected override void PausableUpdate()
		{
			base.PausableUpdate();
			mUpdate();
		}

		private void Update_Idle()
		{
		}

		private void Update_Game()
		{
			friend.Update();
			skill.Update();
			UpdateInput();
			UpdateSpShot();
		}

		/// <summary>
		/// 出撃データから出撃メンバーを生成する.
		/// </summary>
		public void MakeStartPlayers()
		{
			// Destroying first lets a repeated call rebuild the team instead of adding to it.
			DestroyPlayers();
			SortieData sd = ShScene.sortieData;
			int index = 0;
			// i walks the sortie slots, while index counts the players actually created. Skipped
			// slots do not use up an index. With slots [10, -1, 12], players 0 and 1 are created,
			// with sortieIndex 0 and 2.
			for (int i = 0; i < sd.sortieCharaList.Count && index < MEMBER_MAX; ++i)
			{
				// The supporter slot takes its character from supporterData instead of
				// sortieCharaList. If supporterData is null, that slot is skipped.
				bool isSupport = (sd.supporterPositionIndex == i);
				int charaId;
				if (isSupport)
				{
					if (null == sd.supporterData)
					{
						continue;
					}
					charaId = sd.supporterData.characterStatus.characterID;
				}
				else
				{
					charaId = sd.sortieCharaList[i];
				}
				// A negative character id marks an empty slot.
				if (0 > charaId)
				{
					continue;
				}

				ShPlayer player = UnityEngine.Object.Instantiate<ShPlayer>(m_playerPrefab);
				player.name = "player_" + index;
				player.config = m_config;
				player.transform.SetParent(m_modelRootTform, false);
				player.SetupID(index, charaId, isSupport);
				player.sortieIndex = i;
				// The slot number is cast straight to a formation id, so a player's starting post
				// follows its slot.
				player.postFormId = (PlayerFormId)i;
				mStartPlayerList.Add(player);
				if (isSupport)
				{
					supporter = player;
				}
				++index;
			}

			// 中央に誰も居なければリーダーを中央へ.
			if (null == FindPostPlayer(PlayerFormId.Front_Center))
			{
				// Only runs when no slot mapped to Front_Center. The player whose slot matches
				// leaderPositionIndex is moved there, or the first created player if none matches.
				// The leader's old post is left empty.
				ShPlayer leader = null;
				ForEachStartPlayer((p) =>
				{
					if (p.sortieIndex == sd.leaderPositionIndex)
					{
						leader = p;
					}
				});
				if (null == leader && 0 < mStartPlayerList.Count)
				{
					leader = mStartPlayerList[0];
				}
				if (null != leader)
				{
					leader.postFormId = PlayerFormId.Front_Center;
				}
			}
		}

		/// <summary>
		/// 出撃メンバーのモデルとバトル用アニメーションを読み込む.
		/// </summary>
		public void Load()
		{
			// Set before the coroutine starts. Callers poll it and proceed once Co_Load clears it.
			isLoading = true;
			StartCoroutine(Co_Load());
		}

		private IEnumerator Co_Load()
		{
			CharacterLoader loader = SingletonBehaviour<CharacterLoader>.Instance;
			// Players are loaded one after another, and each load request is awaited before the
			// next request is issued.
			for (int i = 0; i < mStartPlayerList.Count; ++i)
			{
				ShPlayer player = mStartPlayerList[i];
				CharacterStatusData cs = player.charaStatus;
				int ownerId = cs.wearDressOwnerID;
				// A negative dress owner means the dress is loaded under the player's own
				// character id.
				if (0 > ownerId)
				{
					ownerId = player.characterId;
				}
				loader.LoadByCostumeId(player.modelController, player.characterId, ownerId, cs.wearDressID, cs.wearDressLv, CharacterLoader.LoadMode.High);
				while (loader.isLoading)
				{
					yield return null;
				}
				player.modelController.SwitchHigh();

				// The closure captures this loop's player. The hook is cleared after the load so
				// later animation loads do not reach this player.
				loader.onLoadedAnim = (rac) =>
				{
					player.SetupAnimation(rac);
				};
				loader.LoadBodyAnimation(player.characterId, CharacterLoader.AnimPackType.Battle);
				while (loader.isLoading)
				{
					yield return null;
				}
				loader.onLoadedAnim = null;

				// 武器のモデルと弾のデータ.
				GameAssetManager assetManager = SingletonBehaviour<GameAssetManager>.Instance;
				// Waits until the asset manager is idle before replacing loadedCallback, so a
				// pending load does not get this weapon's callback.
				while (assetManager.isLoading)
				{
					yield return null;
				}
				DbWeapon wep = SingletonBehaviour<Database>.Instance.weapon.GetDbData(cs.equipWeaponID);
				if (null != wep)
				{
					// Both loaded callbacks depend on this field, so it has to be set before the
					// first Load and cleared only after the cut-scene load finishes.
					mWeaponLoadingPlayer = player;
					assetManager.loadedCallback = Co_LoadedWeapon;
					// The returned handle is kept so that Unload can release the weapon assets.
					mWeaponHashList.Add(assetManager.Load(GameAssetManager.FileType.Weapon, wep.weapon_type, GameAssetManager.MakeWeaponAssetIndex(wep.weapon_type_index, cs.equipWeaponLv)));
					while (assetManager.isLoading)
					{
						yield return null;
					}

					// 必殺技のカットシーン.
					assetManager.loadedCallback = Co_LoadedSpCutScene;
					// The cut-scene id picks both the file type and the key. Co_LoadedSpCutScene
					// repeats the same test to pick the matching registration.
					if (ShConst.IsNewCutSceneId(wep.spCutSceneID))
					{
						mWeaponHashList.Add(assetManager.Load(GameAssetManager.FileType.BattleCutWeaponSPSH, wep.weapon_type, ShConst.GetNewCutSceneGroup(wep.spCutSceneID)));
					}
					else
					{
						mWeaponHashList.Add(assetManager.Load(GameAssetManager.FileType.BattleCharaCutScene, player.characterId, wep.spCutSceneID));
					}
					while (assetManager.isLoading)
					{
						yield return null;
					}
					mWeaponLoadingPlayer = null;
				}

				// Runs even when the weapon has no database entry, so every player is initialized
				// before isLoading clears.
				player.Initialize(this);
			}
			isLoading = false;
		}

		private IEnumerator Co_LoadedWeapon(UnityEngine.Object[] objs)
		{
			for (int i = 0; i < objs.Length; ++i)
			{
				// Loaded objects that are not GameObjects are ignored. Objects with
				// ShPlayerBulletData go to the bullet manager, and any other GameObject is treated
				// as the weapon model of the player being loaded.
				GameObject go = objs[i] as GameObject;
				if (null == go)
				{
					continue;
				}
				ShPlayerBulletData bulletData = go.GetComponent<ShPlayerBulletData>();
				if (null != bulletData)
				{
					SingletonBehaviour<ShBulletManager>.Instance.RegisterPlayerBulletData(bulletData);
				}
				else if (null != mWeaponLoadingPlayer)
				{
					mWeaponLoadingPlayer.modelController.SetupWeaponModel(go);
				}
			}
			yield break;
		}

		private IEnumerator Co_LoadedSpCutScene(UnityEngine.Object[] objs)
		{
			// Takes the player that Co_Load set just before issuing this cut-scene load.
			ShPlayer player = mWeaponLoadingPlayer;
			DbWeapon wep = SingletonBehaviour<Database>.Instance.weapon.GetDbData(player.charaStatus.equipWeaponID);
			if (ShConst.IsNewCutSceneId(wep.spCutSceneID))
			{
				SingletonBehaviour<ShCutSceneController>.Instance.RegisterSpshDataByWeapon(objs, wep.weapon_type, player.index);
			}
			else
			{
				SingletonBehaviour<ShCutSceneController>.Instance.RegisterSpshData(player.index, player.characterId, objs);
			}
			yield break;
		}

		/// <summary>
		/// 戦闘開始前の準備: 配置、仲良し、スキル、必殺技.
		/// </summary>
		public void Standby()
		{
			// Standby leaves the handler idle. Input is processed only after ChangeInGame switches
			// to Update_Game.
			mUpdate = Update_Idle;
			mEnableInput = true;
			mTouching = false;
			mInCutScene = false;
			mLockOnInput.Reset();
			disableSpShot = false;
			resultTopPlayer = null;
			// Empties the special-shot queue and resets both ratios to 1.
			ClearSpShot();
			HideLaserPointer();

			ShPlayerSpShotController spShot = SingletonBehaviour<ShPlayerSpShotController>.Instance;
			// The special-shot controller's registrations are dropped and rebuilt from the current
			// start players.
			spShot.UnregisterAll();
			ForEachStartPlayer((p) =>
			{
				// The formation id is turned into a post position first, so that
				// InitializePostPosition receives the updated value.
				p.SetPostPosition(p.postFormId);
				p.InitializePostPosition(p.postPosition);
				p.Standby();
				p.SetDisplayGauge(false);
				spShot.Register(p);
			});

			friend.Initialize();
			skill.Standby();
		}

		/// <summary>
		/// 出撃演出を始める.
		/// </summary>
		public void StartAppear()
		{
			isPlayingDemo = true;
			StartCoroutine(Co_Appear());
		}

		private IEnumerator Co_Appear()
		{
			ForEachLivingPlayer((p) => p.StartAppearDemo());
			// Time advances with ShTimeBehaviour.deltaTime. t is clamped, so the last frame
			// reaches exactly 1. If m_appearDemoTime is zero or less, the loop is skipped and
			// EndAppearDemo runs at once.
			float elapsed = 0.0f;
			while (elapsed < m_appearDemoTime)
			{
				elapsed += ShTimeBehaviour.deltaTime;
				float t = Mathf.Clamp01(elapsed / m_appearDemoTime);
				t = LanbeTix.Math.Tween.EasingOutQuad(0.0f, 1.0f, t);
				ForEachLivingPlayer((p) => p.UpdateAppearDemo(t));
				yield return null;
			}
			ForEachLivingPlayer((p) => p.EndAppearDemo());
			isPlayingDemo = false;
		}

		/// <summary>
		/// 戦闘開始: 操作を受け付ける.
		/// </summary>
		public void ChangeInGame()
		{
			// Players switch state before the handler becomes Update_Game, so the first game frame
			// sees them already in game.
			ForEachLivingPlayer((p) => p.ChangeInGame());
			mEnableInput = true;
			mUpdate = Update_Game;
		}

		//---------------------------------
		// 出撃メンバーの検索
		//---------------------------------
		public void ForEachStartPlayer(Action<ShPlayer> action)
		{
			for (int i = 0; i < mStartPlayerList.Count; ++i)
			{
				action(mStartPlayerList[i]);
			}
		}

		public void ForEachLivingPlayer(Action<ShPlayer> action)
		{
			for (int i = 0; i < mStartPlayerList.Count; ++i)
			{
				ShPlayer p = mStartPlayerList[i];
				// A player without status counts as not living, the same as a dead one.
				if (null == p.status || p.IsDead())
				{
					continue;
				}
				action(p);
			}
		}

		public List<ShPlayer> GetLivingPlayerList()
		{
			List<ShPlayer> list = new List<ShPlayer>(MEMBER_MAX);
			ForEachLivingPlayer((p) => list.Add(p));
			return list;
		}

		/// <summary>
		/// 操作キャラ(中央の列に居る生きているプレイヤー). 居なければ null.
		/// </summary>
		public ShPlayer GetControlablePlayer()
		{
			ShPlayer result = null;
			ForEachLivingPlayer((p) =>
			{
				// The first controllable player in list order wins.
				if (null == result && p.controlable)
				{
					result = p;
				}
			});
			return result;
		}

		public ShPlayer FindStartPlayer(int charaId)
		{
			for (int i = 0; i < mStartPlayerList.Count; ++i)
			{
				ShPlayer p = mStartPlayerList[i];
				// The supporter is skipped, so a supporter using the same character id is never
				// returned.
				if (!p.isSupporter && p.characterId == charaId)
				{
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// リーダー(倒れていれば生きている先頭のメンバー).
		/// </summary>
		public ShPlayer FindTopPlayer()
		{
			ShPlayer top = null;
			ForEachLivingPlayer((p) =>
			{
				// If several living players are marked leader, the last one in the list wins. If
				// none is, the first living player is returned, and null if nobody is alive.
				if (p.status.isLeader)
				{
					top = p;
				}
			});
			if (null == top)
			{
				ForEachLivingPlayer((p) =>
				{
					if (null == top)
					{
						top = p;
					}
				});
			}
			return top;
		}

		private ShPlayer FindPostPlayer(PlayerFormId formId)
		{
			for (int i = 0; i < mStartPlayerList.Count; ++i)
			{
				if (mStartPlayerList[i].postFormId == formId)
				{
					return mStartPlayerList[i];
				}
			}
			return null;
		}

		public bool IsDeadAll()
		{
			// An empty team returns false, so a sortie with no players is not reported as wiped
			// out.
			if (0 == mStartPlayerList.Count)
			{
				return false;
			}
			for (int i = 0; i < mStartPlayerList.Count; ++i)
			{
				if (!mStartPlayerList[i].IsDeadEnd())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 倒れたメンバーが居るか.
		/// </summary>
		public bool IsEmptyMember()
		{
			// True when at least one start player is dead or has no status.
			return (livingCount < mStartPlayerList.Count);
		}

		public bool IsFiring()
		{
			bool firing = false;
			ForEachLivingPlayer((p) =>
			{
				if (p.weapon.isFiring)
				{
					firing = true;
				}
			});
			return firing;
		}

		/// <summary>
		/// 全員の耐久力の残り率(0～1).
		/// </summary>
		public float MakeAllPlayerTotaLifeRate()
		{
			float total = 0.0f;
			float remain = 0.0f;
			// Dead players stay in both sums. With initial lives of 100 and 200 and current lives
			// of 50 and 0, the rate is 50 / 300 ≈ 0.17. A total of zero or less returns 0.
			ForEachStartPlayer((p) =>
			{
				total += p.status.initialLife;
				remain += p.status.life;
			});
			if (0.0f >= total)
			{
				return 0.0f;
			}
			return Mathf.Clamp01(remain / total);
		}

		//---------------------------------
		// 敵の狙う相手
		//---------------------------------
		public ShPlayer ChooseRandomAllMember()
		{
			List<ShPlayer> list = GetLivingPlayerList();
			if (0 == list.Count)
			{
				return null;
			}
			// The integer Random.Range excludes its upper bound, so every index from 0 to Count -
			// 1 can be picked.
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// 隊列の前列(isHigh)または後列から選ぶ. 該当者が居なければ全員から.
		/// </summary>
		public ShPlayer ChooseFormPriority(bool isHigh)
		{
			List<ShPlayer> list = new List<ShPlayer>(MEMBER_MAX);
			ForEachLivingPlayer((p) =>
			{
				// Front-row players match isHigh == true. If none match, the pick falls back to
				// every living player.
				if (p.isForwardForm == isHigh)
				{
					list.Add(p);
				}
			});
			if (0 == list.Count)
			{
				return ChooseRandomAllMember();
			}
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// 耐久力の一番高いプレイヤー. withCenter が false なら操作キャラを除く(他に居なければ含める).
		/// </summary>
		public ShPlayer ChooseLifeGreater(bool withCenter)
		{
			return ChooseByLife(withCenter, true);
		}

		/// <summary>
		/// 耐久力の一番低いプレイヤー. withCenter が false なら操作キャラを除く(他に居なければ含める).
		/// </summary>
		public ShPlayer ChooseLifeLess(bool withCenter)
		{
			return ChooseByLife(withCenter, false);
		}

		public ShPlayer SearchHighLifePlayer()
		{
			return ChooseByLife(true, true);
		}

		public ShPlayer SearchLowLifePlayer()
		{
			return ChooseByLife(true, false);
		}

		private ShPlayer ChooseByLife(bool withCenter, bool greater)
		{
			ShPlayer result = null;
			// Ties keep the earlier player, because the comparison is strict. With lives of 80
			// (controllable), 50 and 60, greater set and withCenter false, the result is the
			// player with 60.
			ForEachLivingPlayer((p) =>
			{
				if (!withCenter && p.controlable)
				{
					return;
				}
				if (null == result)
				{
					result = p;
					return;
				}
				if (greater ? (p.status.life > result.status.life) : (p.status.life < result.status.life))
				{
					result = p;
				}
			});
			if (null == result && !withCenter)
			{
				// The retry passes withCenter as true, so it recurses at most once. It returns
				// null only when nobody is alive.
				return ChooseByLife(true, greater);
			}
			return result;
		}

		/// <summary>
		/// 弾の飛んだ距離による威力の割合(0:近距離～1:遠距離).
		/// </summary>
		public float CalcDistanceDamageRate(Vector3 startPosi, Vector3 currentPosi)
		{
			// Only the horizontal distance counts. InverseLerp clamps the result to 0 to 1, so
			// with near 2 and far 15, a distance of 8.5 gives 0.5 and a distance of 20 gives 1.
			Vector3 v = currentPosi - startPosi;
			v.y = 0.0f;
			return Mathf.InverseLerp(m_damageNearDistance, m_damageFarDistance, v.magnitude);
		}

		//---------------------------------
		// 隊列
		//---------------------------------
		public Transform GetFormationTransform(PlayerFormId formId)
		{
			return m_formManager.GetTransform(formId);
		}

		public PlayerFormId SearchNearFormPositionId(Vector3 position)
		{
			return m_formManager.SearchNearFormPositionId(position);
		}

		public Vector3 ClampUIFormPosition(Vector3 position)
		{
			return m_formManager.ClampUIFormPosition(position);
		}

		public Vector3 ClampWorldFormPosition(Vector3 position)
		{
			return m_formManager.ClampWorldFormPosition(position);
		}

		/// <summary>
		/// コンビネーション中の配置: サポーターとメイン(中央)の位置.
		/// </summary>
		public Vector3 GetCombinationPostPosition(int combNumber, ShPlayer player, ShPlayer supporter_)
		{
			// The supporter gets the supporter slot. Any other player, not only the main one, gets
			// the main position.
			if (player == supporter_)
			{
				return m_formManager.GetCombinationSupporterPosition(combNumber, supporter_);
			}
			return m_formManager.GetCombinationMainPosition(combNumber, supporter_);
		}

		public Vector3 GetCombinationPositPosition(ShPlayer player)
		{
			// Uses the combination number and supporter currently held by the friend controller.
			return GetCombinationPostPosition(friend.combinationNumber, player, friend.combinationSupporter);
		}

		/// <summary>
		/// 入れ替え先(ドラッグ中のプレイヤーに一番近い隊列位置に居る、他のプレイヤー).
		/// </summary>
		public ShPlayer SearchSwitchPlayer(ShPlayer dragPlayer)
		{
			PlayerFormId nearId = SearchNearFormPositionId(dragPlayer.currentPosition);
			ShPlayer result = null;
			// If more than one other player holds that post, the last one in the list is returned.
			ForEachLivingPlayer((p) =>
			{
				if (p != dragPlayer && p.postFormId == nearId)
				{
					result = p;
				}
			});
			return result;
		}

		/// <summary>
		/// ドラッグしたプレイヤーを一番近い隊列位置へ置き、そこに居たプレイヤーと入れ替える.
		/// </summary>
		public void SwitchPostPlayer(ShPlayer dragPlayer)
		{
			// The target post is taken before anything moves. The other player then moves to the
			// drag player's old post, which must be read before the drag player's post is
			// overwritten on the next lines.
			PlayerFormId nearId = SearchNearFormPositionId(dragPlayer.currentPosition);
			ShPlayer other = SearchSwitchPlayer(dragPlayer);
			if (null != other)
			{
				other.SetPostPosition(dragPlayer.postFormId);
				other.FormChange(other.postPosition);
			}
			dragPlayer.SetPostPosition(nearId);
			dragPlayer.FormChange(dragPlayer.postPosition);
		}

		public bool IsFormChainging()
		{
			bool changing = false;
			ForEachLivingPlayer((p) =>
			{
				if (p.IsFormChanging())
				{
					changing = true;
				}
			});
			return changing;
		}

		public void ShowFormation()
		{
			ForEachLivingPlayer((p) => p.ExecuteTask_BeginFormChange());
		}

		public void HideFormation()
		{
			ForEachLivingPlayer((p) => p.ExecuteTask_EndFormChange());
		}

		public void UpdateFormation()
		{
			ForEachLivingPlayer((p) =>
			{
				p.ExecuteTask_UpdateFormChange();
				p.gauge.UpdatePosition();
			});
		}

		/// <summary>
		/// 通常から隊列編成へ.
		/// </summary>
		public void GameToFormation()
		{
			// Ends the touch first, so the controllable player stops firing before entering
			// formation mode.
			EndTouch();
			ForEachLivingPlayer((p) => p.GameToFormation());
		}

		public void FormationToPause()
		{
			ForEachLivingPlayer((p) => p.FormationToPause());
		}

		public void FormationToGame()
		{
			ForEachLivingPlayer((p) => p.FormationToGame());
		}

		/// <summary>
		/// 隊列・ポーズからゲームへ戻った: 新しく触れるまで射撃しない.
		/// </summary>
		public void ToGame()
		{
			EndTouch();
			// EndTouch clears mTouching, so UpdateInput waits for a touch that begins fresh inside
			// the fire range.
			ForEachLivingPlayer((p) => p.ResetFireAction());
		}

		//---------------------------------
		// タッチ入力
		//---------------------------------

		/// <summary>
		/// タッチしている画面位置からキャラクターカメラの視線を伸ばした点(カメラからの距離 * depthScale).
		/// </summary>
		public Vector3 CalcTouchWorldPosition(float depthScale)
		{
			Vector3 p0;
			Vector3 p1;
			// Without a touch, the last stored ground position is returned unchanged.
			if (!MakeTouchRay(depthScale, out p0, out p1))
			{
				return touchWorldPosition;
			}
			return p1;
		}

		private bool MakeTouchRay(float depthScale, out Vector3 p0, out Vector3 p1)
		{
			p0 = Vector3.zero;
			p1 = Vector3.zero;
			if (InputManager.isTouchEmpty)
			{
				return false;
			}
			var touch = InputManager.Instance.GetTouchInfo(0);
			Camera camera = SingletonBehaviour<ShCameraManager>.Instance.characterCamara;
			Vector3 screen = touch.nativePosition;
			// The depth is the camera's distance from the world origin, and the far point lies at
			// that depth times depthScale. With the camera 10 units from the origin and a scale of
			// 1.5, p1 is 15 units deep along the touch ray.
			float dist = camera.transform.position.magnitude;
			screen.z = 0.0f;
			p0 = camera.ScreenToWorldPoint(screen);
			screen.z = dist * depthScale;
			p1 = camera.ScreenToWorldPoint(screen);
			return true;
		}

		/// <summary>
		/// タッチ位置を地面(y=0)の上に求める.
		/// </summary>
		private void UpdateTouchWorldPosition()
		{
			Vector3 p0;
			Vector3 p1;
			if (!MakeTouchRay(m_touchDepthScale, out p0, out p1))
			{
				return;
			}
			Vector3 dir = p1 - p0;
			// Intersects the ray from p0 to p1 with the plane y = 0. With p0.y = 10 and dir.y =
			// -20, t = 0.5, so the hit lies halfway along. A ray that is nearly flat or points
			// away from the plane falls through to p1 dropped onto the ground.
			if (Mathf.Abs(dir.y) > 0.0001f)
			{
				float t = -p0.y / dir.y;
				if (0.0f < t)
				{
					touchWorldPosition = p0 + dir * t;
					return;
				}
			}
			p1.y = 0.0f;
			touchWorldPosition = p1;
		}

		public void EnableFire(bool enabled)
		{
			// Disabling also ends any touch in progress, so the controllable player stops firing
			// at once.
			mEnableInput = enabled;
			if (!enabled)
			{
				EndTouch();
			}
			ForEachLivingPlayer((p) => p.EnableFire(enabled));
		}

		public void ResetLockOn()
		{
			mLockOnInput.Reset();
		}

		private void UpdateInput()
		{
			ShPlayer player = GetControlablePlayer();
			// Any of these blocking states ends a touch in progress and skips aiming for this
			// frame.
			if (null == player || !mEnableInput || mInCutScene || spSkillPlaying)
			{
				if (mTouching)
				{
					EndTouch();
				}
				return;
			}

			if (InputManager.isTouchEmpty)
			{
				if (mTouching)
				{
					EndTouch();
				}
				mTouching = false;
				if (player.weapon.isLockOnWeapon)
				{
					// 指を離したらロックしたものへ撃つ.
					mLockOnInput.Update();
				}
				return;
			}

			var touch = InputManager.Instance.GetTouchInfo(0);
			// A new touch is accepted only on its first frame and only inside the fire input
			// range. A touch that began elsewhere is ignored until the finger is lifted.
			if (!mTouching)
			{
				if (!touch.isBegan)
				{
					return;
				}
				if (!SingletonBehaviour<ShUIFormationController>.Instance.ContainsFireInputRange(touch.nativePosition))
				{
					return;
				}
				mTouching = true;
			}

			// The ground position must be updated before the target is derived, and the laser
			// pointer shows the clamped target rather than the raw touch point.
			UpdateTouchWorldPosition();
			Vector3 muzzle = player.GetMuzzlePositionXZ();
			Vector3 target = MakeFireTarget(muzzle, touchWorldPosition);
			ShowLaserPointer(muzzle, target);

			// Lock-on weapons never receive fireTarget or a fire request from this method. Aiming
			// for them goes through mLockOnInput.
			if (player.weapon.isLockOnWeapon)
			{
				mLockOnInput.Update();
				return;
			}

			player.fireTarget = target;
			player.fireDirection = (target - muzzle).normalized;
			player.RequestFireStart();
		}

		/// <summary>
		/// 狙う位置: タッチ位置の少し先. 横や後ろへは撃てないよう角度を制限する.
		/// </summary>
		private Vector3 MakeFireTarget(Vector3 muzzle, Vector3 touchPosition)
		{
			Vector3 target = touchPosition;
			// The target is pulled toward -z by the configured offset and set to muzzle height, so
			// the shot travels horizontally.
			target.z -= m_config.fireTargetZOffset;
			target.y = muzzle.y;

			Vector3 dir = target - muzzle;
			float length = dir.magnitude;
			if (0.0001f > length)
			{
				// A touch that lands on the muzzle aims straight along -z by the offset, which
				// avoids a zero direction.
				return muzzle + Vector3.back * m_config.fireTargetZOffset;
			}
			// With a limit of 20, maxAngle is 70. An aim more than 70° away from -z is rotated
			// back to exactly 70° on the same side, and its length is kept.
			float maxAngle = 90.0f - m_config.fireTargetLimitAngle;
			if (Vector3.Angle(Vector3.back, dir) > maxAngle)
			{
				float angle = (0.0f < dir.x) ? -maxAngle : maxAngle;
				dir = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.back * length;
				target = muzzle + dir;
			}
			return target;
		}

		/// <summary>
		/// タッチの終わり: 射撃をやめて射線を消す.
		/// </summary>
		private void EndTouch()
		{
			// Recorded before it is cleared, because the lock-on check below needs to know whether
			// a touch was active.
			bool wasTouching = mTouching;
			mTouching = false;
			HideLaserPointer();
			ShPlayer player = GetControlablePlayer();
			if (null == player)
			{
				// With no controllable player, only the lock-on state is reset and no fire-end
				// request is sent.
				mLockOnInput.Reset();
				return;
			}
			if (wasTouching && player.weapon.isLockOnWeapon)
			{
				// For a lock-on weapon with an active touch, firing is left to mLockOnInput
				// instead of being ended here.
				return;
			}
			player.RequestFireEnd();
		}

		private void ShowLaserPointer(Vector3 start, Vector3 end)
		{
			if (null == m_laserPointer)
			{
				return;
			}
			Vector3 line = end - start;
			// A longer line keeps its direction but is shortened to LaserPointerLength.
			if (line.magnitude > LaserPointerLength)
			{
				end = start + line.normalized * LaserPointerLength;
			}
			m_laserPointer.Show(start, end);
		}

		private void HideLaserPointer()
		{
			if (null == m_laserPointer)
			{
				return;
			}
			m_laserPointer.Hide();
		}

		//---------------------------------
		// 武器
		//---------------------------------
		public ShPlayerWeapon CreateWeapon(int weaponId)
		{
			DbWeapon db = SingletonBehaviour<Database>.Instance.weapon.GetDbData(weaponId);
			// A weapon id with no database entry uses prefab 0, and the index is clamped into the
			// array, so a proc id of 7 with four prefabs uses prefab 3. The caller owns the
			// instance, and DestroyPlayers destroys it with the player.
			int procId = (null == db) ? 0 : db.weapon_proc_id;
			procId = Mathf.Clamp(procId, 0, m_weaponPrefabs.Length - 1);
			ShPlayerWeapon weapon = UnityEngine.Object.Instantiate<ShPlayerWeapon>(m_weaponPrefabs[procId]);
			return weapon;
		}

		//---------------------------------
		// ポーズ
		//---------------------------------
		public void SetPause(bool paused)
		{
			// Pausing only ends the touch. Resuming is handled by ToGame.
			if (paused)
			{
				EndTouch();
			}
		}

		/// <summary>
		/// 演出用の一時停止: モーションを止める.
		/// </summary>
		public void SetDemoPause(bool paused)
		{
			mDemoPaused = paused;
			ForEachStartPlayer((p) =>
			{
				// Each player goes back to its own animSpeed, not to 1.
				p.modelController.animator.speed = mDemoPaused ? 0.0f : p.animSpeed;
			});
		}

		//---------------------------------
		// コンビネーション
		//---------------------------------
		public void BeginCombination(int combNumber, ShPlayer supporter_)
		{
			ShPlayer main = friend.combinationMain;
			// The main player is called only when it is not the supporter itself, so the same
			// player is not started twice. The supporter is always called.
			if (null != main && main != supporter_)
			{
				main.BeginCombination(combNumber, supporter_);
			}
			supporter_.BeginCombination(combNumber, supporter_);
		}

		public void EndCombination(ShPlayer center, ShPlayer supporter_)
		{
			center.EndCombination();
			supporter_.EndCombination();
		}

		//---------------------------------
		// 必殺技
		//---------------------------------

		/// <summary>
		/// 必殺技を使う: カットインの後、ShPlayerSpShotController で順に撃つ.
		/// </summary>
		public void UseSpSkill(ShPlayer player)
		{
			// Requests are dropped while special shots are disabled, while a shot is playing, or
			// when the player is already queued. Several players can therefore queue between
			// UseSpSkill and the ExitCutScene that starts the shot.
			if (disableSpShot || spSkillPlaying)
			{
				return;
			}
			if (mSpShotPlayerList.Contains(player))
			{
				return;
			}
			EndTouch();
			mSpShotPlayerList.Add(player);
			ForEachLivingPlayer((p) => p.ExecuteTask_UseSpSkill(player));
			player.UseSpSkill();
			player.StandbySpShot();
			SingletonBehaviour<ShPlayerSpShotController>.Instance.Request(player);

			bool spMode = false;
			// The UI special mode turns on if any living player's special gauge is full.
			ForEachLivingPlayer((p) =>
			{
				if (p.status.isSpSkillMax)
				{
					spMode = true;
				}
			});
			SingletonBehaviour<ShUIController>.Instance.SetSpMode(spMode);

			if (null != onUseSpSkill)
			{
				onUseSpSkill(player);
			}
			// When this cut-in ends, ExitCutScene sees the non-empty queue and calls BeginSpShot.
			SingletonBehaviour<ShCutSceneController>.Instance.PlaySpShot(player);
		}

		private void BeginSpShot()
		{
			spSkillPlaying = true;
			// The ratios are computed once from every queued player and stay fixed until
			// ClearSpShot resets them to 1.
			spDamageRatio = friend.CalcSpSkillDamageRatio(mSpShotPlayerList);
			spScoreRatio = friend.CalcSpSkillScoreRatio(mSpShotPlayerList);
			ShScene.Instance.record.StartSp(mSpShotPlayerList);
			SingletonBehaviour<ShUIController>.Instance.SetPlayingSpSkill(true);
			SingletonBehaviour<ShPlayerSpShotController>.Instance.Play(null, null);
		}

		private void UpdateSpShot()
		{
			// Checked every Update_Game frame. The shot ends only after the special-shot
			// controller stops playing.
			if (!spSkillPlaying)
			{
				return;
			}
			if (SingletonBehaviour<ShPlayerSpShotController>.Instance.isPlaying)
			{
				return;
			}
			EndSpShot();
		}

		private void EndSpShot()
		{
			// ExitSpShot でスキルを発動するので、リストはその後に空ける.
			for (int i = 0; i < mSpShotPlayerList.Count; ++i)
			{
				// Dead players are skipped, so only survivors run ExitSpShot.
				ShPlayer p = mSpShotPlayerList[i];
				if (!p.IsDead())
				{
					p.ExitSpShot();
				}
			}
			// 必殺技で体力の尽きた敵を倒し、皆を持ち場へ戻す.
			ShEnemyController.Instance.ForEachDeadStart(SingletonBehaviour<ShPlayerSpShotController>.Instance.lastRequestPlayer);
			ForEachLivingPlayer((p) => p.ChangeAction(PlayerActionId.Idle));
			ShRecord record = ShScene.Instance.record;
			record.EndSp();
			SingletonBehaviour<ShUIController>.Instance.SetPlayingSpSkill(false);
			SingletonBehaviour<ShUIController>.Instance.ShowSpValue(record.currentSpScore);
			// Cleared last, so that the record and ExitSpShot above still see the queued players.
			ClearSpShot();
		}

		private void ClearSpShot()
		{
			mSpShotPlayerList.Clear();
			spSkillPlaying = false;
			spDamageRatio = 1.0f;
			spScoreRatio = 1.0f;
		}

		/// <summary>
		/// 必殺技を止めて通常へ戻す.
		/// </summary>
		public void ReturnFromTechSkill()
		{
			// With nothing queued, players only reset their fire state.
			if (isEmptySpShotPlayers)
			{
				ForEachLivingPlayer((p) => p.ResetFireAction());
				return;
			}
			SingletonBehaviour<ShPlayerSpShotController>.Instance.Stop();
			// A running shot gets the full ending with record and UI updates. A shot that is
			// queued but not yet started only has each player exit and the queue cleared.
			if (spSkillPlaying)
			{
				EndSpShot();
				return;
			}
			for (int i = 0; i < mSpShotPlayerList.Count; ++i)
			{
				mSpShotPlayerList[i].ExitSpShot();
			}
			ClearSpShot();
		}

		//---------------------------------
		// カットシーン
		//---------------------------------

		/// <summary>
		/// カットシーンを再生する前: 射撃をやめる.
		/// </summary>
		public void PlayCutScene()
		{
			EndTouch();
			// Fire-end goes to every living player, not only the controllable one.
			ForEachLivingPlayer((p) => p.RequestFireEnd());
		}

		/// <summary>
		/// カットシーン中は操作を受け付けない.
		/// </summary>
		public void StartCutScene()
		{
			EndTouch();
			// Blocks UpdateInput until EndCutScene clears the flag.
			mInCutScene = true;
		}

		public void EndCutScene()
		{
			mInCutScene = false;
			ForEachLivingPlayer((p) => p.CutSceneToBattle());
		}

		/// <summary>
		/// カットシーンが終わった: 必殺技のカットインなら射撃を始める.
		/// </summary>
		public void ExitCutScene()
		{
			ForEachLivingPlayer((p) => p.ExecuteTask_ExitCutScene());
			// BeginSpShot runs only when players are queued and no shot is playing, so cut scenes
			// unrelated to special shots do not start one.
			if (!isEmptySpShotPlayers && !spSkillPlaying)
			{
				BeginSpShot();
			}
		}

		//---------------------------------
		// ウエーブ・ゲーム進行
		//---------------------------------

		/// <summary>
		/// 大型イベントのウエーブ開始: 自動射撃の狙いを選び直す.
		/// </summary>
		public void WaveStartInBigEvent()
		{
			ForEachLivingPlayer((p) => p.ResetFireAction());
		}

		/// <summary>
		/// ウエーブの敵が全滅した: 隊列へ整列する.
		/// </summary>
		public void OnDestroyedWave()
		{
			// While a special shot plays, nobody is marshalled. Otherwise only players in the Idle
			// action are marshalled.
			if (spSkillPlaying)
			{
				return;
			}
			ForEachLivingPlayer((p) =>
			{
				if (PlayerActionId.Idle == p.actionId)
				{
					p.Marshal();
				}
			});
		}

		/// <summary>
		/// 最終ウエーブのボスを倒した: 以後ダメージを受けない.
		/// </summary>
		public void EndBossBattle()
		{
			// SetInvincible is given 999.0 as its second argument.
			ForEachLivingPlayer((p) => p.SetInvincible(true, 999.0f));
		}

		/// <summary>
		/// クリア演出の前: 操作をやめ、必殺技を終わらせる.
		/// </summary>
		public void PreGameClear()
		{
			mEnableInput = false;
			EndTouch();
			// Stops a running special shot through the full ending before clear, so the record and
			// UI are updated.
			if (spSkillPlaying)
			{
				SingletonBehaviour<ShPlayerSpShotController>.Instance.Stop();
				EndSpShot();
			}
			friend.Stop();
		}

		public void GameClear()
		{
			// Unlike PreGameClear, this also returns the handler to idle and moves the players
			// into their clear state.
			mUpdate = Update_Idle;
			mEnableInput = false;
			EndTouch();
			ForEachLivingPlayer((p) => p.GameClear());
			skill.GameClear();
			friend.Stop();
		}

		public void GameOver()
		{
			mUpdate = Update_Idle;
			mEnableInput = false;
			EndTouch();
			SingletonBehaviour<ShPlayerSpShotController>.Instance.Stop();
			// Unlike PreGameClear, the queue is cleared without EndSpShot, so the record and UI
			// are not updated here.
			ClearSpShot();
			friend.Stop();
			ForEachStartPlayer((p) =>
			{
				// Survivors take the clear pose.
				if (!p.IsDead())
				{
					p.GameClear();
				}
			});
		}

		/// <summary>
		/// コンティニュー: 全員を復活させて戦闘へ戻す.
		/// </summary>
		public void Continue()
		{
			// Shuts down input, special shots and friend state first. It then revives every start
			// player and puts them in game, readies the skills, and only then enables input and
			// Update_Game.
			EndTouch();
			SingletonBehaviour<ShPlayerSpShotController>.Instance.Stop();
			ClearSpShot();
			mLockOnInput.Reset();
			friend.Stop();
			friend.Initialize();
			ForEachStartPlayer((p) =>
			{
				p.Continue();
				p.ChangeInGame();
			});
			skill.Standby();
			mEnableInput = true;
			mUpdate = Update_Game;
		}

		//---------------------------------
		// 破棄
		//---------------------------------

		/// <summary>
		/// 次の出撃の前に、出撃メンバーを破棄する(読み込んだキャラクターは残す).
		/// </summary>
		public void FreeForNextPlay()
		{
			// The players are destroyed, but the loaded characters and the weapon handles are kept
			// for the next sortie. Unload releases them.
			mUpdate = Update_Idle;
			ClearSpShot();
			SingletonBehaviour<ShPlayerSpShotController>.Instance.UnregisterAll();
			DestroyPlayers();
		}

		/// <summary>
		/// 戦闘用アニメーションを外す.
		/// </summary>
		public void UnloadBattleAnimation()
		{
			ForEachStartPlayer((p) => p.modelController.SetupAnimationController(null));
		}

		/// <summary>
		/// 出撃メンバーを破棄し、キャラクターを解放する.
		/// </summary>
		public void Unload()
		{
			mUpdate = Update_Idle;
			ClearSpShot();
			CharacterLoader loader = SingletonBehaviour<CharacterLoader>.Instance;
			// Releases each start player's character by id, including the supporter's.
			ForEachStartPlayer((p) => loader.Unload(p.characterId));
			for (int i = 0; i < mWeaponHashList.Count; ++i)
			{
				// Each handle is released once and the list is then cleared, so a later Unload
				// does not release them again.
				SingletonBehaviour<GameAssetManager>.Instance.Unload(mWeaponHashList[i], true);
			}
			mWeaponHashList.Clear();
			DestroyPlayers();
		}

		private void DestroyPlayers()
		{
			// The weapon is a separate object made by CreateWeapon, so it is destroyed on its own.
			// Unity's Destroy takes effect at the end of the frame, while the list and references
			// are cleared at once.
			HideLaserPointer();
			for (int i = 0; i < mStartPlayerList.Count; ++i)
			{
				ShPlayer p = mStartPlayerList[i];
				if (null != p)
				{
					if (null != p.weapon)
					{
						UnityEngine.Object.Destroy(p.weapon.gameObject);
					}
					UnityEngine.Object.Destroy(p.gameObject);
				}
			}
			mStartPlayerList.Clear();
			supporter = null;
			resultTopPlayer = null;
		}
	}
}
