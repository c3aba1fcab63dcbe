/*
 * Drives a PvP event detail screen. On start it takes the event ID from the transition arguments.
 * On entry it loads a background, waits for the event's setting asset, fades in and opens the Top
 * menu. Sub-menus are swapped one at a time by Co_NextMenu, which tears down the shown menu,
 * pushes or pops a history stack and loads the next prefab, so the stack top names the menu on
 * screen. Top fetches ranking data over the network and caches it for the ranking menus, and each
 * loaded menu's buttons call back here to navigate, open web views or leave.
 */
using LandeLor.Game.Common;
namespace LandeLor.Game.Dy.Pvp
{
	public class PvpDetail : MenuBase {
		private PvpDetailBG m_bg;
		/// <summary>
		/// Stays -1 until the first start, so the change check in ExecuteStart only runs once a
		/// positive ID has been stored.
		/// </summary>
		private int m_eventID = -1;
		private string m_endDateString = string.Empty;
		/// <summary>
		/// The top entry picks the asset type used to free the current menu, so it must keep naming
		/// that menu until Co_FreeMenu has run.
		/// </summary>
		private System.Collections.Generic.Stack<EvntBgConst.DetailMenu> m_menuHistory = new System.Collections.Generic.Stack<EvntBgConst.DetailMenu>();
		/// <summary>
		/// Set only after a successful Top request. While it is null, the ranking menus get no data
		/// and OnClick_GoEvent returns at once.
		/// </summary>
		private LandeLor.Net.NetPvpGetRanking m_latestNetRanking;
		private PvpDetailMenuBase m_currentMenu;
		/// <summary>
		/// True only when the screen is restarted with a different event ID than a positive one
		/// already stored.
		/// </summary>
		private bool m_b_detect_change_event_id;

		//設定データ
		private PvpDetailSetting m_event_detail_setting;
		public PvpDetailSetting DetailSetting
		{
			get{ return m_event_detail_setting; }
		}

		/// <summary>
		/// Points at the most recently started instance, assigned at the top of ExecuteStart.
		/// </summary>
		public static PvpDetail DetailRoot {
			get;
			private set;
		}

