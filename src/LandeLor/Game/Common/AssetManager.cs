/*
 * Loads asset bundles by asset type and index, and keeps them in a cache keyed by the hash of the
 * asset's path string. A path builder registered per type in Awake turns each request into a
 * relative path. Load then either replays a cached entry or fetches the bytes from local storage
 * or the file server; server downloads are saved to storage, passed through Co_Decrypt, built into
 * a bundle, cached and handed to loadedCallback. Only one request is tracked at a time through
 * shared fields, so callers wait for isLoading to turn false before the next Load. Separate
 * coroutines delete stored files while reporting progress and isCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// テスト用アセット管理クラス(シングルトンのまま実装はヤバいかも)
	/// </summary>
	public partial class GameAssetManager : SingletonBehaviour<GameAssetManager>
	{
		/// <summary>
		/// エラーの種類
		/// </summary>
		public enum ErrorCode
		{
			None,		// エラー無し
			IllegalAsset,	// 不正なアセット
			IllegalStats,	// 不正なステータス
			NotExist,	// アセットが存在しない
		}
		/// <summary>
		/// Reset to None by Load and again at the start of each download attempt. Set to NotExist
		/// when a download fails and to IllegalAsset when bundle creation fails.
		/// </summary>
		public ErrorCode errorCode { get; private set; }

		// エラー発生時リトライ
		private const int RETRY_COUNT = 3;

		/// <summary>
		/// 不正な状態かどうか
		/// </summary>
		public bool isError
		{
			get
			{
				// Any code other than None counts as an error, so Co_Loaded and the retry loop
				// test this property rather than individual codes.
				if (errorCode != ErrorCode.None) { return (true); }
				return (false);
			}
		}

		/// <summary>
		/// ロード中かどうか
		/// </summary>
		public bool isLoading { get; private set; }

		/// <summary>
		/// アセットのロード先
		/// </summary>
		private enum AssetFrom
		{
			/// <summary>
			/// Storage and Server mark where Co_LoadFromFile is reading from. Only a Server read is
			/// saved to storage in Co_Loaded, and a failed Storage read switches to Server for the
			/// next attempt. Cache marks a hit that Co_LoadFromCache replays.
			/// </summary>
			Storage,
			Server,
			Cache,
		}

		/// <summary>
		/// ファイルパス作成関数リスト
		/// </summary>
		private List<Func<ArgInfo, string>> mMakePathList;

		/// <summary>
		/// キャッシュ済みアセット情報クラス
		/// </summary>
		private class AssetCacheInfo
		{
			/// <summary>
			/// assetObjects holds everything LoadAllAssetsAsync returned, and is the array
			/// loadedCallback receives again on every cache hit.
			/// </summary>
			public UnityEngine.Object[]	assetObjects;		/// アセットデータ実体
			public AssetBundle		assetBundle;		/// アセットバンドル
			public string			assetName;		/// アセットパス

			/// <summary>
			/// Printing an entry shows its asset path instead of the type name.
			/// </summary>
			public override string ToString()
			{
				return (assetName);
			}
		}
		/// <summary>
		/// Loaded bundles keyed by the hash that Load returns. An entry stays until Unload removes
		/// it, and IsLoaded only checks whether the key is present.
		/// </summary>
		private Dictionary<int, AssetCacheInfo> mAssetCacheDic;

		private int mAssetIndex;
		private int mAssetSubIndex;
		private int[] mAssetArgs;
		/// <summary>
		/// mAssetHashCode and mAssetFrom describe the single request in flight. The load coroutines
		/// read these fields instead of taking parameters, so a second Load started while isLoading
		/// is true overwrites them.
		/// </summary>
		private int mAssetHashCode;
		private AssetFrom mAssetFrom;
		private List<List<int>> mLoadedAssetStack;
		private List<string> mClearExcludeDirList;
		private List<string> mClearTargetDirList;

		/// <summary>
		/// ロード完了時コールバック
		/// </summary>
		public Func<UnityEngine.Object[], IEnumerator> loadedCallback { get; set; }

		/// <summary>
		/// デバッグ用アセットパス
		/// </summary>
		public static string assetPath = string.Empty;

		public GameAssetManager() { }

		protected sealed override void Awake()
		{
			// The base Awake runs before the path table and cache are built.
			base.Awake();

			mAssetCacheDic = new Dictionary<int, AssetCacheInfo>(200);  // アセットの数が180いくのでとりあえず200
			mClearExcludeDirList = new List<string>();
			// The list is indexed by (int)FileType, so each Add must stay in the enum's
			// declaration order. Inserting or removing one entry shifts every later type onto the
			// wrong builder.
			mMakePathList = new List<Func<ArgInfo, string>>();
			mMakePathList.Add(MakePath_Message);					// GameAssetManager.FileType.Message					セリフ
			// Null entries (here and for FaceIcon, CharaImage and Banner) have no builder. Passing
			// these types to GetHash, Load or GetPath throws NullReferenceException when the
			// delegate is invoked.
			mMakePathList.Add(null);								// GameAssetManager.FileType.Unuse_01				(未使用領域)
			mMakePathList.Add(MakePath_BattleCutWeaponSPSH);	// GameAssetManager.FileType.BattleCutWeaponSPSH		武器切り替えのスペシャルシーン
			mMakePathList.Add(MakePath_CharaAnim);				// GameAssetManager.FileType.CharaAnim					キャラクター用追加アニメ
			mMakePathList.Add(MakePath_BattleCharaCutScene);	// GameAssetManager.FileType.BattleCharaCutScene		キャラクターカットイン
			mMakePathList.Add(MakePath_FlyUnit);	// GameAssetManager.FileType.FlyUnit							フライユニット
			mMakePathList.Add(MakePath_Weapon);	// GameAssetManager.FileType.Weapon									武器
			mMakePathList.Add(MakePath_BgBattle);	// GameAssetManager.FileType.BG_Battle								バトル背景
			mMakePathList.Add(MakePath_BgSchoolMesh);	// GameAssetManager.FileType.BG_School_Mesh					放課後スクール背景メッシュ
			mMakePathList.Add(MakePath_BgSchoolTex);	// GameAssetManager.FileType.BG_School_Tex					放課後スクール背景テクスチャ
			mMakePathList.Add(MakePath_BgSchool2D);	// GameAssetManager.FileType.BG_School_2D						放課後スクール背景2D
			mMakePathList.Add(null);	// GameAssetManager.FileType.FaceIcon								キャラクターお顔アイコン画像 
			mMakePathList.Add(null);	// GameAssetManager.FileType.CharaImage							キャラクター画像表示用
			mMakePathList.Add(null);	// GameAssetManager.FileType.Banner									未使用
			mMakePathList.Add(MakePath_EventNormalTalk);	// GameAssetManager.FileType.EventNormalTalk				ノーマルトーク
			mMakePathList.Add(MakePath_EventSpecial);	// GameAssetManager.FileType.EventSpecial							スペシャルイベント
			mMakePathList.Add(MakePath_EventMeeting);	// GameAssetManager.FileType.EventMeeting							出会い
			mMakePathList.Add(MakePath_EventCommuSingle);	// GameAssetManager.FileType.EventCommuSingle				シングルコミュ
			mMakePathList.Add(MakePath_EventCommuMulti);	// GameAssetManager.FileType.EventCommuMulti				マルチコミュ
			mMakePathList.Add(MakePath_EventShortEvent);	// GameAssetManager.FileType.EventShortEvent				ショートイベント
			mMakePathList.Add(MakePath_EventModel);	// GameAssetManager.FileType.EventModel								イベントモデル
			mMakePathList.Add(MakePath_SchoolFx);	// GameAssetManager.FileType.SchoolFx								わちゃパピエフェクト(スクール)
			mMakePathList.Add(MakePath_SchoolItem);	// GameAssetManager.FileType.SchoolItem								ノーマルトーク(スクール)
			mMakePathList.Add(MakePath_CharaPersonalTex);	// GameAssetManager.FileType.CharaPersonal					キャラクター個人アセット
			mMakePathList.Add(MakePath_CharaHead);	// GameAssetManager.FileType.CharaHead								キャラクター被りモノ
			mMakePathList.Add(MakePath_CharaCostumeMesh);	// GameAssetManager.FileType.CharaCostumeMesh				コスチゥームメッシュ
			mMakePathList.Add(MakePath_CharaCostumeTex);	// GameAssetManager.FileType.CharaCostumeTex				コスチュームテクスチャ
			mMakePathList.Add(MakePath_CharaEvent);	// GameAssetManager.FileType.CharaEvent								キャラクターイベント
			mMakePathList.Add(MakePath_TexMenuProfile);	// GameAssetManager.FileType.TexMenuProfile						プロフィールアイコン
			mMakePathList.Add(MakePath_TexMenuAlbum);		// GameAssetManager.FileType.TexMenuAlbum					アルバム共通キャラアイコン
			mMakePathList.Add(MakePath_Layout);				// GameAssetManager.FileType.Layout							UIレイアウト
			mMakePathList.Add(MakePath_LayoutTexture);		// GameAssetManager.FileType.LayoutTexture					UIレイアウトのテクスチャ
			mMakePathList.Add(MakePath_BannerLayout);		// GameAssetManager.FileType.BannerLayout					バナーレイアウト
			mMakePathList.Add(MakePath_Quest);				// GameAssetManager.FileType.Quest							クエスト情報
			mMakePathList.Add(MakePath_TexMenuCharaPack);	// GameAssetManager.FileType.TexMenuCharaPack				キャラクター入手情報画像
			mMakePathList.Add(MakePath_TexMenuWeapon);		// GameAssetManager.FileType.TexMenuWeapon					武器アイコン画像
			mMakePathList.Add(MakePath_TexMenuCostume);		// GameAssetManager.FileType.TexMenuCostume					コスチュームアイコン画像
			mMakePathList.Add(MakePath_TexMenuAccessory);	// GameAssetManager.FileType.TexMenuAccessory				アクセサリーアイコン画像
			mMakePathList.Add(MakePath_TexMenuWing);		// GameAssetManager.FileType.TexMenuWing					ウイングアイコン画像
			mMakePathList.Add(MakePath_TexMenuClosetCostume);		// GameAssetManager.FileType.TexMenuClosetCostume			衣装箱アイコン画像
			mMakePathList.Add(MakePath_TexMenuClosetAccessory);	// GameAssetManager.FileType.TexMenuClosetAccessory			アクセサリ箱アイコン画像
			mMakePathList.Add(MakePath_TexMenuGacha);		// GameAssetManager.FileType.TexMenuGacha					ガチャ情報画像(各キャラクター1枚)
			mMakePathList.Add(MakePath_TexMenuGachaChara);	// GameAssetManager.FileType.TexMenuGachaChara				ガチャ情報画像
			mMakePathList.Add(MakePath_TexMenuGachaTitle);	// GameAssetManager.FileType.TexMenuGachaTitle				ガチャ情報タイトル画像
			mMakePathList.Add(MakePath_TexMenuTraining);	// GameAssetManager.FileType.TexMenuTraining				トレーニング[入手方法]
			mMakePathList.Add(MakePath_TexMenuItem);		// GameAssetManager.FileType.TexMenuItem					アイテムアイコン画像
			mMakePathList.Add(MakePath_TexMenuMaterial);	// GameAssetManager.FileType.TexMenuMaterial				素材アイコン画像
			mMakePathList.Add(MakePath_TexMenuCrystal);		// GameAssetManager.FileType.TexMenuCrystal					クリスタルアイコン画像
			mMakePathList.Add(MakePath_TexMenuQuestTitle);	// GameAssetManager.FileType.TexMenuQuestTitle				クエストタイトル画像
			mMakePathList.Add(MakePath_TexMenuQuestButton);	// GameAssetManager.FileType.TexMenuQuestButton 			クエストボタン画像
			mMakePathList.Add(MakePath_TexMenuAlbumEntry);	// GameAssetManager.FileType.TexMenuAlbumEntry				アルバム画像
			mMakePathList.Add(MakePath_TexMenuLoadingChara);// GameAssetManager.FileType.TexMenuLoadingChara			ローディング画面用キャラクター画像
			mMakePathList.Add(MakePath_TexMenuPlaceName);	// GameAssetManager.FileType.TexMenuPlaceName				場所名テンプレート画像
			mMakePathList.Add(MakePath_TexMenuEventDetailBG);// GameAssetManager.FileType.TexMenuEventDetailBG          イベント詳細のBG
			mMakePathList.Add(MakePath_TexMenuEventDetailTitle);// GameAssetManager.FileType.TexMenuEventDetailTitle    イベントタイトルのBG
			mMakePathList.Add(MakePath_TexMenuEventDetailHighScoreReward);	// GameAssetManager.FileType.TexMenuEventDetailHighScoreReward	ハイスコア報酬リストのタイトル画像
			mMakePathList.Add(MakePath_TexMenuTips);			// GameAssetManager.FileType.TexMenuTips					困ったときのFAQ画像
			mMakePathList.Add(MakePath_TexMenuShopMCPanel);		// GameAssetManager.FileType.TexMenuShopMCPanel				選択肢BOXのバックboard
			mMakePathList.Add(MakePath_TexMenuShopMCButton);	// GameAssetManager.FileType.TexMenuShopMCButton			選択肢BOXのボタン
			mMakePathList.Add(MakePath_TexMenuTitle);		// GameAssetManager.FileType.TexMenuTitle					称号メダル
			mMakePathList.Add(MakePath_TexMenuRecord);		// GameAssetManager.FileType.TexMenuRecord					記録達成画像
			mMakePathList.Add(MakePath_TexMenuPvpClass);	// GameAssetManager.FileType.TexMenuPvpClass				私服購入画面のif情報画像
			mMakePathList.Add(MakePath_TexMenuExchangeShop);// GameAssetManager.FileType.TexMenuExchangeShop			交換ショップの時間制限画像
			mMakePathList.Add(MakePath_TexMenuBigEventBg);	// GameAssetManager.FileType.TexMenuBigEventBg				大型イベートのバックグラウンド
			mMakePathList.Add(MakePath_TexMenuMenuBg);		// GameAssetManager.FileType.TexMenuMenuBg					メニューボタン背景
			mMakePathList.Add(MakePath_TexMenuFormEditBG);		// GameAssetManager.FileType.TexMenuFormEditBG					編成編集画面背景
			mMakePathList.Add(MakePath_TexMenuFormEditBGButton);	// GameAssetManager.FileType.TexMenuFormEditBGButton	編成編集画面背景ボタン
			mMakePathList.Add(MakePath_TexMenuWallpaper);	// GameAssetManager.FileType.TexMenuWallpaper				メインメニュー壁紙
			mMakePathList.Add(MakePath_TexMenuMotion);		// GameAssetManager.FileType.TexMenuMotion					モーション広場エフェクト
			mMakePathList.Add(MakePath_Database);			// GameAssetManager.FileType.Database						データベース
			mMakePathList.Add(MakePath_PlayerBullet);		// GameAssetManager.FileType.PlayerBullet					プレイヤー弾
			mMakePathList.Add(MakePath_BattleCutScene);		// GameAssetManager.FileType.BattleCutScene					キャラクター攻撃演出(攻撃・スペシャル)
			mMakePathList.Add(MakePath_BattleEnemy);		// GameAssetManager.FileType.BattleEnemy					バトル用敵キャラクター
			mMakePathList.Add(MakePath_EnemyChildAsset);	// GameAssetManager.FileType.EnemyChildAsset				敵キャラクター用子アセット
			mMakePathList.Add(MakePath_OpenEventSettingAsset);	// GameAssetManager.FileType.OpenEventSetting			OpenEventリストア情報
			mMakePathList.Add(MakePath_MenuSettingAsset);	// GameAssetManager.FileType.MenuSetting					メインメニュー情報
			mMakePathList.Add(MakePath_UGuiImgFont);		// GameAssetManager.FileType.UGuiImgFont					UGUI用ImageFont
			mMakePathList.Add(MakePath_PvpFormationGrid);	// GameAssetManager.FileType.PvpFormationGrid				PvP編成 グリッド表示用画像
			mMakePathList.Add(MakePath_PvpFormationRange);	// GameAssetManager.FileType.PvpFormationRange				PvP編成 範囲表示用画像
			mMakePathList.Add(MakePath_TexBattle);			// GameAssetManager.FileType.Tex_Battle						Battle用画像
		}

		private void Update() { }

		/// <summary>
		/// Deletes every file under the storage root's database/ folder, including subfolders,
		/// synchronously on the calling frame. The folders themselves are kept.
		/// </summary>
		public void ClearDatabaseFromStorage()
		{
			string storageRoot = AppEnv.GetStorageRoot();
			storageRoot = storageRoot.Replace("file://", string.Empty) + "database/";
			if (Directory.Exists(storageRoot))
			{
				var files = Directory.GetFiles(storageRoot, "*", SearchOption.AllDirectories);
				for (int i = 0; i < files.Length; ++i)
				{
					File.Delete(files[i]);
				}
			}
		}

		/// <summary>
		/// Sets the exclude list to /sound/ only, so any file whose full path contains that
		/// substring is kept. The target list is left as it is.
		/// </summary>
		public void ClearFilesFromStorageWithoutSound()
		{
			mClearExcludeDirList.Clear();
			mClearExcludeDirList.Add("/sound/");
			isCompleted = false;
			progress = 0f;
			StartCoroutine(Co_ClearAllFilesFromStorage());
		}

		/// <summary>
		/// Limits deletion to paths that contain one of the given substrings. The exclude list is
		/// not cleared here, so an exclusion left by an earlier ClearFilesFromStorageWithoutSound
		/// call still applies. The coroutine drops the target list when it ends.
		/// </summary>
		public void ClearFilesFromStorage(List<string> clearDirList)
		{
			mClearTargetDirList = clearDirList;
			isCompleted = false;
			progress = 0f;
			StartCoroutine(Co_ClearAllFilesFromStorage());
		}


		/// <summary>
		/// Empties the exclude list. With no target list set, the coroutine deletes every file
		/// under the storage root.
		/// </summary>
		public void ClearAllFilesFromStorage()
		{
			mClearExcludeDirList.Clear();
			isCompleted = false;
			progress = 0f;
			StartCoroutine(Co_ClearAllFilesFromStorage());
		}

		/// <summary>
		/// Deletes one file per frame and updates progress and isCompleted for a caller that polls
		/// them. A missing storage root counts as finished at once and skips ResetVersion. Progress
		/// is the position of the last deleted file in the full listing: deleting the 3rd of 4
		/// files gives 0.75, and skipped files leave it unchanged.
		/// </summary>
		private IEnumerator Co_ClearAllFilesFromStorage()
		{
			string storageRoot = AppEnv.GetStorageRoot();
			storageRoot = storageRoot.Replace("file://", string.Empty);
			if (!Directory.Exists(storageRoot))
			{
				isCompleted = true;
				progress = 1f;
				yield break;
			}

			string[] files = Directory.GetFiles(storageRoot, "*", SearchOption.AllDirectories);
			// Yields once after the listing, which walks every subfolder, so the listing and the
			// first deletion fall on different frames.
			yield return null;
			for (int i = 0; i < files.Length; ++i)
			{
				bool exclude = false;
				for (int j = 0; j < mClearExcludeDirList.Count; ++j)
				{
					if (files[i].Contains(mClearExcludeDirList[j]))
					{
						exclude = true;
						break;
					}
				}

				// Exclusion is tested before the target list, so a path that matches both is kept.
				if (exclude) { continue; }
				if (!IsClearTargetPath(ref files[i])) { continue; }

				progress = (float)(i + 1) / (float)files.Length;
				File.Delete(files[i]);
				yield return null;
			}
			// Resetting the target list makes the next clear start from "every path" again, unless
			// ClearFilesFromStorage sets a new list.
			mClearTargetDirList = null;
			isCompleted = true;
			progress = 1f;
			// Runs only for a clear that found the storage root, and only after all selected files
			// have been deleted.
			GameManager.Instance.fileUpdateManager.ResetVersion();
		}

		/// <summary>
		/// A null target list accepts every path. Otherwise a plain substring match against any
		/// entry is enough; for example, "/texture/" matches any file under a texture folder.
		/// </summary>
		private bool IsClearTargetPath(ref string path)
		{
			if (mClearTargetDirList == null)
			{
				return true;
			}
			for (int dirIndex = 0; dirIndex < mClearTargetDirList.Count; ++dirIndex)
			{
				if (path.Contains(mClearTargetDirList[dirIndex]))
				{
					return true;
				}
			}
			return false;
		}


		public bool isCompleted { get; private set; }
		public float progress { get; private set; }

		/// <summary>
		/// アセットパスのハッシュ値取得
		/// </summary>
		public int GetHash(FileType atype, int index, int subindex, int[] args = null, AssetQuality quality = AssetQuality.High)
		{
			// Builds the same path Load would and returns its string hash, so a caller can test
			// IsLoaded or call Unload without starting a load. The shared mArgInfo is overwritten
			// on each call.
			Func<ArgInfo, string> makePath = mMakePathList[(int)atype];
			mArgInfo.ftype = atype;
			mArgInfo.mainIndex = index;
			mArgInfo.subIndex = subindex;
			mArgInfo.args = args;
			mArgInfo.quality = quality;
			string path = makePath(mArgInfo);
			return path.GetHashCode();
		}

		/// <summary>
		/// アセットのロード開始
		/// </summary>
		public int Load(FileType atype, int index, int subindex, int[] args, AssetQuality quality = AssetQuality.High)
		{
			// Returns the cache key at once; the asset itself arrives later through
			// loadedCallback, and isLoading then turns false. The path is kept in the static
			// assetPath because the coroutines read it from there.
			Func<ArgInfo, string> makePath = mMakePathList[(int)atype];
			mArgInfo.ftype = atype;
			mArgInfo.mainIndex = index;
			mArgInfo.subIndex = subindex;
			mArgInfo.args = args;
			mArgInfo.quality = quality;
			assetPath = makePath(mArgInfo);
			// Cleared before the request so that isError reflects only this load.
			errorCode = ErrorCode.None;
			mAssetHashCode = assetPath.GetHashCode();
			isLoading = true;
			// A cache hit skips storage and the server entirely.
			if (mAssetCacheDic.ContainsKey(mAssetHashCode))
			{
				mAssetFrom = AssetFrom.Cache;
				StartCoroutine(Co_LoadFromCache());
			}
			else
			{
				string realFileName;
				// The server is used when the stored file is missing or GetRealFileName returns
				// true. The server URL is built from the name it returns, while the storage path
				// is built from assetPath.
				bool isUpdate = GameManager.Instance.fileUpdateManager.GetRealFileName(assetPath, out realFileName);
				string fullPath = MakeStorageFullPath(assetPath);
				if (!Utility.ExistStorageFile(fullPath) || isUpdate)
				{
					fullPath = AppEnv.GetFileServerPath(realFileName);
					mAssetFrom = AssetFrom.Server;
				}
				else
				{
					mAssetFrom = AssetFrom.Storage;
				}
				StartCoroutine(Co_LoadFromFile(fullPath));
			}
			// Equals GetHash for the same arguments.
			return mAssetHashCode;
		}

		/// <summary>
		/// Fills in subindex 0.
		/// </summary>
		public string GetPath(FileType atype, int index, int[] args, AssetQuality quality = AssetQuality.High)
		{
			return GetPath(atype, index, 0, args, quality);
		}

		public string GetPath(FileType atype, int index, int subindex, int[] args, AssetQuality quality = AssetQuality.High)
		{
			Func<ArgInfo, string> makePath = mMakePathList[(int)atype];
			mArgInfo.ftype = atype;
			mArgInfo.mainIndex = index;
			mArgInfo.subIndex = subindex;
			mArgInfo.args = args;
			mArgInfo.quality = quality;
			return makePath(mArgInfo);
		}

		/// <summary>
		/// These short overloads pass null args, so builders that read args (costume mesh and
		/// texture, BattleCutScene, BattleEnemy, Quest) throw when called through them.
		/// </summary>
		public int Load(FileType atype, int index, int subindex)
		{
			return Load(atype, index, subindex, null, AssetQuality.High);
		}

		public int Load(FileType atype, int index)
		{
			return Load(atype, index, 0, null, AssetQuality.High);
		}

		public bool IsLoaded(int hashcode)
		{
			return mAssetCacheDic.ContainsKey(hashcode);
		}

		/// <summary>
		/// Does nothing for an unknown key. With unloadAllLoadedObjects false, Unity keeps objects
		/// already taken from the bundle alive; true destroys them too. The entry is removed either
		/// way, so the next Load of that path fetches it again.
		/// </summary>
		public void Unload(int hashcode, bool unloadAllLoadedObjects = false)
		{
			if (!mAssetCacheDic.ContainsKey(hashcode)) { return; }
			AssetCacheInfo assetInfo = mAssetCacheDic[hashcode];
			assetInfo.assetBundle.Unload(unloadAllLoadedObjects);
			mAssetCacheDic.Remove(hashcode);
		}

		private IEnumerator Co_LoadFromCache()
		{
			// Relies on mAssetHashCode, which Load set in the same call. isLoading drops only
			// after the callback coroutine has finished.
			AssetCacheInfo assetInfo = mAssetCacheDic[mAssetHashCode];
			if (loadedCallback != null)
			{
				yield return StartCoroutine(loadedCallback(assetInfo.assetObjects));
			}
			isLoading = false;
		}

		/// <summary>
		/// Downloads with WWW in rounds of RETRY_COUNT attempts. Each attempt decrements the
		/// counter, and a success sets it to 0 to leave the loop. When a round runs out, the
		/// counter is restored to 3 after the popup closes, so the loop ends only on a successful
		/// load and isLoading stays true until then. Trace: three failed attempts leave the counter
		/// at 2, 1 and 0; at 0 the popup opens and the count becomes 3 again.
		/// </summary>
		private IEnumerator Co_LoadFromFile(string path)
		{
			int retryCount = RETRY_COUNT;
			do
			{
				--retryCount;
				using (WWW www = new WWW(path))
				{
					errorCode = ErrorCode.None;
					yield return www;
					bool isLoadSuccess = false;
					// Success needs an empty error and non-null bytes. Anything else counts as
					// NotExist.
					if (string.IsNullOrEmpty(www.error))
					{
						if (www.bytes != null) { isLoadSuccess = true; }
					}
					if (isLoadSuccess)
					{
						// Co_Loaded may set IllegalAsset, which the isError check below handles
						// the same way as a failed download.
						yield return StartCoroutine(Co_Loaded(www.bytes));
					}
					else
					{
						errorCode = ErrorCode.NotExist;
					}
					yield return null;
					if (!isError)
					{
						retryCount = 0;
					}
					else
					{
						// After a failed storage read, the next attempt goes to the server, with
						// the URL rebuilt from GetRealFileName as in Load.
						if (mAssetFrom == AssetFrom.Storage)
						{
							string realFileName;
							GameManager.Instance.fileUpdateManager.GetRealFileName(assetPath, out realFileName);
							path = AppEnv.GetFileServerPath(realFileName);
							mAssetFrom = AssetFrom.Server;
						}
						// Waits one second before the next attempt or the popup.
						yield return new WaitForSeconds(1f);
						if (retryCount <= 0)
						{
							retryCount = RETRY_COUNT;
							Singleton<SystemPopupController>.Instance.OpenPopup_Single(SystemPopupController.Type.WWWFileFail);
							// Holds this coroutine until the popup closes, then starts a new
							// round.
							while (Singleton<SystemPopupController>.Instance.isShowing)
							{
								yield return null;
							}
						}
					}
				}
			} while (retryCount > 0);
			isLoading = false;
		}

		/// <summary>
		/// Server bytes are written to storage and their version recorded before decoding, so a
		/// later Load can read them locally. If decoding or bundle creation sets an error, the
		/// stored file is deleted, whatever its source, so the next attempt does not reuse it.
		/// </summary>
		private IEnumerator Co_Loaded(byte[] loadedBytes)
		{
			string storagePath = MakeStorageFullPath(assetPath);
			if (mAssetFrom == AssetFrom.Server)
			{
				storagePath = MakeStorageFullPath(assetPath);
				Utility.SaveToStorage(storagePath, loadedBytes, true);
				GameManager.Instance.fileUpdateManager.UpdateVersion(assetPath);
			}
			// Co_Decrypt and Co_CreateAssetBundle receive the same array reference.
			yield return StartCoroutine(Co_Decrypt(loadedBytes));
			if (isError)
			{
				DeleteFromStorage(storagePath);
				yield break;
			}
			yield return StartCoroutine(Co_CreateAssetBundle(loadedBytes));
			if (isError)
			{
				DeleteFromStorage(storagePath);
				yield break;
			}
		}

		private void DeleteFromStorage(string storagePath)
		{
			if (storagePath == null) { return; }
			Utility.DeleteFromStorage(storagePath);
		}

		/// <summary>
		/// Hands the bytes to EasyDecrypt by ref and waits one frame. It sets no error code itself.
		/// </summary>
		private IEnumerator Co_Decrypt(byte[] loadedBytes)
		{
			DataObfuscation.EasyDecrypt(ref loadedBytes);
			yield return null;
		}

		/// <summary>
		/// Each Unity step is checked for a null request or a null result, and any null ends the
		/// load with IllegalAsset. The bundle is cached only after all its assets have loaded.
		/// </summary>
		private IEnumerator Co_CreateAssetBundle(byte[] loadedBytes)
		{
			AssetBundleCreateRequest abcr = AssetBundle.LoadFromMemoryAsync(loadedBytes);
			if (abcr == null)
			{
				errorCode = ErrorCode.IllegalAsset;
				yield break;
			}
			yield return abcr;
			if (abcr.assetBundle == null)
			{
				errorCode = ErrorCode.IllegalAsset;
				yield break;
			}
			AssetBundle ab = abcr.assetBundle;
			AssetBundleRequest abr = ab.LoadAllAssetsAsync();
			if (abr == null)
			{
				errorCode = ErrorCode.IllegalAsset;
				yield break;
			}
			yield return abr;
			if (abr.allAssets == null)
			{
				errorCode = ErrorCode.IllegalAsset;
				yield break;
			}
			AssetCacheInfo assetInfo = new AssetCacheInfo();
			assetInfo.assetBundle = ab;
			assetInfo.assetObjects = abr.allAssets;
			assetInfo.assetName = assetPath;
			// Added before the callback runs, so IsLoaded already returns true inside the
			// callback.
			mAssetCacheDic.Add(mAssetHashCode, assetInfo);
			if (loadedCallback != null)
			{
				yield return StartCoroutine(loadedCallback(assetInfo.assetObjects));
			}
		}

		/// <summary>
		/// Used both for the existence check in Load and for the save and delete in Co_Loaded.
		/// </summary>
		public string MakeStorageFullPath(string filename)
		{
			string path = AppEnv.GetStoragePath(filename);
			return path;
		}

		public void CacheLog() { }

		public enum AssetQuality
		{
			/// <summary>
			/// The order matters: ArgInfo maps High to "h" and Low to "l" by the enum's numeric
			/// value.
			/// </summary>
			High,				// 高画質
			Low,				// 低画質
		}

		public enum FileType
		{
			/// <summary>
			/// Each value indexes mMakePathList, so a new member must be added here and in Awake at
			/// the same position.
			/// </summary>
			Message,			// セリフ
			Unuse_01,			// 未使用
			BattleCutWeaponSPSH,	// 武器切り替えのスペシャルシーン
			CharaAnim,			// バトル用キャラクタークリ用追加アニメ
			BattleCharaCutScene,// バトル用キャラクターカットイン
			FlyUnit,			// フライユニット
			Weapon,			// 武器
			BG_Battle,			// バトル背景
			BG_School_Mesh,		// 放課後スクール背景メッシュ
			BG_School_Tex,		// 放課後スクール背景テクスチャ
			BG_School_2D,		// 放課後スクール背景2D
			FaceIcon,			//ｷｬﾗｸﾀｰお顔アイコン画像 
			CharaImage,			// キャラクター画像表示用
			Banner,                         // 未使用
			EventNormalTalk,		// ノーマルトーク
			EventSpecial,		// スペシャルイベント
			EventMeeting,		// 出会い
			EventCommuSingle,		// シングルコミュ
			EventCommuMulti,		// マルチコミュ
			EventShortEvent,		// ショートイベント
			EventModel,			// イベントモデル
			SchoolFx,			// わちゃパピエフェクト(スクール)
			SchoolItem,			// ノーマルトーク(スクール)
			CharaPersonal,		// キャラクター個人アセット
			CharaHead,			// キャラクター被りモノ
			CharaCostumeMesh,	// コスチゥームメッシュ
			CharaCostumeTex,	// コスチゥームテクスチャー
			CharaEvent,			// キャラクターイベント
			Tex_Menu_Profile,	// プロフィールアイコン
			Tex_Menu_Album,		// アルバム共通キャラアイコン
			Layout,			// UIレイアウト
			LayoutTexture,		// UIレイアウトのテクスチャ
			BannerLayout,			// バナーレイアウト
			Quest,			// クエスト情報
			Tex_Menu_CharaPack,	// キャラクター入手情報画像
			Tex_Menu_Weapon,		// 武器アイコン画像
			Tex_Menu_Costume,		// コスチュームアイコン画像
			Tex_Menu_Accessory,	// アクセサリーアイコン画像
			Tex_Menu_Wing,		// ウイングアイコン画像
			Tex_Menu_ClosetCostume,		// 衣装箱アイコン画像
			Tex_Menu_ClosetAccessory,	// アクセサリ箱アイコン画像
			Tex_Menu_Gacha,		// ガチャ情報画像(各キャラクター1枚)
			Tex_Menu_GachaChara,// ガチャ演出用のキャラクター画像
			Tex_Menu_GachaTitle,// ガチャ情報タイトルのバナー画像
			Tex_Menu_Training,	// トレーニング[入手方法]
			Tex_Menu_Item,		// アイテムアイコン画像
			Tex_Menu_Material,	// 素材アイコン画像
			Tex_Menu_Crystal,	// クリスタルアイコン画像
			Tex_Menu_QuestTitle,	// クエストタイトル画像
			Tex_Menu_QuestButton,	// クエストボタン画像
			Tex_Menu_AlbumEntry,	// アルバム画像
			Tex_Menu_LoadingChara,	// ローディング画面用キャラクター画像
			Tex_Menu_PlaceName,	// 場所名テンプレート画像
			Tex_Menu_EventDetailBG,	// イベント詳細のBG
			Tex_Menu_EventDetailTitle,	// イベントタイトルのBG
			Tex_Menu_EventDetailHighScoreReward, // ハイスコア報酬のリストタイトル画像
			Tex_Manu_Tips,		// 困ったときのFAQ画像
			Tex_Menu_ShopMCPanel,		// 選択肢BOXのバックboard
			Tex_Menu_ShopMCButton,		// 選択肢BOXのボタン
			Tex_Menu_Title,		// 称号メダル
			Tex_Menu_Record,		// 記録達成画像
			Tex_Menu_PvpClass,	// 私服購入画面のif情報画像
			Tex_Menu_ExchangeShop,	// 交換ショップの時間制限画像
			Tex_Menu_BigEventBg,	// 大型イベートのバックグラウンド
			Tex_Menu_MenuBg,		// メニューボタン背景
			Tex_Menu_FormEditBG,	// 編成編集画面背景
			Tex_Menu_FormEditBGButton,	// 編成編集画面背景ボタン
			Tex_Menu_Wallpaper,		// メインメニュー壁紙
			Tex_Menu_Motion,		// モーション広場エフェクト
			Database,			// データベース
			PlayerBullet,		// プレイヤー弾
			BattleCutScene,		// キャラクター攻撃演出(攻撃・スペシャル)
			BattleEnemy,		// バトル用敵キャラクター
			EnemyChildAsset,	// 敵キャラクター用子アセット
			OpenEventSetting,	// OpenEventリストア情報
			MenuSetting,		// メインメニュー情報
			UGuiImgFont,		// UGUI用ImageFont
			PvpFormationGrid,	// PvP編成 グリッド表示用画像
			PvpFormationRange,	// PvP編成 範囲表示用画像
			Tex_Battle,			// Battle用画像
		}

		/// <summary>
		/// テスト用クリッカブルアセットアクセス
		/// </summary>
		public enum TestMode
		{
			None,
			NotExist,	// 存在しない場合
			Illegal,	// 違法アセット
		}

		#region Argument Info Class
		/// <summary>
		/// A single reused argument object passed to every path builder. GetHash, Load and GetPath
		/// overwrite all five fields before each call, and args holds the caller's array reference.
		/// </summary>
		private class ArgInfo
		{
			private static string[] s_QualityNameTable = new string[]{ "h", "l" };



			public FileType		ftype;
			public int			mainIndex;
			public int			subIndex;
			public AssetQuality	quality;
			public int[]		args;



			public ArgInfo()
			{
			}

			/// <summary>
			/// Indexes the table by the enum value, so a quality outside High and Low throws
			/// IndexOutOfRangeException.
			/// </summary>
			public string GetQuality() { return(s_QualityNameTable[(int)quality]); }
		}
		private ArgInfo mArgInfo = new ArgInfo();
		#endregion
	}
}
