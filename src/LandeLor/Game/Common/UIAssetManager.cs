/*
 * Manages UI prefabs by Type. GetAssetBundle maps each Type to one of five bundles, and a loaded
 * bundle is only recorded in a set. The prefab itself is loaded from Resources at
 * layout/bundle/Type, cached per Type and instantiated. LoadPrefab records the bundle, then reuses
 * an instance pooled by FreePrefab or instantiates the cached prefab, and passes the object to the
 * callback a frame later. Unloading a bundle removes it from the set and drops the cached prefabs
 * of its Types, optionally calling Resources.UnloadUnusedAssets. Pooled instances are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// UIプレハブ管理.
	/// 画面・部品のプレハブを種類(Type)ごとにアセットバンドル単位で読み込み、インスタンスを生成・解放する.
	/// プレハブのパスは GameAssetManager.MakePath_Layout と同じ規則 "layout/{バンドル名}/{Type名}" で、
	/// Resources から読み込む.
	/// </summary>
	public class UIAssetManager : MonoBehaviour
	{
		/// <summary>
		/// UIの種類(画面・部品プレハブID).
		/// </summary>
		public enum Type
		{
			/// <summary>未定義</summary>
			UNDEFINED = -1,
			/// <summary>ホーム(メニューシーン)</summary>
			Home = 0,
			/// <summary>
			/// Values after Home count up from 1 in order, so inserting or reordering entries
			/// renumbers everything below. Prefab paths use the names, not the numbers. Names
			/// beginning with Active are the ones IsActiveEventScene reports as true.
			/// </summary>
			ActiveChristmas,
			ActiveChristmasGuide,
			ActiveChristmasPresent,
			ActiveChristmasScene,
			ActiveCleaning,
			ActiveCleaningCountDown,
			ActiveCleaningGuide,
			ActiveCleaningResult,
			ActiveCleaningScene,
			ActiveCooking,
			ActiveCookingFailed,
			ActiveCookingGuide,
			ActiveCookingScene,
			ActiveCookingSuccess,
			ActiveDepress,
			ActiveHanami,
			ActiveHanamiGuide,
			ActiveHanamiResult,
			ActiveHeroDrink,
			ActiveHeroDrinkGuide,
			ActiveHeroDrinkScene,
			ActiveMaidCafe,
			ActiveMaidCafeFailed,
			ActiveMaidCafeMain,
			ActiveMaidCafeSelect,
			ActiveMaidCafeSuccess,
			ActiveOldMaid,
			ActiveOldMaidGuide,
			ActiveOldMaidLose,
			ActiveOldMaidScene,
			ActiveOldMaidWin,
			ActivePvp,
			ActiveSengokuNabe,
			ActiveSengokuNabeGuide,
			ActiveSengokuNabeScene,
			ActiveSlime,
			ActiveSlimeFailed,
			ActiveSlimeGuide,
			ActiveSlimeScene,
			ActiveSlimeSuccess,
			ActiveSpa,
			ActiveSpaButton,
			ActiveSpaGuide,
			ActiveSuika,
			ActiveSuikaFailed,
			ActiveSuikaScene,
			ActiveSuikaSuccess,
			ActiveTrickOrTreat,
			ActiveTrickOrTreatGuide,
			ActiveTrickOrTreatHH,
			ActiveTrickOrTreatSelect,
			ActiveTrickOrTreatTT,
			ActiveValentine,
			ActiveValentineFailed,
			ActiveValentineGuide,
			ActiveValentineSuccess,
			ActiveWakeup,
			ActiveWakeupFailed,
			ActiveWakeupGuide,
			ActiveWakeupSuccess,
			ActiveWedding,
			ActiveWeddingFailed,
			ActiveWeddingGuide,
			ActiveWeddingScene,
			ActiveWeddingSuccess,
			AlbmLstAlbumItem,
			Album,
			AlbumEpisode,
			AlbumList,
			AlbumOpEd,
			AlbumReplay,
			AlbumResult,
			AreaReward,
			AreaRwrdListItem,
			Back,
			Background00,
			Background01,
			Background02,
			Background03,
			Background04,
			BackgroundShop,
			BackgroundShopPt,
			BattleBackground,
			BattleDemo,
			CampaignLoginBonusWindow,
			CampusEvent0,
			CandyFlower,
			CandyFlowerGoldenWeek,
			CharaQuestBackGround,
			CheerComment,
			ChrCmmntListItem,
			ChrCmmntPageListItem,
			ChrQstSelect,
			ChrQstSelectListItem,
			ChrQstStageSelect,
			ChrQstStageSelectListItem,
			ClassListItem,
			ClotheChange,
			ClthChngBG,
			ClthChngCharaSelPopWindow,
			ClthChngWearBoxPair,
			CmnAttentionItem,
			CmnBannerItem,
			CmnBannerListItem,
			CmnCampaignItem,
			CmnCategoryListItem,
			CmnCharaItem,
			CmnCharaListItemL,
			CmnCharaListItemS,
			CmnCharaRentalListItemL,
			CmnCharaRentalListItemS,
			CmnCharaStatusItem,
			CmnCharaStatusWindow,
			CmnClotheListItem,
			CmnClotheListRemoveItem,
			CmnCrabFood,
			CmnCrabTreasure,
			CmnEquipStatusItem,
			CmnFriendItem,
			CmnFriendshipItem,
			CmnItemItem,
			CmnListCrystalItem,
			CmnListEquipItem,
			CmnListItemItem,
			CmnLoadWindow,
			CmnLoadingItem,
			CmnLoadingWindow,
			CmnMenuMask,
			CmnMovie,
			CmnNewItem,
			CmnNewsNumItem,
			CmnPageListItem,
			CmnSaleItem,
			CmnSortListButtonItem,
			CmnSortListPopup,
			CmnSubText,
			CmnTrainingStatusItem,
			CmnTreasureWindow,
			CmnValuePlusItem,
			CmnWeaponCategoryListItem,
			CnfgAgeListItem,
			CnfgGraphicListItem,
			CnfgSoundListItem,
			CommonMenu2,
			CommonMenuGroupButton,
			CommuSingle,
			CommuSingleFailed,
			CommuSingleSuccess,
			Config,
			CryChngCharaSelWindow,
			CryChngCmnCrystalBoxPair,
			CryChngCrystalBoxPair,
			CryChngSkillItem,
			Crystal,
			CrystalChange,
			CrystlSkillUpPopup,
			CrystlStatusPopup,
			DragDropBox,
			DyHome,
			EVENT_BIG03_ROOT_MENU_TOP,
			EVENT_BIG_FRIEND,
			EVENT_BIG_MENU,
			EnhMaterialItem,
			Enhance,
			EnhanceConfirm,
			EnhanceResult,
			EnhanceSelect,
			Entrance,
			Entry,
			EqpChngCharaSelPopWindow,
			EqpChngEquipBoxPair,
			EquipChange,
			EvBig1001AdventureMap,
			EvBig1001AreaSelect,
			EvBig1001SearchResult,
			EvBig1011AreaSelect,
			EvBig1011CommonBG,
			EvBig1011MemberList,
			EvBig1011Select,
			EvBig1011TakoyakiAtariItem,
			EvBig1011TakoyakiHazureItem,
			EvBig1011TakoyakiWindow,
			EvBig1011Walking,
			EvBig1021CommonBG,
			EvBig1021MainStg,
			EvBig1021RootMenu,
			EvBig1021SpStg,
			EvBig1021SubStg,
			EvBig1041BossMenu,
			EvBig1041CommonBG,
			EvBig1041RootMenu,
			EvBig1041Stage1,
			EvBig1041Stage3,
			EvBig1051AlertRoot,
			EvBig1051BossMenu,
			EvBig1051Cake,
			EvBig1051CakeAtariItem,
			EvBig1051CakeHazureItem,
			EvBig1051CommonBG,
			EvBig1051CommonBG2,
			EvBig1051MemberSelectMenu,
			EvBig1051PresentCharaSelect,
			EvBig1051RootMenu,
			EvBig1051StageGrpMenu,
			EvBig1051StageMenu,
			EvBig1051Turkey,
			EvBig1051WalkingMenu,
			EvBig1061RootMenu,
			EvBig1071ActivityMenu,
			EvBig1071Boar,
			EvBig1071CommonBG,
			EvBig1071Crab,
			EvBig1071MoneyBox,
			EvBig1071Nabe,
			EvBig1071RootMenu,
			EvBig1071StageMenu,
			EvBig1081Choco,
			EvBig1081ChocoItemBigHit,
			EvBig1081ChocoItemHazure,
			EvBig1081ChocoItemSmallHit,
			EvBig1081CommonBG,
			EvBig1081Cook,
			EvBig1081FriendChoco,
			EvBig1081IconActEvChara,
			EvBig1081RootMenu,
			EvBig1081StageMenu,
			EvBig1081WalkingMenu,
			EvBig1091RootMenu,
			EvBig1101ActivityMenu,
			EvBig1101Cards,
			EvBig1101CommonBG,
			EvBig1101Flower,
			EvBig1101FlowerItemBasic,
			EvBig1101FlowerItemSpecial,
			EvBig1101FriendHistoryWindow,
			EvBig1101IconActEvChara,
			EvBig1101InfoWonderChance,
			EvBig1101RootMenu,
			EvBig1101StageMenu,
			EvBig1111RootMenu,
			EvBig1121Candy,
			EvBig1121CommonBG,
			EvBig1121FriendHistoryWindow,
			EvBig1121IconActEvChara,
			EvBig1121InfoWonderChance,
			EvBig1121RootMenu,
			EvBig1121StageMenu,
			EvBig1121Tree,
			EvBig1121WalkingMenu,
			EvBig1131RootMenu,
			EvBig1141Battle,
			EvBig1141CommonBG,
			EvBig1141FriendHistoryWindow,
			EvBig1141IconActEvChara,
			EvBig1141InfoWonderChance,
			EvBig1141RootMenu,
			EvBig1141Skeleton,
			EvBig1141StageMenu,
			EvBig1141WalkingMenu,
			EvBig1151RootMenu,
			EvBig1161CommonBG,
			EvBig1161Corsage,
			EvBig1161CorsageItemNor,
			EvBig1161CorsageItemRare,
			EvBig1161FriendHistoryWindow,
			EvBig1161IconActEvChara,
			EvBig1161InfoWonderChance,
			EvBig1161Rehearsal,
			EvBig1161RootMenu,
			EvBig1161StageMenu,
			EvBig1161WalkingMenu,
			EvBigTreasureWindow,
			EvCmnActivityMemSelectMenu,
			EvCmnApBattleMenu,
			EvCmnCharaSelectWindow,
			EvCmnOpenAlertRoot,
			EvPic3001RootMenu,
			EvPic3002RootMenu,
			EvPic3003RootMenu,
			EvPic3004RootMenu,
			EvPic3005RootMenu,
			EventBig1141RareSkeletonItem,
			EventBig1141SkeletonItem,
			EventBigComResult,
			EventBigComResultItem,
			EventBigComResultPoint,
			EventBigDetail,
			EventBigDetailBG,
			EventBigDetailPointItem,
			EventBigDetailRankItem,
			EventBigDetailShopPtItem,
			EventBigDetailTitleItem,
			EventBigDetailTop,
			EventBigDetailTopPerItem,
			EventBigFriendRanking,
			EventBigHistory,
			EventBigRanking,
			EventBigRankingListItem,
			FlowerPanel,
			Formation,
			Formation2,
			FormationEditTeamShow,
			FormationEditTop,
			FormationEditWindow,
			Friend,
			FriendSelect,
			FriendshipWindow,
			FrmCharaBoxPair,
			FrmLeaderButtonItem,
			FrmTeamGroupItem,
			FrndListItem,
			FrndPageListItem,
			Fukidashi,
			GachaConfirmWindow,
			GachaResult,
			GachaResultMulti,
			GachaResultSingle,
			GachaTop,
			GchRsltMltDetailItem,
			GchRsltMltDirectItem,
			GchRsltMltListItem,
			GchRsltSnglResultItem,
			GchTpBannerListItem,
			GchTpDescriptionListItem,
			GchTpGachaListItem,
			Help,
			Invite,
			ItemList,
			ItmLstListItem,
			LoginBonus,
			LoginBonusCount,
			LoginBonusList,
			LoginBonusNextButton,
			LoginBonusResult,
			LoginBonusSelect,
			LoginBonusToday,
			MedalListItem,
			MemberComment,
			MemberConfirm,
			MemberList,
			MenuModelCamera,
			MessageFrame,
			Mission,
			MmbrCmmntCommentItem,
			MmbrCnfrmMemberItem,
			MssnDailyListItem,
			MssnFriendListItem,
			NOBUSE,
			NewCharacterCutScene,
			None,
			NotifyActiveEventItemWindow,
			NotifyInfoWindow,
			Opening,
			PREV,
			PastClassWindow,
			PastMedalWindow,
			PastRecordWindow,
			Playback,
			PlaybackPlay,
			PlybckListItem,
			PlybckPlayUI,
			PresentBox,
			PresentHistoryWindow,
			PrflCharacterSkillItem,
			PrflCharacterSkillLockItem,
			PrflCharacterSkillTitleItem,
			PrflEquipmentItem,
			PrflMoneyItem,
			PrflParameterItem,
			PrflProfileItem,
			PrflSkillItem,
			PrincessTitle,
			Profile,
			PrsntBxListItem,
			PrsntHstryListItem,
			PrtnrListItem,
			PvpBattle,
			PvpBattleCombat,
			PvpBattleDamage2,
			PvpBattleEncounter,
			PvpBattleFormationListItem,
			PvpBattleHitEffect,
			PvpBattleMoveArrow,
			PvpBattleMovie,
			PvpBattleSelect,
			PvpDetail,
			PvpDetailBG,
			PvpDetailFriendRankingListItem,
			PvpDetailPvpItem,
			PvpDetailRankItem,
			PvpDetailRankingListItem,
			PvpDetailTitleItem,
			PvpDetailTop,
			PvpFormRangePowerRank,
			PvpFormation,
			PvpFormationInfo,
			PvpFriendRanking,
			PvpLockerRoom,
			PvpMatching,
			PvpMtchngListItem,
			PvpPlayEvent,
			PvpRanking,
			PvpResult,
			PvpRootMenu,
			PvpVs,
			QstSelCategoryItem,
			QuestSelect,
			RecordListItem,
			RecoveryConfirmWindow,
			RecycleCautionWindow,
			RecycleConfirmWindow,
			ResCharaItem,
			Result,
			Salary,
			SalaryConfirm,
			SalaryDetail,
			SalaryDirection,
			Shop,
			ShopMC,
			ShopMCConfirmAge,
			ShopMCWindow,
			ShopPtExchange,
			ShopPtExchangeListItem,
			ShopPtRoot,
			ShopPtTop,
			ShopPtTopListItem,
			ShopWindow,
			ShpInternalView,
			ShpListItem,
			ShpMCInternalView,
			ShpMCListItem,
			SlryCnfrmBillItem,
			SlryCnfrmMinusParam,
			SlryCnfrmPlusParam,
			SlryDtlBalanceItem,
			SpecialEvent,
			StageSelect,
			StartNameWindow,
			StartTakeoverWindow,
			StartTermsWindow,
			StgSelAreaItem,
			StgSelStageItem,
			StgSelWorldItem,
			StoryTitle,
			StrategySelect,
			Student,
			StudentCharacterSelect,
			SupporterSettingWindow,
			TermsInfoWindow,
			TermsList,
			TestShCutSceneEmu,
			TestShortEvent,
			Tips,
			Title,
			TrainingCharacterSelect,
			TrainingPopup,
			TrainingResult,
			TrainingRoot,
			TrainingSelect,
			TrainingSupportPopup,
			TrainingSupportSelect,
			TreasureWindow,
			TrnTrainingItem,
			TutorialArrow,
			TutorialMessage,
			UserProfile,
			UsrPrflBasicListItem,
			WaveEventNabeguInfoWindow,
			WorldSelect,
		}

		/// <summary>
		/// UIのアセットバンドル.
		/// </summary>
		public enum AssetBundle
		{
			/// <summary>
			/// These enum names are used as folder names in prefab paths through
			/// GetAssetBundleName, so renaming one changes where its prefabs are looked up.
			/// </summary>
			common,				// 共通.
			start,				// タイトル・初回起動.
			tutorial,			// チュートリアル.
			battle,				// バトル.
			event_big_common,	// 大型イベント共通.
		}

		/// <summary>プレハブのルートパス.</summary>
		private const string PREFAB_ROOT = "layout";

		/// <summary>読み込み済みのアセットバンドル.</summary>
		private readonly HashSet<AssetBundle> m_loadedBundles = new HashSet<AssetBundle>();

		/// <summary>読み込み済みのプレハブ.</summary>
		private readonly Dictionary<Type, GameObject> m_prefabs = new Dictionary<Type, GameObject>();

		/// <summary>解放されたインスタンス(種類ごと). 同じ種類の次の LoadPrefab で渡す.</summary>
		private readonly Dictionary<Type, List<GameObject>> m_freeInstances = new Dictionary<Type, List<GameObject>>();

		/// <summary>
		/// アセットバンドル名の取得.
		/// </summary>
		public static string GetAssetBundleName(AssetBundle bundle)
		{
			// Returns the enum name as is, for example event_big_common.
			return bundle.ToString();
		}

		/// <summary>
		/// UIの種類が属するアセットバンドル.
		/// </summary>
		public static AssetBundle GetAssetBundle(Type type)
		{
			// Any Type without a case here, such as Home, PvpBattle or EvBig1011Select, falls
			// through to common. Only the listed treasure, result, detail, ranking, history and
			// EVENT_BIG* types go to event_big_common.
			switch (type)
			{
			case Type.Title:
			case Type.Opening:
			case Type.StartNameWindow:
			case Type.StartTakeoverWindow:
			case Type.StartTermsWindow:
				return AssetBundle.start;
			case Type.TutorialArrow:
			case Type.TutorialMessage:
				return AssetBundle.tutorial;
			case Type.BattleDemo:
			case Type.BattleBackground:
				return AssetBundle.battle;
			case Type.EvBigTreasureWindow:
			case Type.EventBigComResult:
			case Type.EventBigComResultItem:
			case Type.EventBigComResultPoint:
			case Type.EventBigDetail:
			case Type.EventBigDetailBG:
			case Type.EventBigDetailPointItem:
			case Type.EventBigDetailRankItem:
			case Type.EventBigDetailShopPtItem:
			case Type.EventBigDetailTitleItem:
			case Type.EventBigDetailTop:
			case Type.EventBigDetailTopPerItem:
			case Type.EventBigFriendRanking:
			case Type.EventBigHistory:
			case Type.EventBigRanking:
			case Type.EventBigRankingListItem:
			case Type.EVENT_BIG03_ROOT_MENU_TOP:
			case Type.EVENT_BIG_FRIEND:
			case Type.EVENT_BIG_MENU:
				return AssetBundle.event_big_common;
			}
			return AssetBundle.common;
		}

		/// <summary>
		/// プレハブのパス("layout/{バンドル名}/{Type名}").
		/// </summary>
		public static string GetPrefabPath(Type type)
		{
			// For example, Title gives "layout/start/Title", Home gives "layout/common/Home", and
			// EventBigDetail gives "layout/event_big_common/EventBigDetail".
			return string.Format("{0}/{1}/{2}", PREFAB_ROOT, GetAssetBundleName(GetAssetBundle(type)), type);
		}

		/// <summary>
		/// アクティブイベントのシーンかどうか.
		/// </summary>
		public static bool IsActiveEventScene(Type type)
		{
			// Decided by name alone with an ordinal, case-sensitive prefix test: ActiveSpa and
			// ActivePvp return true, while Album and PvpBattle return false.
			return type.ToString().StartsWith("Active", StringComparison.Ordinal);
		}

		/// <summary>
		/// 共通UIの読み込み.
		/// </summary>
		public void LoadCommon(Action onLoaded)
		{
			StartCoroutine(Co_LoadCommon(onLoaded));
		}

		private IEnumerator Co_LoadCommon(Action onLoaded)
		{
			// onLoaded runs after the common bundle has been recorded as loaded. A null callback
			// is skipped.
			yield return StartCoroutine(Co_LoadAssetBundle(AssetBundle.common));
			if (onLoaded != null)
			{
				onLoaded();
			}
		}

		/// <summary>
		/// プレハブを読み込み、インスタンスを生成して(開始の後に)コールバックに渡す.
		/// 同じ種類の解放されたインスタンスがあれば、生成せずにそれを渡す.
		/// </summary>
		public void LoadPrefab(Type type, Action<GameObject> onLoaded)
		{
			StartCoroutine(Co_LoadPrefab(type, onLoaded));
		}

		private IEnumerator Co_LoadPrefab(Type type, Action<GameObject> onLoaded)
		{
			// This only records the bundle as loaded; the prefab itself comes from Resources
			// below.
			yield return StartCoroutine(Co_LoadAssetBundle(GetAssetBundle(type)));

			// A pooled instance from FreePrefab is preferred, which skips the prefab lookup and
			// Instantiate.
			GameObject go = TakeFreeInstance(type);
			if (go == null)
			{
				GameObject prefab;
				// The cached prefab is used unless it is missing or destroyed, as Unity's null
				// comparison reports. In that case it is reloaded from Resources and cached again.
				if (!m_prefabs.TryGetValue(type, out prefab) || prefab == null)
				{
					prefab = Resources.Load<GameObject>(GetPrefabPath(type));
					if (prefab == null)
					{
						// A missing prefab logs the path and ends without calling onLoaded, so a
						// caller waiting on the callback gets nothing.
						Debug.LogError("UIAssetManager: prefab not found: " + GetPrefabPath(type));
						yield break;
					}
					m_prefabs[type] = prefab;
				}

				go = Instantiate(prefab);
				// Naming the instance after the Type replaces Unity's default "(Clone)" suffix.
				// Pooled instances keep the name they already had.
				go.name = type.ToString();
			}
			// 開始(レイアウトの構築)を待ってから渡す.
			yield return null;
			// A null onLoaded leaves the new instance in the scene with nobody holding it.
			if (onLoaded != null)
			{
				onLoaded(go);
			}
		}

		/// <summary>
		/// LoadPrefab で生成したインスタンスの解放.
		/// 破棄せずに非表示にして取っておき、同じ種類の次の LoadPrefab で渡す(シーンの切り替えで破棄される).
		/// </summary>
		public void FreePrefab(Type type, GameObject go)
		{
			// A null object is ignored and nothing is pooled.
			if (go == null)
			{
				return;
			}
			// Detaching to the scene root with worldPositionStays false keeps the pooled object
			// out of its old hierarchy, so destroying that parent does not take the pool entry
			// with it.
			go.transform.SetParent(null, false);
			go.SetActive(false);
			List<GameObject> instances;
			if (!m_freeInstances.TryGetValue(type, out instances))
			{
				instances = new List<GameObject>();
				m_freeInstances[type] = instances;
			}
			// Freeing the same object twice still leaves one entry, so TakeFreeInstance cannot
			// return it twice from a single FreePrefab pair.
			if (!instances.Contains(go))
			{
				instances.Add(go);
			}
		}

		/// <summary>
		/// 取っておいた解放済みのインスタンスを表示して取り出す. 無ければ(シーンの切り替えで破棄されていれば) null.
		/// </summary>
		private GameObject TakeFreeInstance(Type type)
		{
			List<GameObject> instances;
			if (!m_freeInstances.TryGetValue(type, out instances))
			{
				return null;
			}
			// Takes from the end of the list, so the last freed instance comes out first. Entries
			// Unity has destroyed, for example by a scene change, are dropped until a live one is
			// found or the list runs out.
			while (instances.Count > 0)
			{
				GameObject go = instances[instances.Count - 1];
				instances.RemoveAt(instances.Count - 1);
				if (go != null)
				{
					// Reactivated because FreePrefab deactivated it, so the caller always receives
					// an active object.
					go.SetActive(true);
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// アセットバンドルの読み込み(1フレーム待って読み込み済みにする).
		/// </summary>
		private IEnumerator Co_LoadAssetBundle(AssetBundle bundle)
		{
			// A bundle already in the set returns at once. Otherwise one frame passes before it is
			// added.
			if (m_loadedBundles.Contains(bundle))
			{
				yield break;
			}
			// Two first loads of the same bundle in one frame both wait a frame and both add it.
			// The HashSet keeps a single entry.
			yield return null;
			m_loadedBundles.Add(bundle);
		}

		/// <summary>
		/// アセットバンドルの解放.
		/// </summary>
		/// <param name="unloadAllLoadedObjects">読み込んだプレハブも破棄するか</param>
		public void UnloadAssetBundle(AssetBundle bundle, bool unloadAllLoadedObjects)
		{
			// Once removed from the set, the next LoadPrefab for a Type in this bundle waits a
			// frame again before reusing or loading its prefab.
			m_loadedBundles.Remove(bundle);
			// The keys are copied to a list first, because removing entries from a Dictionary
			// while enumerating its Keys throws.
			List<Type> types = new List<Type>(m_prefabs.Keys);
			for (int i = 0; i < types.Count; ++i)
			{
				if (GetAssetBundle(types[i]) == bundle)
				{
					// Only the prefab cache is cleared. Pooled instances in m_freeInstances and
					// live instances are left as they are.
					m_prefabs.Remove(types[i]);
				}
			}
			if (unloadAllLoadedObjects)
			{
				// Frees assets nothing references any more, which can include prefabs just dropped
				// from the cache if no instance or other holder keeps them.
				Resources.UnloadUnusedAssets();
			}
		}

		/// <summary>
		/// 指定以外のアセットバンドルの解放.
		/// </summary>
		public void UnloadAssetBundleWithout(params AssetBundle[] without)
		{
			// The params form always passes false, so no assets are unloaded from memory.
			UnloadAssetBundleWithout(without, false);
		}

		/// <summary>
		/// 指定以外のアセットバンドルの解放.
		/// </summary>
		public void UnloadAssetBundleWithout(AssetBundle[] without, bool unloadAllLoadedObjects)
		{
			// Iterates a copy of the loaded set, because UnloadAssetBundle removes entries from
			// it.
			List<AssetBundle> bundles = new List<AssetBundle>(m_loadedBundles);
			for (int i = 0; i < bundles.Count; ++i)
			{
				// For example, with {common, battle} loaded and without = {common}, only battle is
				// unloaded.
				if (Array.IndexOf(without, bundles[i]) < 0)
				{
					UnloadAssetBundle(bundles[i], unloadAllLoadedObjects);
				}
			}
		}

		/// <summary>
		/// 全アセットバンドルの解放.
		/// </summary>
		public void UnloadAllAssetBundle(bool unloadAllLoadedObjects)
		{
			// An empty exclusion array sends every bundle in the loaded set through
			// UnloadAssetBundle.
			UnloadAssetBundleWithout(new AssetBundle[0], unloadAllLoadedObjects);
		}
	}
}
