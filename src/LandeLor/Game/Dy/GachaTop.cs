/*
 * Drives the gacha top menu. On entry it requests the gacha list and the banner list, downloads
 * any missing assets for the listed items, starts a looping camera short event and builds the
 * view. It then opens the Pay tab if any paid gachas exist, and the Premium tab otherwise. Gachas
 * are sorted into per-tab lists in m_gachaDataDic, and tab switches and draw clicks read those
 * lists. A setting asset bundle is loaded in ExecuteStart and released in ExecuteEnd, and the
 * static instance is set between those two steps so the effect methods can read its offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class GachaTop : MenuBase
	{
		/// <summary>
		/// Casts m_menuView to GchTpView on first access and caches it. If the cast yields null, it
		/// is retried on the next access.
		/// </summary>
		private GchTpView myView {
			get {
				if (m_myView == null) {
					m_myView = (m_menuView as GchTpView);
				}
				return m_myView;
			}
		}

		/// <summary>
		/// Runs after base setup, so the view's banner, tab, detail and draw clicks are forwarded
		/// to this menu's handlers.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

			myView.onClickBanner = OnClick_Banner;
			myView.onClickTab = OnClick_Tab;
			myView.onClickDetail = OnClick_Detail;
			myView.onClickFinisherDetail = OnClick_FinisherDetail;
			myView.onClickCrystalSkillDetail = OnClick_CrystalSkillDetail;
			myView.onClickGacha = OnClick_Gacha;
		}

		protected override IEnumerator ExecuteStart()
		{
			// Published before the base start so the static instance is reachable from then on;
			// ExecuteEnd sets it back to null.
			m_instance = this;

			yield return StartCoroutine(base.ExecuteStart());

			//通常読み込みを待ってから設定の読み込みを実行する
			while (GameAssetManager.Instance.isLoading) yield return null;
			// Reset to null so the wait loop below ends only on this load's callback. The callback
			// is assigned before Load so the completion is delivered to it.
			m_loadedAssets = null;
			GameAssetManager.Instance.loadedCallback = Co_AssetloadCallback;
			//設定のアセットバンドル読み込み
			m_loadassetHash = GameAssetManager.Instance.Load(GameAssetManager.FileType.MenuSetting, 3);
			while (m_loadedAssets == null) {
				yield return null;
			}
			
			// Null if the loaded bundle holds no object named "GachaSetting".
			myView.gachaSetting = this.gachaSetting;
		}

		/// <summary>
		/// Builds a name-to-object lookup from the loaded bundle. Dictionary.Add throws on two
		/// objects with the same name. Even an empty _loaded array yields a non-null dictionary,
		/// which ends the wait in ExecuteStart.
		/// </summary>
		private IEnumerator Co_AssetloadCallback(UnityEngine.Object[] _loaded)
		{
			m_loadedAssets = new Dictionary<string, UnityEngine.Object>();
			foreach (var obj in _loaded) {
				m_loadedAssets.Add(obj.name, obj);
			}
			yield break;
		}

		protected override IEnumerator ExecuteEnd()
		{
			yield return StartCoroutine(base.ExecuteEnd());

			// Stops the place loop and finishes the short event before the settings are unloaded.
			yield return StartCoroutine(Co_ClearPlace());

			// A non-null gachaSetting implies m_loadedAssets exists, so the clear and unload
			// happen only after a completed load.
			if (gachaSetting != null) {
				myView.gachaSetting = null;
				m_loadedAssets.Clear();
				GameAssetManager.Instance.Unload(m_loadassetHash, true);
			}

			playerMgr.UnloadAnimator(8);
			m_instance = null;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Client data updates run during the entry sequence and are stopped again at the end,
			// whether or not the requests succeeded.
			NetState.stopUpdateClientData = false;

			Database.Instance.school.gchTempDatabase.Clear();

			m_installList.Clear();

			//ガシャリストの作成
			yield return StartCoroutine(Co_RequestGachaList());
			// Each step runs only if the previous network request succeeded. On failure the rest
			// is skipped and the view is never rebuilt or shown.
			if (isLatestRequestNetSuccess) {
				//お知らせ表示を作る
				yield return StartCoroutine(Co_RequestBannerList());
				if (isLatestRequestNetSuccess) {
					//必要ならダウンロードする
					if (IsNeedInstall()) yield return StartCoroutine(DisplayLoading.Coroutine(m_installList, null));

					yield return StartCoroutine(Co_SetupPlace());

					// Low-memory devices get the Low view mode; all others get High.
					GchTpView.ExecMode execMode = GameManager.isLowMemory ? GchTpView.ExecMode.Low : GchTpView.ExecMode.High;
					
					myView.SetExecMode(execMode);

					myView.Rebuild();
					while (myView.isRefreshing_) yield return null;

					//切り替えられるようにする
					myView.SetEnableTicket(0 < m_gachaDataDic[GchTpView.Mode.Ticket].Count, GchTpView.Mode.Ticket);

					bool isPayGachaEnabled = 0 < m_gachaDataDic[GchTpView.Mode.Pay].Count ? true : false;
					myView.SetEnableTicket(isPayGachaEnabled, GchTpView.Mode.Pay);

					// Starts on Pay when there are paid gachas; with 0 paid gachas it starts on
					// Premium. _doTouch is false, so touch input is not toggled during entry.
					GchTpView.Mode mode = GchTpView.Mode.Pay;
					if (!isPayGachaEnabled) {
						mode = GchTpView.Mode.Premium;
					}

					yield return StartCoroutine(Co_SwitchTab(mode, false));

					DyUtility.PlaySequenceVoice(transitionName);
					//演出開始
					CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
					comMenu.slideMgr.Appear(null);
					// The main and sub appear transitions play in sequence, and each waits for the
					// view's transition to finish.
					myView.AppearMain();
					while (myView.isPlayTransition) {
						yield return null;
					}
					myView.AppearSub();
					while (myView.isPlayTransition) {
						yield return null;
					}
				}
			}

			NetState.stopUpdateClientData = true;
			Singleton<IndicatorController>.Instance.HideTips();
		}

		private IEnumerator Co_SetupPlace()
		{
			// Loads the GachaCamera short event with no arguments and waits for it. It then puts
			// the school at the origin, shows it and starts the looping place coroutine.
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.GachaCamera, new List<int>(), 0, 0);
			while (talkMgr.IsLoadingShortEvent) yield return null;

			DyScene.Instance.SchoolManager.SetPlacePos(Vector3.zero);
			DyScene.Instance.SchoolManager.SetActive(true);

			// Kept so Co_ClearPlace can stop this exact coroutine.
			m_workPlace = Co_UpdatePlace();
			StartCoroutine(m_workPlace);
		}

		private IEnumerator Co_ClearPlace()
		{
			// The loop is stopped first so it cannot start a new short event while the current one
			// is being finished.
			if (m_workPlace != null) {
				StopCoroutine(m_workPlace);
				m_workPlace = null;
			}

			while (playerMgr.IsLoading) yield return null;

			talkMgr.FinishShortEvent();
			while (talkMgr.IsInFinishShortEvent) yield return null;
		}

		private IEnumerator Co_UpdatePlace()
		{
			// Restarts the short event each time it ends, until StopCoroutine is called on it.
			while (true) {
				talkMgr.StartShortEvent();
				while (talkMgr.IsInShortEvent) {
					yield return null;
				}
			}
		}

		private IEnumerator Co_RequestGachaList()
		{
			// The lists are created once and reused; clearing them on each call keeps a re-entry
			// from duplicating gachas.
			if (m_gachaDataDic == null) {
				m_gachaDataDic = new Dictionary<GchTpView.Mode, List<NetGachaData>>();
				m_gachaDataDic.Add(GchTpView.Mode.Premium, new List<NetGachaData>());
				m_gachaDataDic.Add(GchTpView.Mode.Ticket, new List<NetGachaData>());
				m_gachaDataDic.Add(GchTpView.Mode.Pay, new List<NetGachaData>());
			}

			foreach (var list in m_gachaDataDic.Values) {
				list.Clear();
			}

			// During a tutorial, the tutorial request type is used through the same base variable,
			// so the result handling below is shared.
			NetGachaGetGachaList net = default(NetGachaGetGachaList);
			if (!TutorialManager.IsValid) {
				net = new NetGachaGetGachaList();
			}
			else {
				net = new NetGachaGetTutorialGachaList();
			}

			yield return StartCoroutine(Co_RequestNet(net));
			if (isLatestRequestNetSuccess) {
				//インストールリストを作る
				CreateInstallList(net);

				for (int i = 0; i < net.retGachaList.Count; ++i) {
					NetGachaData data = net.retGachaList[i];

					// Order matters here. isPay is checked first, so a paid gacha goes to Pay
					// whatever its cost item is. Cost item 1000001 goes to Premium, and any other
					// cost item goes to Ticket.
					if (data.isPay) {
						m_gachaDataDic[GchTpView.Mode.Pay].Add(data);
					}
					else if(data.costItemID == 1000001){
						m_gachaDataDic[GchTpView.Mode.Premium].Add(data);
					}
					else {
						m_gachaDataDic[GchTpView.Mode.Ticket].Add(data);
					}
				}
			}
		}

		private IEnumerator Co_RequestBannerList()
		{
			m_bannerList.Clear();

			// No banners are requested during a tutorial, so the list stays empty.
			if (!TutorialManager.IsValid) {
				NetEventGetEventList net = new NetEventGetEventList();
				net.reqSceneType = BannerSceneType.Gacha;
				yield return StartCoroutine(Co_RequestNet(net));
				if (isLatestRequestNetSuccess) {
					SchoolDatabase sdb = Database.Instance.school;
					m_bannerList.AddRange(sdb.eventBannerList);
				}
			}
		}

		private IEnumerator Co_SwitchTab(GchTpView.Mode _mode, bool _doTouch)
		{
			// When the switch comes from a click, general touch is disabled until the list refresh
			// finishes.
			if(_doTouch) MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchArea.General ,false);

			myView.SetFocusMode(_mode);
			
			UserData udb = Database.Instance.user;

			// ticketNewsNum is the largest number of draws affordable on any single ticket gacha,
			// using that gacha's cheapest cost entry. For example, 7 owned tickets with costs 1
			// and 10 give a minimum of 1 and 7 draws; with costs 5 and 10 they give 1 draw.
			int ticketNewsNum = 0;
			List<NetGachaData> ticketGachaList = m_gachaDataDic[GchTpView.Mode.Ticket];
			for (int i = 0; i < ticketGachaList.Count; ++i) {
				NetGachaData gachaData = ticketGachaList[i];
				int minCost = 9999;
				for (int k = 0; k < gachaData.costList.Count; ++k) {
					NetGachaCostData costData = gachaData.costList[k];
					if(costData.cost < minCost) {
						minCost = costData.cost;
					}
				}
				// A minimum cost of zero or less is skipped, so there is no division by zero.
				if (0 < minCost) {
					int drawCount = udb.GetOwnDataQuantity(gachaData.costItemID) / minCost;
					if(ticketNewsNum < drawCount) {
						ticketNewsNum = drawCount;
					}
				}
			}

			// Refreshes the view for the focused tab, waits for it, and then sets the ticket badge
			// count.
			myView.RefreshList(m_bannerList, m_gachaDataDic[_mode]);
			while (myView.isRefreshing_) yield return null;

			myView.SetTicketNewsCount(ticketNewsNum);

			if (_doTouch) MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchArea.General, true);
		}

		/// <summary>
		/// Gathers install paths for every item in every gacha's comeOnItemList, for Weapon and
		/// Dress types only, always in High load mode. The paths are added to m_installList without
		/// duplicates.
		/// </summary>
		private void CreateInstallList(NetGachaGetGachaList _net)
		{
			m_installList.Clear();

			CharacterLoader.LoadMode loadMode = CharacterLoader.LoadMode.High;

			List<string> assetPaths = new List<string>();
			for (int i = 0; i < _net.retGachaList.Count; ++i) {
				NetGachaData data = _net.retGachaList[i];
				for (int k = 0; k < data.comeOnItemList.Count; ++k) {
					int itemId = data.comeOnItemList[k];
					DyConst.EquipmentType eqType = DyUtility.GetEquipType(itemId);
					switch (eqType) {
					case DyConst.EquipmentType.Weapon:
						CharacterLoader.Instance.GetWeaponInstallPaths(loadMode, itemId, 1, assetPaths);
						break;
					case DyConst.EquipmentType.Dress:
						CharacterLoader.Instance.GetCostumeInstallPaths(loadMode, itemId, 1, assetPaths);
						break;
					}
					// assetPaths is shared across items, and the Contains check keeps each path in
					// m_installList only once.
					for (int j = 0; j < assetPaths.Count; ++j) {
						if (!m_installList.Contains(assetPaths[j])) {
							m_installList.Add(assetPaths[j]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true at the first path that the file update manager flags or that is missing
		/// from storage. An empty list returns false.
		/// </summary>
		private bool IsNeedInstall()
		{
			//ダウンロードリスト確認
			for (int i = 0; i < m_installList.Count; ++i) {
				string assetPath = m_installList [i];

				string realPath = string.Empty;
				bool isDownload = GameManager.Instance.fileUpdateManager.GetRealFileName(assetPath, out realPath);

				string fullPath = GameAssetManager.Instance.MakeStorageFullPath(assetPath);
				bool isFileExist = Utility.ExistStorageFile(fullPath);
				if (!isFileExist || isDownload) return true;
			}
			return false;
		}

		/// <summary>
		/// Searches linearly across all three tab lists and returns null when no gacha has the id.
		/// </summary>
		private NetGachaData GetGachaData(int _gachaID)
		{
			foreach (var modeGachaList in m_gachaDataDic.Values) {
				for (int i = 0; i < modeGachaList.Count; ++i) {
					if (modeGachaList[i].id == _gachaID) {
						return modeGachaList[i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the gacha's cost item id, or -1 for an unknown id. _cost comes from the costList
		/// entry whose count equals _numberOfTimes. With entries {1:300, 10:3000}, a request for 10
		/// gives 3000; with no matching entry, _cost stays 0.
		/// </summary>
		private int GetGachaCost(int _gachaID, int _numberOfTimes, out bool _isPay, out int _cost)
		{
			_isPay = false;
			_cost = 0;
			NetGachaData _gachaData = GetGachaData(_gachaID);
			if (_gachaData != null) {
				UserData udb = Database.Instance.user;
				_isPay = _gachaData.isPay;
				for (int i = 0; i < _gachaData.costList.Count; ++i) {
					NetGachaCostData cost = _gachaData.costList[i];
					if(cost.count == _numberOfTimes) {
						_cost = cost.cost;
						break;
					}
				}
				return _gachaData.costItemID;
			}
			return -1;
		}

		public void OnClick_Banner(NetEventBannerData _banner)
		{
			DyUtility.ExecuteBanner(_banner, null);
		}

		public void OnClick_Tab(GchTpView.Mode _mode)
		{
			StartCoroutine(Co_SwitchTab(_mode, true));
		}

		public void OnClick_Gacha(int _gachaID, int _numberOfTimes)
		{
			bool isPay;
			int cost;
			int costItemID = GetGachaCost(_gachaID, _numberOfTimes, out isPay, out cost);
			// An unknown gacha is ignored before touch is disabled.
			if(costItemID == -1) {
				return;
			}

			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchArea.General, false);

			UserData udb = Database.Instance.user;
			MessageBank mb = Singleton<MessageManager>.Instance.GetBank("day");

			int haveCost = 0;
			bool isCostMC = false;
			// Cost item 1000001 is treated as MC. Paid gachas compare the cost against payMC only,
			// free ones against totalMC, and any other item against its owned quantity.
			if(costItemID == 1000001) {
				isCostMC = true;
				if(isPay) {
					haveCost = (int)udb.payMC;
				}
				else {
					haveCost = (int)udb.totalMC;
				}
			}
			else {
				isCostMC = false;
				haveCost = udb.GetOwnDataQuantity(costItemID);
			}

			//チュートリアルなら消費MCなしでガシャを回せる
			if (TutorialManager.IsValid) {
				GchTempDatabase gtdb = Database.Instance.school.gchTempDatabase;
				gtdb.execGachaData = GetGachaData(_gachaID);
				gtdb.execNumberOfTimes = _numberOfTimes;
				DyScene.Instance.MenuTransition(UIAssetManager.Type.GachaResult, false);
				return;
			}

			// For example, holding 250 against a cost of 300 gives the not-enough message. For
			// tickets, that message is formatted with the item name.
			bool isNotEnoughCost = haveCost < cost;
			string msg = string.Empty;
			if (isNotEnoughCost) {
				//MCが不足している
				if(isCostMC) {
					if (isPay) {
						msg = mb.GetMessageByLabel("gacha_not_enough_cost_pay_mc");
					}
					else {
						msg = mb.GetMessageByLabel("gacha_not_enough_cost_mc");
					}
				}
				//ガシャチケットが足りない
				else {
					msg = mb.GetMessageByLabel("gacha_not_enough_cost_ticket");
					msg = string.Format(msg, DyUtility.GetItemName(costItemID));
				}
			}
			//回せる
			else {
				if (isCostMC) {
					if (isPay) {
						msg = mb.GetMessageByLabel("gacha_before_message_pay_mc");
					}
					else {
						msg = mb.GetMessageByLabel("gacha_before_message_mc");
					}
					msg = string.Format(msg, cost);
				}
				else {
					msg = mb.GetMessageByLabel("gacha_before_message_ticket");
					msg = string.Format(msg, DyUtility.GetItemName(costItemID), cost);
				}
			}

			//ダイアログで確認する
			bool isOK = false;
			// isOK is shared by both handlers: Yes sets it, and the close handler acts on it.
			// Closing without Yes only re-enables touch.
			WindowManager.Instance.OpenOver(UIAssetManager.Type.GachaConfirmWindow, (_window) => {
				GachaConfirmWindow myWindow = _window as GachaConfirmWindow;
				myWindow.SetData(isPay, costItemID, cost, msg);
				myWindow.onClickYes = () =>{
					// Each handler clears itself so it fires only once.
					myWindow.onClickYes = null;
					isOK = true;
				};
				myWindow.onClosed = () =>{
					myWindow.onClosed = null;
					MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchArea.General, true);
					if(isOK) {
						// When the balance is short, Yes opens the MC shop or the item shop, and
						// the held counts are refreshed when that shop closes. No draw happens in
						// this case.
						if(isNotEnoughCost) {
							if (isCostMC) {
								WindowManager.Instance.OpenOver(UIAssetManager.Type.ShopMCWindow, (_window2)=>{
									ShopMCWindow ctrlWindow = _window2 as ShopMCWindow;
									ctrlWindow.onClosed =()=>{
										ctrlWindow.onClosed = null;
										//MCの保有数を更新しておく
										myView.RefreshHaveCost();
									};
								});
							}
							else {
								WindowManager.Instance.OpenOver(UIAssetManager.Type.ShopWindow, (_window2)=>{
									ShopWindow ctrlWindow = _window2 as ShopWindow;
									ctrlWindow.onClosed =()=>{
										ctrlWindow.onClosed = null;
										//保有数を更新しておく
										myView.RefreshHaveCost();
									};
								});
							}
						} else {
							// When the balance is enough, the selected gacha and draw count are
							// stored in gchTempDatabase, and the menu then moves to GachaResult.
							GchTempDatabase gtdb = Database.Instance.school.gchTempDatabase;
							gtdb.execGachaData = GetGachaData(_gachaID);
							gtdb.execNumberOfTimes = _numberOfTimes;
							DyScene.Instance.MenuTransition(UIAssetManager.Type.GachaResult, false);
						}
					}
				};
			});
		}

		public void OnClick_Detail(int _gachaID)
		{
			DyUtility.ExecuteWebView(DyUtility.GetGachaURL(_gachaID), null);
		}

		public void OnClick_FinisherDetail(int _id, int _lv)
		{
			OnClick_DetailSkill(_id, _lv);
		}

		public void OnClick_CrystalSkillDetail(int _id, int _lv)
		{
			// Both message banks must exist; otherwise the method returns before touch is
			// disabled.
			if(!Singleton<MessageManager>.Instance.IsExistBank("day") ||
				!Singleton<MessageManager>.Instance.IsExistBank("common")) {
				return;
			}

			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchArea.General, false);

			string title = Singleton<MessageManager>.Instance.GetMessage("common", "window_title_skill");
			string body = Singleton<MessageManager>.Instance.GetMessage("day", "gacha_character_skill_detail");
			body = string.Format(body, DyUtility.GetSkillDesc(_id, _lv, false));

			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(
				PopupWindow.WindowType.TitleBody,
				PopupWindow.ButtonType.Single);
			popup.SetupButtonText(
				PopupWindow.ButtonTextType.Yes);
			popup.SetupText(title, body);
			// Re-enables touch when the popup closes, and the handler clears itself.
			popup.onClosed = () => {
				popup.onClosed = null;
				MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchArea.General, true);
			};
			popup.Open();
		}

		/// <summary>
		/// The values are passed to AllocForce as effect indices.
		/// </summary>
		private enum FxType
		{
			Glitter = 0,
			Appear = 1,
		}
		/// <summary>
		/// Must be completed before any Play method, because those methods use m_fxLoader.
		/// ReleaseFXEffect unloads it and sets it back to null.
		/// </summary>
		public IEnumerator CreateFXEffect()
		{
			m_fxLoader = new DyFxCustomList.Loader();
			yield return m_fxLoader.Execute(DyFxManager.eAssetBundle.gacha, null);
		}
		
		public void ReleaseFXEffect()
		{
			if(m_fxLoader != null) {
				m_fxLoader.Unload();
				m_fxLoader = null;
			}
		}

		/// <summary>
		/// Places the glitter at the setting's top-effect offset when an instance exists, and at
		/// the origin otherwise.
		/// </summary>
		public void PlayFXEffectGlitter()
		{
			SchoolDatabase sdb = Database.Instance.school;
			DyFxParticleObject fx = m_fxLoader.AllocForce((int)FxType.Glitter);
			Vector3 pos = Vector3.zero;
			if(instance != null){
				GachaSetting setting = instance.gachaSetting;
				pos = setting.gachaTopEffectOffset;
			}
			fx.transform.position = pos;
			fx.isFreeInKill = true;
			fx.Play();			
		}
		/// <summary>
		/// Plays only when an effect was allocated and an instance exists. The position is _pos
		/// plus the character offset.
		/// </summary>
		public void PlayFXEffectCharaAppear(Vector3 _pos)
		{
			DyFxParticleObject fx = m_fxLoader.AllocForce((int)FxType.Appear);
			if(fx != null && instance != null) {
				GachaSetting setting = instance.gachaSetting;
				fx.transform.position = _pos + setting.gachaTopCharaAppearEffectOffset;
				fx.isFreeInKill = true;
				fx.Play();
			}
		}
		/// <summary>
		/// Uses the same Appear effect as the character method, offset by the weapon offset
		/// instead.
		/// </summary>
		public void PlayFXEffectWeaponAppear(Vector3 _pos)
		{
			DyFxParticleObject fx = m_fxLoader.AllocForce((int)FxType.Appear);
			if(fx != null && instance != null) {
				GachaSetting setting = instance.gachaSetting;
				fx.transform.position = _pos + setting.gachaTopWeaponAppearEffectOffset;
				fx.isFreeInKill = true;
				fx.Play();
			}
		}

		/// <summary>
		/// Deduplicated asset paths, rebuilt on each gacha list request.
		/// </summary>
		private List<string> m_installList = new List<string>();
		private List<NetEventBannerData> m_bannerList = new List<NetEventBannerData>();

		/// <summary>
		/// Keyed by view tab. It is created on the first gacha list request and holds the Premium,
		/// Ticket and Pay lists.
		/// </summary>
		private Dictionary<GchTpView.Mode, List<NetGachaData>> m_gachaDataDic;

		private GchTpView m_myView;
		/// <summary>
		/// Handle to the running Co_UpdatePlace loop, or null when it is not running.
		/// </summary>
		private IEnumerator m_workPlace = null;
		private DyFxCustomList.Loader m_fxLoader;

		#region GachaSetting関連
		/// <summary>
		/// Looks up the object named "GachaSetting" in the loaded bundle; returns null before
		/// loading or when that object is absent.
		/// </summary>
		private GachaSetting gachaSetting {
			get {
				if (m_loadedAssets != null && m_loadedAssets.ContainsKey("GachaSetting")) {
					return m_loadedAssets["GachaSetting"] as GachaSetting;
				}
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Each manager accessor returns null when no DyScene instance exists.
		/// </summary>
		private DyTalkManager talkMgr { get { return (DyScene.Instance != null) ? DyScene.Instance.TalkManager : null; } }
		private DySchoolManager schoolMgr { get { return (DyScene.Instance != null) ? DyScene.Instance.SchoolManager : null; } }
		private DyPlayerManager playerMgr { get { return (DyScene.Instance != null) ? DyScene.Instance.PlayerManager : null; } }

		// AssetBundleロード関連
		private int m_loadassetHash = 0;
		private Dictionary<string, UnityEngine.Object> m_loadedAssets = null;
		#region インスタンス
		/// <summary>
		/// Non-null from the start of ExecuteStart until the end of ExecuteEnd.
		/// </summary>
		private static GachaTop m_instance = null;
		public static GachaTop instance { get { return m_instance; } }
		#endregion
	}
}
