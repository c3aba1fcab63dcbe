/*
 * Drives the gacha result menu. On start it loads the menu setting assets through
 * GameAssetManager's callback into a dictionary keyed by asset name. The entry transition then
 * starts Co_ExecuteGacha, which builds a single or multi result view, sends the execute request,
 * refreshes and plays the view's result sequence, and shows bonus popups. The Gacha button opens a
 * cost confirm window, and its close handler either opens a shop or tears down the view and reruns
 * the sequence. Static members reach the live instance through m_instance to manage a two-slot
 * character model buffer, play motions and voices, and place FX. GchEquipStatus fills equipment
 * name and stat widgets from one NetOwnEquipData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	//	----------------------------------------------------------------
	//! ガシャ結果メニュー
	public class GachaResult : MenuBase
	{
		//	==============================================================
		//  Constant variables
		//	==============================================================
		private const int MODEL_BUFFER_SIZE = 2;
		/// <summary>
		/// Added to a character ID when the model buffer already holds that ID, and removed again
		/// with % in CallGachaMotion. For example, 3 becomes 103, and 103 % 100 gives back 3.
		/// </summary>
		public const int DUPLICATE_ID_OFFSET = 100;

		/// <summary>バッファエレメント</summary>
		private class BufferElem
		{
			/// <summary>
			/// Caller-chosen key that GetModelByID_ matches on; it is separate from the player's
			/// character ID.
			/// </summary>
			public int ID;
			public DyPlayer player;
		}

		//	==============================================================
		//  Variables
		//	==============================================================
		/// <summary>Modelロード中フラグ(Update配下はisLoading)</summary>
		private bool m_isLoadingModel;
		/// <summary>Modelデータのバッファ</summary>
		private List<BufferElem> m_modelBuffer = new List<BufferElem>(MODEL_BUFFER_SIZE);
		/// <summary>監視対象結果表示</summary>
		private GchRsltViewBase m_myView;
		/// <summary>自View.AssetID</summary>
		private UIAssetManager.Type m_myViewAssetID = UIAssetManager.Type.UNDEFINED;

		/// <summary>
		/// Handle returned by GameAssetManager.Load in ExecuteStart and passed back to Unload in
		/// ExecuteEnd.
		/// </summary>
		private int m_loadassetHash = 0;
		/// <summary>
		/// Stays null until Co_AssetloadCallback runs, so ExecuteStart polls it as its
		/// load-finished flag. Keys are asset names, and Dictionary.Add throws if two loaded assets
		/// share a name.
		/// </summary>
		private Dictionary<string, Object> m_loadedAssets;

		/// <summary>
		/// FX固定ロード指定（カスタムListLoader)
		/// </summary>
		DyFxCustomList.Loader m_fxLoader;

		//	==============================================================
		//  method
		//	==============================================================
		protected override IEnumerator ExecutePreTransition()
		{
			// Holds the pre-transition for ten frames before it completes.
			for (int i = 0; i < 10; ++i)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Set in ExecuteStart and cleared in ExecuteEnd. While it is null, every static helper
		/// below returns false or null, or does nothing.
		/// </summary>
		private static GachaResult m_instance = null;
		public static GachaResult instance
		{
			get { return m_instance; }
		}

		private GchTempDatabase tempDatabase
		{
			// Supplies the gacha ID, pull count and cost data that the entry transition and
			// OnClick_Gacha read.
			get { return SingletonBehaviour<Database>.Instance.school.gchTempDatabase; }
		}

		private GachaSetting gachaSetting
		{
			get
			{
				// Returns null before the assets have loaded and after ExecuteEnd clears the
				// dictionary, so ExecuteEnd's null check also tells it whether an unload is owed.
				if (null != m_loadedAssets)
				{
					if (m_loadedAssets.ContainsKey("GachaSetting"))
					{
						return m_loadedAssets["GachaSetting"] as GachaSetting;
					}
				}
				return null;
			}
		}

		protected override IEnumerator ExecuteStart()
		{
			// Set before the base start runs, so the static buffer helpers work while loading is
			// still in progress.
			m_instance = this;
			yield return StartCoroutine(base.ExecuteStart());
			// Waits until the shared manager is idle before it replaces the manager's single
			// loadedCallback and starts this menu's load.
			while (GameAssetManager.Instance.isLoading)
			{
				yield return null;
			}

			// Reset here so that the wait loop below ends on this load's callback and not on an
			// earlier dictionary.
			m_loadedAssets = null;
			LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_AssetloadCallback;
			m_loadassetHash = LanbeTix.SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.MenuSetting, 3);

			while (null == m_loadedAssets)
			{
				yield return null;
			}
		}

		IEnumerator Co_AssetloadCallback(Object[] _loaded)
		{
			// Builds a new dictionary on every callback; the assets from the previous call are not
			// merged in.
			m_loadedAssets = new Dictionary<string, Object>();
			foreach (Object _loadedObj in _loaded)
			{
				m_loadedAssets.Add(_loadedObj.name, _loadedObj);
			}
			yield break;
		}

		//	--------------------------------------------------------
		//! @brief 終了
		//	--------------------------------------------------------
		protected override IEnumerator ExecuteEnd()
		{
			// A non-null setting means the assets were loaded. The view is detached from the
			// setting before the dictionary is cleared and the handle is unloaded.
			if (gachaSetting != null)
			{
				m_myView.gachaSetting = null;
				m_loadedAssets.Clear();
				SingletonBehaviour<GameAssetManager>.Instance.Unload(m_loadassetHash, true);
			}

			//	ビューの登録抹消
			m_myView.Clear();
			// The clear has to finish refreshing before the prefab goes back to UIAssetManager.
			while (m_myView.doRefreshing)
			{
				yield return null;
			}
			GameManager.Instance.uiAssetManager.FreePrefab(m_myViewAssetID, m_myView.gameObject);
			// Cleared before the base end runs, so later static calls stop reaching this instance.
			m_instance = null;

			yield return StartCoroutine(base.ExecuteEnd());
		}

		//	--------------------------------------------------------
		//! @brief 入場時トランジション処理
		//! @note  トランジション中はタッチ禁止に変わったので注意
		//	--------------------------------------------------------
		protected override IEnumerator ExecuteEntryTransition()
		{
			DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;

			//	不要なモデルデータをアンロード( バッファ分以外 )
			playerMgr.UnloadWithOut(new List<int>());

			//	必要パラメータを取得
			int gachaID = tempDatabase.execGachaData.id;
			int numberOfTimes = tempDatabase.execNumberOfTimes;

			//	ガシャ演出
			StartCoroutine(Co_ExecuteGacha(gachaID, numberOfTimes));

			yield break;
		}

		//	--------------------------------------------------------
		//! @brief 退場時トランジション処理
		//! @note  トランジション中はタッチ禁止に変わったので注意
		//	--------------------------------------------------------
		protected override IEnumerator ExecuteExitTransition()
		{
			//	メイン画面から退場トランジション
			if ((IsVisible) && (null != m_menuView))
			{
				// Plays the leave animation only when the menu is visible and has a base view,
				// then waits for the animation to finish.
				m_menuView.LeaveMain();
				while (m_menuView.isPlayTransition)
				{
					yield return null;
				}
			}

			DyScene.Instance.PlayerManager.UnloadAnimator(5);
		}

		//	==============================================================

		//	--------------------------------------------------------
		//! @brief 自View生成( ガシャ結果出てくる演出まで )
		//! @note  ガチャから来た場合
		//	--------------------------------------------------------
		private IEnumerator Co_CreateView()
		{
			// This value is always overwritten by the branch below, which picks the prefab from
			// the pull count. A count of 10 gives GachaResultMulti and a count of 1 gives
			// GachaResultSingle.
			m_myViewAssetID = UIAssetManager.Type.GachaResult;
			//	ガシャ10連なら連続結果画面を開く
			if (1 < tempDatabase.execNumberOfTimes)
			{
				m_myViewAssetID = UIAssetManager.Type.GachaResultMulti;
			}
			else
			{
				m_myViewAssetID = UIAssetManager.Type.GachaResultSingle;
			}

			// Cleared so the loop below waits for the newly loaded prefab and not for a view kept
			// from an earlier run.
			m_myView = null;
			GameManager.Instance.uiAssetManager
				.LoadPrefab(m_myViewAssetID, (GameObject loadGo) =>
					{
						m_myView = loadGo.GetComponent<GchRsltViewBase>();
					});
			while (null == m_myView)
			{
				yield return null;
			}

			// Comes from the assets loaded in ExecuteStart and is null if they are missing.
			m_myView.gachaSetting = gachaSetting;

			// The steps must run in this order: Setup, wait for isReady, Restart, then wait until
			// doRefreshing clears.
			m_myView.Setup(null);
			while ((!m_myView.isReady))
			{
				yield return null;
			}
			m_myView.Restart();
			while (m_myView.doRefreshing)
			{
				yield return null;
			}
			//	リザルト側の各種ボタンにイベントを登録
			m_myView.onClickGacha = OnClick_Gacha;
			m_myView.onClickBack = OnClick_Back;
			m_myView.onClickSkillDetail = OnClick_DetailSkill;
			m_myView.onClickTrainingDetail = OnClick_DetailTraining;//トレーニング詳細表示

			m_myView.gameObject.SetActive(true);
			// Passing false keeps the prefab's local transform values under this menu instead of
			// its world position.
			m_myView.transform.SetParent(this.transform, false);
		}

		//	--------------------------------------------------------
		//! @brief ガシャ実行
		//	--------------------------------------------------------
		private IEnumerator Co_ExecuteGacha(int _gachaID, int _numberOfTimes)
		{
			//ガチャ中はタッチ出来なくする.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, false);
			// Touch stays locked and the indicator stays up until both network requests have
			// returned.
			Singleton<IndicatorController>.Instance.Show();

			GameSound.StopBGM(0.2f);

			//	結果画面表示までのためのモデルローディング待ち
			yield return StartCoroutine(Co_CreateView());


			//	ガシャ実行
			NetGachaExecute net;
			// During a tutorial a NetGachaTutorialExecute is sent through the same NetGachaExecute
			// variable, so the steps after the request are the same for both.
			if (!TutorialManager.IsValid)
			{
				net = new NetGachaExecute();
			}
			else
			{
				net = new NetGachaTutorialExecute();
			}

			net.reqGachaID = _gachaID;
			net.reqCount = _numberOfTimes;
			// Co_RequestNet records the outcome in isLatestRequestNetSuccess; if the request
			// failed, the sequence stops here.
			yield return StartCoroutine(Co_RequestNet(net));
			if (!isLatestRequestNetSuccess)
			{
				yield break;
			}

			//	ガシャ装備効果対象リストも一緒になったので取得
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetEquipEffectList()));

			Singleton<IndicatorController>.Instance.Hide();
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, true);

			if (isLatestRequestNetSuccess)
			{
				// Touch is locked again while the view refreshes with retGetDataList, then
				// unlocked before Direct starts.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, false);
				Singleton<IndicatorController>.Instance.Show();

				//	情報更新
				CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
				if (null != menu)
				{
					menu.UpdateUserInfo();
				}
				//	ガシャ演出
				m_myView.Refresh(tempDatabase, net.retGetDataList);
				while (m_myView.isRefreshing)
				{
					yield return null;
				}

				Singleton<IndicatorController>.Instance.Hide();
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, true);

				//	直演出開始
				m_myView.Direct();
				while (m_myView.isDirecting)
				{
					yield return null;
				}

				// Restarts looping BGM once the direction has finished; BGM was stopped when the
				// sequence began.
				GameSound.PlayBGM(1106, true);

				//チュートリアルの場合にはチュートリアルのﾌｫﾛｰ表示
				if (TutorialManager.IsValid)
				{
					//ガシャの終了を通知する
					TutorialManager.Instance.SetGachaFinish();
				}

				//	オマケ表示
				yield return StartCoroutine(Co_ExecuteShowOmake(net));
			}
		}

		//	--------------------------------------------------------
		//! @brief オマケ表示
		//	--------------------------------------------------------
		private IEnumerator Co_ExecuteShowOmake(NetGachaExecute _net)
		{
			// Both message banks are needed to build the text. If either is missing, no bonus
			// popup is shown.
			if ((!Singleton<MessageManager>.Instance.IsExistBank("day") ||
				!Singleton<MessageManager>.Instance.IsExistBank("common")))
			{
				yield break;
			}

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			// Shows one popup per bonus entry and waits for each to close before opening the next.
			for (int i = 0; i < _net.retOmakeDataList.Count; ++i)
			{
				NetGachaOmakeData omakeData = _net.retOmakeDataList[i];

				//	メッセージ取得
				string itemname = string.Empty;
				// A quantity above 1 uses the common "item_num" format. For example, quantity 3
				// formats that message with the item name and 3; a quantity of 1 or less shows
				// only the name.
				if (1 < omakeData.quantity)
				{
					itemname = Singleton<MessageManager>.Instance.GetMessage("common", "item_num");
					itemname = string.Format(itemname,
						DyUtility.GetItemName(omakeData.itemID),
						omakeData.quantity);
				}
				else
				{
					itemname = DyUtility.GetItemName(omakeData.itemID);
				}
				string message
					= Singleton<MessageManager>.Instance.GetMessage("day", "gacha_result_omake");
				message = string.Format(message, itemname);

				//	表示
				sysPop.SetupWindowStyle(
					PopupWindow.WindowType.Item,
					PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.OK);
				sysPop.SetupItemQuantity(omakeData.itemID, omakeData.quantity);
				sysPop.SetupText(string.Empty, message);
				sysPop.Open();
				while (sysPop.visible)
				{
					yield return null;
				}

			}
		}

		//	--------------------------------------------------------
		//! @brief ガシャ演出を継続
		//	--------------------------------------------------------
		private IEnumerator Co_ExecuteGachaContinue(
			int _gachaID,
			int _numberOfTimes)
		{
			// Takes down the current view (leave animation, clear, free prefab) before
			// Co_ExecuteGacha creates a new one for the next pull.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, false);
			//	退場トランジション
			m_myView.LeaveMain();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			//	ビューの登録抹消
			m_myView.Clear();
			while (m_myView.doRefreshing)
			{
				yield return null;
			}
			GameManager.Instance.uiAssetManager.FreePrefab(m_myViewAssetID, m_myView.gameObject);

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, true);

			//	次のガシャ結果を表示
			yield return StartCoroutine(Co_ExecuteGacha(_gachaID, _numberOfTimes));
		}

		//	--------------------------------------------------------
		//! @brief 通信例外処理
		//	--------------------------------------------------------
		protected override IEnumerator Co_CatchNetExceptionError(
			NetConst.ReturnCode _returnCode,
			NetBase _net)
		{
			// Base handling runs first; this override only adds popups for specific gacha return
			// codes.
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

			//	エラーで各状態によって表示関係を変える
			string message = string.Empty;
			bool isErrorMessage = false;
			System.Action callbackClosed = null;
			// Only these three codes produce a popup and a follow-up menu transition; any other
			// code ends here.
			switch (_returnCode)
			{
				case NetConst.ReturnCode.GACHA_OUT_PERIOD:
					{
						message = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_gacha_out_period");
						isErrorMessage = true;
						callbackClosed = delegate()
						{
							DyScene.Instance.MenuTransition(UIAssetManager.Type.GachaTop);
						};
					} break;
				// A ticket or MC shortage sends the player to Home, while an expired gacha sends
				// them back to GachaTop.
				case NetConst.ReturnCode.SHORT_TICKET:
				case NetConst.ReturnCode.USER_SHORT_MC:
					message = Singleton<MessageManager>.Instance.GetMessage("day", "gacha_cannot_execute_gacha");
					isErrorMessage = true;
					callbackClosed = delegate()
							{
								DyScene.Instance.MenuTransition(UIAssetManager.Type.Home);
							};
					break;
			}

			if (isErrorMessage)
			{
				Singleton<IndicatorController>.Instance.Hide();
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, false);
				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(
					PopupWindow.WindowType.Body,
					PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, message);
				// The close handler only unhooks itself; the transition runs after the wait loop
				// below.
				popup.onClosed = delegate()
					{
						popup.onClosed = null;
					};
				popup.Open();
				while (popup.visible)
				{
					yield return null;
				}
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, true);

				// Runs only after the popup has closed and touch has been unlocked again.
				if (null != callbackClosed)
				{
					callbackClosed();
				}
			}
		}

		//	==============================================================
		//  event handle
		//	==============================================================
		//	--------------------------------------------------------
		//! @brief Gachaボタンが押された
		//	--------------------------------------------------------
		public void OnClick_Gacha(int _nunberOfTimes)
		{
			// Touch stays locked until the confirm window's onClosed handler unlocks it.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, false);

			//	ガシャコスト確認
			UserData user = SingletonBehaviour<Database>.Instance.user;
			MessageBank day = Singleton<MessageManager>.Instance.GetBank("day");

			bool isCostMC;
			int costItemID = tempDatabase.GetCostCurrencyItemID();
			int ownNumber = 0;
			int cost = tempDatabase.GetCost();
			bool isPay = tempDatabase.IsPayCost();
			// The cost item matching this ID takes the MC path. Owned MC is payMC when the gacha
			// needs paid currency and totalMC otherwise.
			if (costItemID == 1000001)
			{
				isCostMC = true;
				//	総量
				if (isPay)
				{
					ownNumber = (int)user.payMC;
				}
				else
				{
					ownNumber = (int)user.totalMC;
				}
			}
			else
			{
				isCostMC = false;
				ownNumber = user.GetOwnDataQuantity(costItemID);
			}

			//	前表示
			bool isEnoughCost = tempDatabase.IsEnoughHaveCostSelectedGacha();
			string msg = string.Empty;
			if (!isEnoughCost)
			{
				if (isCostMC)
				{
					if (isPay)
					{
						msg = day.GetMessageByLabel("gacha_not_enough_cost_pay_mc");
					}
					else
					{
						msg = day.GetMessageByLabel("gacha_not_enough_cost_mc");
					}
				}
				else
				{
					msg = day.GetMessageByLabel("gacha_not_enough_cost_ticket");
					msg = string.Format(msg, DyUtility.GetItemName(costItemID));
				}
			}
			else
			{
				if (isCostMC)
				{
					if (isPay)
					{
						msg = day.GetMessageByLabel("gacha_before_message_pay_mc");
					}
					else
					{
						msg = day.GetMessageByLabel("gacha_before_message_mc");
					}
					msg = string.Format(msg, cost);
				}
				else
				{
					msg = day.GetMessageByLabel("gacha_before_message_ticket");
					msg = string.Format(msg, DyUtility.GetItemName(costItemID), cost);
				}
			}

			// Both delegates capture isOK. Yes only sets the flag, and the action runs when the
			// window closes. Closing without pressing Yes does nothing.
			bool isOK = false;
			WindowManager win = SingletonMonoBehaviour<WindowManager>.Instance;
			win.OpenOver(UIAssetManager.Type.GachaConfirmWindow,
			delegate(WindowBase _window)
			{
				GachaConfirmWindow myWindow = _window as GachaConfirmWindow;
				myWindow.SetData(isPay, costItemID, cost, msg);
				myWindow.onClickYes = delegate()
				{
					myWindow.onClickYes = null;
					isOK = true;
				};

				myWindow.onClosed = delegate()
				{
					myWindow.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchType.Gacha, true);
					// ガシャ開始
					if (isOK)
					{
						// When the player cannot pay, the MC shop or the item shop opens instead
						// of the gacha. Closing the shop refreshes the owned-cost display on the
						// current view.
						if (!isEnoughCost)
						{
							if (isCostMC)
							{
								win.OpenOver(UIAssetManager.Type.ShopMCWindow,
								delegate(WindowBase _window2)
								{
									ShopMCWindow ctrlWindow = _window2 as ShopMCWindow;
									ctrlWindow.onClosed = delegate()
									{
										ctrlWindow.onClosed = null;
										m_myView.RefreshHaveCost();
									};
								});
							}
							else
							{
								win.OpenOver(UIAssetManager.Type.ShopWindow,
								delegate(WindowBase _window2)
								{
									ShopWindow ctrlWindow = _window2 as ShopWindow;
									ctrlWindow.onClosed = delegate()
									{
										ctrlWindow.onClosed = null;
										m_myView.RefreshHaveCost();
									};
								});
							}
						}
						else
						{
							//	ガシャ実行
							int gachaID = tempDatabase.execGachaData.id;
							int numberOfTimes = tempDatabase.execNumberOfTimes;
							StartCoroutine(Co_ExecuteGachaContinue(gachaID, numberOfTimes));
						}
					}
				};
			});
		}

		//	--------------------------------------------------------
		/*!
		 *  @brief Backボタンが押された
		 */
		//	--------------------------------------------------------
		override public void OnClick_Back()
		{
			DyScene.Instance.PrevTransition();
		}

		//	=============================================================
		//  method
		//	=============================================================
		//	--------------------------------------------------------
		//! @brief  バッファにモデルを読み込む
		//! @param _id ユニークID
		//	--------------------------------------------------------
		private void LoadModelToBuffer_(int _id, NetGachaGetData _netData)
		{
			// Returns at once; callers poll IsLoading and then GetModelFromBuffer.
			StartCoroutine(Co_LoadModelToBuffer_(_id, _netData));
		}

		//	--------------------------------------------------------
		//! @brief  バッファにモデルを非同期で読み込む
		//! @param _id ユニークID
		//! @note   前からバッファに入っていて、今まで要らないデータが消える
		//	--------------------------------------------------------
		private IEnumerator Co_LoadModelToBuffer_(int _id, NetGachaGetData _netData)
		{
			// This one flag is shared by overlapping loads, so whichever load finishes first
			// clears it.
			m_isLoadingModel = true;

			DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;

			//	バッファがいっぱいの場合
			if (MODEL_BUFFER_SIZE <= m_modelBuffer.Count)
			{
				//	最初の要素を開放
				BufferElem elem = m_modelBuffer[0];
				playerMgr.Unload(elem.player.CharacterID);
				m_modelBuffer.Remove(elem);
			}

			//	新しく読み込む
			DyPlayerManager.CharaLoadInfo loadInfo = new DyPlayerManager.CharaLoadInfo();
			List<DyPlayerManager.CharaLoadInfo> loadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
			int charaID = SingletonBehaviour<Database>.Instance.chara.GetGachaEquipCharacterID(_netData.itemID);
			loadInfo.charaId = charaID;
			loadInfo.ownerId = charaID;

			// Weapon and dress set their item ID at level 1. Accessory, wing and any other type
			// load the character with no equipment set.
			switch (DyUtility.GetEquipType(_netData.itemID))
			{
				case DyConst.EquipmentType.Weapon: //	武器
					loadInfo.weaponId = _netData.itemID;
					loadInfo.weaponLv = 1;
					break;

				case DyConst.EquipmentType.Dress: //	衣装
					loadInfo.costumeId = _netData.itemID;
					loadInfo.costumeLv = 1;
					break;

				case DyConst.EquipmentType.Accessory:
					break;

				case DyConst.EquipmentType.Wing:
					break;
			}

			//同じモデルが含まれた場合にはロードを避けるためのモデルID修正
			while (true)
			{
				bool isSame = false;
				for (int i = 0; i < m_modelBuffer.Count; ++i)
				{
					if (loadInfo.charaId == m_modelBuffer[i].player.CharacterID)
					{
						loadInfo.charaId += DUPLICATE_ID_OFFSET;
						isSame = true;
						break;
					}
				}

				if (!isSame)
				{
					break;
				}
			}

			loadInfoList.Add(loadInfo);
			// Polls the player manager until it reports the load as finished.
			playerMgr.Load(loadInfoList, 5, -1);
			while (playerMgr.IsLoading)
			{
				yield return null;
			}

			//	モデルバッファに読み込み終了のモデル追加
			BufferElem loadedElem = new BufferElem();
			loadedElem.ID = _id;
			// Looks up the player by the possibly shifted ID, which is the same ID that later
			// evictions unload.
			loadedElem.player = playerMgr.GetPlayerScript(loadInfo.charaId);
			m_modelBuffer.Add(loadedElem);

			m_isLoadingModel = false;
		}

		//	--------------------------------------------------------
		//! @brief  バッファからモデルを取り出す
		//! @param _id ユニークID
		//! @return DyPlayer
		//	--------------------------------------------------------
		private DyPlayer GetModelByID_(int _id)
		{
			// Linear search that returns the first element with a matching ID, or null if none
			// matches.
			for (int i = 0; i < m_modelBuffer.Count; ++i)
			{
				BufferElem elem = m_modelBuffer[i];
				if (elem.ID == _id)
				{
					return elem.player;
				}
			}

			return null;
		}

		//	--------------------------------------------------------
		//! @brief  バッファをクリアする(キャッシュをクリアしない)
		//! 戻るボタンの処置
		//	--------------------------------------------------------
		private void ClearModelBuffer_()
		{
			DyPlayerManager playerMgr = DyScene.Instance.PlayerManager;

			// Collects the character IDs of every buffered model and unloads them in one call
			// before emptying the list.
			List<int> unloadList = new List<int>();
			for (int i = 0; i < m_modelBuffer.Count; ++i)
			{
				unloadList.Add(m_modelBuffer[i].player.CharacterID);
			}
			playerMgr.Unload(unloadList);
			unloadList.Clear();

			m_modelBuffer.Clear();
		}

		//	==============================================================
		//  static method
		//	==============================================================
		//	--------------------------------------------------------
		//! @brief  IsLoading
		//	--------------------------------------------------------
		public static bool IsLoading
		{
			get
			{
				// Reports false when no menu instance is live.
				if (m_instance != null)
				{
					return m_instance.m_isLoadingModel;
				}

				return false;
			}
		}

		//	--------------------------------------------------------
		//! @brief  バッファにモデル読み込み
		//	--------------------------------------------------------
		public static void LoadModelToBuffer(int _id, NetGachaGetData _netData)
		{
			if (m_instance != null)
			{
				m_instance.LoadModelToBuffer_(_id, _netData);
			}
		}

		//	--------------------------------------------------------
		//! @brief  バッファからモデルを取り出す
		//	--------------------------------------------------------
		public static DyPlayer GetModelFromBuffer(int _id)
		{
			if (m_instance != null)
			{
				return m_instance.GetModelByID_(_id);
			}

			return null;
		}

		//	--------------------------------------------------------
		//! @brief  バッファをクリアする(キャッシュをクリアしない)
		//! 戻るボタンの処置
		//	--------------------------------------------------------
		public static void ClearModelBuffer()
		{
			if (m_instance != null)
			{
				m_instance.ClearModelBuffer_();
			}
		}

		//	--------------------------------------------------------
		//! @brief  Motion呼び出し
		//! @param[in] player 		プレイヤー
		//! @param[in] charaId 		キャラID
		//! @param[in] equipType       装備種類
		//	--------------------------------------------------------
		public static void CallGachaMotion(
			DyPlayer player,
			int charaId,
			DyConst.EquipmentType equipType)
		{
			if (DyConst.EquipmentType.Weapon == equipType) // 武器
			{
				// The offset is removed before formatting. For example, a weapon with charaId 103
				// plays "ready_00_03"; every non-weapon type plays a "costume_" motion.
				player.SetMotion(string.Format("ready_00_{0:D2}", charaId % DUPLICATE_ID_OFFSET), 0.1f, true);
			}
			else // 衣装
			{
				player.SetMotion(string.Format("costume_{0:D2}", charaId % DUPLICATE_ID_OFFSET), 0.1f, true);
			}
		}

		//	--------------------------------------------------------
		//! @brief  ガシャボイス呼び出し
		//! @param[in] _charaID 		キャラID
		//	--------------------------------------------------------
		public static void CallGachaVoice(int _charaID)
		{
			// The format call builds the line suffix "0_0080", which MakeCharacterLabel combines
			// with the character ID.
			GameSound.PlayVoice(
				0,
				GameSound.VoiceGroupID.Battle,
				GameSound.MakeCharacterLabel(_charaID, string.Format("0_{0:D4}", 80))
			);
		}


		/// <summary>
		/// FX関連
		/// </summary>
		public IEnumerator CreateFXEffect()
		{
			//--FXの切り替え対応
			m_fxLoader = new DyFxCustomList.Loader();
			// A new loader is created on each call; ReleaseFXEffect unloads it and sets it back to
			// null.
			yield return m_fxLoader.Execute(DyFxManager.eAssetBundle.gacha_result, null);
		}
		public void ReleaseFXEffect()
		{
			if (null != m_fxLoader)
			{
				m_fxLoader.Unload();
				m_fxLoader = null;
			}
		}

		/// <summary>
		/// Values are cast to int as loader slots. ClearDirectFXEffect walks Prime through
		/// Normal11Shot, so a new value inserted before TotalBG would be cleared with them.
		/// </summary>
		private enum FxType
		{
			Prime,
			Mid,
			Normal,
			Prime11Shot,
			Mid11Shot,
			Normal11Shot,
			TotalBG,
		}

		/// <summary>
		/// カード背景表示エフェクトクリア
		/// </summary>
		public void ClearListBGFXEffect()
		{
			m_fxLoader.Clear((int)FxType.TotalBG);
		}
		/// <summary>
		/// カード背景表示エフェクト開始
		/// </summary>
		public void PlayListBGFXEffect()
		{
			// Clears the previous background first, so only one background effect plays at a time.
			ClearListBGFXEffect();

			Camera uicamera = DyUtility.FindUICamera();
			if (null != uicamera)
			{
				// 演出EFF
				var effectObj = m_fxLoader.AllocForce((int)FxType.TotalBG);

				// Screen centre at depth 0.5, converted to world space through the UI camera.
				// Nothing plays if no UI camera is found.
				Vector3 pos = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f);
				pos.z = 0.5f;
				Vector3 wpos = uicamera.ScreenToWorldPoint(pos);
				effectObj.transform.position = wpos;

				effectObj.isFreeInKill = true;
				effectObj.Play();
			}
		}

		/// <summary>
		/// 排出エフェクトクリア
		/// </summary>
		public void ClearDirectFXEffect()
		{
			for (var fxtype = FxType.Prime; fxtype <= FxType.Normal11Shot; fxtype++)
			{
				m_fxLoader.Clear((int)fxtype);
			}
		}
		/// <summary>
		/// 排出エフェクト開始
		/// </summary>
		public void PlayDirectFXEffect(
			DyConst.Rarity _rarity,
			bool _isSingle)
		{
			// Clears earlier result effects before a new one is allocated.
			ClearDirectFXEffect();

			// Read through the static instance, so it depends on the menu being live and its
			// assets loaded.
			GachaSetting setting = GachaResult.instance.gachaSetting;
			DyFxManager fxMan = DyScene.Instance.FxManager;

			// 演出EFF
			DyFxParticleObject eff = null;
			// Choice depends on the Rarity order. A single pull at Prime or above gets Prime; a
			// multi pull from Mid up to below Prime gets Mid11Shot.
			if (_isSingle)
			{
				if (DyConst.Rarity.Prime <= _rarity)
				{
					eff = m_fxLoader.AllocForce((int)FxType.Prime);
				}
				else if (DyConst.Rarity.Mid <= _rarity)
				{
					eff = m_fxLoader.AllocForce((int)FxType.Mid);
				}
				else
				{
					eff = m_fxLoader.AllocForce((int)FxType.Normal);
				}
			}
			else
			{
				if (DyConst.Rarity.Prime <= _rarity)
				{
					eff = m_fxLoader.AllocForce((int)FxType.Prime11Shot);
				}
				else if (DyConst.Rarity.Mid <= _rarity)
				{
					eff = m_fxLoader.AllocForce((int)FxType.Mid11Shot);
				}
				else
				{
					eff = m_fxLoader.AllocForce((int)FxType.Normal11Shot);
				}
			}

			// Position is the effect position plus the offset, both taken from GachaSetting.
			eff.transform.position = setting.gachaResultEffPosition + setting.gachaResultOffsetPosition;
			eff.isFreeInKill = true;
			eff.Play();
		}
	}

	/// <summary>
	/// ガシャ獲得装備の情報ビュー
	/// </summary>
	public class GchEquipStatus : LayoutUGUIScriptBase
	{
		[SerializeField]
		protected UnityEngine.UI.Text m_equipName = null;
		[SerializeField]
		protected UnityEngine.UI.Text m_skillName = null;
		[SerializeField]
		protected ManualNumberDigit m_uiMaxVersion = null;
		[SerializeField]
		protected List<StdStatusParam> m_paramList = null;

		/// <summary>
		/// Always reports success after the base initialisation.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		public LandeLor.Net.NetOwnEquipData equipData
		{
			get; set;
		}
		public long dataID
		{
			// Returns -1 when no equipment data is set.
			get { return (null != equipData) ? equipData.dataID : -1; }
		}

		public int equipID
		{
			// The getter gives -1 without data. The setter builds placeholder own-data from the
			// item type with -1 for its first two arguments, then sets version 1.
			get { return (null != equipData) ? equipData.id : -1; }
			set
			{
				switch (DyConst.GetItemType(value))
				{
					case DyConst.ItemType.Weapon:
						equipData = new LandeLor.Net.NetWeaponOwnData(-1, -1, value);
						break;
					case DyConst.ItemType.Dress:
						equipData = new LandeLor.Net.NetDressOwnData(-1, -1, value);
						break;
					case DyConst.ItemType.Accessory:
						equipData = new LandeLor.Net.NetAccessoryOwnData(-1, -1, value);
						break;
					case DyConst.ItemType.Wing:
						equipData = new LandeLor.Net.NetWingOwnData(-1, -1, value);
						break;
				}
				equipData.UpdateVersion(1);
			}
		}

		public int equipVersion
		{
			// Returns 0 when no equipment data is set.
			get { return (null != equipData) ? equipData.version : 0; }
		}

		public string equipNameText
		{
			// Concatenates equipment ID, data ID and version into one label, or returns empty when
			// no data is set.
			get { return (null != equipData) ? "装備名:" + equipID + ", " + dataID + ", Lv." + equipVersion : string.Empty; }
		}

		public string skillNameText
		{
			get { return (null != equipData) ? "TODO.スキル名:" + equipID : string.Empty; }
		}

		public string trainingNameText
		{
			get { return (null != equipData) ? "TODO.トレーニング名:" + equipID : string.Empty; }
		}

		public int attack
		{
			// Each stat getter truncates to int and returns 0 when no equipment data is set.
			get { return (null != equipData) ? (int)equipData.attack : 0; }
		}
		public int defense
		{
			get { return (null != equipData) ? (int)equipData.defense : 0; }
		}
		public int evasion
		{
			get { return (null != equipData) ? (int)equipData.evasion : 0; }
		}

		public void UpdateDisplay()
		{
			// Every widget is optional and a null one is skipped. Status params are matched by
			// mode, and other modes are left unchanged.
			if (null != m_equipName) { m_equipName.text = equipNameText; }
			if (null != m_skillName) { m_skillName.text = skillNameText; }
			if (null != m_paramList)
			{
				for (int i = 0; i < m_paramList.Count; ++i)
				{
					StdStatusParam param = m_paramList[i];
					if (param.mode == StdStatusParam.Param.Attack)
					{
						param.SetNumber(this.attack);
					}
					else if (param.mode == StdStatusParam.Param.Defense)
					{
						param.SetNumber(this.defense);
					}
					else if (param.mode == StdStatusParam.Param.Evasion)
					{
						param.SetNumber(this.evasion);
					}
				}
			}
		}
	}
}