		protected override System.Collections.IEnumerator ExecuteStart() {
			yield return StartCoroutine(base.ExecuteStart());
			PvpDetail.DetailRoot = this;
			// Cleared on each start, so after re-entry a Back press from Top leaves the scene
			// rather than popping stale entries.
			this.m_menuHistory.Clear();
			if(this.TransitionArgs != null) {
				// Arguments are positional. Slot 0 is unboxed as int, and this throws if the boxed
				// value is not an int.
				int argIndex = 0;
				if(argIndex < this.TransitionArgs.Length) {
					int curEventID = (int)this.TransitionArgs[argIndex];
					this.m_b_detect_change_event_id = false;
					// Example: a stored 12 and a new 15 set the flag. A stored -1 leaves it false,
					// and the new ID is stored either way.
					if(0 < this.m_eventID) {
						if(this.m_eventID != curEventID) {
							this.m_b_detect_change_event_id = true;
						}
					}
					this.m_eventID = curEventID;
				} ++argIndex;
				if(argIndex < this.TransitionArgs.Length) {
				} ++argIndex;
				if(argIndex < this.TransitionArgs.Length) {
				}
			}
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition() {
			yield return StartCoroutine(this.Co_SetupBg());

			LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets openEventSettingAssets = null;
			LanbeTix.SingletonBehaviour<Common.OpenEventSettingAssetManager>.Instance.LoadStart(
				this.m_eventID, (Common.OpenEventSettingAssetManager.openEventSettingAssets sets) => {
					openEventSettingAssets = sets;
				}
			);
			// Polls once per frame until the load callback hands over the asset set.
			while(null == openEventSettingAssets)
			{
				yield return null;
			}

			//取得
			m_event_detail_setting = openEventSettingAssets.GetAssetObject("PvpDetailSetting") as PvpDetailSetting;

			GameManager.FadeIn(0.4f);
			this.m_bg.AppearMain();
			while(this.m_bg.isPlayTransition) {
				yield return null;
			}
			// Started without yielding, so the entry transition ends while the Top menu is still
			// loading.
			StartCoroutine(this.Execute());
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition() {
			this.m_bg.LeaveMain();
			if(this.m_currentMenu != null) {
				this.m_currentMenu.LeaveMain();
				while(this.m_currentMenu.isPlayTransition) {
					yield return null;
				}
				// Frees with the history top, which still names the menu being shown.
				yield return StartCoroutine(this.Co_FreeMenu(this.m_menuHistory.Peek(), this.m_currentMenu));
				this.m_currentMenu = null;
			}
			while(this.m_bg.isPlayTransition) {
				yield return null;
			}

			//設定データ
			m_event_detail_setting = null;

			yield return StartCoroutine(this.Co_RemoveBg());
		}

		private System.Collections.IEnumerator Execute() {
			// Waits one frame before opening Top.
			yield return null;
			StartCoroutine(this.Co_NextMenu(EvntBgConst.DetailMenu.Top));
		}

		/// <summary>
		/// Loads the prefab for the menu type, waits for Setup, readiness and Restart to finish,
		/// parents it under this object and wires every button callback. It then hands the menu to
		/// the callback.
		/// </summary>
		private System.Collections.IEnumerator Co_GetMenu(EvntBgConst.DetailMenu _menu, System.Action<PvpDetailMenuBase> _callback) {
			Common.UIAssetManager.Type uiType = this.getDetailMenuUIAssetType(_menu);
			PvpDetailMenuBase menu = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(uiType, (loadObj) => {
				menu = (loadObj.GetComponent<PvpDetailMenuBase>());
			});
			while(menu == null) {
				yield return null;
			}
			menu.Setup(null);
			while(!menu.isReady) {
				yield return null;
			}
			menu.Restart();
			while(menu.doRefreshing) {
				yield return null;
			}
			// Passing false keeps the prefab's local layout instead of preserving its world
			// position.
			menu.transform.SetParent(this.transform, false);
			menu.onClickBack = this.OnClick_Back;
			menu.onClickGoEvent = this.OnClick_GoEvent;

			menu.onClickRanking = this.OnClick_Ranking;
			menu.onClickFriendRanking = this.OnClick_FriendRanking;
			menu.onClickHistory = this.OnClick_History;
			menu.onClickWebManual = this.OnClick_WebManual;
			menu.onClickWebRewardPoint = this.OnClick_WebRewardPoint;
			menu.onClickWebRewardRank = this.OnClick_WebRewardRank;
			menu.onClickGoShopPt = this.OnClick_GoShopPt;
			menu.onClickWebExchange = this.OnClick_WebExchange;
			if(_callback != null) {
				_callback(menu);
			}
		}

		private System.Collections.IEnumerator Co_FreeMenu(EvntBgConst.DetailMenu _menuType, PvpDetailMenuBase _menu) {
			_menu.Clear();
			while(_menu.doRefreshing) {
				yield return null;
			}
			Common.UIAssetManager.Type uiType = this.getDetailMenuUIAssetType(_menuType);
			GameManager.Instance.uiAssetManager.FreePrefab(uiType, _menu.gameObject);			
		}

		private System.Collections.IEnumerator Co_NextMenu(EvntBgConst.DetailMenu _menu) {
			// Touch stays disabled for the whole swap and is turned back on at the end, so no
			// second click can start an overlapping swap.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.EnableType.Detail, false);
			if(this.m_currentMenu != null) {
				this.m_currentMenu.LeaveMain();
				while(this.m_currentMenu.isPlayTransition) {
					yield return null;
				}
				yield return StartCoroutine(this.Co_FreeMenu(this.m_menuHistory.Peek(), this.m_currentMenu));
				this.m_currentMenu = null;
			}
			// Prev pops the shown entry, so the new top is the earlier menu. Any other value
			// pushes itself.
			if(_menu == EvntBgConst.DetailMenu.Prev) {
				this.m_menuHistory.Pop();
			} else {
				this.m_menuHistory.Push(_menu);
			}

			yield return StartCoroutine(this.Co_GetMenu(this.m_menuHistory.Peek(), (loadMenu) => {
				this.m_currentMenu = loadMenu;
			}));
			// Shows the cached end date first, so a menu shows the last known date even if no
			// request follows or the request fails.
			this.m_currentMenu.SetDates(this.m_endDateString);

			switch(this.m_menuHistory.Peek()) {
			case EvntBgConst.DetailMenu.Top:
				// Each time Top is shown, a fresh request is made with the event setting. On
				// failure, the old cache and date are kept.
				LandeLor.Net.NetPvpGetRanking netRank = new LandeLor.Net.NetPvpGetRanking();
				netRank.pvpSetting = m_event_detail_setting;
				netRank.reqEventID = this.m_eventID;
				yield return StartCoroutine(this.Co_RequestNet(netRank));
				if(this.isLatestRequestNetSuccess) {
					this.m_latestNetRanking = netRank;
					this.m_currentMenu.SetNetRankingData(this.m_latestNetRanking);
					this.m_currentMenu.SetUserList(this.m_latestNetRanking.retRankList);
					this.m_endDateString = string.Copy(this.m_latestNetRanking.retEndData);
					this.m_currentMenu.SetDates(this.m_endDateString);
				}
				break;
			case EvntBgConst.DetailMenu.Ranking:
				// Both ranking menus reuse the cached response. Ranking shows the full rank list
				// and FriendRanking shows the friend list.
				if(this.m_latestNetRanking != null) {
					this.m_currentMenu.SetNetRankingData(this.m_latestNetRanking);
					this.m_currentMenu.SetUserList(this.m_latestNetRanking.retRankList);
				}
				break;
			case EvntBgConst.DetailMenu.FriendRanking:
				if(this.m_latestNetRanking != null) {
					this.m_currentMenu.SetNetRankingData(this.m_latestNetRanking);
					this.m_currentMenu.SetUserList(this.m_latestNetRanking.retFriendList);
				}
				break;
			case EvntBgConst.DetailMenu.History:
				break;
			}
			// The content is rebuilt and refreshed before the appear animation starts.
			this.m_currentMenu.Rebuild();
			while(this.m_currentMenu.isRefreshing_) {
				yield return null;
			}

			this.m_currentMenu.AppearMain();
			while(this.m_currentMenu.isPlayTransition) {
				yield return null;
			}
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.EnableType.Detail, true);
		}

		private System.Collections.IEnumerator Co_SetupBg() {
			// Any earlier background is freed first, so repeated entry never leaves two loaded.
			yield return StartCoroutine(this.Co_RemoveBg());
			GameManager.Instance.uiAssetManager.LoadPrefab(LandeLor.Game.Common.UIAssetManager.Type.PvpDetailBG, (loadObj) => {
				this.m_bg = loadObj.GetComponent<PvpDetailBG>();
			});
			while(this.m_bg == null) {
				yield return null;
			}
			this.m_bg.Setup(null);
			while(!this.m_bg.isReady) {
				yield return null;
			}
			this.m_bg.Restart();
			while(this.m_bg.doRefreshing) {
				yield return null;
			}
			// Moved to the back canvas only after it is ready, then given the image for the
			// current event ID.
			TransitionManager.SetCanvasBack(this.m_bg.gameObject);
			m_bg.SetupImage(m_eventID);
		}

		private System.Collections.IEnumerator Co_RemoveBg() {
			if(this.m_bg != null) {
				this.m_bg.Clear();
				while(this.m_bg.doRefreshing) {
					yield return null;
				}
				GameManager.Instance.uiAssetManager.FreePrefab(Common.UIAssetManager.Type.PvpDetailBG, this.m_bg.gameObject);
				this.m_bg = null;
			}
		}

		public PvpDetailSetting.TransitionInfo getTransition()
		{
			// Null while the setting asset is not loaded.
			return null != m_event_detail_setting ? m_event_detail_setting.Transition : null;
		}

		public void OnClick_Back() {
			// Example: history [Top, Ranking] has a count of 2, so Back returns to Top. History
			// [Top] leaves the scene.
			if(1 < this.m_menuHistory.Count) {
				StartCoroutine(this.Co_NextMenu(EvntBgConst.DetailMenu.Prev));
			} else {
				DyScene.Instance.PrevTransition(true, null);
			}
		}

		public void OnClick_GoEvent() {
			if(this.m_latestNetRanking == null) {
				return;
			}
			// A flag of 1 lets the player proceed. The event ID is written into the sortie and
			// join data before the transition.
			int endFlag = this.m_latestNetRanking.retEndFlag;
			if(endFlag == 1) {
				LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour<Common.Database>.Instance.school;
				school.sortieData.playAreaID.eventID = this.m_eventID;
				school.joinOpenEventData.EventID = this.m_eventID;
				Common.UIAssetManager.Type nextScene = Common.UIAssetManager.Type.UNDEFINED;
				//Transition参照
				if ( null != m_event_detail_setting )
				{
					// The configured next transition wins. Without settings, it falls back to
					// PvpRootMenu, and the event ID is passed on either way.
					nextScene = m_event_detail_setting.Transition.NextTransition;
				}
				else
				{
					nextScene = Common.UIAssetManager.Type.PvpRootMenu;
				}
				DyScene.Instance.MenuTransition(nextScene, /*unionValid*/true, new object[]{ this.m_eventID });
			} else {
				// Touch is disabled while the popup is open. Flag 0 picks the first message and
				// any other value except 1 picks the second.
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.EnableType.Detail, false);
				Common.PopupWindow popup = GameManager.Instance.systemPopup;
				string popMsg = string.Empty;
				if(endFlag == 0) {
					popMsg = "このイベントは開催されていません";
				} else {
					popMsg = "このイベントは終了しました。";
				}
				popup.SetupWindowStyle(Common.PopupWindow.WindowType.Body, Common.PopupWindow.ButtonType.Single);
				popup.SetupButtonText(Common.PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, popMsg);
				// On close, the click handler is cleared and touch is enabled again.
				popup.onClosed = () => {
					popup.onClick = null;
					LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.EnableType.Detail, true);
				};
				popup.Open();
			}
		}

