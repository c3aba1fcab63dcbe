/*
 * Builds and drives the shared menu layer that sits over the game's screens: user info, badge and
 * attention markers, the slide-menu buttons, and the loading fade shown between menus. When a
 * transition starts, ExecuteStart runs Co_SetupSettings, which loads badge prefabs onto anchor
 * rects and tags each with an id taken from its parent button's name. ExecuteEntryTransition then
 * refreshes those badges from the user and school databases, and ExecuteEnd runs Co_ClearSettings
 * to detach and free them again. IsSetupping is shared by both coroutines, and ExecuteStart and
 * ExecuteEnd wait on it. Button handlers compare the pressed button's table entry with the current
 * transition, then either close the slide menu or route through Co_TransitionMenu.
 * Co_TransitionMenu pauses talk, waits for group changes and slide-out, and asks DyScene for a
 * parent, child or previous-menu transition.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using C = LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 共通メニュー.
	/// </summary>
	public class CommonMenu : TransitionRoot, ILayoutUGUIPaste
	{
		#region	定数宣言
		#endregion

		#region 列挙型宣言

		/// <summary>
		/// バッジID
		/// </summary>
		enum eBadgeID : int
		{
			/// <summary>
			/// Co_SetupSettings stores these values in a badge item's id, chosen from the parent
			/// button name, and UpdateBadges reads them back. PresentBox gets a numeric count;
			/// Friend, Comment and Notice only get an on/off mark.
			/// </summary>
			PresentBox = 0,
			Friend,
			Comment,
			Notice,
		}

		#region スライドメニュー

		/// <summary>
		/// システムメニューボタンのロウNoに対応するID
		/// </summary>
		public enum eNoticeButton : int
		{
			/// <summary>
			/// The button number passed to OnClick_NoticeButton is both one of these values and an
			/// index into mNoticeAssetTbl, so the order must match that table's entries.
			/// </summary>
			NOTICE = 0,
			PRESENT,
			FRIEND,
			CHAT,
		}

		/// <summary>
		/// 機能メニューボタンのロウNoに対応するID
		/// </summary>
		public enum eSystematicButton : int
		{
			/// <summary>
			/// OnClick_SystematicButton uses these values as indexes into mSystematicAssetTbl, so
			/// the order must match that table's seven entries.
			/// </summary>
			HELP = 0,
			SUPPORT,
			TITLE,
			REGIST,
			AGREEMENT,
			OFFICIAL,
			TWITTER,
		}

		/// <summary>
		/// プレイ系メニューボタンのロウNoに対応するID
		/// </summary>
		public enum ePlayableButton : int
		{
			/// <summary>
			/// GACHA shares 0 with MAIN_START, and the rest count up from there. TRAINING is 3
			/// (MAIN_END), ITEM is 4 (REGULAR_START), SHOP is 5, MC is 6, COMMENT is 7, PROFILE is
			/// 8, SETTING is 9, PLAYBACK is 10 and GALLERY is 11 (REGULAR_END). These numbers index
			/// mPlayableAssetTbl's twelve entries and match main-menu attention ids parsed from
			/// "btn_mainN" minus one.
			/// </summary>
			MAIN_START = 0,
			GACHA = 0,
			STUDENT,
			FORMATION,
			TRAINING,
			MAIN_END = TRAINING,
			REGULAR_START,
			ITEM = REGULAR_START,
			SHOP,
			MC,
			COMMENT,
			PROFILE,
			SETTING,
			PLAYBACK,
			GALLERY,
			REGULAR_END = GALLERY,
		}

		#endregion	// スライドメニュー

		/// <summary>
		/// ボタンタイプ
		/// </summary>
		enum eHomeOnlyButton : int
		{
			/// <summary>
			/// Numbers passed to OnClick_HomeOnlyButton. ANNOUNCE00 and ANNOUNCE01 reach switch
			/// cases that do nothing.
			/// </summary>
			START = 0,
			LIST,
			MISSION,
			ANNOUNCE00,
			ANNOUNCE01,
			Shop,
			ShopMC,
			PvP,
		};

		#endregion	// 列挙型

		#region クラス定義
		#endregion

		#region 変数定義

		/// <summary>
		/// Owns the slide-out panel. Handlers close it when the pressed button leads to the screen
		/// already shown, and Co_TransitionMenu calls Leave on it before a parent transition.
		/// </summary>
		[SerializeField] private CommonMenuSlideManager m_slideMgr;

		public CommonMenuSlideManager slideMgr { get { return m_slideMgr; } }

		/// <summary>
		/// Co_SetupSettings restarts it and Co_ClearSettings clears it; both wait on its isExecting
		/// flag before finishing.
		/// </summary>
		[SerializeField] private CommonMenuUserInfo m_userInfo;

		public CommonMenuUserInfo userInfo { get { return m_userInfo; } }

		/// <summary>
		/// Anchor rects for the three badge kinds. Co_SetupSettings parents one loaded prefab under
		/// each non-null anchor and skips null entries.
		/// </summary>
		[SerializeField] private List<RectTransform> m_attachNewsNumList;
		[SerializeField] private List<RectTransform> m_attachNewsList;
		[SerializeField] private List<RectTransform> m_attachMenuAttentionList;

		/// <summary>
		/// X,6,7,11を除く
		/// </summary>
		private static UIAssetManager.Type[] mNoticeAssetTbl = new UIAssetManager.Type[]
		{
			UIAssetManager.Type.UNDEFINED,	// Notice
			UIAssetManager.Type.PresentBox,
			UIAssetManager.Type.Friend,
			UIAssetManager.Type.UNDEFINED,	// Chat
		};

		/// <summary>
		/// X以外
		/// </summary>
		private static UIAssetManager.Type[] mSystematicAssetTbl = new UIAssetManager.Type[]
		{
			UIAssetManager.Type.Help,		// Help
			UIAssetManager.Type.Title,		// Support
			UIAssetManager.Type.Title,		// Title
			UIAssetManager.Type.Entry,		// Regist
			UIAssetManager.Type.TermsList,	// Agreement
			UIAssetManager.Type.Title,		// Official
			UIAssetManager.Type.Title,		// Twitter
		};

		/// <summary>
		/// X,5を除く
		/// </summary>
		private static UIAssetManager.Type[] mPlayableAssetTbl = new UIAssetManager.Type[]
		{
			UIAssetManager.Type.GachaTop,						// Gacha
			UIAssetManager.Type.StudentCharacterSelect,			// Student
			UIAssetManager.Type.StrategySelect,					// Formation
			UIAssetManager.Type.TrainingCharacterSelect,		// Training
			UIAssetManager.Type.ItemList,						// Item
			UIAssetManager.Type.Shop,							// Shop
			UIAssetManager.Type.ShopMC,							// ShopMC
			UIAssetManager.Type.Friend,							// Comment(Friend)
			UIAssetManager.Type.UserProfile,					// Profile
			UIAssetManager.Type.Config,							// Setting
			UIAssetManager.Type.Playback,						// Playback
			UIAssetManager.Type.UNDEFINED,						// Gallery
		};

		/// <summary>
		/// If set, Co_TransitionMenu runs it to completion before changing menus, then sets it back
		/// to null, so it applies to one transition only.
		/// </summary>
		public System.Func<IEnumerator> callbackOnClickTransition { set; get; }
		#endregion

		#region フレーム定義用変数

		#endregion // フレーム定義用変数

		/// <summary>
		/// リストにあるボタンから目的のボタン(ボタン名)を取得する
		/// </summary>
		AnimButtonBaseEx SearchContainNameButton(string btnname)
		{
			// Matches on the button's parent object name, not the button's own, and returns the
			// first one whose name contains btnname as a substring, or null if none does.
			for (int i = 0; i < m_btnList.Count; ++i)
			{
				if (m_btnList[i].transform.parent.name.Contains(btnname))
				{
					return m_btnList[i];
				}
			}
			return null;
		}

		#region 基本処理
#pragma warning disable 169

		public virtual bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// Calls OnEnable directly so this menu registers with DyScene and clears
			// m_isLoadingFade before the layout is processed.
			OnEnable();

			// Falls back to a LayoutUGUIRuntime on an ancestor when none is on this object. lur is
			// used below only when the announce view exists.
			LayoutUGUIRuntime lur = GetComponent<LayoutUGUIRuntime>();
			if (lur == null)
			{
				lur = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
			}

			// ホーム遷移時にメニュー表示田ので非表示にしておく
			ViewBase newset = layout.FindViewByExId("root_com_main_btn_announce1");
			if (newset != null)
			{
				newset.enabled = false;
			}
			newset = layout.FindViewByExId("root_com_main_btn_announce2");
			if (newset != null)
			{
				newset.enabled = false;
			}

			// バッジの入っている矩形レイアウトを取得
			AbsoluteLayout mainAbsmesh = layout.FindViewByExId("sw_btn_mission_set_new") as AbsoluteLayout;
			if (mainAbsmesh != null)
			{
				// Keeps the mission "new" mark found inside the mission button set;
				// UpdateAttention shows it when missionNoticeType is 2.
				m_viewMissionNewMark = mainAbsmesh.FindViewByExId("new_anim_new");
			}

			mainAbsmesh = layout.FindViewByExId("root_com_main_btn_battle") as AbsoluteLayout;	// シューター耐久
			if (mainAbsmesh != null)
			{
				// Keeps the event icon inside the battle button; UpdateAttention shows it while
				// the school event list is non-empty.
				m_viewShootEventMark = mainAbsmesh.FindViewByExId("com_m_ic_home_event_ic") as AbsoluteLayout;
			}
			m_viewMenuAnnounce = layout.FindViewByExId("menu_btn_menu_announce_btn") as AbsoluteLayout;
			if (m_viewMenuAnnounce != null)
			{
				// Turns off raycasts on every graphic under the announce button, so the icon does
				// not take touches. UpdateBadges toggles its visibility.
				RectTransform rt = lur.FindRectTransform(m_viewMenuAnnounce);
				DyUtility.SetEnableRaycastInChildrenGraphic(rt.transform, false);
			}

			newset = layout.FindViewByExId("sw_menu_btn_battle");
			if (newset != null)
			{
				newset.enabled = false;
			}

			// Always reports success; the views that are missing are simply skipped.
			return(true);
		}

		protected override void OnEnable()
		{
			// While enabled, this object is the menu DyScene refers to; OnDisable clears that
			// reference.
			base.OnEnable();
			if (DyScene.Instance != null)
			{
				DyScene.Instance.CommonMenu = this;
			}
			// Resets the flag so a fade that was stopped mid-load cannot leave
			// ExecuteEntryTransition waiting.
			m_isLoadingFade = false;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (DyScene.Instance != null)
			{
				DyScene.Instance.CommonMenu = null;
			}
		}

		protected override IEnumerator ExecuteSetup()
		{
			// Hides the sub4 button both at the layout root and inside "mainmenu", and also hides
			// "btn_list7". This only happens under the app-mode condition handled by
			// GameManager.AppModeAction.
			GameManager.AppModeAction(() =>
			{
				ViewBase vsub4 = LURuntime.Layout.FindViewById("btn_sub4");
				if (vsub4 != null)
				{
					vsub4.enabled = false;
				}

				AbsoluteLayout mainAbsmesh = (AbsoluteLayout)LURuntime.Layout.FindViewById("mainmenu");
				if (mainAbsmesh != null)
				{
					vsub4 = mainAbsmesh.FindViewById("btn_sub4");
					if (vsub4 != null)
					{
						vsub4.enabled = false;
					}

					vsub4 = mainAbsmesh.FindViewById("btn_list7");
					if (vsub4 != null)
					{
						vsub4.enabled = false;
					}
				}
			});

			yield return null;
		}

		/// <summary>
		/// チュートリアル中のメニュー動作制限を反映する
		/// </summary>
		private void SetTutorialMenuAction()
		{
			ViewBase menubtn;
			// Buttons are enabled by default and disabled only while TutorialManager reports a
			// tutorial in progress.
			bool isenabled = true;
			if (TutorialManager.IsValid)
			{
				isenabled = false;
			}

			menubtn = LURuntime.Layout.FindViewById("btn_mission");
			if (menubtn != null)
			{
				menubtn.enabled = isenabled;
			}

			menubtn = LURuntime.Layout.FindViewById("btn_battle_member");
			if (menubtn != null)
			{
				menubtn.enabled = isenabled;
			}

			menubtn = LURuntime.Layout.FindViewById("btn_shop");
			if (menubtn != null)
			{
				menubtn.enabled = isenabled;
			}

			// The sale button is hidden together with the three menu buttons during a tutorial.
			m_saleButton.SetVisible(isenabled);
		}

		protected override IEnumerator ExecuteStart()
		{
			// IsSetupping is already true when the loop below is reached, because Unity runs a
			// started coroutine up to its first yield before StartCoroutine returns.
			SetupSettings();
			while (IsSetupping)
			{
				yield return null;
			}

			if (null != m_viewButtonMgr)
			{
				m_viewButtonMgr.SetEnableButton(true);
			}

			if (null != m_viewChaseMgr)
			{
				m_viewChaseMgr.Setting(SingletonBehaviour<C.Database>.Instance.school.chaseChara);
			}

			if (null != m_saleButton)
			{
				m_saleButton.Setup(UserData.Instance.GetSpecialSaleInfo());
			}

			// Forgets any loading coroutine handle so IsFading depends only on the fader after
			// start.
			m_coroutineLoading = null;

			// Applied after m_saleButton.Setup, so the tutorial visibility rule overrides whatever
			// Setup chose.
			SetTutorialMenuAction();

			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override IEnumerator ExecuteEnd()
		{
			// Frees the badge prefabs and user info loaded by Co_SetupSettings, and waits for that
			// to finish before the base end step runs.
			ClearSettings();
			while (IsSetupping)
			{
				yield return null;
			}

			yield return StartCoroutine(base.ExecuteEnd());
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Badge and attention data are refreshed before waiting on the loading fade, so the
			// markers are correct when the fade ends.
			UpdateUserInfo();
			UpdateBadges();
			UpdateAttention();
			UpdatePvpButton();

			// Waits while CoroutineDisplayLoading is still loading its setting asset or fade
			// image; the flag drops just before the fade itself begins.
			while (m_isLoadingFade)
			{
				yield return null;
			}

			// UIを開いた時のみ スレートなどの特殊ボタンもチェックするため
			m_groupButtonMgr.Rebuild();
			m_bannerMgr.Rebuild();

			yield return null;
		}
		#endregion

		#region 各種アテンションバッチの処理

		/// <summary>
		/// アテンションバッチ処理
		/// </summary>
		public void UpdateAttention()
		{
			// missionNoticeType selects the marker: 1 shows the attached attention item, 2 shows
			// the "new" mark, and any other value hides both.
			UserData user = Database.Instance.user;
			SchoolDatabase school = Database.Instance.school;

			if (m_attachAttentionItem != null)
			{
				if (user.missionNoticeType == 1)
				{
					m_attachAttentionItem.SetEnable(true);
				}
				else
				{
					m_attachAttentionItem.SetEnable(false);
				}
			}
			if (m_viewMissionNewMark != null)
			{
				m_viewMissionNewMark.enabled = (user.missionNoticeType == 2);
			}

			if (null != m_viewShootEventMark)
			{
				m_viewShootEventMark.enabled = (0 < school.eventList.Count);
				if (m_viewShootEventMark.enabled)
				{
					// The looping animation is started on the icon's siblings with the "lo_"
					// prefix only while it is shown.
					m_viewShootEventMark.StartSiblingAnimLoop("lo_");
				}
			}
		}

		public void UpdateBadges()
		{
			SchoolDatabase school = Database.Instance.school;
			UserData user = Database.Instance.user;
			
			// Hides the first ten entries of m_newList, so the serialized list must hold at least
			// ten elements.
			for (int i = 0; i < 10; ++i)
			{
				m_newList[i].SetEnable(false);
			}

			// The three badge lists are null between Co_ClearSettings and the next
			// Co_SetupSettings, so these checks skip them then.
			if (m_newsNumItemList != null)
			{
				// 有り無し数値化用
				for (int i = 0; i < m_newsNumItemList.Count; ++i)
				{
					CmnNewsNumItem item = m_newsNumItemList[i];

					if (item == null)
					{
						continue;
					}
					switch ((eBadgeID)item.id)
					{
						// Only the present box shows a number, the user's present notice count.
						// For the other ids the number stays at the 0 given at setup.
						case eBadgeID.PresentBox: { item.SetNumber((int)user.presentNoticeCount); } break;
						case eBadgeID.Notice:
							break;
						case eBadgeID.Friend:
							break;
						case eBadgeID.Comment:
							break;
					}
				}
			}

			if (m_newsItemList != null)
			{
				// new表示用
				for (int i = 0; i < m_newsItemList.Count; ++i)
				{
					CmnAttentionItem item = m_newsItemList[i];

					if (item == null)
					{
						continue;
					}
					switch ((eBadgeID)item.id)
					{
						case eBadgeID.PresentBox:
							break;
						case eBadgeID.Notice: { item.SetEnable(user.unidentifiedInfo); } break;
						// The friend mark lights for an unread comment or any pending friend
						// notice. For example, with friendNoticeCount 2 and no unread comment it
						// shows.
						case eBadgeID.Friend: { item.SetEnable(user.unidentifiedComment || 0 < user.friendNoticeCount); } break;
						case eBadgeID.Comment: { item.SetEnable(user.unidentifiedComment); } break;
					}
				}
			}

			if (m_menuAttentionItemList != null)
			{
				for (int i = 0; i < m_menuAttentionItemList.Count; ++i)
				{
					CmnAttentionItem item = m_menuAttentionItemList[i];

					if (item == null)
					{
						continue;
					}
					// Each main-menu marker is switched off first; only TRAINING (id 3, from
					// "btn_main4") can turn it back on, during a training success-rate campaign.
					item.SetEnable(false);
					switch ((ePlayableButton)item.id)
					{
						case ePlayableButton.MAIN_START:
							break;
						case ePlayableButton.STUDENT:
							break;
						case ePlayableButton.FORMATION:
							break;
						case ePlayableButton.TRAINING:
							bool enable = school.IsWithinEventCampaign(Net.NetEventCampaignData.CampaignType.TrainingSuccessRateUp);
							item.SetEnable(enable);
							break;
					}
				}
			}

			// アナウンスボタン
			if (null != m_viewMenuAnnounce)
			{
				// The announce button is shown whenever any event campaign is active, and its
				// sibling "lo_" animation is then started.
				m_viewMenuAnnounce.enabled = school.IsAnyWithinEventCampaign();
				if (m_viewMenuAnnounce.enabled)
				{
					m_viewMenuAnnounce.StartSiblingAnimLoop("lo_");
				}
			}
		}

		/// <summary>
		/// 通常イベントボタンを更新する.
		/// </summary>
		public void UpdatePvpButton()
		{
			if (null == m_pvpButton)
			{
				return;
			}

			// Clears the event and hides the button on every call. After this, the PvP case in
			// OnClick_HomeOnlyButton does nothing while eventInfo stays null.
			m_pvpButton.eventInfo = null;
			m_pvpButton.SetVisible(false);
		}
		#endregion

		#region setupセットアップ処理
		/// <summary>
		/// True while Co_SetupSettings or Co_ClearSettings is running; ExecuteStart and ExecuteEnd
		/// poll it.
		/// </summary>
		public bool IsSetupping { get; private set; }

		public void SetupSettings()
		{
			// テンプレートからコンテンツ作りに行くとき
			StartCoroutine(Co_SetupSettings());
		}

		IEnumerator Co_SetupSettings()
		{
			IsSetupping = true;
			LayoutUGUIRuntime lytRuntime = GetComponent<LayoutUGUIRuntime>();
			if (lytRuntime == null)
			{
				lytRuntime = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
			}

			// ニューズ系数値化
			m_newsNumItemList = new List<CmnNewsNumItem>();
			// Each pass loads one prefab asynchronously and yields until the load callback has
			// assigned item, so badges are created one after another in list order.
			for (int i = 0; i < m_attachNewsNumList.Count; ++i)
			{
				RectTransform attachRT = m_attachNewsNumList[i];
				CmnNewsNumItem item = null;

				if (attachRT == null)
				{
					continue;
				}

				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnNewsNumItem, (GameObject loadGO) => { item = loadGO.GetComponent<CmnNewsNumItem>(); });
				while (item == null)
				{
					yield return null;
				}

				// Resets the number and id; id 0 (PresentBox) stays when no ancestor name matches
				// below.
				item.SetNumber(0);
				item.id = 0;
				// Ancestor names are tested in the order sub2, sub3, regular4, sub1, and the
				// callback returns true on the first match. For example, a parent named "btn_sub3"
				// gives Friend (1).
				LayoutUGUIUtility.SearchParentGameObject(attachRT, (Transform _parentTrans) =>
				{
					if (_parentTrans.name.Contains("btn_sub" + 2))
					{
						item.id = (int)eBadgeID.PresentBox;
						return true;
					}
					if (_parentTrans.name.Contains("btn_sub" + 3))
					{
						item.id = (int)eBadgeID.Friend;
						return true;
					}
					if (_parentTrans.name.Contains("btn_regular4"))
					{
						item.id = (int)eBadgeID.Comment;
						return true;
					}
					if (_parentTrans.name.Contains("btn_sub" + 1))
					{
						item.id = (int)eBadgeID.Notice;
						return true;
					}
					return false;
				});
				m_newsNumItemList.Add(item);
				AbsoluteLayout attachView = lytRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				// Parents the badge under the layout view that owns the anchor rect, keeping its
				// local transform (worldPositionStays false).
				DyUtility.SetParent(attachRT, attachView, item.transform, false);
			}
			// ニュース系new表示
			m_newsItemList = new List<CmnAttentionItem>();
			// Same load, tag and parent steps as above, but with the on/off attention prefab whose
			// mark UpdateBadges switches.
			for (int i = 0; i < m_attachNewsList.Count; ++i)
			{
				RectTransform attachRT = m_attachNewsList[i];
				CmnAttentionItem item = null;

				if (attachRT == null)
				{
					continue;
				}

				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnAttentionItem, (GameObject loadGO) => { item = loadGO.GetComponent<CmnAttentionItem>(); });
				while (item == null)
				{
					yield return null;
				}

				item.id = 0;
				LayoutUGUIUtility.SearchParentGameObject(attachRT, (Transform _parentTrans) =>
				{
					if (_parentTrans.name.Contains("btn_sub" + 2))
					{
						item.id = (int)eBadgeID.PresentBox;
						return true;
					}
					if (_parentTrans.name.Contains("btn_sub" + 3))
					{
						item.id = (int)eBadgeID.Friend;
						return true;
					}
					if (_parentTrans.name.Contains("btn_regular4"))
					{
						item.id = (int)eBadgeID.Comment;
						return true;
					}
					if (_parentTrans.name.Contains("btn_sub" + 1))
					{
						item.id = (int)eBadgeID.Notice;
						return true;
					}
					return false;
				});
				m_newsItemList.Add(item);
				AbsoluteLayout attachView = lytRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachView, item.transform, false);
			}


			
			// メインメニュー内の着眼系
			m_menuAttentionItemList = new List<CmnAttentionItem>();
			for (int i = 0; i < m_attachMenuAttentionList.Count; ++i)
			{
				RectTransform attachRT = m_attachMenuAttentionList[i];
				CmnAttentionItem item = null;

				if (attachRT == null)
				{
					continue;
				}

				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnAttentionItem, (GameObject loadGO) => { item = loadGO.GetComponent<CmnAttentionItem>(); });
				while (item == null)
				{
					yield return null;
				}

				item.id = 0;
				// Takes the single digit right after "btn_main" and subtracts one. For example,
				// "btn_main4" gives Substring(8,1) = "4" and id 3 (TRAINING). Only one digit is
				// read, so buttons 1–9 are covered.
				LayoutUGUIUtility.SearchParentGameObject(attachRT, (Transform _parentTrans) =>
				{
					if (_parentTrans.name.Contains("btn_main"))
					{
						string tmp = _parentTrans.name.Substring("btn_main".Length, 1);
						item.id = int.Parse(tmp) - 1; // 1始まりなので-した数値を代入
						return true;
					}
					return false;
				});
				m_menuAttentionItemList.Add(item);
				AbsoluteLayout attachView = lytRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachView, item.transform, false);
			}



			// The single mission attention marker is optional and is loaded only when its anchor
			// is assigned.
			if (m_attachAttention != null)
			{
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnAttentionItem, (GameObject loadGO) => { m_attachAttentionItem = loadGO.GetComponent<CmnAttentionItem>(); });
				while (m_attachAttentionItem == null)
				{
					yield return null;
				}
				AbsoluteLayout attachAbs = lytRuntime.FindViewBase(m_attachAttention) as AbsoluteLayout;
				DyUtility.SetParent(m_attachAttention, attachAbs, m_attachAttentionItem.transform, false);
			}

			// User info is restarted after all badges exist and waited on before UpdateAttention,
			// so the first attention pass sees the loaded markers.
			m_userInfo.Restart();
			while (m_userInfo.isExecting)
			{
				yield return null;
			}

			UpdateAttention();

			IsSetupping = false;
		}
		#endregion

		#region Clearクリーニング処理
		public void ClearSettings()
		{
			//SceneをまたぐとDestroyされているので怪しい
			StartCoroutine(Co_ClearSettings());
		}

		IEnumerator Co_ClearSettings()
		{
			// Uses the same flag as setup, so ExecuteEnd waits until every prefab has been handed
			// back.
			IsSetupping = true;
			// ニューズ系数値化
			if (m_newsNumItemList != null)
			{
				for (int i = 0; i < m_newsNumItemList.Count; ++i)
				{
					CmnNewsNumItem item = m_newsNumItemList[i];

					// Each item is detached and reactivated before Clear, waits until doRefreshing
					// drops, and only then is returned to the asset manager.
					item.transform.SetParent(null, false);
					item.gameObject.SetActive(true);
					item.Clear();

					while (item.doRefreshing)
					{
						yield return null;
					}

					GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnNewsNumItem, item.gameObject);
				}

				m_newsNumItemList.Clear();
				// Nulling the list makes the update methods skip it until the next setup.
				m_newsNumItemList = null;
			}
			//ニュース系new表示
			if (m_newsItemList != null)
			{
				for (int i = 0; i < m_newsItemList.Count; ++i)
				{
					CmnAttentionItem item = m_newsItemList[i];

					item.transform.SetParent(null, false);
					item.gameObject.SetActive(true);
					item.Clear();

					while (item.doRefreshing)
					{
						yield return null;
					}

					GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnAttentionItem, item.gameObject);
				}

				m_newsItemList.Clear();
				m_newsItemList = null;
			}

			// メインメニュー着眼系
			if (m_menuAttentionItemList != null)
			{
				for (int i = 0; i < m_menuAttentionItemList.Count; ++i)
				{
					CmnAttentionItem item = m_menuAttentionItemList[i];

					item.transform.SetParent(null, false);
					item.gameObject.SetActive(true);
					item.Clear();

					while (item.doRefreshing)
					{
						yield return null;
					}

					GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnAttentionItem, item.gameObject);
				}

				m_menuAttentionItemList.Clear();
				m_menuAttentionItemList = null;
			}

			if (m_attachAttentionItem != null)
			{
				m_attachAttentionItem.transform.SetParent(null, false);
				m_attachAttentionItem.gameObject.SetActive(true);

				m_attachAttentionItem.Clear();

				while (m_attachAttentionItem.doRefreshing)
				{
					yield return null;
				}

				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnAttentionItem, m_attachAttentionItem.gameObject);
				// Nulling it makes UpdateAttention skip the marker and lets the next setup load a
				// new one.
				m_attachAttentionItem = null;
			}

			// Waits for the user info clear to finish before IsSetupping drops.
			m_userInfo.Clear();

			while (m_userInfo.isExecting)
			{
				yield return null;
			}
			IsSetupping = false;
		}
		#endregion

		/// <summary>
		/// ユーザー情報更新
		/// </summary>
		public void UpdateUserInfo()
		{
			m_userInfo.UpdateDisplay();
		}

		public void SetDefaultUserInfoDisplay()
		{
			m_userInfo.SetDefaultDisplay();
		}

		public void SwitchUserInfoDisplay(CommonMenuUserInfo.DisplayMode _mode)
		{
			m_userInfo.SwitchDisplay(_mode);
		}

		public void SetEnableTouchAllButton(bool _isEnable)
		{
			// Forwards the touch setting to every button in m_btnList, with no filtering.
			for (int i = 0; i < m_btnList.Count; ++i)
			{
				m_btnList[i].SetEnableTouch(_isEnable);
			}
		}

		#region スライドメニュー
		/// <summary>
		/// 金券ショップ遷移ボタン押した時
		/// </summary>
		public void OnClick_MC()
		{
			// If the gold-ticket shop is already current, the press only closes the slide menu
			// when it is open.
			if (TransitionRoot.crnt.transitionName != UIAssetManager.Type.ShopMC)
			{
				this.TransitionMenu(UIAssetManager.Type.ShopMC);
			}

			else
			{
				if (m_slideMgr.isOpenMenu)
				{
					m_slideMgr.OnDecide_Close();
				}
			}
		}

		/// <summary>
		/// ホームボタン押下時
		/// </summary>
		public void OnClick_Home()
		{
			if (TransitionRoot.crnt.transitionName != UIAssetManager.Type.Home)
			{
				// Clears the stored return-to-shooter menu before leaving for Home, and does so
				// only when the database and school data exist.
				if (null != Database.Instance && null != Database.Instance.school)
				{
					Database.Instance.school.ClearReturnMenuFromShooter();
				}

				this.TransitionMenu(UIAssetManager.Type.Home);
			}

			else
			{
				// Already on Home: the press just closes the slide menu.
				m_slideMgr.OnDecide_Close();
			}
		}

		/// <summary>
		/// ホームのみのボタン
		/// </summary>
		public void OnClick_HomeOnlyButton(int number)
		{
			// Nothing happens when no transition is current.
			if (TransitionRoot.crnt != null)
			{
				switch ((eHomeOnlyButton)number)
				{
					case eHomeOnlyButton.START:
						// During a tutorial the start button goes to Formation instead of quest
						// selection.
						if (TutorialManager.IsValid)
						{
							this.TransitionMenu(UIAssetManager.Type.Formation);
						}
						else
						{
							this.TransitionMenu(UIAssetManager.Type.QuestSelect);
						}
						break;
					case eHomeOnlyButton.LIST: { TransitionMenu(UIAssetManager.Type.MemberConfirm); } break;
					// Mission is the only home button that opens as a child menu over the current
					// one.
					case eHomeOnlyButton.MISSION: { TransitionChildMenu(UIAssetManager.Type.Mission); } break;
					case eHomeOnlyButton.ANNOUNCE00:
						break;
					case eHomeOnlyButton.ANNOUNCE01:
						break;
					case eHomeOnlyButton.Shop:	{ TransitionMenu(UIAssetManager.Type.Shop); } break;
					case eHomeOnlyButton.ShopMC:	{ TransitionMenu(UIAssetManager.Type.ShopMC); } break;
					case eHomeOnlyButton.PvP:
						{
						// Shows tips and enters the PvP root with the event ID only when the PvP
						// button holds event info.
						if (null != m_pvpButton && null != m_pvpButton.eventInfo)
						{
							Singleton<IndicatorController>.Instance.ShowTips(-1);
							TransitionMenu(UIAssetManager.Type.PvpRootMenu, new object[] { m_pvpButton.eventInfo.eventID });
						}
						} break;
				}
			}
		}

		/// <summary>
		/// お知らせ、プレゼント、フレンド、チャットボタン
		/// </summary>
		public void OnClick_NoticeButton(int number)
		{
			if (TransitionRoot.crnt != null)
			{
				// Friend is handled apart from the table because the same screen has several
				// modes. If Friend is already open, the slide menu closes and, when the current
				// tab is not the friend list, the callback switches to it on close.
				if (number == (int)eNoticeButton.FRIEND)
				{
					// 全く同じボタンは開かない
					if (TransitionRoot.crnt.transitionName != UIAssetManager.Type.Friend)
					{
						TransitionMenu(UIAssetManager.Type.Friend, new object[] { FrndView.Mode.FriendList });
					}
					else
					{
						// モードが違う場合はボタン状態をＯＦＦにして閉じる
						Friend friend = TransitionRoot.crnt as Friend;
						System.Action callbackOnClose = null;
						if (friend != null && friend.currentMode != FrndView.Mode.FriendList)
						{
							callbackOnClose = () => friend.OnClick_Tab(FrndView.Mode.FriendList);
						}
						m_slideMgr.CloseMenu(callbackOnClose);
					}
				}

				else if (mNoticeAssetTbl[number] != TransitionRoot.crnt.transitionName)
				{
					// 開く処理
					switch ((eNoticeButton)number)
					{
						case eNoticeButton.NOTICE:
							// Marks the info as read, flags DyScene to send a confirm request, and
							// refreshes badges so the notice mark goes off before the web view
							// opens.
							if (Database.Instance.user.unidentifiedInfo)
							{
								DyScene.Instance.DoRequestConfirmInfo = true;
								Database.Instance.user.unidentifiedInfo = false;
								this.UpdateBadges();
							}
							DyUtility.ExecuteWebView(DyUtility.GetInfomationURL(), DyScene.Instance.TalkManager.NoticeCallback);
							break;
						case eNoticeButton.PRESENT: {
							TransitionMenu(UIAssetManager.Type.PresentBox);	// プレゼントボックス
							} break;
						case eNoticeButton.CHAT:
							LobiCommunityBridge lobiCrossPromotion = new LobiCommunityBridge();
							lobiCrossPromotion.officialCommunityHandler();
							break;
					}

				}

				else
				{
					// 全く同じボタンを押したら無視して閉じる
					m_slideMgr.OnDecide_Close();
				}
			}
		}

		/// <summary>
		/// 各機能ボタン押したとき
		/// </summary>
		public void OnClick_SystematicButton(int number)
		{
			if (TransitionRoot.crnt != null)
			{
				// 全く同じボタンは開かない
				if (mSystematicAssetTbl[number] != TransitionRoot.crnt.transitionName)
				{
					switch ((eSystematicButton)number)
					{
						case eSystematicButton.HELP:
							GameManager.OpenURL(DyUtility.GetHelpURL());
							break;
						case eSystematicButton.SUPPORT:
							GameManager.OpenURL(DyUtility.GetSupportURL());
							break;
						case eSystematicButton.TITLE:		{ TransitionMenu(UIAssetManager.Type.Title); } break;	// タイトルへの遷移
						case eSystematicButton.REGIST:		{ TransitionMenu(UIAssetManager.Type.Entry); } break;
						case eSystematicButton.AGREEMENT:	{ TransitionMenu(UIAssetManager.Type.TermsList); } break;
						// Official and Twitter send an analytics log first and open their URL only
						// after the request coroutine completes.
						case eSystematicButton.OFFICIAL:	{ StartCoroutine(Co_OnClickAnalyticsUrl("official-site", Net.NetController.officialURL)); } break;
						case eSystematicButton.TWITTER:		{ StartCoroutine(Co_OnClickAnalyticsUrl("twitter", Net.NetController.twitterURL)); } break;
					}
				}

				// 全く同じボタンを押したら無視して閉じる
				else
				{
					m_slideMgr.OnDecide_Close();
				}
			}
		}

		/// <summary>
		/// 機能ボタンから１クリック分のアナリティクスログ送信してから開く
		/// </summary>
		IEnumerator Co_OnClickAnalyticsUrl(string command, string site)
		{
			Net.NetAnalyticsLog net = new Net.NetAnalyticsLog(command);
			// Waits for the request coroutine to finish before opening the site, so the log is
			// sent first.
			yield return StartCoroutine(SingletonBehaviour<Net.NetController>.Instance.CoroutineRequest(net));
			GameManager.OpenURL(site);
		}

		/// <summary>
		/// プレイ系ボタン押したと時
		/// </summary>
		public void OnClick_PlayableButton(int number)
		{
			if (TransitionRoot.crnt != null)
			{
				// Comment opens the Friend screen in cheer-comment mode, with the same
				// mode-switch-on-close rule as the Friend notice button.
				if (number == (int)ePlayableButton.COMMENT)
				{
					// 全く同じボタンは開かない
					if (TransitionRoot.crnt.transitionName != UIAssetManager.Type.Friend)
					{
						TransitionMenu(UIAssetManager.Type.Friend, new object[] { FrndView.Mode.CheerCommnet });
					}
					else
					{
						// モードが違う場合はボタン状態をＯＦＦにして閉じる
						Friend friend = TransitionRoot.crnt as Friend;
						System.Action callbackOnClose = null;
						if (friend != null && friend.currentMode != FrndView.Mode.CheerCommnet)
						{
							callbackOnClose = () => friend.OnClick_Tab(FrndView.Mode.CheerCommnet);
						}
						m_slideMgr.CloseMenu(callbackOnClose);
					}
				}
				else if (number == (int)ePlayableButton.GALLERY)
				{
					// Gallery opens an external URL directly and never consults the table, whose
					// entry for it is UNDEFINED.
					GameManager.OpenURL(Net.NetController.galleryURL);
				}

				else if (mPlayableAssetTbl[number] != TransitionRoot.crnt.transitionName)
				{
					switch ((ePlayableButton)number)
					{
						case ePlayableButton.GACHA:			Singleton<IndicatorController>.Instance.ShowTips( -1 ); TransitionMenu(UIAssetManager.Type.GachaTop); break;		// ガチャトップ選択画面
						case ePlayableButton.STUDENT:		Singleton<IndicatorController>.Instance.ShowTips( -1 ); TransitionMenu(UIAssetManager.Type.Student); break;					// 生徒選択画面
						case ePlayableButton.FORMATION:		TransitionMenu(UIAssetManager.Type.StrategySelect); break;		// 作戦選択画面
						case ePlayableButton.TRAINING:		Singleton<IndicatorController>.Instance.ShowTips( -1 ); TransitionMenu(UIAssetManager.Type.TrainingRoot); break;				// 特訓系
						case ePlayableButton.ITEM:			TransitionMenu(UIAssetManager.Type.ItemList); break;			// アイテム一覧
						case ePlayableButton.SHOP:			TransitionMenu(UIAssetManager.Type.Shop); break;				// ショップ
						case ePlayableButton.MC:			TransitionMenu(UIAssetManager.Type.ShopMC); break;				// ショップMC
						case ePlayableButton.PROFILE:		TransitionMenu(UIAssetManager.Type.UserProfile); break;			// プロフィール
						case ePlayableButton.SETTING:		TransitionMenu(UIAssetManager.Type.Config); break;				// 設定
						case ePlayableButton.PLAYBACK:		TransitionMenu(UIAssetManager.Type.Playback); break;			// プレイバック
					}
				}

				else
				{
					// 全く同じボタンを押したら無視して閉じる
					m_slideMgr.OnDecide_Close();
				}
			}
		}
		#endregion	// スライドメニュー

		/// <summary>
		/// 遷移要求（親メニュー）
		/// </summary>
		public void TransitionMenu(UIAssetManager.Type menu, object[] args = null)
		{
			// Transitions run as coroutines, so callers return before the menu actually changes.
			StartCoroutine(Co_TransitionMenu(false, menu, args));
		}

		/// <summary>
		/// 遷移要求（子メニュー）
		/// </summary>
		public void TransitionChildMenu(UIAssetManager.Type menu, object[] args = null)
		{
			StartCoroutine(Co_TransitionMenu(true, menu, args));
		}

		/// <summary>
		/// 遷移要求
		/// </summary>
		IEnumerator Co_TransitionMenu(bool isChild, UIAssetManager.Type menu, object[] args = null)
		{
			// Touch application with key 1 is switched off at the start of every transition.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			UIAssetManager.Type toMenu = menu;

			// NOTE: メニュー終了時のみ 前のシーン(<Menu).SetActive(true)を行っている（前のシーンが無ければ何も起こらず非表示状態で放置される）
			// メニュー終了時に、まだそのメニューが非表示状態なので見えるように呼んでおく…
			// とりあえずHomeで専用メニュー系を使っていないので最上位のHome専用処理にしておく
			if(toMenu == UIAssetManager.Type.PREV)
			{
				// A PREV request is resolved to the actual previous menu type, so the checks below
				// can tell whether it leads to Home.
				toMenu = TransitionRoot.GetPrevTransition();
			}

			if (transitionName == (UIAssetManager.Type)0/*Meneuシーンからのみ*/)
			{
				// Talk is paused and any group change is waited out before leaving. A parent
				// transition cancels the group change; a child one only waits for it, with the
				// indicator shown.
				DyScene.Instance.TalkManager.IsPause = true;

				// グループ切り替え中なら止める
				if (DyScene.Instance.IsChangeGroup)
				{
					if(!isChild)
					{
						DyScene.Instance.CancelChangeGroup();
					}

					Singleton<IndicatorController>.Instance.Show();
				}

				while (DyScene.Instance.IsChangeGroup)
				{
					yield return null;
				}
				Singleton<IndicatorController>.Instance.Hide();

				if (!isChild)
				{
					// ホームに戻る時プッシュ位置をセット
					// 演出割り込み中ならセットされる
					DyScene.Instance.TalkManager.ClearTalk();

					// ホームから出る時は演出終了を待つまでスライドメニューを閉じない
					// スライドメニュー終了
					m_slideMgr.Leave(null);

					// ホームなら演出終了を待つ
					if (TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home)
					{
						// 開いている演出が終了してからボタンを起動する
						while (m_slideMgr.isShow)
						{
							yield return null;
						}
					}
				}
			}

			if(callbackOnClickTransition != null)
			{
				yield return StartCoroutine(callbackOnClickTransition());
			}

			callbackOnClickTransition = null;

			// A PREV request that resolves to Home falls through to the normal branch below. For
			// example, PREV resolving to Home with isChild false goes to MenuTransition(Home) or
			// the progress-time variant.
			if (toMenu != UIAssetManager.Type.Home && menu == UIAssetManager.Type.PREV)
			{
				DyScene.Instance.PrevTransition();
			}
			// 通常遷移
			else if (!isChild)
			{
				// 進行系イベント遷移判定
				bool goProgressHome = false;
				if (toMenu == UIAssetManager.Type.Home)
				{
					SchoolDatabase sdb = Database.Instance.school;
					// Checks only the first special event whose ID equals eventGenerate; attribute
					// 1 routes Home through the progress-time transition with null arguments, and
					// args are dropped.
					for (int i = 0; i < sdb.specialEventData.Length; i++)
					{
						SchoolEventData sed = sdb.specialEventData[i];
						if (sed.ID != sdb.eventGenerate)
						{
							continue;
						}
						goProgressHome = (sed.attribute == 1);
						break;
					}
				}
				if (goProgressHome)
				{
					DyScene.Instance.MenuTransitionFromProgressTime(UIAssetManager.Type.Home, true, null);
				}
				else
				{
					DyScene.Instance.MenuTransition(toMenu, true, args);
				}
			}

			// 子遷移
			else
			{
				// Child transitions open the menu over the current one and do not run the
				// slide-out or progress checks.
				DyScene.Instance.ChildMenuOverTransition(toMenu, args, true);
			}
		}

		public void SetEnableViewButton(bool on)
		{
			// No null check here, unlike ExecuteStart, so m_viewButtonMgr must be assigned.
			m_viewButtonMgr.SetEnableButton(on);
		}

		public void SetChaseSetting(int chara)
		{
			m_viewChaseMgr.Setting(chara);
		}

		/// <summary>
		/// Anchor for the single mission attention marker that UpdateAttention toggles by
		/// missionNoticeType 1.
		/// </summary>
		[SerializeField] private RectTransform m_attachAttention;
		[SerializeField] private CmnAttentionItem m_attachAttentionItem;

		[SerializeField] private List<AnimButtonBaseEx> m_btnList;
		[SerializeField] private List<CommonMenuNew> m_newList = new List<CommonMenuNew>(4);
		[SerializeField] private UGUIFaderRawImageEx m_fader;
		[SerializeField] private LoadImageIcon m_faderImage;
		[SerializeField] private CommonMenuViewButtonManager m_viewButtonMgr;
		[SerializeField] private CommonMenuViewChaseManager m_viewChaseMgr;
		
		/// <summary>
		/// Candidate loading animations; CoroutineDisplayLoading picks the first whose type matches
		/// the chosen loading type.
		/// </summary>
		[SerializeField] private CommonMenuLoading[] m_loading;
		[SerializeField] private CommonMenuEventChangeButton m_eventChangeButton;
		[SerializeField] private CommonMenuSaleButton m_saleButton;
		[SerializeField] private CommonMenuPvpButton m_pvpButton;
		[SerializeField] private CommonMenuGroupButtonManager m_groupButtonMgr;
		[SerializeField] private CommonMenuBannerManager m_bannerMgr;

		private List<CmnNewsNumItem> m_newsNumItemList;
		private List<CmnAttentionItem> m_newsItemList;
		private List<CmnAttentionItem> m_menuAttentionItemList;

		/// <summary>
		/// Handle of the running CoroutineDisplayLoading, or null; IsFading and EndLoading rely on
		/// it.
		/// </summary>
		private IEnumerator		m_coroutineLoading;
		private ViewBase		m_viewMissionNewMark;
		private AbsoluteLayout	m_viewShootEventMark;
		private AbsoluteLayout	m_viewMenuAnnounce;
		private CommonMenuFadeTextureSetting	m_fadeSetting;
		/// <summary>
		/// Hash returned by GameAssetManager.Load, kept so PreDelete can unload the same asset.
		/// </summary>
		private int				m_fadeSettingHash;
		private CommonMenuLoading m_currentLoading;
		
		/// <summary>
		/// Start is transparent and end is opaque. RGB is set to white or black per fade in
		/// CoroutineDisplayLoading; EndLoading fades from end back to start.
		/// </summary>
		private Color			m_fadeStartColor = new Color( 0, 0, 0, 0 );
		private Color			m_fadeEndColor = new Color( 0, 0, 0, 1 );
		/// <summary>
		/// True from the start of a display fade until its assets are ready; ExecuteEntryTransition
		/// waits on it.
		/// </summary>
		private bool			m_isLoadingFade = false;

		#region Loading表示
		public void StartLoading( float fadeTime )
		{
			if( m_coroutineLoading != null )
			{
				// Stops any display already running so only one handle is tracked.
				StopCoroutine( m_coroutineLoading );
			}
			m_coroutineLoading = CoroutineDisplayLoading( fadeTime );
			StartCoroutine( m_coroutineLoading );
		}
		
		IEnumerator CoroutineDisplayLoading( float fadeTime )
		{
			Singleton<IndicatorController>.Instance.Show();

			// Raised before asset loading so an entry transition does not rebuild during the load.
			m_isLoadingFade = true;
			//	アセットが読み込まれていなかったら読み込みます
			if( m_fadeSetting == null )
			{
				// Waits for other loads to finish because loadedCallback is a single slot on the
				// asset manager and the busy check uses the same isLoading flag.
				while( GameAssetManager.Instance.isLoading )
				{
					yield return null;
				}

				// LoadedSetting stores the first loaded object as the fade setting; the setting is
				// loaded once and reused by later fades.
				GameAssetManager.Instance.loadedCallback = LoadedSetting;
				m_fadeSettingHash = GameAssetManager.Instance.Load( GameAssetManager.FileType.MenuSetting, 7 );
				
				while( GameAssetManager.Instance.isLoading )
				{
					yield return null;
				}
			}

			int mainID;
			int subID;
			m_fadeSetting.GetTextureID( out mainID, out subID );
			CommonMenuLoading.Type loading;
			//	オブジェクトのロードが終わったらフェードを始める
			if( mainID >= 0 )
			{
				loading = CommonMenuLoading.Type.Loading;
				m_faderImage.SetImage( m_fadeSetting.textureType, mainID, subID );
				
				while( m_faderImage.isLoading )
				{
					yield return null;
				}

				m_fadeStartColor.r = m_fadeStartColor.g = m_fadeStartColor.b = m_fadeEndColor.r = m_fadeEndColor.g = m_fadeEndColor.b = 1;
			}
			else
			{
				loading = CommonMenuLoading.Type.TsumTsum;
				m_fadeStartColor.r = m_fadeStartColor.g = m_fadeStartColor.b = m_fadeEndColor.r = m_fadeEndColor.g = m_fadeEndColor.b = 0;
			}
			m_fadeStartColor.a = 0;
			m_fadeEndColor.a = 1;

			// Keeps the first matching loading animation; if none matches, m_currentLoading keeps
			// its previous value.
			for( int i = 0; i < m_loading.Length; ++i )
			{
				if( m_loading[ i ].GetLoadingType() == loading )
				{
					m_currentLoading = m_loading[ i ];
					break;
				}
			}

			// Cleared before the fade begins, so entry transitions can proceed while the fade
			// plays.
			m_isLoadingFade = false;

			Singleton<IndicatorController>.Instance.Hide();

			m_fader.Fade( fadeTime, m_fadeStartColor, m_fadeEndColor );

			while( m_fader.isFading )
			{
				yield return null;
			}

			// The loading animation starts only after the fade has fully reached the end color.
			m_currentLoading.StartAnimation();

			m_coroutineLoading = null;
		}

		public void EndLoading( float fadeTime )
		{
			//	フェード中だったらとめる
			if( m_coroutineLoading != null )
			{
				StopCoroutine( m_coroutineLoading );
				m_coroutineLoading = null;
			}
			//	前のアニメーションを止める
			m_currentLoading.StopAnimation();
			//	完了フェードスタート
			m_fader.Fade( fadeTime, m_fadeEndColor, m_fadeStartColor );

			// The event change button is refreshed on every end of loading.
			m_eventChangeButton.UpdateButton();
		}

		public bool IsFading
		{
			get
			{
				// Counts as fading while either the fader runs or a display coroutine is still
				// pending.
				return m_fader.isFading || m_coroutineLoading != null;
			}
		}

		IEnumerator LoadedSetting( UnityEngine.Object[] objList )
		{
			// Assumes the setting asset is the first object in the loaded list; any other type
			// leaves m_fadeSetting null.
			m_fadeSetting = objList[ 0 ] as CommonMenuFadeTextureSetting;
			
			yield return null;
		}

		/// <summary>
		/// Removes the fade image and unloads the fade setting by its stored hash before the base
		/// cleanup runs.
		/// </summary>
		public override void PreDelete()
		{
			if( m_faderImage != null )
			{
				m_faderImage.RemoveImage();
			}
			if( m_fadeSetting != null )
			{
				GameAssetManager.Instance.Unload( m_fadeSettingHash, true );
				m_fadeSetting = null;
			}
			base.PreDelete();
		}
		#endregion
	}

#pragma warning restore 169
}
