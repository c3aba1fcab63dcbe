/*
 * Runs the confirm-and-use flow for spending recovery items: healing one or more characters,
 * restoring AP or PvP AP, or paying MC to continue a battle. Open resets the result flags and
 * starts Co_Start, which blocks menu touch, loads the item message sheet, refreshes the owned item
 * list except for Continue, and hands off to Co_PopupStart. Each phase is stored in m_workPhase
 * and launched by NextUpdate, so phases chain rather than nest. Shop visits and a declined retire
 * loop back to the popup. After Exit clears mVisible, isSuccess, mFailedType and doRefresh hold
 * the outcome.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LanbeTix;
using UnityEngine;
using LanbeTix.Net;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 全回復ウィンドウ.
	/// </summary>
	public class RecoverPopupWindow : MonoBehaviour
	{
		/// <summary>
		/// 失敗要因.
		/// </summary>
		public enum FailedType
		{
			/// <summary>
			/// Illegal is what Open resets to and means no failure cause was recorded; ConnectError
			/// and EventEnd are set by Co_Continue or Co_NetExceptionFail.
			/// </summary>
			Illegal = 0,		// 無効.
			ConnectError,		// 接続エラー.
			EventEnd,			// イベント終了.
		}
		
		/// <summary>
		/// 最大キャラ数.
		/// </summary>
		public const int MULTI_CURE_MEMBER_MAX = 5;
		
		/// <summary>
		/// 回復種別.
		/// </summary>
		public enum RecoverType
		{
			RecoverOnly,	// 回復のみ(クエストも戦闘再開もしない).
			RecoverTeam,	// パーティ内のキャラのみ回復する.
			Continue,		// 戦闘再開.
			RecoverAP,		// AP回復.
			RecoverAPFull,	// AP全回復(上限値を超えて全回復).
			RecoverAp4Pvp,	// PvPのAP回復.
			/// <summary>
			/// RecoverTeam and RecoverAltogether both use LIME and are sent as multi-character
			/// cures; only RecoverAltogether asks for one item per started group of five
			/// characters.
			/// </summary>
			RecoverAltogether,	// 残りのキャラ全員も回復する.
		}
		/// <summary>
		/// 回復種別.
		/// </summary>
		public RecoverType mRecoverType { get; set; }

		/// <summary>
		/// 回復対象のキャラ配列
		/// </summary>
		public List<int> mCharactorIDList { get; set; }
		
		/// <summary>
		/// -1 means no item chosen yet; Open resets it, Co_Popup sets it from mRecoverType, and
		/// Co_RecoverAp does nothing while it is still -1.
		/// </summary>
		private int mUseItemID = -1;
		/// <summary>
		/// Next phase coroutine, held only until NextUpdate starts it; Exit also clears it.
		/// </summary>
		private System.Collections.IEnumerator m_workPhase;

		/// <summary>
		/// 対象キャラのコンディション.
		/// </summary>
		private LandeLor.Game.Dy.DyConst.Condition mCharactorCondition { get; set; }
		
		/// <summary>
		/// 対象キャラの名前.
		/// </summary>
		private string mCharactorName { get; set; }

		/// <summary>
		/// Item used by RecoverAP and RecoverAPFull unless ApRecoverItemID replaces it before Open.
		/// </summary>
		private int mApRecoverItemID = 5000007;	
		public int ApRecoverItemID { set { mApRecoverItemID = value; } }

		/// <summary>
		/// Owned count required by RecoverAPFull and RecoverAp4Pvp; owning fewer routes the Yes
		/// button to the shop.
		/// </summary>
		private int mNeedItemNum = 1;
		public int NeedItemNum { set { mNeedItemNum = value; } }

		/// <summary>
		/// Sent by Co_RecoverAp4Pvp; while it is -1 that phase ends before any request.
		/// </summary>
		private int mEventId = -1;
		public int EventId { set { mEventId = value; } }

		// コンテンツ種別.
		public LandeLor.Net.NetClosetUseConditionRecoveryItem.ContentsType mContentsType { get; set; }

		/// <summary>
		/// ウィンドウが開かれているかどうか.
		/// </summary>
		public bool mVisible { get; private set; }

		/// <summary>
		/// 許可フラグを更新するかどうか.
		/// </summary>
		public bool doRefresh { get; private set; }
		
		/// <summary>
		/// 成功したかどうか.
		/// </summary>
		public bool isSuccess { get; private set; }
		
		/// <summary>
		/// 失敗要因.
		/// </summary>
		public FailedType mFailedType { get; private set; }

		/// <summary>
		/// ポップアップの返答.
		/// </summary>
		private enum PopupReturnCode
		{
			Illegal = 0,	// 無効.
			Yes,			// はい.
			Cancel,			// いいえ.
			Shop,			// ショップへ.
			ShopMC,			// ショップ(MC購入)へ.
			Retire,			// リタイア.
			Back,			// 前の画面へ.
		}

		/// <summary>
		/// These starting values persist across opens. Open resets only mVisible, isSuccess,
		/// doRefresh, mUseItemID and mFailedType, and the character name and condition are
		/// refreshed only when Co_Popup gets a non-empty list and a character database.
		/// </summary>
		public RecoverPopupWindow()
		{
			this.mContentsType = LandeLor.Net.NetClosetUseConditionRecoveryItem.ContentsType.Illegal;
			this.isSuccess = false;
			this.mVisible = false;
			this.doRefresh = false;
			this.mCharactorCondition = LandeLor.Game.Dy.DyConst.Condition.Normal;
			this.mCharactorName = string.Empty;
		}


		/// <summary>
		///開始時に呼ばれる.
		/// </summary>
		private void Awake()
		{
		}

		/// <summary>
		/// 開始時に呼ばれる.
		/// </summary>
		private void Start()
		{
		}

		/// <summary>
		/// 頻繁に呼ばれる.
		/// </summary>
		private void Update()
		{
		}

		/// <summary>
		/// ウィンドウを開く.
		/// </summary>
		public void Open()
		{
			// mRecoverType, mCharactorIDList and the item and event setters must be assigned
			// before calling, because Co_Popup reads them when it builds the message.
			this.mVisible = true;
			this.isSuccess = false;
			this.doRefresh = false;
			this.mUseItemID = -1;
			this.mFailedType = FailedType.Illegal;
			
			StartCoroutine(this.Co_Start());
		}
		
		
		/// <summary>
		/// メニュー開始.
		/// </summary>
		private IEnumerator Co_Start()
		{
			// メニュータッチ制御を禁止にする.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchControlType.EXCEPTION_TUTORIAL, false);

			// 文字列一覧の読み込みリクエストを投げてメモリ上に展開するまで待機.
			SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.item);
			// The item sheet is requested and polled every frame until loaded, before any popup
			// text is built.
			while (SingletonBehaviour<MessageLoader>.Instance.IsLoading == true)
			{
				yield return null;
			}

			// Continue is paid from udb.totalMC rather than an owned item count, so the item list
			// is refreshed only for the other types.
			if (this.mRecoverType != RecoverType.Continue)
			{
				// ユーザーアイテムの取得通信.
				NetUserGetItemList net_get_list = new NetUserGetItemList();
				yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net_get_list));
			}

			// ポップアップ表示.
			this.m_workPhase = this.Co_PopupStart();
			this.NextUpdate();
		}
		
		#region state switch
		/// <summary>
		/// ウィンドウ終了.
		/// </summary>
		private void Exit()
		{
			// メニュータッチ制御を許可に戻す.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchControlType.EXCEPTION_TUTORIAL, true);
			
			this.mVisible = false;
			this.m_workPhase = null;
		}
		
		/// <summary>
		/// 次の実行.
		/// </summary>
		private void NextUpdate()
		{
			// StartCoroutine runs the phase on its own and returns at once, so the caller keeps
			// going; every phase must therefore end by scheduling its successor or calling Exit.
			this.StartCoroutine(this.m_workPhase);
			this.m_workPhase = null;
		}
		#endregion

		/// <summary>
		/// ポップアップ開始.
		/// </summary>
		private IEnumerator Co_PopupStart()
		{
			PopupReturnCode popup_ret = PopupReturnCode.Illegal;
			// An iterator cannot return a value, so Co_Popup reports the chosen code through this
			// lambda; popup_ret stays Illegal if it never calls back.
			yield return StartCoroutine(this.Co_Popup(result => popup_ret = result));

			switch (popup_ret)
			{
				case PopupReturnCode.Yes:
					// RecoverOnly, RecoverTeam and RecoverAltogether fall to the final else and
					// share Co_Recover; the AP types split by whether the request asks for full
					// recovery.
					if (this.mRecoverType == RecoverType.Continue)
					{
						this.m_workPhase = this.Co_Continue();
						this.NextUpdate();
					}
					else if (this.mRecoverType == RecoverType.RecoverAP)
					{
						this.m_workPhase = this.Co_RecoverAp(false);
						this.NextUpdate();
					}
					else if (this.mRecoverType == RecoverType.RecoverAPFull)
					{
						this.m_workPhase = this.Co_RecoverAp(true);
						this.NextUpdate();
					}
					else if (this.mRecoverType == RecoverType.RecoverAp4Pvp)
					{
						this.m_workPhase = this.Co_RecoverAp4Pvp();
						this.NextUpdate();
					}
					else
					{
						this.m_workPhase = this.Co_Recover();
						this.NextUpdate();
					}
					break;

				case PopupReturnCode.Cancel:
					this.Exit();
					break;

				case PopupReturnCode.Shop:
					{
						// ショップウィンドウを表示する.
						SingletonMonoBehaviour<WindowManager>.Instance.Open(UIAssetManager.Type.ShopWindow, null);
						
						// ウィンドウが表示され終わるまで待機.
						while (SingletonMonoBehaviour<WindowManager>.Instance.isAnyVisible == false)
						{
							yield return null;
						}
						
						// ショップを処理.
						this.m_workPhase = this.Co_ShopStart();
						this.NextUpdate();
					}
					break;
					
				case PopupReturnCode.ShopMC:
					{
						// ショップMCウィンドウを表示する.
						SingletonMonoBehaviour<WindowManager>.Instance.Open(UIAssetManager.Type.ShopMCWindow, null);
						
						// ウィンドウが表示され終わるまで待機.
						while (SingletonMonoBehaviour<WindowManager>.Instance.isAnyVisible == false)
						{
							yield return null;
						}
						
						// ショップを処理.
						this.m_workPhase = this.Co_MCStart();
						this.NextUpdate();
					}
					break;
					
				// Co_Popup returns Retire only when Continue is declined.
				case PopupReturnCode.Retire:
					this.m_workPhase = this.Co_RetireConfirmStart();
					this.NextUpdate();
					break;
			}
		}
		
		/// <summary>
		/// ポップアップ.
		/// </summary>
		private IEnumerator Co_Popup(System.Action<PopupReturnCode> callback)
		{
			string message = string.Empty;
			bool do_shop = false;										// ショップに飛ばすかどうか.
			// MC price of one continue, compared against udb.totalMC below.
			int continue_use_num = Database.Instance.battle.continueQuartzCount;	// 戦闘再開に必要なクォーツの数.
			int cure_together_use_num = 0;	// 回復に必要なアイテムの数.

			// キャラクターチェック.
			CharacterDatabase cdb = Database.Instance != null ? Database.Instance.chara : null;
			// Only the first listed character supplies the name and condition used in
			// single-target messages. The RecoverAltogether item count rounds up per group of
			// MULTI_CURE_MEMBER_MAX, matching Co_Recover's batches: 7 characters give ceil(7 / 5)
			// = 2 items, and 5 give 1.
			if (this.mCharactorIDList != null && this.mCharactorIDList.Count > 0)
			{
				if (cdb != null)
				{
					this.mCharactorName = cdb.GetFullName(this.mCharactorIDList[0]);
					this.mCharactorCondition = cdb.GetData_(this.mCharactorIDList[0]).condition;
				}
				
				// 回復に必要なアイテム数の計算.
				cure_together_use_num = Mathf.CeilToInt((float)this.mCharactorIDList.Count / MULTI_CURE_MEMBER_MAX);
			}
			
			// アイテム名.
			string itemName = string.Empty;
			// アイテム数.
			int itemHasNum = 0;
			
			// ユーザーデータベース取得.
			UserData udb = Database.Instance.user;

			// 文字列表示機構取得.
			MessageBank msgBank = MessageManager.Instance.GetBank("common");
			
			// The system popup is a shared instance, so its style, text and callbacks are set
			// again in every phase before it is opened.
			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(
				PopupWindow.WindowType.TitleBodyHave,
				PopupWindow.ButtonType.Double
			);
			
			switch (mRecoverType)
			{
			case RecoverType.RecoverOnly:
				this.mUseItemID = (int)Item.Type.PILCH;	// 回復アイテムID.
				itemName = DyUtility.GetItemName(this.mUseItemID);
				// The two single-target labels take the character name and the item name in
				// opposite argument order.
				if (mCharactorCondition == DyConst.Condition.HighTension)
				{
					// キャラクターがハイテンション状態.
					message = msgBank.GetMessageByLabel("recover_item_single_before_extention", 0);
					message = string.Format(message, this.mCharactorName, itemName);
				}
				else
				{
					message = msgBank.GetMessageByLabel("recover_item_single_before", 0);
					message = string.Format(message, itemName, this.mCharactorName);
				}
				itemHasNum = LanbeTix.SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(this.mUseItemID);

				popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				break;
			
			case RecoverType.RecoverTeam:
				this.mUseItemID = (int)Item.Type.LIME;	// 回復アイテムID.
				itemName = DyUtility.GetItemName(this.mUseItemID);
				message = msgBank.GetMessageByLabel("recover_item_multi_befor", 0);
				message = string.Format(message, itemName);
				itemHasNum = LanbeTix.SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(this.mUseItemID);

				popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				break;
				
			case RecoverType.Continue:
				this.mUseItemID = (int)Item.Type.QUARTZ;	// 回復アイテムID.
				itemName = DyUtility.GetItemName(this.mUseItemID);
				message = msgBank.GetMessageByLabel("continue_before", 0);
				message = string.Format(message, itemName, continue_use_num);
				// For Continue the have-count is the user's MC total, not an item quantity.
				itemHasNum = (int)udb.totalMC;

				popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				break;
				
			case RecoverType.RecoverAP:
				this.mUseItemID = this.mApRecoverItemID;	// 回復アイテムID.
				itemName = DyUtility.GetItemName(this.mUseItemID);
				message = msgBank.GetMessageByLabel("recover_item_ap_befor", 0);
				message = string.Format(message, itemName);
				itemHasNum = LanbeTix.SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(this.mUseItemID);

				popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				break;
				
			case RecoverType.RecoverAPFull:
				this.mUseItemID = this.mApRecoverItemID;	// 回復アイテムID.
				itemName = DyUtility.GetItemName(this.mUseItemID);
				message = msgBank.GetMessageByLabel("recover_full_item_ap_befor", 0);
				message = string.Format(message, itemName);
				itemHasNum = LanbeTix.SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(this.mUseItemID);

				popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				break;
				
			case RecoverType.RecoverAp4Pvp:
				this.mUseItemID = (int)Item.Type.DRIVE;	// 回復アイテムID.
				itemName = DyUtility.GetItemName(this.mUseItemID);
				message = msgBank.GetMessageByLabel("recover_pvp_item_ap_befor", 0);
				message = string.Format(message, itemName);
				itemHasNum = LanbeTix.SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(this.mUseItemID);

				popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				break;
			case RecoverType.RecoverAltogether:
				this.mUseItemID = (int)Item.Type.LIME;	// 回復アイテムID.
				itemName = DyUtility.GetItemName(this.mUseItemID);
				message = msgBank.GetMessageByLabel("recover_item_altogether_befor", 0);
				// This message also takes the needed item count and the list size, for example 2
				// and 7.
				message = string.Format(message, itemName, cure_together_use_num, this.mCharactorIDList.Count);
				itemHasNum = LanbeTix.SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(this.mUseItemID);

				popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
				break;
			}
			// The shortage checks run in order and the first match wins. Because the generic
			// itemHasNum <= 0 test comes before the RecoverAltogether test, owning 0 LIME shows
			// recover_item_not_found, while owning 1 when 2 are needed shows
			// recover_item_shortage. RecoverOnly, RecoverTeam and RecoverAP treat any count above
			// zero as enough.
			if (this.mRecoverType == RecoverType.RecoverAP && itemHasNum <= 0)
			{
				do_shop = true;	// ショップに飛ばす.
				message = msgBank.GetMessageByLabel("recover_item_ap_not_found", 0);
				message = string.Format(message, itemName);
			}
			else if (this.mRecoverType == RecoverType.RecoverAPFull && itemHasNum < mNeedItemNum)
			{
				do_shop = true;	// ショップに飛ばす.
				message = msgBank.GetMessageByLabel("recover_full_ap_item_not_found", 0);
				message = string.Format(message, itemName);
			}
			else if (this.mRecoverType == RecoverType.RecoverAp4Pvp && itemHasNum < mNeedItemNum)
			{
				do_shop = true;	// ショップに飛ばす.
				message = msgBank.GetMessageByLabel("recover_pvp_item_ap_not_found", 0);
				message = string.Format(message, itemName);
			}
			else if (this.mRecoverType != RecoverType.Continue && itemHasNum <= 0)
			{
				do_shop = true;	// ショップに飛ばす.
				message = msgBank.GetMessageByLabel("recover_item_not_found", 0);
				message = string.Format(message, itemName);
			}
			else if (this.mRecoverType == RecoverType.Continue && itemHasNum < continue_use_num)
			{
				do_shop = true;	// ショップに飛ばす.
				message = msgBank.GetMessageByLabel("continue_shortage_mc", 0);
				message = string.Format(message, itemName, continue_use_num);
			}
			else if (this.mRecoverType == RecoverType.RecoverAltogether && itemHasNum < cure_together_use_num)
			{
				do_shop = true;	// ショップに飛ばす.
				message = msgBank.GetMessageByLabel("recover_item_shortage", 0);
				message = string.Format(message, itemName);
			}
			
			PopupReturnCode ret = PopupReturnCode.Illegal;
			bool isOk = false;
			
			message = string.Format(message, itemName);

			popup.SetupHaveNumber(this.mUseItemID, itemHasNum, false);
			popup.SetupText(string.Empty, message);
			// Yes sits on the right (SetupButtonText(No, Yes)), so only a right-button click
			// counts as acceptance; closing the popup without a click leaves isOk false and is
			// handled like No.
			popup.onClick = (int idx) => {
				popup.onClick = null;
				isOk = idx == (int)PopupWindow.ButtonPos.RIGHT;
			};
			popup.onClosed = () => {
				popup.onClosed = null;
			};
			popup.Open();
			
			// Blocks the flow until the player closes the popup; onClick has already stored the
			// choice by then.
			while (popup.visible == true)
			{
				yield return null;
			}

			// 使用するボタンにより処理を分ける.
			if(isOk == false)
			{
				// 「いいえ」ボタン押された時.
				if (this.mRecoverType == RecoverType.Continue)
				{
					// リタイア勧告.
					ret = PopupReturnCode.Retire;
				}
				else
				{
					// Declining any type other than Continue just closes the window through
					// Cancel.
					ret = PopupReturnCode.Cancel;
				}
			}
			else
			{
				// Accepting while short on items opens a shop instead of spending; Continue goes
				// to the MC shop because it is paid in MC.
				if (do_shop)
				{
					// ショップに飛ばす.
					if (this.mRecoverType == RecoverType.Continue)
					{
						// 戦闘再開の場合はショップMCで購入出来るようにする.
						ret = PopupReturnCode.ShopMC;
					}
					else
					{
						ret = PopupReturnCode.Shop;
					}
				}
				else
				{
					ret = PopupReturnCode.Yes; 
				}
			}
			
			// The chosen code goes back to Co_PopupStart, which starts the next phase.
			if (callback != null)
			{
				callback(ret);
			}
			
			//メニュータッチ制御を許可に戻す
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchControlType.EXCEPTION_TUTORIAL, true);
		}
		
		/// <summary>
		/// アイテムにより回復させる.
		/// </summary>
		private IEnumerator Co_RecoverAp(bool _b_full)
		{
			if (this.mUseItemID == -1)
			{
				// 無効.
				yield break;
			}
			
			// ロード画像Visible ON.
			LanbeTix.Singleton<IndicatorController>.Instance.Show();
			
			// _b_full is passed straight to the request and is true only for RecoverAPFull.
			LandeLor.Net.NetEventUseEventItem net = new LandeLor.Net.NetEventUseEventItem(this.mUseItemID, _b_full);

			PopupWindow popup = GameManager.Instance.systemPopup;

			// 文字列表示機構取得.
			MessageBank msgBank = MessageManager.Instance.GetBank("common");
			
			string message = string.Empty;

			// Exception failures go to OnCallback_NetExceptionFail, which records EventEnd or
			// ConnectError in mFailedType; isSuccess is still set from returnCode below.
			net.exceptionFailCallback = this.OnCallback_NetExceptionFail;
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));

			// ロード画像Visible OFF.
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();

			// A returnCode of 0 is success; only then is a confirmation popup shown before
			// exiting.
			if (net.returnCode == 0)
			{
				this.isSuccess = true;
				
				// 成功メッセージ.
				message = msgBank.GetMessageByLabel("recover_item_ap_after", 0);
			
				// メッセージウィンドウ表示
				popup.SetupWindowStyle(
					PopupWindow.WindowType.Body,
					PopupWindow.ButtonType.Single
				);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, message);
				popup.onClosed = () => {
					popup.onClick = null;
				};
				popup.Open();
			
				while (popup.visible == true)
				{
					yield return null;
				}
			}
			else
			{
				this.isSuccess = false;
			}
			
			this.Exit();
			// doRefresh is set on success and failure alike, after Exit has already cleared
			// mVisible.
			this.doRefresh = true;
		}
		
		/// <summary>
		/// アイテムによりPvPのAPを回復させる.
		/// </summary>
		private IEnumerator Co_RecoverAp4Pvp()
		{
			if (this.mEventId == -1)
			{
				// 無効.
				yield break;
			}
		
			// ロード画像Visible ON.
			LanbeTix.Singleton<IndicatorController>.Instance.Show();
		
			LandeLor.Net.NetPvpUseItem net = new LandeLor.Net.NetPvpUseItem(this.mEventId);

			PopupWindow popup = GameManager.Instance.systemPopup;

			// 文字列表示機構取得.
			MessageBank msgBank = MessageManager.Instance.GetBank("common");
		
			string message = string.Empty;

			net.exceptionFailCallback = this.OnCallback_NetExceptionFail;
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));

			// ロード画像Visible OFF.
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();

			// Mirrors Co_RecoverAp: a success popup only on returnCode 0, then Exit and doRefresh
			// either way.
			if (net.returnCode == 0)
			{
				this.isSuccess = true;
			
				// 成功メッセージ.
				message = msgBank.GetMessageByLabel("recover_pvp_item_ap_after", 0);
				
				// メッセージウィンドウ表示
				popup.SetupWindowStyle(
					PopupWindow.WindowType.Body,
					PopupWindow.ButtonType.Single
				);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, message);
				popup.onClosed = () => {
					popup.onClick = null;
				};
				popup.Open();
			
				while (popup.visible == true)
				{
					yield return null;
				}
			}
			else
			{
				this.isSuccess = false;
			}
			
			this.Exit();
			this.doRefresh = true;
		}
		
		/// <summary>
		/// クローゼットに回復させる.
		/// </summary>
		private IEnumerator Co_Recover()
		{
			// ロード画像Visible ON.
			LanbeTix.Singleton<IndicatorController>.Instance.Show();

			PopupWindow popup = GameManager.Instance.systemPopup;

			// 文字列表示機構取得.
			MessageBank msgBank = MessageManager.Instance.GetBank("common");
			
			string message = string.Empty;
			
			// A null or empty list shows recover_error and exits with isSuccess false and
			// doRefresh unset.
			if (this.mCharactorIDList == null || this.mCharactorIDList.Count < 1)
			{
				// エラー.
				message = msgBank.GetMessageByLabel("recover_error", 0);

				// ロード画像Visible OFF.
				LanbeTix.Singleton<IndicatorController>.Instance.Hide();
				
				// メッセージウィンドウ表示
				popup.SetupWindowStyle(
					PopupWindow.WindowType.Body,
					PopupWindow.ButtonType.Single
				);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, message);
				popup.onClosed = () => {
					popup.onClick = null;
				};
				popup.Open();
				
				while (popup.visible == true)
				{
					yield return null;
				}
				
				this.Exit();
				yield break;
			}
			
			// 通信.
			LandeLor.Net.NetClosetUseConditionRecoveryItem net = new LandeLor.Net.NetClosetUseConditionRecoveryItem();
			// mContentsType starts as Illegal from the constructor and is sent as it is unless the
			// caller set it.
			net.reqContentsType = mContentsType;
			net.reqCureType =
				(
					this.mRecoverType == RecoverType.RecoverTeam || this.mRecoverType == RecoverType.RecoverAltogether ?
					NetClosetUseConditionRecoveryItem.CureType.Multi :
					NetClosetUseConditionRecoveryItem.CureType.Single
				);
			
			int cnt = 0;

			// Characters are sent in batches of at most MULTI_CURE_MEMBER_MAX, reusing one request
			// object after ClearCharacter: 12 IDs become requests of 5, 5 and 2. The first failed
			// batch ends the flow, and batches already sent are not undone here.
			while (cnt < this.mCharactorIDList.Count)
			{
				// 回復アイテム使用キャラ情報クリア.
				net.ClearCharacter();
				
				// 回復アイテム使用キャラ情報設定.
				int add_cnt = 0;
				while (add_cnt < MULTI_CURE_MEMBER_MAX && cnt < this.mCharactorIDList.Count)
				{
					net.AddCharacter(this.mCharactorIDList[cnt]);
					add_cnt++;
					cnt++;
				}

				yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));

				// A failed batch hides the indicator itself because the normal hide below is never
				// reached.
				if (net.returnCode != 0)
				{
					// ロード画像Visible OFF.
					LanbeTix.Singleton<IndicatorController>.Instance.Hide();
					this.isSuccess = false;
					this.Exit();
					yield break;
				}
			}

			// コンディション情報を取得.
			var net_ccnd = new LandeLor.Net.NetClosetGetCharacterConditionList();
			// Reached only after every batch returned 0.
			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net_ccnd));

			if (DyScene.Instance != null)
			{
				DyScene.Instance.IsNeedGenerateGroup = true;
			}
			// ロード画像Visible OFF.
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();

			// 文字列を設定.
			if (this.mRecoverType == RecoverType.RecoverOnly)
			{
				// mCharactorCondition was captured in Co_Popup before recovery, so the message
				// describes the state that was cured; any condition other than Normal and
				// HighTension uses the tiredness text.
				switch (this.mCharactorCondition)
				{
					case DyConst.Condition.Normal:
						message = msgBank.GetMessageByLabel("recover_item_single_after", 0);
						break;
				
					case DyConst.Condition.HighTension:
						message = msgBank.GetMessageByLabel("recover_item_single_after_hightension", 0);
						break;
				
					default:
						message = msgBank.GetMessageByLabel("recover_item_single_after_tiredness", 0);
						break;
				}

				message = string.Format(message, this.mCharactorName);
			}
			else if (mRecoverType == RecoverType.RecoverAltogether)
			{
				message = msgBank.GetMessageByLabel("recover_item_altogether_after", 0);
				message = string.Format(message, this.mCharactorIDList.Count);
			}
			else
			{
				message = msgBank.GetMessageByLabel("recover_item_multi_after", 0);
			}

			// メッセージウィンドウ表示
			popup.SetupWindowStyle(
				PopupWindow.WindowType.Body,
				PopupWindow.ButtonType.Single
			);
			popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
			popup.SetupText(string.Empty, message);
			popup.onClosed = () => {
				popup.onClick = null;
			};
			popup.Open();

			while (popup.visible == true)
			{
				yield return null;
			}

			// ポップアップ終わったので終了.
			this.isSuccess = true;
			this.Exit();
			this.doRefresh = true;
		}
		
		/// <summary>
		/// 戦闘再開する.
		/// </summary>
		private IEnumerator Co_Continue()
		{	
			// ロード画像Visible ON.
			LanbeTix.Singleton<IndicatorController>.Instance.Show();
			
			// 戦闘結果送信通信.
			SchoolDatabase sdb = Database.Instance.school;
			// The continue request resends the current sortie's score, time and per-character
			// results with ResultType.Continue.
			SortieResultData sortie_result = sdb.sortieResultData;

			INetBattleResult net = null;
			bool bExploreBattle = false;
			// An event quest whose event is an explore battle uses NetExploreBattleResult with the
			// event area index; everything else uses NetBattleResult.
			if(sdb.sortieData.playAreaID.questType == (int)LandeLor.Net.Quest.Type.EVENT && BigEventID.IsExploreBattle(sdb.sortieData.playAreaID.eventID))
			{
				//探索戦闘の場合、こちらの通信を行う
				bExploreBattle = true;
			}
			
			//探索戦闘時とそうでない場合と分岐する
			if(!bExploreBattle)
			{
				//通常戦
				net = new NetBattleResult();
			}
			else
			{
				//探索戦闘
				net = new NetExploreBattleResult(sdb.sortieData.playAreaID.eventID, sdb.sortieData.eventAreaIndex);
			}
		
			// エリアIDクリア.
			net.reqAreaID = sdb.sortieData.playAreaID.areaID;
			
			// リザルトタイプ選択.
			net.reqResultType = LandeLor.Net.NetConst.ResultType.Continue;
			
			// スコア設定.
			net.reqScore = sortie_result.score;

			// Time設定.
			net.reqTime = sortie_result.time;

			int i;

			// キャラクターリザルト設定.
			for (i = 0; i < sortie_result.GetCharacterResultDataNum(); ++i)
			{
				// Each character result of the sortie is copied into the request in index order.
				net.AddCharacterResultData(sortie_result.GetCharacterResultDataByIndex(i));
			}

			yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(net));
				
			// Any nonzero returnCode records ConnectError; this phase sets no
			// exceptionFailCallback.
			if ((int)net.returnCode == 0)
			{
				this.isSuccess = true;
			}
			else
			{
				this.isSuccess = false;
				this.mFailedType = FailedType.ConnectError;
			}

			// ロード画像Visible OFF.
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();

			// Unlike the recovery phases, Continue exits without setting doRefresh.
			this.Exit();
		}
		
		/// <summary>
		/// ショップ開始.
		/// </summary>
		private IEnumerator Co_ShopStart()
		{
			PopupReturnCode popup_ret = PopupReturnCode.Illegal;
			// The shop's result is ignored; once the shop closes, Co_PopupStart rebuilds the popup
			// and reads the owned counts again.
			yield return StartCoroutine(this.Co_Shop(result => popup_ret = result));
			
			// ポップアップを再表示.
			this.m_workPhase = this.Co_PopupStart();
			this.NextUpdate();
		}
		
		/// <summary>
		/// ショップ.
		/// </summary>
		private IEnumerator Co_Shop(System.Action<PopupReturnCode> callback)
		{
			// ショップから戻ってくる時までずっと待機.
			while(SingletonMonoBehaviour<WindowManager>.Instance.isAnyVisible == true)
			{
				yield return null;
			}
			
			// Always reports Back; the caller discards it.
			if (callback != null)
			{
				callback(PopupReturnCode.Back);
			}
		}
		
		/// <summary>
		/// ショップ開始(MC).
		/// </summary>
		private IEnumerator Co_MCStart()
		{
			PopupReturnCode popup_ret = PopupReturnCode.Illegal;
			// Same as Co_ShopStart, but after the MC shop closes.
			yield return StartCoroutine(this.Co_MC(result => popup_ret = result));
			
			// ポップアップを再表示.
			this.m_workPhase = this.Co_PopupStart();
			this.NextUpdate();
		}
		
		/// <summary>
		/// ショップ(MC)
		/// </summary>
		private IEnumerator Co_MC(System.Action<PopupReturnCode> callback)
		{
			// ショップから戻ってくる時までずっと待機.
			while(SingletonMonoBehaviour<WindowManager>.Instance.isAnyVisible == true)
			{
				yield return null;
			}
			
			if (callback != null)
			{
				callback(PopupReturnCode.Back);
			}
		}
		
		/// <summary>
		/// リタイア確認開始.
		/// </summary>
		private IEnumerator Co_RetireConfirmStart()
		{
			PopupReturnCode popup_ret = PopupReturnCode.Illegal;
			// The confirmation's code decides whether to leave or to go back to the continue
			// popup.
			yield return StartCoroutine(this.Co_RetireConfirm(result => popup_ret = result));

			switch (popup_ret)
			{
				// A confirmed retire exits with isSuccess false and mFailedType still Illegal.
				case PopupReturnCode.Retire:
					// リタイア.
					this.Exit();
					break;
				
				// Cancelling the retire returns to the continue popup.
				default:
					// ポップアップを再表示.
					this.m_workPhase = this.Co_PopupStart();
					this.NextUpdate();
					break;
			}
		}

		/// <summary>
		/// リタイア確認.
		/// </summary>
		private IEnumerator Co_RetireConfirm(System.Action<PopupReturnCode> callback)
		{
			PopupReturnCode ret = PopupReturnCode.Illegal;

			bool isRetire = false;			// リタイアするかどうか.
			
			// 文字列取得.
			MessageBank msgBank = MessageManager.Instance.GetBank("common");
			
			// キャンセル確認ポップアップ.
			string message = msgBank.GetMessageByLabel("continue_retire_comfiem_message", 0);
			string title = msgBank.GetMessageByLabel("continue_retire_comfiem_title", 0);
			
			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(
				PopupWindow.WindowType.TitleBody,
				PopupWindow.ButtonType.Double
			);
			// Retire sits on the left, so a LEFT click below means retire; closing without a click
			// counts as cancel.
			popup.SetupButtonText(
				PopupWindow.ButtonTextType.Retire,
				PopupWindow.ButtonTextType.No
			);
			popup.SetupText(title, message);
			popup.onClick = (int idx) => {
				popup.onClick = null;
				isRetire = idx == (int)PopupWindow.ButtonPos.LEFT;
			};
			popup.onClosed = () => {
				popup.onClick = null;
			};
			popup.Open();
			
			while (popup.visible == true)
			{
				yield return null;
			}
			
			// Defaults to Cancel unless the Retire button was clicked.
			if (isRetire)
			{
				ret = PopupReturnCode.Retire;
			}
			else
			{
				ret = PopupReturnCode.Cancel;
			}
			
			if (callback != null)
			{
				callback(ret);
			}
		}
		
		/// <summary>
		/// ネット通信失敗イベント開始.
		/// </summary>
		private IEnumerator Co_NetExceptionFail(LandeLor.Net.NetBase net)
		{
			// Waits for NetController to report completion before reading returnCode.
			while(SingletonBehaviour<NetController>.Instance.isCompleted == false)
			{
				yield return null;
			}

			switch((LandeLor.Net.NetConst.ReturnCode)(int)net.returnCode)
			{
				// An expired event shows its own popup with touch blocked, then records EventEnd;
				// every other code records ConnectError.
				case LandeLor.Net.NetConst.ReturnCode.EVENT_OUT_PERIOD:
					//イベント終了イベントが起きていたら、それは優先して処理
					
					//メニュータッチ制御を禁止にする
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchControlType.EXCEPTION_TUTORIAL, false);
					
					PopupWindow popup = GameManager.Instance.systemPopup;
					MessageBank msgBank = MessageManager.Instance.GetBank("common");
					string message = msgBank.GetMessageByLabel("net_error_event_expired", 0);
					
					//「申し訳ありません、イベントの受付時間が終了しました。」のポップアップ表示
					popup.SetupWindowStyle(
						PopupWindow.WindowType.Body,
						PopupWindow.ButtonType.Single
					);
					popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
					popup.SetupText(string.Empty, message);
					popup.onClosed = () => {
						popup.onClick = null;
					};
					popup.Open();
					
					while(popup.visible == true)
					{
						yield return null;
					}

					//メニュータッチ制御を許可に戻す
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.eTouchControlType.EXCEPTION_TUTORIAL, true);
					
					//失敗要因設定
					this.mFailedType = FailedType.EventEnd;
					break;
				
				default:
					//他の共通系のネット失敗イベントが起きていたら、入っている処理に入る

					//失敗要因設定
					this.mFailedType = FailedType.ConnectError;
					break;
			}
		}
		
		/// <summary>
		/// ネット通信失敗イベント.
		/// </summary>
		public void OnCallback_NetExceptionFail(LanbeTix.Net.UrlRequest request)
		{
			// Casts the request to NetBase and handles it in a coroutine so the popup can wait
			// across frames.
			StartCoroutine(this.Co_NetExceptionFail(request as LandeLor.Net.NetBase));
		}
	}
}
