/*
 * Assembles character models and extra animations from assets fetched one at a time through the
 * GameAssetManager singleton. Public load methods call BeginLoad and start a coroutine. The
 * coroutine loads each asset in turn and stops early if Cancel was requested. It then hands the
 * result to a callback and calls EndLoad, so isLoading and canceled can be polled. Every asset
 * value returned by GameAssetManager.Load is recorded under the requesting character id. Free
 * moves a character's assets into a reuse pool; Unload and UnloadAll release assets that no loaded
 * character still uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// キャラクターモデルの読み込み.
	/// 衣装メッシュ・衣装テクスチャ・被りモノ・個人テクスチャを GameAssetManager で読み込んで組み立て、
	/// PlayerModelController に設定する. 読み込んだアセットはキャラごとに覚えておき、Unload で解放する.
	/// </summary>
	public class CharacterLoader : SingletonBehaviour<CharacterLoader>
	{
		/// <summary>
		/// 読み込む画質.
		/// </summary>
		public enum LoadMode
		{
			High,	// 高画質
			Low,	// 低画質
		}

		/// <summary>
		/// キャラクター用追加アニメの種類(GameAssetManager.FileType.CharaAnim のサブ番号).
		/// </summary>
		public enum AnimPackType
		{
			/// <summary>
			/// The numeric value is passed as the asset sub index in Co_LoadAnimation, so
			/// reordering or inserting members changes which file each name loads.
			/// </summary>
			Battle,
			Facial,
			School,
			Team,
			DressUp,
			Gacha,
			Training,
			MenuFacial,
			GachaTop,
			PvpVs,
			PvpFormation,
			PvpResult,
			TeamEdit,
		}

		/// <summary>アニメの種類の数.</summary>
		public const int ANIM_PACK_TYPE_COUNT = (int)AnimPackType.TeamEdit + 1;

		/// <summary>複製キャラのIDのずらし幅(同じキャラを複数表示する時に足す).</summary>
		private const int DUPLICATE_ID_OFFSET = 100;

		/// <summary>イベントキャラのID(これ以上はIDそのまま).</summary>
		private const int EVENT_CHARA_ID = 9000;

		/// <summary>キャラごとに読み込んだアセットのハッシュ.</summary>
		private readonly Dictionary<int, List<int>> m_loadedHashes = new Dictionary<int, List<int>>();

		/// <summary>Free したキャラのアセット(次の読み込みで使い回し、UnloadAll で解放).</summary>
		private readonly List<int> m_freeHashes = new List<int>();

		/// <summary>
		/// Set by Cancel during a load, checked between asset steps, and cleared by BeginLoad and
		/// EndLoad.
		/// </summary>
		private bool m_cancelRequest;

		/// <summary>読み込み中かどうか.</summary>
		public bool isLoading { get; private set; }

		/// <summary>Cancel で読み込みを中断し終えたかどうか.</summary>
		public bool canceled { get; private set; }

		/// <summary>LoadBodyAnimation で読み込んだアニメーションを受け取る.</summary>
		public Action<RuntimeAnimatorController> onLoadedAnim { get; set; }

		/// <summary>
		/// 複製IDやイベントIDを除いた元のキャラID.
		/// </summary>
		public static int GetOriginalCharaId(int charaId)
		{
			// For example, 9005 stays 9005, 105 becomes 5, and 234 becomes 34.
			if (EVENT_CHARA_ID <= charaId)
			{
				return charaId;
			}
			return charaId % DUPLICATE_ID_OFFSET;
		}

		/// <summary>
		/// 複製キャラ(同じキャラの2体目以降)のIDかどうか.
		/// </summary>
		public static bool IsDuplicate(int charaId)
		{
			// 105 is a duplicate, 5 is not, and 9100 is not because event ids are never treated as
			// copies.
			return charaId < EVENT_CHARA_ID && DUPLICATE_ID_OFFSET <= charaId;
		}

		/// <summary>
		/// 衣装IDからキャラを読み込む.
		/// </summary>
		/// <param name="ctrl">モデルを設定するコントローラ</param>
		/// <param name="charaId">キャラID</param>
		/// <param name="ownerId">衣装の持ち主のキャラID</param>
		/// <param name="costumeId">衣装ID(アイテムID)</param>
		/// <param name="costumeLv">衣装レベル</param>
		/// <param name="mode">画質</param>
		public void LoadByCostumeId(PlayerModelController ctrl, int charaId, int ownerId, int costumeId, int costumeLv, LoadMode mode)
		{
			// An unknown costume leaves both asset numbers at 0 instead of aborting.
			int bodyId = 0;
			int headId = 0;
			DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData(costumeId);
			if (costume != null)
			{
				bodyId = costume.bodyAssetId;
				headId = costume.headAssetId;
			}
			LoadByManual(ctrl, charaId, ownerId, bodyId, headId, GetClothSize(charaId), costumeLv, mode);
		}

		/// <summary>
		/// アセット番号を指定してキャラを読み込む.
		/// </summary>
		/// <param name="ctrl">モデルを設定するコントローラ</param>
		/// <param name="charaId">キャラID</param>
		/// <param name="ownerId">衣装の持ち主のキャラID</param>
		/// <param name="bodyId">衣装(体)のアセット番号</param>
		/// <param name="headId">被りモノのアセット番号</param>
		/// <param name="clothSize">服のサイズ(0:S 1:M 2:L)</param>
		/// <param name="costumeLv">衣装レベル</param>
		/// <param name="mode">画質</param>
		public void LoadByManual(PlayerModelController ctrl, int charaId, int ownerId, int bodyId, int headId, int clothSize, int costumeLv, LoadMode mode = LoadMode.High)
		{
			BeginLoad();
			// Bust size always comes from charaId. The mode picks which slot of ctrl.Setup gets
			// the model: the first for High, the second for Low.
			StartCoroutine(Co_LoadModel(charaId, ownerId, bodyId, headId, clothSize, GetBustSize(charaId), costumeLv, mode, (PlayerModel pm) =>
			{
				if (mode == LoadMode.High)
				{
					ctrl.Setup(pm, null);
				}
				else
				{
					ctrl.Setup(null, pm);
				}
			}));
		}

		/// <summary>
		/// ビューア用にキャラを読み込み、root の子にする.
		/// </summary>
		public void LoadForViewer(Transform root, int charaId, int ownerId, int costumeId, int costumeLv, int clothSize, int bustSize, int headId, bool isHigh)
		{
			// Unlike LoadByCostumeId, an unknown costume falls back to using costumeId itself as
			// the body asset. The head asset is taken from the caller.
			int bodyId = costumeId;
			DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData(costumeId);
			if (costume != null)
			{
				bodyId = costume.bodyAssetId;
			}
			BeginLoad();
			StartCoroutine(Co_LoadModel(charaId, ownerId, bodyId, headId, clothSize, bustSize, costumeLv, isHigh ? LoadMode.High : LoadMode.Low, (PlayerModel pm) =>
			{
				pm.transform.SetParent(root, false);
			}));
		}

		/// <summary>
		/// キャラ用追加アニメを読み込み、onLoadedAnim に渡す.
		/// </summary>
		public void LoadBodyAnimation(int charaId, AnimPackType type)
		{
			BeginLoad();
			StartCoroutine(Co_LoadAnimation(charaId, type, (RuntimeAnimatorController rac) =>
			{
				// onLoadedAnim is read when loading ends, so the handler set at that moment
				// receives the controller.
				if (onLoadedAnim != null)
				{
					onLoadedAnim(rac);
				}
			}));
		}

		/// <summary>
		/// ビューア用にキャラ用追加アニメを読み込み、モデルに設定する.
		/// </summary>
		public void LoadBodyAnimationForViewer(PlayerModel pm, int charaId, AnimPackType type)
		{
			BeginLoad();
			StartCoroutine(Co_LoadAnimation(charaId, type, (RuntimeAnimatorController rac) =>
			{
				pm.SetAnimationController(rac);
			}));
		}

		/// <summary>
		/// 武器の表示に必要なアセットのパス.
		/// </summary>
		public void GetWeaponInstallPaths(LoadMode mode, int weaponId, int lv, List<string> paths)
		{
			// The list is always cleared first, so an unknown weapon yields an empty list.
			paths.Clear();
			DbWeapon wep = SingletonBehaviour<Database>.Instance.weapon.GetDbData(weaponId);
			if (wep == null)
			{
				return;
			}
			GameAssetManager gam = SingletonBehaviour<GameAssetManager>.Instance;
			paths.Add(gam.GetPath(GameAssetManager.FileType.Weapon, wep.weapon_type, GameAssetManager.MakeWeaponAssetIndex(wep.weapon_type_index, lv), null, ToQuality(mode)));
		}

		/// <summary>
		/// 衣装の表示に必要なアセットのパス.
		/// </summary>
		public void GetCostumeInstallPaths(LoadMode mode, int costumeId, int lv, List<string> paths)
		{
			paths.Clear();
			DbCostume costume = SingletonBehaviour<Database>.Instance.dress.GetDbData(costumeId);
			if (costume == null)
			{
				return;
			}
			// Paths are built for the costume's owner, using that owner's cloth and bust sizes and
			// the given level for the texture.
			int ownerId = costume.owner_id;
			GameAssetManager gam = SingletonBehaviour<GameAssetManager>.Instance;
			GameAssetManager.AssetQuality quality = ToQuality(mode);
			paths.Add(gam.GetPath(GameAssetManager.FileType.CharaCostumeMesh, ownerId, costume.bodyAssetId, new int[] { GetClothSize(ownerId), GetBustSize(ownerId) }, quality));
			paths.Add(gam.GetPath(GameAssetManager.FileType.CharaCostumeTex, ownerId, costume.bodyAssetId, new int[] { lv }, quality));
			paths.Add(gam.GetPath(GameAssetManager.FileType.CharaHead, ownerId, costume.headAssetId, null, quality));
		}

		/// <summary>
		/// 読み込みを中断する. 中断し終えると canceled が true になる.
		/// </summary>
		public void Cancel()
		{
			// When idle, canceled turns true at once. During a load only a request is recorded,
			// and canceled turns true in EndLoad at the coroutine's next checkpoint.
			if (isLoading)
			{
				m_cancelRequest = true;
			}
			else
			{
				canceled = true;
			}
		}

		/// <summary>
		/// キャラのアセットを手放す(キャッシュには残し、次の読み込みで使い回す).
		/// </summary>
		public void Free(int charaId)
		{
			List<int> hashes;
			if (m_loadedHashes.TryGetValue(charaId, out hashes))
			{
				// Nothing is released here. The values wait in the pool until Co_LoadAsset reuses
				// one or UnloadAll releases them.
				m_freeHashes.AddRange(hashes);
				m_loadedHashes.Remove(charaId);
			}
		}

		/// <summary>
		/// キャラのアセットを解放する.
		/// </summary>
		public void Unload(int charaId)
		{
			List<int> hashes;
			if (!m_loadedHashes.TryGetValue(charaId, out hashes))
			{
				return;
			}
			// The entry is removed before unloading, so IsUsedHash ignores this character's own
			// list and keeps only assets another character still holds.
			m_loadedHashes.Remove(charaId);
			for (int i = 0; i < hashes.Count; ++i)
			{
				UnloadHash(hashes[i]);
			}
		}

		/// <summary>
		/// 全キャラの読み込みを中断し、アセットを解放する.
		/// </summary>
		public void UnloadAll()
		{
			if (isLoading)
			{
				// Stopped coroutines never reach EndLoad, so the flags are set here directly.
				StopAllCoroutines();
				isLoading = false;
				canceled = true;
			}
			// The keys are copied because Unload removes entries from the dictionary during the
			// loop.
			List<int> charaIds = new List<int>(m_loadedHashes.Keys);
			for (int i = 0; i < charaIds.Count; ++i)
			{
				Unload(charaIds[i]);
			}
			for (int i = 0; i < m_freeHashes.Count; ++i)
			{
				// A pooled value still recorded for a loaded character is skipped by UnloadHash,
				// but the pool is cleared regardless.
				UnloadHash(m_freeHashes[i]);
			}
			m_freeHashes.Clear();
		}

		private void BeginLoad()
		{
			// Resets cancellation for the new load, so a Cancel issued earlier does not carry
			// over.
			isLoading = true;
			canceled = false;
			m_cancelRequest = false;
		}

		private void EndLoad()
		{
			isLoading = false;
			// A pending request becomes canceled only here, after isLoading has turned false.
			if (m_cancelRequest)
			{
				m_cancelRequest = false;
				canceled = true;
			}
		}

		private bool IsUsedHash(int hash)
		{
			// Linear search over every character's list.
			foreach (List<int> hashes in m_loadedHashes.Values)
			{
				if (hashes.Contains(hash))
				{
					return true;
				}
			}
			return false;
		}

		private void UnloadHash(int hash)
		{
			if (IsUsedHash(hash))
			{
				return;
			}
			SingletonBehaviour<GameAssetManager>.Instance.Unload(hash, true);
		}

		private static GameAssetManager.AssetQuality ToQuality(LoadMode mode)
		{
			return (mode == LoadMode.High) ? GameAssetManager.AssetQuality.High : GameAssetManager.AssetQuality.Low;
		}

		private static int GetClothSize(int charaId)
		{
			DbCharacter db = SingletonBehaviour<Database>.Instance.chara.GetDbData(GetOriginalCharaId(charaId));
			// A missing character record gives 0, the smallest size.
			return (db != null) ? db.clothSize : 0;
		}

		private static int GetBustSize(int charaId)
		{
			DbCharacter db = SingletonBehaviour<Database>.Instance.chara.GetDbData(GetOriginalCharaId(charaId));
			return (db != null) ? db.bustSize : 0;
		}

		/// <summary>
		/// モデル一式を読み込んで組み立てる.
		/// </summary>
		private IEnumerator Co_LoadModel(int charaId, int ownerId, int bodyId, int headId, int clothSize, int bustSize, int costumeLv, LoadMode mode, Action<PlayerModel> onCreated)
		{
			GameAssetManager.AssetQuality quality = ToQuality(mode);
			// Costume mesh and texture are indexed by the owner's original id, while head and
			// personal assets use the wearer's. Tracking still uses the full charaId, so
			// duplicates keep separate lists.
			int baseCharaId = GetOriginalCharaId(charaId);
			int baseOwnerId = GetOriginalCharaId(ownerId);

			UnityEngine.Object[] meshAssets = null;
			// Steps run strictly in order, each waiting for the previous one, and a cancel request
			// is honoured between steps.
			yield return StartCoroutine(Co_LoadAsset(charaId, GameAssetManager.FileType.CharaCostumeMesh, baseOwnerId, bodyId, new int[] { clothSize, bustSize }, quality, (objs) => meshAssets = objs));
			if (m_cancelRequest) { EndLoad(); yield break; }

			UnityEngine.Object[] costumeTexAssets = null;
			yield return StartCoroutine(Co_LoadAsset(charaId, GameAssetManager.FileType.CharaCostumeTex, baseOwnerId, bodyId, new int[] { costumeLv }, quality, (objs) => costumeTexAssets = objs));
			if (m_cancelRequest) { EndLoad(); yield break; }

			UnityEngine.Object[] headAssets = null;
			yield return StartCoroutine(Co_LoadAsset(charaId, GameAssetManager.FileType.CharaHead, baseCharaId, headId, null, quality, (objs) => headAssets = objs));
			if (m_cancelRequest) { EndLoad(); yield break; }

			UnityEngine.Object[] personalAssets = null;
			yield return StartCoroutine(Co_LoadAsset(charaId, GameAssetManager.FileType.CharaPersonal, baseCharaId, 0, null, quality, (objs) => personalAssets = objs));
			if (m_cancelRequest) { EndLoad(); yield break; }

			GameObject meshPrefab = Find<GameObject>(meshAssets);
			GameObject headPrefab = Find<GameObject>(headAssets);
			// Both prefabs are required. The two textures may be null and are passed on as such.
			if (meshPrefab == null || headPrefab == null)
			{
				Debug.LogError(string.Format("CharacterLoader: model not found (chara {0}, owner {1}, body {2}, head {3})", charaId, ownerId, bodyId, headId));
				EndLoad();
				yield break;
			}

			GameObject modelObj = Instantiate(meshPrefab);
			// The root gets PlayerModel's fixed name.
			modelObj.name = PlayerModel.ROOT_NAME;
			PlayerModel pm = modelObj.GetComponentInChildren<PlayerModel>(true);
			GameObject headObj = Instantiate(headPrefab);
			pm.Setup(headObj, Find<Texture>(personalAssets), Find<Texture>(costumeTexAssets));
			pm.ChangeBodySize(clothSize);

			// The callback runs before EndLoad, so isLoading is still true inside it.
			onCreated(pm);
			EndLoad();
		}

		/// <summary>
		/// キャラ用追加アニメを読み込む.
		/// </summary>
		private IEnumerator Co_LoadAnimation(int charaId, AnimPackType type, Action<RuntimeAnimatorController> onLoaded)
		{
			UnityEngine.Object[] assets = null;
			// Animations are always requested at high quality, whatever mode the model used.
			yield return StartCoroutine(Co_LoadAsset(charaId, GameAssetManager.FileType.CharaAnim, GetOriginalCharaId(charaId), (int)type, null, GameAssetManager.AssetQuality.High, (objs) => assets = objs));
			if (m_cancelRequest) { EndLoad(); yield break; }

			RuntimeAnimatorController rac = Find<RuntimeAnimatorController>(assets);
			if (rac != null)
			{
				onLoaded(rac);
			}
			EndLoad();
		}

		/// <summary>
		/// アセットを1つ読み込み、ハッシュをキャラのものとして覚える.
		/// </summary>
		private IEnumerator Co_LoadAsset(int charaId, GameAssetManager.FileType type, int mainIndex, int subIndex, int[] args, GameAssetManager.AssetQuality quality, Action<UnityEngine.Object[]> onLoaded)
		{
			GameAssetManager gam = SingletonBehaviour<GameAssetManager>.Instance;
			// GameAssetManager has one shared loadedCallback slot, so this waits until it is idle
			// before replacing the callback.
			while (gam.isLoading)
			{
				yield return null;
			}

			UnityEngine.Object[] loaded = null;
			// The callback only captures the objects, returning an empty coroutine to satisfy its
			// signature.
			gam.loadedCallback = (UnityEngine.Object[] objs) => { loaded = objs; return Co_Empty(); };
			int hash = gam.Load(type, mainIndex, subIndex, args, quality);
			while (gam.isLoading)
			{
				yield return null;
			}

			List<int> hashes;
			if (!m_loadedHashes.TryGetValue(charaId, out hashes))
			{
				hashes = new List<int>();
				m_loadedHashes.Add(charaId, hashes);
			}
			// A value is recorded once per character even if loaded again.
			if (!hashes.Contains(hash))
			{
				hashes.Add(hash);
			}
			// Loading a pooled asset again takes it out of the pool, so UnloadAll will not release
			// it while this character holds it.
			m_freeHashes.Remove(hash);

			// loaded stays null if the manager never invoked the callback, and Find then returns
			// null.
			onLoaded(loaded);
		}

		private static IEnumerator Co_Empty()
		{
			yield break;
		}

		private static T Find<T>(UnityEngine.Object[] objs) where T : UnityEngine.Object
		{
			if (objs == null)
			{
				return null;
			}
			for (int i = 0; i < objs.Length; ++i)
			{
				// Returns the first element of type T, so array order decides which one is picked
				// when several match.
				T found = objs[i] as T;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