		public void OnClick_Ranking() {
			StartCoroutine(this.Co_NextMenu(EvntBgConst.DetailMenu.Ranking));
		}

		public void OnClick_FriendRanking() {
			StartCoroutine(this.Co_NextMenu(EvntBgConst.DetailMenu.FriendRanking));
		}

		public void OnClick_History() {
			StartCoroutine(this.Co_NextMenu(EvntBgConst.DetailMenu.History));
		}

		public void OnClick_GoShopPt() {
			DyScene.Instance.MenuTransition(Common.UIAssetManager.Type.ShopPtRoot, /*unionValid*/true, null);
		}

		public void OnClick_WebManual() {
			string url = DyUtility.GetBigEventManualURL(this.m_eventID);
			// An empty URL means there is no page for this event, so no web view opens.
			if(string.Empty != url) {
				DyUtility.ExecuteWebView(url, null);
			}
		}

		public void OnClick_WebRewardPoint() {
			string url = DyUtility.GetBigEventRewardPointURL(this.m_eventID);
			if(string.Empty != url) {
				DyUtility.ExecuteWebView(url, null);
			}
		}

		public void OnClick_WebRewardRank() {
			string url = DyUtility.GetBigEventRewardRankURL(this.m_eventID);
			if(string.Empty != url) {
				DyUtility.ExecuteWebView(url, null);
			}
		}

