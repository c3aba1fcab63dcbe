using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using LandeLor.Core;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace LandeLor.Start
{
	/// <summary>
	/// The game's resident objects as the GameManager prefab holds them, built in code: GameManager with its prefabs,
	/// the master Database and the managers that live beside them (sound, touch, net, messages, textures), and the
	/// UI prefabs that UIAssetManager loads from Resources "layout/{bundle}/{Type}".
	/// </summary>
	public static class GameWorld
	{
		/// <summary>How deep a UI prefab's parts are built (parts of parts ... down to their texts and images).</summary>
		const int UI_DEPTH = 6;

		/// <summary>
		/// The menus that a screen's prefab opens with it (by the screen's class): Home its footer menu (the CommonMenu
		/// prefab of type None; the menus' footer is CommonMenu2), the screens that play a movie the movie pane, ...
		/// </summary>
		static readonly Dictionary<string, UIAssetManager.Type> s_additionalMenus = new Dictionary<string, UIAssetManager.Type>
		{
			{ "HomeScene", UIAssetManager.Type.None },
			{ "Opening", UIAssetManager.Type.CmnMovie },
			{ "Entrance", UIAssetManager.Type.CmnMovie },
			{ "Walking", UIAssetManager.Type.CmnMovie },
			{ "WalkingMenu", UIAssetManager.Type.CmnMovie },
			{ "MemberConfirm", UIAssetManager.Type.MemberComment },
			{ "SalaryConfirm", UIAssetManager.Type.SalaryDetail },
		};

		/// <summary>Builds the GameManager prefab and starts it through GameManager.Create, as a scene does (beside the scene's own MenuTouchManager).</summary>
		public static GameManager Start()
		{
			SceneTouch();
			if (GameManager.Instance != null)
			{
				// (Kept from the scene before, as DontDestroyOnLoad keeps it.)
				return GameManager.Instance;
			}
			Prefab.overrides["GameManager.popupPrefab"] = owner =>
			{
				// The system popup; its input window (pop 05) holds its two text fields where it looks them up (swtbl_input_input_0N),
				// its friend request window (pop 06) the place of the friend's item.
				PopupWindow popup = Prefab.Build<PopupWindow>("PopupWindow");
				RectTransform input = Part<RectTransform>(Part<RectTransform>(popup.transform, "swtbl_pop_type_pop_05"), "sw_pop_05_input");
				for (int i = 1; i <= 2; i++)
				{
					Part<InputField>(Part<RectTransform>(input, "swtbl_input_input_0" + i), "input_field", typeof(RectTransform));
				}
				Part<RectTransform>(Part<RectTransform>(popup.transform, "swtbl_pop_type_pop_06"), "sw_pop_06_common_friend_sel");
				BlankLayout.Fill(popup.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>());
				return popup.gameObject;
			};
			Prefab.overrides["SoundController.mixer"] = owner => AudioMixer.Create("GameMixer", "Master", "Master/BGM", "Master/SE", "Master/SE/SEInner", "Master/Voice");
			PutUIParts();
			RegisterAllUI();
			// A drop box (the crystal change's drags) catches the finger with its prefab's clear image.
			Resources.Load<GameObject>(UIAssetManager.GetPrefabPath(UIAssetManager.Type.DragDropBox)).AddComponent<Image>().color = Color.clear;
			// The finisher cut scene's emulator, which the PvP battle loads from Resources.
			Resources.Register("Day/ShCutSceneEmu/ShCutSceneEmu", Prefab.Build<ShCutSceneEmu>().gameObject);
			GameManager prefab = Prefab.Build<GameManager>("GameManagerPrefab");
			GameObject go = prefab.gameObject;
			go.AddComponent<ResumeTimeoutWatcher>();
			go.AddComponent<NetController>();
			go.AddComponent<MessageLoader>();
			go.AddComponent<GameAssetManager>();
			go.AddComponent<AnimButtonManager>();
			go.AddComponent<TextureLoader>();
			go.AddComponent<UITouchManager>();
			go.AddComponent<CharacterLoader>();
			Prefab.Wire(go.AddComponent<Database>(), 2);
			Prefab.Wire(go.AddComponent<SoundController>(), 1);
			Prefab.Wire(go.AddComponent<GameSound>(), 1);
			GameManager.Create(go);
			return GameManager.Instance;
		}

		/// <summary>
		/// The scene's own MenuTouchManager (every touch layer on), as each scene file holds one: it goes with the scene, so
		/// that the layers one scene switched off (the tutorial's) don't stay off in the next.
		/// </summary>
		static void SceneTouch()
		{
			if (!MenuTouchManager.HasInstance)
			{
				new GameObject("MenuTouchManager").AddComponent<MenuTouchManager>();
			}
		}

		/// <summary>
		/// The parts the UI prefabs hold beyond what Prefab wires by default (a child for each field, a list for each
		/// scroll): counted parts, places and references within the prefab, by screen.
		/// </summary>
		static void PutUIParts()
		{
			// Crystal change (from the middle of the screen, where its slots sit around the girl): the recycle area at the bottom right, the crystal list at the left.
			Prefab.overrides["CryChngView.m_attachRecycle"] = owner => Placed(Part<RectTransform>(owner, "attach_recycle"), new Vector2(540f, -260f), new Vector2(100f, 100f));
			Prefab.overrides["CryChngView.m_scroll"] = owner =>
			{
				Component scroll = Prefab.List(owner, "crystal_scroll", typeof(UnlimitedScroll), owner.GetComponent<CryChngView>());
				Placed((RectTransform)scroll.transform.parent, new Vector2(-540f, 260f), new Vector2(200f, 500f));
				return scroll;
			};
			// A crystal of a list: its button covers the icon, which gives the item its size.
			Prefab.overrides["CmnListCrystalItem.m_btnParts"] = owner =>
			{
				CmnListCrystalItemBtnParts button = Prefab.List<CmnListCrystalItemBtnParts>(owner, "btn_parts", 1)[0];
				Placed((RectTransform)button.transform.parent, new Vector2(50f, -50f), new Vector2(100f, 100f));
				return button;
			};
			// Album: an episode's icons of its main girls.
			Prefab.overrides["AlbmCharaLoves.m_uiCharaIconList"] = owner => Prefab.List<LoadImageIcon>(owner, "chara", DyGroupSetting.GroupState.MEMBER_MAX);
			// Tips: its four pictures and two buttons.
			Prefab.overrides["CmnTips.m_uiTipsImageList"] = owner => Prefab.List<LoadImageIcon>(owner, "tips_image", 4);
			Prefab.overrides["CmnTips.m_btnList"] = owner => Prefab.List<CmnTipsBtnParts>(owner, "tips_btn", 2);
			// Home's footer menu: its new marks, its loading curtains and its fader; a group button's base images and girls.
			Prefab.overrides["CommonMenu.m_newList"] = owner => Prefab.List<CommonMenuNew>(owner, "new", 10);
			Prefab.overrides["CommonMenu.m_loading"] = owner => new CommonMenuLoading[]
			{
				LoadingPart(owner, CommonMenuLoading.Type.TsumTsum),
				LoadingPart(owner, CommonMenuLoading.Type.Loading),
			};
			Prefab.overrides["CommonMenu.m_fader"] = owner => Part<UGUIFaderRawImageEx>(owner, "fader", typeof(LanbeTix.Gfx.RawImageEx));
			Prefab.overrides["CommonMenuGroupButton.m_baseImage"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "base", 3).ToArray();
			Prefab.overrides["CommonMenuGroupButton.m_charaImage"] = owner => Prefab.List<LoadImageIcon>(owner, "chara", DyGroupSetting.GroupState.MEMBER_MAX).ToArray();
			// Gacha: the results' picture of the drawn model (one draw, and each of ten); the description's frames for one to three lines, each with its text.
			Prefab.overrides["GchRsltSnglResultItem.m_uiModelImages"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "model", 1);
			// The one draw's picture of the girl loads while the result's views are hidden (GchRsltSingleView.Co_Restart).
			BlankLayout.besideLayout.Add("GchRsltSnglResultItem.m_uiCharaImage");
			Prefab.overrides["GchRsltMltDirectItem.m_uiModelImages"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "model", 1);
			Prefab.overrides["GchRsltMltDetailItem.m_uiModelImages"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "model", 1);
			Prefab.overrides["GchTpDescriptionListItem.m_windowRoots"] = owner => UIParts(owner, "window", 3);
			Prefab.overrides["GchTpDescriptionListItem.m_uiDescriptions"] = owner => UIParts(owner, "text", 3).ConvertAll(f => f.gameObject.AddComponent<Text>());
			// The formation's Decide, which the tutorial raises at its battle's formation.
			Prefab.overrides["FrmView.m_btnPartsList"] = owner => new List<FrmViewBtnParts> { Tutorial(Kinds<FrmViewBtnParts>(owner, FrmViewBtnParts.PartsType.Decide)[0], TutorialManager.Step.BattleFormation) };
			// Training popup: its OK and Cancel (OK is switched off where the training can't be started); the 10-draw result
			// list: its Back and Gacha. Each button's hit target holds the touch that the view switches off.
			Prefab.overrides["TrnPopView.m_btnPartsList"] = owner => Kinds<TrnPopViewBtnParts>(owner, TrnPopViewBtnParts.PartsType.OK, TrnPopViewBtnParts.PartsType.Cancel);
			Prefab.overrides["GchRsltMltListItem.m_btnParts"] = owner => Kinds<GchRsltMltListItemBtnParts>(owner, GchRsltMltListItemBtnParts.PartsType.Back, GchRsltMltListItemBtnParts.PartsType.Gacha);
			// A gacha's draw button, which the tutorial raises (a TutorialButton with its step) at its gacha.
			Prefab.overrides["GchTpGachaListItem.m_btnParts"] = owner => new List<GchTpGachaListItemBtnParts>
			{
				Tutorial(Kinds<GchTpGachaListItemBtnParts>(owner, GchTpGachaListItemBtnParts.PartsType.Gacha)[0], TutorialManager.Step.GachaGacha),
			};
			// The tutorial's message: the text shown and the next one coming in.
			Prefab.overrides["TutorialMessage.m_texts"] = owner => Prefab.List<Text>(owner, "text", 2).ToArray();
			// Salary: a bill row's item icon places (one icon in the middle of three, two, three, or four in the row below).
			Prefab.overrides["SlryCnfrmBillItem.m_attachItemIcons"] = owner => UIParts(owner, "item", 7).ToArray();
			// User profile's record: a row's three items (high score, event points, rank), each a text, its title, its number's frame and its base.
			Prefab.overrides["RecordListItem.m_uiText"] = owner => Prefab.List<Text>(owner, "text", 3);
			Prefab.overrides["RecordListItem.m_uiTitleImage"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "title", 3);
			Prefab.overrides["RecordListItem.m_uiKetaImage"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "keta", 3);
			Prefab.overrides["RecordListItem.m_uiBase"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "base", 3);
			// Friend mission row: the text of each of its conditions.
			Prefab.overrides["MssnFriendListItem.m_uiConditionTextList"] = owner => Prefab.List<Text>(owner, "condition", 3);
			// Terms list: its seven buttons, numbered.
			Prefab.overrides["TrmsLstView.m_btnList"] = owner => Numbered(Prefab.List<TrmsLstViewBtnParts>(owner, "btn", 7), "m_Index");
			// Every screen: the menus its prefab opens with it.
			Prefab.overrides["TransitionRoot.m_additionalMenus"] = owner =>
			{
				UIAssetManager.Type additional;
				return s_additionalMenus.TryGetValue(owner.GetComponent<TransitionRoot>().GetType().Name, out additional) ? new List<UIAssetManager.Type> { additional } : null;
			};
			// Shops (exchange, MC): the menu's view controller is its menu view, beside it.
			Prefab.overrides["ShopMenu.m_ctrlObj"] = owner => owner.GetComponent<Shop>();
			Prefab.overrides["ShopMCMenu.m_ctrlObj"] = owner => owner.GetComponent<ShopMC>();
			// Formation: the team's place, the content of a ScrollRect (which the view stops); a team's five girls.
			Prefab.overrides["FrmView.m_attachTeam"] = owner => InScrollRect(owner, "attach_team");
			Prefab.overrides["FrmTeamListItem.m_charaItemList"] = owner => Prefab.List<FrmTeamCharaListItem>(owner, "chara", 5);
			// The supporter's setting: the team's five places.
			Prefab.overrides["SpprtrSettingWindowView.m_charaItemList"] = owner => Prefab.List<FrmTeamCharaListItem>(owner, "chara", 5);
			// A team shown (a friend's) and the team edit: the five girls' pictures and the places of their loading marks.
			Prefab.overrides["TeamShowWindowView.m_uiCharaImageList"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "chara", 5);
			Prefab.overrides["TeamShowWindowView.m_attachLoaingList"] = owner => UIParts(owner, "loading", 5);
			Prefab.overrides["FormationEditView.m_uiCharaImageList"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "chara", 5);
			Prefab.overrides["FormationEditView.m_attachLoaingList"] = owner => UIParts(owner, "loading", 5);
			// Battle result: the clear time's digits (centiseconds, seconds, minutes; two each).
			Prefab.overrides["ResUsrView.m_uiTimeImageList"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "time", 6);
			// Equipment and clothes change: the list's item places (a page of 8).
			Prefab.overrides["EqpChngView.m_attachEquipList"] = owner => UIParts(owner, "equip", 8);
			Prefab.overrides["ClthChngView.m_attachEquipList"] = owner => UIParts(owner, "equip", 8);
			// Enhance select: the material equipment's item places (a page of 8).
			Prefab.overrides["EnhSelView.m_attachEquipList"] = owner => UIParts(owner, "equip", 8);
			// Girls' list: a new mark under each of its buttons (equipment, clothes, crystals).
			Prefab.overrides["StdChrSelView.m_attachNewMark"] = owner => new List<Transform>
			{
				Part<RectTransform>(Part<RectTransform>(owner, "closet1"), "new"),
				Part<RectTransform>(Part<RectTransform>(owner, "closet2"), "new"),
				Part<RectTransform>(Part<RectTransform>(owner, "jewel"), "new"),
			};
			// Summer adventure (1001) area select: its area buttons, one for each root_1_area_select_btn_NN view (see
			// s_layoutViews), numbered from 1 (the info button is area 0). The key names any AreaSelectView's field; the
			// buttons are the 1001 view's.
			Prefab.overrides["AreaSelectView.m_Btns"] = owner => owner.GetComponent<LandeLor.Game.Dy.EventBig1001.AreaSelectView>() != null
				? Numbered(Prefab.List<LandeLor.Game.Dy.EventBig1001.AreaSelectViewBtn>(owner, "area_btn", 3), "AreaIndex")
				: null;
			// Halloween (1021) sub stages: the area and reward buttons of its three rows (root_1_stg_02_listN, see s_layoutViews).
			Prefab.overrides["SubStgView.m_areaBtns"] = owner => StgButtons(owner, "area_btn", LandeLor.Game.Dy.EventBig1021.CommonStgBtnParts.PartsType.Area);
			Prefab.overrides["SubStgView.m_rewardBtns"] = owner => StgButtons(owner, "reward_btn", LandeLor.Game.Dy.EventBig1021.CommonStgBtnParts.PartsType.Reward);
			// Event ranking row: the name, points and rank of its player's and its others' variant.
			Prefab.overrides["EventBigRankingListItem.m_uiUserNames"] = owner => UIParts(owner, "name", 2).ConvertAll(f => f.gameObject.AddComponent<Text>());
			Prefab.overrides["EventBigRankingListItem.m_uiPoints"] = owner => UIParts(owner, "point", 2).ConvertAll(f => f.gameObject.AddComponent<Text>());
			Prefab.overrides["EventBigRankingListItem.m_uiRanks"] = owner => UIParts(owner, "rank", 2).ConvertAll(f => f.gameObject.AddComponent<Text>());
			// PvP ranking row: the name, wins, rate and rank of its player's and its others' variant.
			Prefab.overrides["PvpRankingPvpListItem.m_uiUserNames"] = owner => UIParts(owner, "name", 2).ConvertAll(f => f.gameObject.AddComponent<Text>());
			Prefab.overrides["PvpRankingPvpListItem.m_uiWins"] = owner => UIParts(owner, "win", 2).ConvertAll(f => f.gameObject.AddComponent<Text>());
			Prefab.overrides["PvpRankingPvpListItem.m_uiRates"] = owner => UIParts(owner, "rate", 2).ConvertAll(f => f.gameObject.AddComponent<Text>());
			Prefab.overrides["PvpRankingPvpListItem.m_uiRanks"] = owner => UIParts(owner, "rank", 2).ConvertAll(f => f.gameObject.AddComponent<Text>());
			// PvP versus window: the two leaders' parameters.
			Prefab.overrides["VersusWindowView.m_paramCompList"] = owner => Prefab.List<LandeLor.Game.Dy.Pvp.VsPlayerParamParts>(owner, "param", 2);
			// PvP battle: its view's root is the battle screen beside it; the movie pane names its movies' views.
			Prefab.overrides["GameView.m_root"] = owner => owner.GetComponent<LandeLor.Game.Dy.Pvp.Game>();
			Prefab.overrides["GameMovieView.mViewIdList"] = owner => new List<string>(s_pvpMovies);
			// A mini-game's goal guide and its result (ActiveWakeupGuide, ActiveWakeupSuccess, ...): the view they animate.
			Prefab.overrides["ActiveGuideBase.m_absName"] = owner => "guide";
			Prefab.overrides["CommuSingleResult.m_absName"] = owner => "result";
			// PvP battle encounter: the two sides' attack letters (the player's, the rival's).
			Prefab.overrides["GameEncounterView.m_uiAttackImage"] = owner => Prefab.List<LanbeTix.Gfx.RawImageEx>(owner, "attack", 2);
			Prefab.overrides["GameMoveArrowView.mViewIdList"] = owner => new List<string>(s_pvpArrows);
		}

		/// <summary>
		/// Builds the Day scene as its scene file holds it: DyScene (3D canvas, 3D UI camera), the transition canvas
		/// (TransitionManager with its back and front nodes), its MenuTouchManager, the home's managers (players with the
		/// object they copy for each girl, talk with its scheduler and
		/// speech bubbles, camera, effects, event items, school, sound, exile) and the footer menus (CommonMenu,
		/// FlowerMenu). The 3D parts are empty placeholders.
		/// </summary>
		public static DyScene BuildDay()
		{
			SceneTouch();
			Prefab.overrides["DyScene.m_3DUICamera"] = owner => Part<Camera>(owner, "3DUICamera", typeof(DyCameraCopy));
			Prefab.overrides["TransitionManager.m_canvas"] = owner => Part<Canvas>(owner, "Canvas", typeof(Canvas), typeof(GraphicRaycaster));
			Prefab.overrides["TransitionManager.m_back"] = owner => Part<Transform>(owner.Find("Canvas"), "Back").gameObject;
			Prefab.overrides["TransitionManager.m_front"] = owner => Part<Transform>(owner.Find("Canvas"), "Front").gameObject;
			Prefab.overrides["DyTalkManager.m_fukidashiObj"] = owner => Part<DyFukidashiManager>(owner, "Fukidashi").gameObject;
			Prefab.overrides["DySchoolManager.m_cameraFilter"] = owner => Part<DyCameraFilter>(owner, "CameraFilter", typeof(RawImage));
			Prefab.overrides["DyEventScheduler.m_cameraAnimator"] = owner =>
			{
				// The camera motion (its null-node copy with the "ch" and "effect" nodes), shown only while a motion plays.
				Animator motion = Part<Animator>(owner, "CameraMotion", typeof(DyCameraNullCopy));
				Part<Transform>(motion.transform, "ch");
				Part<Transform>(motion.transform, "effect");
				motion.gameObject.SetActive(false);
				return motion;
			};
			Prefab.overrides["DyEventScheduler.m_cameraNullCopy"] = owner => owner.Find("CameraMotion").GetComponent<DyCameraNullCopy>();
			Prefab.overrides["DyFxManager.m_prefabList"] = owner =>
			{
				// One particle effect prefab for each effect type.
				DyFxParticleObject[] list = new DyFxParticleObject[Enum.GetValues(typeof(DyFxManager.eType)).Length];
				for (int i = 0; i < list.Length; i++)
				{
					GameObject fx = Engine.NewPrefab(((DyFxManager.eType)i).ToString());
					fx.AddComponent<ParticleSystem>();
					list[i] = fx.AddComponent<DyFxParticleObject>();
				}
				return list;
			};
			Prefab.overrides["DyPlayerHit.m_wholeHitObjs"] = owner =>
			{
				// A girl's touch hits on the Player layer, which DyPlayerHit puts under her model's joints: her head and her
				// body (from the feet to the neck, around the waist).
				SphereCollider head = Part<SphereCollider>(owner, "whole_hit_head");
				head.radius = 0.15f;
				BoxCollider body = Part<BoxCollider>(owner, "whole_hit_waist");
				body.center = new Vector3(0f, -0.2f, 0f);
				body.size = new Vector3(0.45f, 1.3f, 0.3f);
				head.gameObject.layer = body.gameObject.layer = (int)UserLayer.Player;
				return new[] { head.gameObject, body.gameObject };
			};
			Prefab.overrides["DyPlayerHitObjectList.m_originHitObj"] = owner =>
			{
				// The touch points a mini-game puts on a girl, on the Player layer, each named with the joint it goes under
				// ("hit_head_JNT_head"): her head, her breast (below the neck) and her stomach (at the waist).
				GameObject head = Engine.NewPrefab("hit_head_JNT_head");
				head.AddComponent<SphereCollider>().radius = 0.15f;
				GameObject breast = Engine.NewPrefab("hit_breast_JNT_neck");
				BoxCollider breastBox = breast.AddComponent<BoxCollider>();
				breastBox.center = new Vector3(0f, -0.25f, 0f);
				breastBox.size = new Vector3(0.35f, 0.25f, 0.3f);
				GameObject stomach = Engine.NewPrefab("hit_stomack_c_JNT_waist");
				stomach.AddComponent<BoxCollider>().size = new Vector3(0.35f, 0.25f, 0.3f);
				head.layer = breast.layer = stomach.layer = (int)UserLayer.Player;
				return new[] { head, breast, stomach };
			};
			Prefab.overrides["DyPlayerManager.m_modelRoot"] = owner =>
			{
				// The player object the manager copies for each girl: DyPlayer on a model controller, with her touch hits.
				GameObject go = Engine.NewPrefab("PlayerObject");
				go.AddComponent<PlayerModelController>();
				Prefab.Wire(go.AddComponent<DyPlayerHit>(), 2);
				Prefab.Wire(go.AddComponent<DyPlayer>(), 2);
				go.transform.Find("m_shadowProjecter").gameObject.AddComponent<Projector>();
				return go;
			};
			DyScene scene = Prefab.Create<DyScene>("DyScene");
			Prefab.Create<TransitionManager>("TransitionManager");
			Prefab.Create<DyPlayerManager>("PlayerManager");
			Instantiate<DyTalkManager>(typeof(DyEventScheduler));
			DyCameraControl cameraControl = Instantiate<DyCameraControl>(typeof(Camera), typeof(DyCameraShake));
			// The 3D UI camera copies the main camera.
			typeof(DyCameraCopy).GetField("m_srcCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene.Get3DUICamera.GetComponent<DyCameraCopy>(), cameraControl.GetComponent<Camera>());
			Instantiate<DyFxManager>(typeof(DyFxTouch));
			Prefab.Create<DyEventItemManager>("EventItemManager");
			Prefab.Create<DySchoolManager>("SchoolManager");
			Prefab.Create<DySoundManager>("SoundManager");
			Prefab.Create<DyTalkExile>("TalkExile");
			Prefab.overrides["FlowerMenu.m_hanabiraObj"] = owner => Parts(owner, "hanabira", 8);
			Prefab.overrides["FlowerMenu.m_circleObj"] = owner => Parts(owner, "circle", 8);
			Prefab.overrides["FlowerMenu.m_panelParent"] = owner => Part<DyBillboard>(owner, "panel_parent").gameObject;
			Prefab.Create<FlowerMenu>("FlowerMenu");
			return scene;
		}

		/// <summary>Numbers the parts 1, 2, ... in the serialized int field (a button's index in its list).</summary>
		static List<T> Numbered<T>(List<T> parts, string field) where T : Component
		{
			FieldInfo f = typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			for (int i = 0; i < parts.Count; i++)
			{
				f.SetValue(parts[i], i + 1);
			}
			return parts;
		}

		/// <summary>Button parts under the owner, one of each kind (m_partsType), each with a NotifyButton on its hit target (where its touch is switched).</summary>
		static List<T> Kinds<T>(Transform owner, params object[] kinds) where T : AnimButtonBaseEx
		{
			FieldInfo f = typeof(T).GetField("m_partsType", BindingFlags.Instance | BindingFlags.NonPublic);
			List<T> buttons = new List<T>();
			foreach (object kind in kinds)
			{
				T button = Part<RectTransform>(owner, "btn_" + kind).gameObject.AddComponent<T>();
				f.SetValue(button, kind);
				Prefab.Wire(button, 3);
				button.hitTarget.gameObject.AddComponent<NotifyButton>();
				buttons.Add(button);
			}
			return buttons;
		}

		/// <summary>Puts a TutorialButton on the button, which raises it to the tutorial's touch layer at the steps.</summary>
		static T Tutorial<T>(T button, params TutorialManager.Step[] steps) where T : AnimButtonBaseEx
		{
			TutorialButton tutorial = button.gameObject.AddComponent<TutorialButton>();
			typeof(TutorialButton).GetField("m_validStep", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tutorial, steps);
			return button;
		}

		/// <summary>Halloween's (1021) three stage buttons of the kind (an area's or its reward's) under the owner.</summary>
		static List<LandeLor.Game.Dy.EventBig1021.CommonStgBtnParts> StgButtons(Transform owner, string name, LandeLor.Game.Dy.EventBig1021.CommonStgBtnParts.PartsType kind)
		{
			List<LandeLor.Game.Dy.EventBig1021.CommonStgBtnParts> buttons = Prefab.List<LandeLor.Game.Dy.EventBig1021.CommonStgBtnParts>(owner, name, 3);
			FieldInfo f = typeof(LandeLor.Game.Dy.EventBig1021.CommonStgBtnParts).GetField("m_partsType", BindingFlags.Instance | BindingFlags.NonPublic);
			buttons.ForEach(button => f.SetValue(button, kind));
			return buttons;
		}

		/// <summary>Puts a place at the position (from its parent's pivot) with the size, as the prefab's art does.</summary>
		static RectTransform Placed(RectTransform place, Vector2 position, Vector2 size)
		{
			place.anchoredPosition = position;
			place.sizeDelta = size;
			return place;
		}

		/// <summary>Count places (RectTransforms) under the owner, which the blank layout mirrors as views.</summary>
		static List<RectTransform> UIParts(Transform owner, string name, int count)
		{
			List<RectTransform> parts = new List<RectTransform>();
			for (int i = 0; i < count; i++)
			{
				parts.Add(Part<RectTransform>(owner, name + "_" + i));
			}
			return parts;
		}

		/// <summary>A place (RectTransform) under the owner that is the content of a ScrollRect (the frame "name_scroll").</summary>
		static RectTransform InScrollRect(Transform owner, string name)
		{
			ScrollRect frame = Part<ScrollRect>(owner, name + "_scroll", typeof(RectTransform));
			frame.content = Part<RectTransform>(frame.transform, name);
			return frame.content;
		}

		/// <summary>Count placeholder children of the owner (the parts of a 3D model).</summary>
		static GameObject[] Parts(Transform owner, string name, int count)
		{
			GameObject[] parts = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				parts[i] = Part<Transform>(owner, name + "_" + i).gameObject;
			}
			return parts;
		}

		/// <summary>The home footer's loading curtain of the type (its view named after the type).</summary>
		static CommonMenuLoading LoadingPart(Transform owner, CommonMenuLoading.Type type)
		{
			CommonMenuLoading loading = Part<CommonMenuLoading>(owner, "loading_" + type);
			typeof(CommonMenuLoading).GetField("m_type", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loading, type);
			typeof(CommonMenuLoading).GetField("m_absName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(loading, "loading_" + type);
			return loading;
		}

		/// <summary>A child of the owner with the component (and the other components given).</summary>
		public static T Part<T>(Transform owner, string name, params Type[] others) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(owner, false);
			foreach (Type other in others)
			{
				go.AddComponent(other);
			}
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>Instantiates a prefab of T whose object also holds the given components (added before T is wired).</summary>
		static T Instantiate<T>(params Type[] others) where T : Component
		{
			GameObject go = Engine.NewPrefab(typeof(T).Name);
			foreach (Type other in others)
			{
				Prefab.Wire(go.AddComponent(other), 2);
			}
			T c = go.AddComponent<T>();
			Prefab.Wire(c, 3);
			return UnityEngine.Object.Instantiate(c);
		}

		/// <summary>Registers the prefab of every UI type whose script class is known (see RegisterUI) and that has none yet.</summary>
		public static void RegisterAllUI()
		{
			foreach (UIAssetManager.Type type in Enum.GetValues(typeof(UIAssetManager.Type)))
			{
				Type component = UIClass(type, false);
				if (component != null && Resources.Load<GameObject>(UIAssetManager.GetPrefabPath(type)) == null)
				{
					RegisterUI(type, component);
				}
			}
		}

		/// <summary>
		/// Makes a UI prefab loadable by UIAssetManager: built from the component class of the same name as the type
		/// (or the one given), with a blank layout.
		/// </summary>
		public static GameObject RegisterUI(UIAssetManager.Type type, Type component = null)
		{
			component = component ?? UIClass(type, true);
			GameObject prefab;
			if (typeof(LanbeTix.Gfx.ILayoutUGUIPaste).IsAssignableFrom(component) || typeof(TransitionRoot).IsAssignableFrom(component))
			{
				prefab = BuildLayoutPrefab(type.ToString(), component, type);
			}
			else
			{
				prefab = Prefab.Build(component, type.ToString(), UI_DEPTH).gameObject;
			}
			Resources.Register(UIAssetManager.GetPrefabPath(type), prefab);
			return prefab;
		}

		/// <summary>Scripts that look up views in another prefab's layout (the list that arranges the prefab's items).</summary>
		static readonly Dictionary<UIAssetManager.Type, Type> s_layoutUsers = new Dictionary<UIAssetManager.Type, Type>
		{
			{ UIAssetManager.Type.CommonMenuGroupButton, typeof(CommonMenuGroupButtonManager) },
		};

		/// <summary>The PvP battle's movies (start, win, lose, draw, turn): the views the movie pane's prefab names.</summary>
		static readonly string[] s_pvpMovies = { "mov_01", "mov_02", "mov_03", "mov_04", "mov_05" };

		/// <summary>The PvP battle's move arrows, one for each situation (the player's command * 4 + the rival's): the views the arrow pane's prefab names.</summary>
		static readonly string[] s_pvpArrows = Enumerable.Range(0, 16).Select(id => "mov_arrow_" + id.ToString("D2")).ToArray();

		/// <summary>
		/// Views a prefab's layout holds that its code doesn't name in literals (BlankLayout): names it builds with
		/// interpolated strings, and views it looks up under another view ("parent/child").
		/// </summary>
		static readonly Dictionary<UIAssetManager.Type, string[]> s_layoutViews = new Dictionary<UIAssetManager.Type, string[]>
		{
			// Summer adventure (1001) area select: its three area buttons ($"root_1_area_select_btn_{num:D2}").
			{ UIAssetManager.Type.EvBig1001AreaSelect, new[] { "root_1_area_select_btn_01", "root_1_area_select_btn_02", "root_1_area_select_btn_03" } },
			// Summer adventure (1001) search result: its seven results' views under the result's root.
			{ UIAssetManager.Type.EvBig1001SearchResult, Enumerable.Range(1, 7).Select(n => "root_1_result_result/swtbl_result_" + n).ToArray() },
			// Halloween (1021) sub stages: its three rows ($"root_1_stg_02_list{n}"), each with its complete mark.
			{ UIAssetManager.Type.EvBig1021SubStg, new[] { "root_1_stg_02_list1/sw_stg_02_sel_ic_reword_comp", "root_1_stg_02_list2/sw_stg_02_sel_ic_reword_comp", "root_1_stg_02_list3/sw_stg_02_sel_ic_reword_comp" } },
			// Event ranking row: the medal and class marks under the player's row and under the others' row.
			{ UIAssetManager.Type.EventBigRankingListItem, new[] { "player/medal_tc", "player/class_tc", "other/medal_tc", "other/class_tc" } },
			// PvP battle movie pane: each movie's view with its animated part (the first view under it).
			{ UIAssetManager.Type.PvpBattleMovie, Array.ConvertAll(s_pvpMovies, movie => movie + "/" + movie + "_anim") },
			// PvP battle encounter: its animated root with the part whose play it waits for (the first view under it).
			{ UIAssetManager.Type.PvpBattleEncounter, new[] { "root_1_encounter_layout_root/encounter_anim" } },
			{ UIAssetManager.Type.PvpBattleCombat, new[] { "root_1_combat_layout_root/combat_anim" } },
			// PvP battle move arrows: each situation's arrows ($"mov_arrow_{id:D2}_arrow_01", _02) under its view.
			{ UIAssetManager.Type.PvpBattleMoveArrow, s_pvpArrows.SelectMany(arrow => new[] { arrow + "/" + arrow + "_arrow_01", arrow + "/" + arrow + "_arrow_02" }).ToArray() },
		};

		/// <summary>Views a screen's prefab holds beside its script (views its code takes with GetComponent).</summary>
		static readonly Dictionary<UIAssetManager.Type, Type[]> s_addedViews = new Dictionary<UIAssetManager.Type, Type[]>
		{
			// The formations: the switcher adds the quest formation at its start, which works the formation and partner views.
			{ UIAssetManager.Type.Formation, new[] { typeof(FrmView), typeof(FrmPrtnrSelView) } },
			{ UIAssetManager.Type.Formation2, new[] { typeof(FrmView), typeof(FrmPrtnrSelView) } },
			// Battle result: the player's and the girls' pages.
			{ UIAssetManager.Type.Result, new[] { typeof(ResUsrView), typeof(ResChrView) } },
			// Crystal change: the crystals' view and the skill popup.
			{ UIAssetManager.Type.CrystalChange, new[] { typeof(CryChngView), typeof(CryChngSkillPopup) } },
		};

		/// <summary>
		/// The buttons of the events' menus whose buttons call the menu itself (the event's BaseMenuBtnParts finds its
		/// BaseMenu), in order: a root menu's by the categories of its OnClick_Transition; "Execute Category" is a button of
		/// its OnClick_Execute (the Christmas boss's battles).
		/// </summary>
		static readonly Dictionary<UIAssetManager.Type, string[]> s_menuButtons = new Dictionary<UIAssetManager.Type, string[]>
		{
			{ UIAssetManager.Type.EvBig1051RootMenu, new[] { "Patrol", "StageNml", "Boss", "Customize", "Customize2", "Shop", "Detail" } },
			{ UIAssetManager.Type.EvBig1051BossMenu, new[] { "Execute ApRecover", "Execute ApFullRecover", "Execute BossBattle", "Execute BossPowerBattle" } },
			{ UIAssetManager.Type.EvBig1071RootMenu, new[] { "Patrol", "StageNml", "Boss", "Shop", "Exchange", "Detail" } },
			{ UIAssetManager.Type.EvBig1081RootMenu, new[] { "Patrol", "StageNml", "ApBattle", "Customize", "Customize2", "Shop", "Detail" } },
			{ UIAssetManager.Type.EvBig1101RootMenu, new[] { "Patrol", "StageNml", "Boss", "Customize", "Customize2", "Shop", "Exchange", "Detail" } },
			{ UIAssetManager.Type.EvBig1121RootMenu, new[] { "Patrol", "StageNml", "Boss", "Customize", "Customize2", "Shop", "Exchange", "Detail" } },
			{ UIAssetManager.Type.EvBig1141RootMenu, new[] { "Patrol", "StageNml", "Boss", "Customize", "Customize2", "Shop", "Exchange", "Detail" } },
			{ UIAssetManager.Type.EvBig1161RootMenu, new[] { "Patrol", "StageNml", "Boss", "Customize", "Customize2", "Shop", "Exchange", "Detail" } },
		};

		/// <summary>The menu's buttons (its namespace's BaseMenuBtnParts) under the owner, one of each category, first.</summary>
		static void MenuButtons(Transform owner, Type menu, string[] categories)
		{
			Type parts = menu.Assembly.GetType(menu.Namespace + ".BaseMenuBtnParts");
			FieldInfo kind = parts.GetField("m_partsType", BindingFlags.Instance | BindingFlags.NonPublic);
			FieldInfo category = parts.GetField("m_CategoryType", BindingFlags.Instance | BindingFlags.NonPublic);
			for (int i = 0; i < categories.Length; i++)
			{
				string[] words = categories[i].Split(' ');
				Component button = Part<RectTransform>(owner, "btn_" + words[words.Length - 1]).gameObject.AddComponent(parts);
				button.transform.SetSiblingIndex(i);
				Prefab.Wire(button, 1);
				kind.SetValue(button, Enum.Parse(kind.FieldType, words.Length > 1 ? words[0] : "Transition"));
				category.SetValue(button, Enum.Parse(category.FieldType, words[words.Length - 1]));
			}
		}

		/// <summary>Button parts a prefab holds that its view finds among its children (GetComponentsInChildren), each of its kind.</summary>
		static readonly Dictionary<UIAssetManager.Type, Action<Transform>> s_childButtons = new Dictionary<UIAssetManager.Type, Action<Transform>>
		{
			// Summer adventure (1001) map: its search and cancel buttons; its search result: battle, run away and OK.
			{ UIAssetManager.Type.EvBig1001AdventureMap, owner =>
				{
					List<LandeLor.Game.Dy.EventBig1001.AdventureMapViewBtn> map = Prefab.List<LandeLor.Game.Dy.EventBig1001.AdventureMapViewBtn>(owner, "map_btn", 2);
					map[0].m_ButtonType = LandeLor.Game.Dy.EventBig1001.AdventureMapView.ButtonType.Execute;
					map[1].m_ButtonType = LandeLor.Game.Dy.EventBig1001.AdventureMapView.ButtonType.Canel;
				} },
			{ UIAssetManager.Type.EvBig1001SearchResult, owner =>
				{
					List<LandeLor.Game.Dy.EventBig1001.SearchResultViewBtn> result = Prefab.List<LandeLor.Game.Dy.EventBig1001.SearchResultViewBtn>(owner, "result_btn", 3);
					result[0].m_ButtonType = LandeLor.Game.Dy.EventBig1001.AdventureMapView.ButtonType.Battle;
					result[1].m_ButtonType = LandeLor.Game.Dy.EventBig1001.AdventureMapView.ButtonType.RunAway;
					result[2].m_ButtonType = LandeLor.Game.Dy.EventBig1001.AdventureMapView.ButtonType.Ok;
				} },
			// Home's footer: the button that opens its menu and its playable buttons, numbered as CommonMenu.ePlayableButton (GACHA
			// to GALLERY), and its sortie button (HomeOnlyButton 0); the tutorial raises the sortie, the menu's button, GACHA, FORMATION and TRAINING.
			{ UIAssetManager.Type.None, owner =>
				{
					CommonMenuPopButton pop = Part<RectTransform>(owner, "pop_btn").gameObject.AddComponent<CommonMenuPopButton>();
					typeof(CommonMenuPopButton).GetField("m_manager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pop, owner.GetComponent<CommonMenu>().slideMgr);
					Prefab.Wire(pop, 1);
					Tutorial(pop, TutorialManager.Step.GachaHome, TutorialManager.Step.VersionUpHome, TutorialManager.Step.TrainingHome);
					CommonMenuButton sortie = Part<RectTransform>(owner, "start_btn").gameObject.AddComponent<CommonMenuButton>();
					typeof(CommonMenuButton).GetField("m_commonMenu", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sortie, owner.GetComponent<CommonMenu>());
					typeof(CommonMenuButton).GetField("m_number", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sortie, 0);
					Prefab.Wire(sortie, 1);
					Tutorial(sortie, TutorialManager.Step.BattleHome);
					List<CommonMenuPlayableButton> playable = Prefab.List<CommonMenuPlayableButton>(owner, "playable_btn", (int)CommonMenu.ePlayableButton.REGULAR_END + 1);
					FieldInfo number = typeof(CommonMenuPlayableButton).GetField("m_number", BindingFlags.Instance | BindingFlags.NonPublic);
					for (int i = 0; i < playable.Count; i++)
					{
						number.SetValue(playable[i], i);
					}
					Tutorial(playable[(int)CommonMenu.ePlayableButton.GACHA], TutorialManager.Step.GachaHomeGacha);
					Tutorial(playable[(int)CommonMenu.ePlayableButton.FORMATION], TutorialManager.Step.VersionUpHomeFV);
					Tutorial(playable[(int)CommonMenu.ePlayableButton.TRAINING], TutorialManager.Step.TrainingHomeTraining);
				} },
			// Team edit popup: the team name's field and the button over it, where the popup looks them up (sw_form_edit_window_01_teamname_input).
			{ UIAssetManager.Type.FormationEditWindow, owner =>
				{
					RectTransform input = Part<RectTransform>(owner, "sw_form_edit_window_01_teamname_input");
					Part<FormationEditPopupWindowInputFieldButton>(input, "input_button", typeof(RectTransform));
					Part<InputField>(input, "input_field", typeof(RectTransform));
				} },
		};

		/// <summary>Screens whose prefab holds no menu view: the event hub, whose pages are prefabs it loads.</summary>
		static readonly HashSet<UIAssetManager.Type> s_noMenuView = new HashSet<UIAssetManager.Type> { UIAssetManager.Type.EventBigDetail };

		/// <summary>
		/// A layout prefab: the script on a root that holds the LayoutUGUIRuntime (a screen also names its transition and
		/// holds its menu view, the view class the screen's code casts m_menuView to), the views added beside it
		/// (s_addedViews) and a blank layout with the views they ask for (and those of s_layoutUsers, s_layoutViews).
		/// </summary>
		static GameObject BuildLayoutPrefab(string name, Type component, UIAssetManager.Type type)
		{
			GameObject go = Engine.NewPrefab(name);
			go.AddComponent<RectTransform>();
			go.AddComponent<LanbeTix.Gfx.LayoutUGUIRuntime>();
			Component c = go.AddComponent(component);
			TransitionRoot root = c as TransitionRoot;
			if (root != null)
			{
				root.transitionName = type;
			}
			if (c is MenuBase && !s_noMenuView.Contains(type))
			{
				Type view = BlankLayout.CastTargetOf(component, typeof(UIObject));
				if (view != null)
				{
					Component v = go.AddComponent(view);
					typeof(MenuBase).GetField("m_menuView", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, v);
					Prefab.Wire(v, UI_DEPTH);
				}
			}
			Prefab.Wire(c, UI_DEPTH);
			Type[] added;
			if (s_addedViews.TryGetValue(type, out added))
			{
				foreach (Type view in added)
				{
					if (go.GetComponent(view) == null)
					{
						Prefab.Wire(go.AddComponent(view), UI_DEPTH);
					}
				}
			}
			string[] categories;
			if (s_menuButtons.TryGetValue(type, out categories))
			{
				MenuButtons(go.transform, component, categories);
			}
			Action<Transform> buttons;
			if (s_childButtons.TryGetValue(type, out buttons))
			{
				buttons(go.transform);
			}
			List<string> names = new List<string>();
			Type user;
			if (s_layoutUsers.TryGetValue(type, out user))
			{
				names.AddRange(BlankLayout.NamesOf(user));
			}
			string[] views;
			if (s_layoutViews.TryGetValue(type, out views))
			{
				names.AddRange(views);
			}
			if (names.Count > 0)
			{
				BlankLayout.Fill(go.GetComponent<LanbeTix.Gfx.LayoutUGUIRuntime>(), names);
			}
			Prefab.FillLayouts(go);
			return go;
		}

		/// <summary>The scripts of the UI types whose prefab's script is named otherwise.</summary>
		static readonly Dictionary<UIAssetManager.Type, Type> s_uiClasses = new Dictionary<UIAssetManager.Type, Type>
		{
			{ UIAssetManager.Type.Tips, typeof(CmnTips) },
			{ UIAssetManager.Type.CmnFriendItem, typeof(ComFriendItem) },
			{ UIAssetManager.Type.CmnFriendshipItem, typeof(CmnCharaFriendshipItem) },
			{ UIAssetManager.Type.Fukidashi, typeof(DyFukidashi) },
			{ UIAssetManager.Type.Home, typeof(HomeScene) },
			{ UIAssetManager.Type.Back, typeof(MenuBG) },
			{ UIAssetManager.Type.LoginBonusCount, typeof(LoginBonus) },
			{ UIAssetManager.Type.EvBig1051AlertRoot, typeof(LandeLor.Game.Dy.EventCommon.EvCmnOpenAlertRoot) },
			{ UIAssetManager.Type.NewCharacterCutScene, typeof(Entrance) },
			{ UIAssetManager.Type.None, typeof(CommonMenu) },
			{ UIAssetManager.Type.FlowerPanel, typeof(FlowerMenuPanel) },
			{ UIAssetManager.Type.BattleBackground, typeof(MenuBGAnimIn) },
			{ UIAssetManager.Type.CmnClotheListRemoveItem, typeof(CmnListRemoveItem) },
			{ UIAssetManager.Type.CmnSortListPopup, typeof(CmnSortListPopupMenu) },
			{ UIAssetManager.Type.Formation, typeof(FormationSwitcher) },
			{ UIAssetManager.Type.GachaResultSingle, typeof(GchRsltSingleView) },
			{ UIAssetManager.Type.MenuModelCamera, typeof(Camera) },
			{ UIAssetManager.Type.Shop, typeof(ShopMenu) },
			{ UIAssetManager.Type.ShopMC, typeof(ShopMCMenu) },
			{ UIAssetManager.Type.TrainingCharacterSelect, typeof(TrainigCharacterSelect) },
			{ UIAssetManager.Type.TrainingSupportSelect, typeof(TrainingSupporterSelect) },
			{ UIAssetManager.Type.DragDropBox, typeof(DragDropBox) },
			{ UIAssetManager.Type.FrmTeamGroupItem, typeof(FrmTeamListItem) },
			{ UIAssetManager.Type.PvpBattle, typeof(LandeLor.Game.Dy.Pvp.Game) },
			{ UIAssetManager.Type.PvpBattleCombat, typeof(LandeLor.Game.Dy.Pvp.GameCombatView) },
			{ UIAssetManager.Type.PvpBattleDamage2, typeof(LandeLor.Game.Dy.Pvp.GameDamageView) },
			{ UIAssetManager.Type.PvpBattleEncounter, typeof(LandeLor.Game.Dy.Pvp.GameEncounterView) },
			{ UIAssetManager.Type.PvpBattleFormationListItem, typeof(LandeLor.Game.Dy.Pvp.GameFormationItem) },
			{ UIAssetManager.Type.PvpBattleHitEffect, typeof(LandeLor.Game.Dy.Pvp.GameHitEffectView) },
			{ UIAssetManager.Type.PvpBattleMoveArrow, typeof(LandeLor.Game.Dy.Pvp.GameMoveArrowView) },
			{ UIAssetManager.Type.PvpBattleMovie, typeof(LandeLor.Game.Dy.Pvp.GameMovieView) },
			{ UIAssetManager.Type.PvpBattleSelect, typeof(LandeLor.Game.Dy.Pvp.GameCommandView) },
			{ UIAssetManager.Type.PvpFormRangePowerRank, typeof(LandeLor.Game.Dy.Pvp.FormRangePowerRankItem) },
			{ UIAssetManager.Type.PvpVs, typeof(LandeLor.Game.Dy.Pvp.VersusWindow) },
			{ UIAssetManager.Type.PvpDetailRankingListItem, typeof(LandeLor.Game.Dy.Pvp.PvpRankingPvpListItem) },
			{ UIAssetManager.Type.PvpDetailFriendRankingListItem, typeof(LandeLor.Game.Dy.Pvp.PvpFriendRankingListItem) },
			{ UIAssetManager.Type.DyHome, typeof(HomeScene) },
			{ UIAssetManager.Type.Formation2, typeof(FormationSwitcher) },
			{ UIAssetManager.Type.FormationEditTop, typeof(FormationEdit) },
			{ UIAssetManager.Type.FormationEditWindow, typeof(FormationEditPopupView) },
			{ UIAssetManager.Type.FormationEditTeamShow, typeof(TeamShowWindow) },
			{ UIAssetManager.Type.GachaResultMulti, typeof(GchRsltMultiView) },
			{ UIAssetManager.Type.TrainingSupportPopup, typeof(TrainingSupporterPopup) },
			{ UIAssetManager.Type.ClthChngCharaSelPopWindow, typeof(CmnCharaSelectWindow2) },
			{ UIAssetManager.Type.EqpChngCharaSelPopWindow, typeof(CmnCharaSelectWindow2) },
			{ UIAssetManager.Type.CryChngCharaSelWindow, typeof(CmnCharaSelectWindow) },
			{ UIAssetManager.Type.Crystal, typeof(CrystalItem) },
			{ UIAssetManager.Type.ResCharaItem, typeof(ResChrListItem) },
			{ UIAssetManager.Type.SlryCnfrmPlusParam, typeof(VariationParam) },
			{ UIAssetManager.Type.SlryCnfrmMinusParam, typeof(VariationParam) },
			{ UIAssetManager.Type.PastRecordWindow, typeof(RecordWindow) },
			{ UIAssetManager.Type.PastMedalWindow, typeof(MedalWindow) },
			{ UIAssetManager.Type.PastClassWindow, typeof(ClassWindow) },
			{ UIAssetManager.Type.BattleDemo, typeof(LandeLor.Game.Sh.ShUIDemo) },
			{ UIAssetManager.Type.ActiveMaidCafe, typeof(ActiveMaidCafeScene) },
			{ UIAssetManager.Type.ActiveMaidCafeMain, typeof(DyActiveMaidCafe) },
			{ UIAssetManager.Type.EventBigComResult, typeof(EventBigResultWindow) },
			{ UIAssetManager.Type.EventBigComResultItem, typeof(EvntBgRsltItemWndw) },
			{ UIAssetManager.Type.EventBigComResultPoint, typeof(EvntBgRsltPtWndw) },
			{ UIAssetManager.Type.EvBig1001SearchResult, typeof(LandeLor.Game.Dy.EventBig1001.SearchResultView) },
			{ UIAssetManager.Type.EvBig1011MemberList, typeof(LandeLor.Game.Dy.EventBig1011.MemberSelect) },
			{ UIAssetManager.Type.EvBig1041Stage1, typeof(LandeLor.Game.Dy.EventBig1041.MainStg) },
			{ UIAssetManager.Type.EvBig1041Stage3, typeof(LandeLor.Game.Dy.EventBig1041.SubStg) },
			{ UIAssetManager.Type.CmnCrabFood, typeof(LandeLor.Game.Dy.EventBig1071.CrabItem) },
			{ UIAssetManager.Type.CmnCrabTreasure, typeof(LandeLor.Game.Dy.EventBig1071.CrabItem) },
			{ UIAssetManager.Type.CandyFlower, typeof(LandeLor.Game.Dy.EventBig1121.CandyItem) },
			{ UIAssetManager.Type.CandyFlowerGoldenWeek, typeof(LandeLor.Game.Dy.EventBig1121.CandyItem) },
			{ UIAssetManager.Type.EvBig1121InfoWonderChance, typeof(LandeLor.Game.Dy.EventBig1121.InfoWonderChanceNumItem) },
			{ UIAssetManager.Type.EvBig1141InfoWonderChance, typeof(LandeLor.Game.Dy.EventBig1141.InfoWonderChanceNumItem) },
			{ UIAssetManager.Type.EvBig1161InfoWonderChance, typeof(LandeLor.Game.Dy.EventBig1161.InfoWonderChanceNumItem) },
			{ UIAssetManager.Type.EventBig1141SkeletonItem, typeof(LandeLor.Game.Dy.EventBig1141.SkeletonItem) },
			{ UIAssetManager.Type.EventBig1141RareSkeletonItem, typeof(LandeLor.Game.Dy.EventBig1141.SkeletonItem) },
		};

		/// <summary>
		/// The script of a UI type's prefab: the game's class of the same name (a few are named otherwise); an event's
		/// screen (EvBig1021RootMenu, EvPic3002RootMenu) is its class in the event's namespace, a PvP screen (PvpMatching)
		/// its class in the PvP namespace, an event's window (EvBig1081Choco) its ...Window there and a variant of an
		/// event's list item (EvBig1051CakeAtariItem, EvBig1081ChocoItemBigHit) its ...Item. A menu background
		/// (Background01, CharaQuestBackGround, EvBig1051CommonBG2) is MenuBGAnimIn; a day scene's screen is else its
		/// Dy class (ActiveSuika: DyActiveSuika) or its ...Scene (CommuSingle: CommuSingleScene), and an active event's
		/// goal guide (ActiveWakeupGuide, ActiveCleaningCountDown) ActiveGuideBase, its result (ActiveWakeupSuccess,
		/// CommuSingleFailed, ActiveOldMaidWin, ActiveTrickOrTreatHH) CommuSingleResult, as DyActiveEventBase loads them.
		/// </summary>
		static Type UIClass(UIAssetManager.Type type, bool required)
		{
			Type found;
			if (s_uiClasses.TryGetValue(type, out found))
			{
				return found;
			}
			string name = type.ToString();
			Match match = Regex.Match(name, @"^(EvBig|EvPic|Pvp)([0-9]*)([A-Z].*)$");
			if (match.Success)
			{
				string space = match.Groups[1].Value == "Pvp" ? ".Pvp" : match.Groups[1].Value == "EvBig" ? "EventBig" + match.Groups[2].Value : "P" + match.Groups[2].Value;
				Func<Type, bool> inEvent = t => t.Namespace != null && (t.Namespace.EndsWith(space) || t.Namespace.EndsWith("EventPic" + match.Groups[2].Value));
				string part = match.Groups[3].Value;
				found = UIClass(part, inEvent) ?? UIClass(part + "Window", inEvent);
				if (found == null && part.Contains("Item"))
				{
					// The hit and miss (Atari / Hazure, Nor / Rare, ...) prefabs of one item class.
					foreach (Match word in Regex.Matches(part, "[A-Z][a-z]*"))
					{
						found = found ?? UIClass(word.Value + "Item", inEvent);
					}
				}
			}
			bool background = name.StartsWith("Background") || name.EndsWith("BackGround") || Regex.IsMatch(name, "CommonBG[0-9]*$");
			found = found ?? (background ? typeof(MenuBGAnimIn) : UIClass(name, null));
			if (found == null && (name.EndsWith("S") || name.EndsWith("L")))
			{
				// Small and large variants of one list item (CmnCharaListItemS / L).
				found = UIClass(name.Substring(0, name.Length - 1), null);
			}
			found = found ?? UIClass("Dy" + name, null) ?? UIClass(name + "Scene", null);
			if (found == null && Regex.IsMatch(name, "^(Active|CommuSingle)"))
			{
				if (Regex.IsMatch(name, "(Guide|CountDown)$"))
				{
					found = typeof(ActiveGuideBase);
				}
				else if (Regex.IsMatch(name, "(Success|Failed|Win|Lose|Result|Present|HH|TT)$"))
				{
					found = typeof(CommuSingleResult);
				}
			}
			if (found == null && required)
			{
				throw new ArgumentException("no script class for UI type " + type);
			}
			return found;
		}

		static Dictionary<string, List<Type>> s_components;

		/// <summary>
		/// The game's component class of the name in a namespace that the test takes (with none, the one in
		/// LandeLor.Game.Dy where several have the name).
		/// </summary>
		static Type UIClass(string name, Func<Type, bool> inNamespace)
		{
			if (s_components == null)
			{
				Dictionary<string, List<Type>> components = new Dictionary<string, List<Type>>();
				foreach (Type t in typeof(GameManager).Assembly.GetTypes())
				{
					if (typeof(Component).IsAssignableFrom(t))
					{
						if (!components.ContainsKey(t.Name))
						{
							components[t.Name] = new List<Type>();
						}
						components[t.Name].Add(t);
					}
				}
				s_components = components;
			}
			List<Type> named;
			if (!s_components.TryGetValue(name, out named))
			{
				return null;
			}
			return inNamespace != null ? named.Find(t => inNamespace(t)) : named.Find(t => t.Namespace == "LandeLor.Game.Dy") ?? named[named.Count - 1];
		}

		/// <summary>
		/// Presses a button of the open system popup (index as PopupWindow.ButtonIndex: 0 the left of two, 1 the right or
		/// only one), as its PopupWindowButton does; the blank layout carries no button art to touch.
		/// </summary>
		public static void PressPopupButton(int index)
		{
			PopupWindow popup = GameManager.Instance.systemPopup;
			typeof(PopupWindow).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(popup, new object[] { index });
		}
	}
}