		public void OnClick_WebExchange() {
			string url = DyUtility.GetBigEventExchangeURL(this.m_eventID);
			if(string.Empty != url) {
				DyUtility.ExecuteWebView(url, null);
			}
		}

		public Common.UIAssetManager.Type getDetailMenuUIAssetType(EvntBgConst.DetailMenu _menu) {

			// Without settings, only Top, Ranking and FriendRanking map to assets. Every other
			// menu, History included, gives UNDEFINED.
			if( null == m_event_detail_setting )
			{
				switch( _menu )
				{
				case EvntBgConst.DetailMenu.Top:			return LandeLor.Game.Common.UIAssetManager.Type.PvpDetailTop;
				case EvntBgConst.DetailMenu.Ranking:		return LandeLor.Game.Common.UIAssetManager.Type.PvpRanking;
				case EvntBgConst.DetailMenu.FriendRanking:	return LandeLor.Game.Common.UIAssetManager.Type.PvpFriendRanking;
				}
				return LandeLor.Game.Common.UIAssetManager.Type.UNDEFINED;
			}

			// With settings, the first MenuSettings entry whose type matches wins. No match gives
			// UNDEFINED.
			foreach ( var menu in m_event_detail_setting.MenuSettings )
			{
				if ( menu.MenuType == _menu )
				{
					return menu.MenuAsset;
				}
			}

			return LandeLor.Game.Common.UIAssetManager.Type.UNDEFINED;
		}

		public static void OnCallbackFailedNetBase( LanbeTix.Net.UrlRequest _urlReq ){
			
		}
	}
}
