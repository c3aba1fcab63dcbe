/*
 * Drives a layout-built popup dialog that shows one of ten window layouts (titled text, web view,
 * text input, friend request, item, a purchase with a quantity, and so on) with one or two
 * buttons. InitializeFromLayout must run first. It looks up each layout's views by formatted
 * ex-ids into one WindowInfo per WindowType, wires the button and input-field components back to
 * this class, and measures the web-view area. Setup then loads the mask, friend card and item
 * icons asynchronously. Callers fill the public properties through the Setup* methods and then
 * call Open, which applies them to the window chosen by windowType. Per-frame behaviour runs
 * through the mUpdate delegate: Idle, Open (waiting on the in animation), Stay, CloseWait (polling
 * doClose), Close (waiting on the out animation), then back to Idle, where onClosed fires.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Menu;
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// Open reads most of the configuration once. Values set after Open don't show until the next
	/// Open, except buyNum, buyPrice and haveCost, which Update_Stay reads every frame.
	/// </summary>
	public class PopupWindow : LayoutUGUIScriptBase
	{
		public enum ButtonType
		{
			Single,
			Double,
		}

		/// <summary>ボタンの位置(onClick の番号).</summary>
		public enum ButtonPos
		{
			LEFT = 0,
			RIGHT = 1,
		}

		/// <summary>ボタンの番号(onClick の番号. 1ボタンの窓は右の枠を使う).</summary>
		public enum ButtonIndex
		{
			Double_Left = (int)ButtonPos.LEFT,
			Single_or_Double_Right = (int)ButtonPos.RIGHT,
		}

		/// <summary>
		/// Order matters here. Index i maps to layout number i + 1 in the ex-ids, so TitleBody is
		/// pop_01, WebView is pop_03 and FriendRequest is pop_06. The same index is also the
		/// animation frame that Open sets on every part-type table.
		/// </summary>
		public enum WindowType
		{
			TitleBody,
			Body,
			WebView,
			TitleBodyHave,
			Input,
			FriendRequest,
			Recover,
			ShopMulti,
			Item,
			Enemy,
		}

		public enum CurrencyType
		{
			MC,
			Jewel,
		}

		/// <summary>
		/// Each value is used directly as the frame number on a button's text layout, so the order
		/// must match the text frames in the layout.
		/// </summary>
		public enum ButtonTextType
		{
			Yes,
			No,
			Return,
			Retire,
			Retry,
			Title,
			Close,
			Cancel,
			OK,
			Send,
			Search,
			Buy,
			Exchange,
		}

		/// <summary>
		/// Used as the frame number of the input root layout in Open: Short is 0 and Long is 1.
		/// </summary>
		public enum InputTextType
		{
			Short, // 短いバージョン
			Long, // 長いバージョン
		}

		/// <summary>
		/// Open casts this straight to UnityEngine.UI.InputField.ContentType, so the members must
		/// keep the same order as that enum.
		/// </summary>
		public enum InputFieldContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom,
		}

		/// <summary>
		/// Views found for one WindowType. Lists stay empty when the layout lacks those parts.
		/// buttonBaseList and buttonTextList line up index-for-index with buttonList.
		/// </summary>
		private class WindowInfo
		{ 
			public AbsoluteLayout absPopType;
			public Text textTitle;
			public Text textBody;
			public Text textSubBody;
			public LoadImageIcon costItem;
			public ManualNumberDigit haveNum;
			public List<InputField> textInputList;
			public ManualNumberDigit buyNum;
			public ManualNumberDigit buyTotalPrice;
			public List<AbsoluteLayout> buttonList;
			public List<AbsoluteLayout> buttonBaseList;
			public List<AbsoluteLayout> buttonTextList;
			public List<AbsoluteLayout> inputList;
			public List<AbsoluteLayout> buyButtonList;

			public WindowInfo()
			{
				textInputList = new List<InputField>();
				buttonList = new List<AbsoluteLayout>();
				buttonBaseList = new List<AbsoluteLayout>();
				buttonTextList = new List<AbsoluteLayout>();
				inputList = new List<AbsoluteLayout>();
				buyButtonList = new List<AbsoluteLayout>();
			}
		}

		private const int INPUT_FIELD_BUTTON_NUMBER = -1;
		private const int SHORT_COST_UV_KEY = 1;

		[SerializeField] private LayoutUGUIRuntime mLayoutRuntime;
		[SerializeField] private LoadImageIcon mCostItemIcon;
		[SerializeField] private ManualNumberDigit mHaveNum;
		[SerializeField] private ManualNumberDigit mBuyNum;
		[SerializeField] private ManualNumberDigit mBuyTotalPrice;
		[SerializeField] private CmnItemItem mItemImage;
		[SerializeField] private CmnItemItem mBuyItemImage;
		[SerializeField] private CmnItemItem mItemImage02;
		[SerializeField] private RectTransform m_attachItem;
		[SerializeField] private RectTransform m_attachBuyItem;
		[SerializeField] private RectTransform m_attachItem02;
		[SerializeField] private RawImageEx mPayImage;

		/// <summary>
		/// Current state of the per-frame state machine. Close compares it with Update_Stay to
		/// decide whether closing may begin.
		/// </summary>
		private Action mUpdate;
		/// <summary>
		/// Text frame for each button slot. It is sized to the ButtonTextType count and filled with
		/// Yes, but Open reads only as many slots as the current window has buttons.
		/// </summary>
		private List<ButtonTextType> mButtonTextList;
		private CmnMenuMask mMask;
		private ComFriendItem mFriend;
		/// <summary>
		/// Indexed by (int)windowType, one entry per WindowType in declaration order.
		/// </summary>
		private List<WindowInfo> mWindowList;
		/// <summary>
		/// Screen rectangle for the native web view, with y measured from the top of the screen.
		/// </summary>
		private Rect mWebViewScreenRect;

		public WindowType windowType { get; private set; }
		public ButtonType buttonType { get; private set; }
		public InputTextType inputType { get; private set; }
		public int inputLimit { get; private set; }
		public InputFieldContentType inputContentType { get; private set; }
		public int clickButtonIndex { get; private set; }

		public string titleText { get; set; }
		public string bodyText { get; set; }
		public string bodySubText { get; set; }
		public string inputDefaultText { get; set; }

		public string url { get; set; }

		public int costItemID { get; set; }
		public int haveNum { get; set; }
		public bool isPay { get; set; }
		public int buyNum { get; set; }
		public int buyPrice { get; set; }
		public int haveCost { get; set; }
		public int enableMaxNum { get; set; }
		/// <summary>
		/// Recomputed every frame in Update_Stay as buyPrice * buyNum.
		/// </summary>
		public int buyTotalPrice { get; private set; }

		public OtherUserData userData { get; set; }
		public int eventID { get; set; }

		public int itemID { get; set; }
		public int itemNum { get; set; }


		public bool visible { get; private set; }

		public bool enableButtonClickClose { get; set; }
		public Action<int> onClick { get; set; }
		public Func<bool> doClose { get; set; }
		public Action onClosed { get; set; }

		public Action<string> onChangedInputText { get; set; }
		public Action<string> onEditedInputText { get; set; }

		/// <summary>
		/// In two-button mode, slot 0 gets base frame 1 and slot 1 gets frame 0. This reverses the
		/// identity order used for a single button.
		/// </summary>
		private static int[] cBTNBASE_DOUBLE_FRAME_TBL = new int[]
		{
			1,
			0,
		};

		/// <summary>
		/// Hides the children and stops layout updates until Open turns them back on.
		/// </summary>
		private void Awake()
		{
			SetActive(false);
		}

		/// <summary>
		/// Ensures mUpdate is set before the first Update call even if InitializeFromLayout has not
		/// run, since Update invokes the delegate without a null check.
		/// </summary>
		private void Start()
		{
			// 閉じきるまでは何もしない
			mUpdate = Update_Idle;
		}

		void Update()
		{
			mUpdate();
		}

		/// <summary>
		/// Must run before Open or any SetupButton* call, because it creates mButtonTextList and
		/// mWindowList. It always returns true. Close on button click is enabled by default here.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			enableButtonClickClose = true;

			// ボタンのテキスト
			mButtonTextList = new List<ButtonTextType>(Utility.EnumCount<ButtonTextType>());
			for (int i = 0; i < Utility.EnumCount<ButtonTextType>(); i++)
			{
				mButtonTextList.Add(ButtonTextType.Yes);
			}

			mUpdate = Update_Idle;

			mWindowList = new List<WindowInfo>(Utility.EnumCount<WindowType>());
			for (int i = 0; i < Utility.EnumCount<WindowType>(); i++)
			{
				WindowInfo windowInfo = new WindowInfo();

				// Ex-ids count from 1 with two digits, so index 0 looks for suffix 01 and index 9
				// for suffix 10.
				int layoutNumber = i + 1;

				// パーツタイプ
				windowInfo.absPopType = layout.FindViewByExId(string.Format("swtbl_pop_type_pop_{0:D2}", layoutNumber)) as AbsoluteLayout;
				// メインウィンドウのテキスト
				// タイトル
				TextView textView = windowInfo.absPopType.FindViewByExId(string.Format("sw_pop_{0:D2}_poptxt_00", layoutNumber)) as TextView;
				if (textView != null)
				{
					windowInfo.textTitle = LayoutUGUIUtility.SearchComponent<Text>(mLayoutRuntime, textView);
				}
				// 本文
				textView = windowInfo.absPopType.FindViewByExId(string.Format("sw_pop_{0:D2}_poptxt_01", layoutNumber)) as TextView;
				if (textView != null)
				{
					windowInfo.textBody = LayoutUGUIUtility.SearchComponent<Text>(mLayoutRuntime, textView);
				}
				// 本文2
				textView = windowInfo.absPopType.FindViewByExId(string.Format("sw_pop_{0:D2}_poptxt_02", layoutNumber)) as TextView;
				if (textView != null)
				{
					windowInfo.textSubBody = LayoutUGUIUtility.SearchComponent<Text>(mLayoutRuntime, textView);
				}

				// ボタン
				for (int j = 0; j < 2; j++)
				{
					string popType = string.Format("swtbl_pop_{0:D2}_btn_pop_a1_anim_{1:D}", layoutNumber, j + 1);
					AbsoluteLayout button = windowInfo.absPopType.FindViewByExId(popType) as AbsoluteLayout;
					if (button != null)
					{
						windowInfo.buttonList.Add(button);

						// Only the first PopupWindowButton found under the slot is wired back to
						// OnClick.
						PopupWindowButton[] popupWindowButton = LayoutUGUIUtility.SearchComponentsInChildren<PopupWindowButton>(mLayoutRuntime, button);
						if (popupWindowButton != null)
						{
							popupWindowButton[0].buttonIndex = j;
							popupWindowButton[0].onClick = (int _buttonIndex) => { OnClick(_buttonIndex); };
							popupWindowButton[0].onClick_Number = null;
						}

						// ボタンの箱
						AbsoluteLayout buttonTextLayout = button.FindViewByExId("sw_btn_btn_txt") as AbsoluteLayout;
						AbsoluteLayout buttonBase = button.FindViewByExId("sw_btn_btn") as AbsoluteLayout;
						windowInfo.buttonBaseList.Add(buttonBase);
						windowInfo.buttonTextList.Add(buttonTextLayout);
					}
				}

				// 入力用テキストフィールドレイアウト
				string uiType = string.Format("sw_pop_{0:D2}_input", layoutNumber);
				AbsoluteLayout inputLayoutParts = windowInfo.absPopType.FindViewByExId(uiType) as AbsoluteLayout;
				if (inputLayoutParts != null)
				{
					windowInfo.inputList.Add(inputLayoutParts);

					// Each input layout holds two field variants, _01 and _02. j is the fieldIndex
					// that OnClickInputField later uses to pick from textInputList.
					for (int j = 0; j < 2; j++)
					{
						AbsoluteLayout inputPartsTypeLayout = inputLayoutParts.FindViewByExId(string.Format("swtbl_input_input_{0:D2}", j + 1)) as AbsoluteLayout;
						// フィールドボタン
						PopupWindowInputFieldButton[] popupWindowInputFieldButton = LayoutUGUIUtility.SearchComponentsInChildren<PopupWindowInputFieldButton>(mLayoutRuntime, inputPartsTypeLayout);
						if (popupWindowInputFieldButton != null)
						{
							popupWindowInputFieldButton[0].fieldIndex = j;
							popupWindowInputFieldButton[0].onClick = (int _fieldIndex) => { OnClickInputField(_fieldIndex); };
						}

						InputField[] inputField = LayoutUGUIUtility.SearchComponentsInChildren<InputField>(mLayoutRuntime, inputPartsTypeLayout);
						if (inputField != null)
						{
							InputField uguiInputField = inputField[0];
							// Every window's fields feed the same two handlers, so
							// onChangedInputText and onEditedInputText fire no matter which window
							// is shown.
							uguiInputField.onValueChanged.AddListener(OnCallbackChangedInputText);
							uguiInputField.onEndEdit.AddListener(OnCallbackEditedInputText);

							windowInfo.textInputList.Add(uguiInputField);
						}
					}
				}
				// 必要ポイント アイコン
				windowInfo.costItem = mCostItemIcon;

				// 所持数
				windowInfo.haveNum = mHaveNum;

				// 購入数
				windowInfo.buyNum = mBuyNum;

				// 購入ポイント
				windowInfo.buyTotalPrice = mBuyTotalPrice;

				mWindowList.Add(windowInfo);
			}

			// -1 means no item. Open then skips the item icons, and the Item window's sub text is
			// empty.
			itemID = -1;
			inputLimit = 0;

			// The hit area of layout 03, the WebView window, decides where the native web view is
			// placed.
			RectTransform webViewRectTrans = mLayoutRuntime.FindRectTransform(layout.FindViewByExId("sw_pop_03_atari"));

			mWebViewScreenRect.width = webViewRectTrans.sizeDelta.x;
			mWebViewScreenRect.height = webViewRectTrans.sizeDelta.y;
			mWebViewScreenRect.x = webViewRectTrans.position.x;
			// Flips the bottom-based transform y into a top-based value. For example,
			// Screen.height 1920 and position.y 1500 give y 420.
			mWebViewScreenRect.y = Screen.height - webViewRectTrans.position.y;

			return true;
		}

		/// <summary>
		/// True while Co_Setup runs. Callers can poll it to wait for the mask, friend card and item
		/// icons to load.
		/// </summary>
		public bool IsSetupping { get; private set; }

		public void Setup()
		{
			StartCoroutine(Co_Setup());
		}

		/// <summary>
		/// Runs the three loaders in sequence, each finishing before the next one starts.
		/// </summary>
		IEnumerator Co_Setup()
		{
			IsSetupping = true;

			if (mBuyTotalPrice != null)
			{
				mBuyTotalPrice.RegistUVs(1, "buy_sel_red_num_{0:D2}");
			}

			yield return StartCoroutine(Co_SetupMask());
			yield return StartCoroutine(Co_SetupFriend());
			yield return StartCoroutine(Co_SetupItem());

			IsSetupping = false;
		}

		IEnumerator Co_SetupMask()
		{
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, _loadGO => { mMask = _loadGO.GetComponent<Dy.CmnMenuMask>(); });
			// Polls once per frame until the load callback assigns the mask.
			while (mMask == null) { yield return null; }

			// Places the mask just before the popup among its siblings, so it draws behind it. For
			// example, a popup at index 3 puts the mask at index 2 and pushes the popup to 3 or
			// later. A popup at index 0 clamps the mask to 0.
			int index = mLayoutRuntime.transform.GetSiblingIndex() - 1;
			if (index < 0) { index = 0; }

			if (null != mMask)
			{
				mMask.transform.SetParent(mLayoutRuntime.transform.parent, false);
				mMask.transform.SetSiblingIndex(index);
			}
		}

		IEnumerator Co_SetupFriend()
		{
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnFriendItem, _loadGO => { mFriend = _loadGO.GetComponent<Dy.ComFriendItem>(); });
			while (mFriend == null) { yield return null; }

			// The friend card has to become ready, restart and finish refreshing, in that order,
			// before its modes are set and it is attached.
			mFriend.Setup(null);
			while (!mFriend.isReady) { yield return null; }

			mFriend.Restart();
			while (mFriend.doRefreshing) { yield return null; }

			mFriend.useType = ComFriendItem.UseType.ResultApply;
			mFriend.viewType = ComFriendItem.ViewType.Parameter;

			// Attaches the card to the anchor view inside layout 06, the FriendRequest window.
			AbsoluteLayout attachAbs = mLayoutRuntime.Layout.FindViewByExId("sw_pop_06_common_friend_sel") as AbsoluteLayout;
			RectTransform attachRT = mLayoutRuntime.FindRectTransform(attachAbs);
			DyUtility.SetParent(attachRT, attachAbs, mFriend.transform, false);
		}

		/// <summary>
		/// Each attach point is optional. When one is set, the loaded instance replaces the
		/// matching serialized CmnItemItem field.
		/// </summary>
		IEnumerator Co_SetupItem()
		{
			if (m_attachItem != null)
			{
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnItemItem, _loadGO => { mItemImage = _loadGO.GetComponent<Dy.CmnItemItem>(); });
				while (mItemImage == null) { yield return null; }

				AbsoluteLayout attachAbs = mLayoutRuntime.FindViewBase(m_attachItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachItem, attachAbs, mItemImage.transform, false);
			}

			if (m_attachBuyItem != null)
			{
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnItemItem, _loadGO => { mBuyItemImage = _loadGO.GetComponent<Dy.CmnItemItem>(); });
				while (mBuyItemImage == null) { yield return null; }

				AbsoluteLayout attachBuyAbs = mLayoutRuntime.FindViewBase(m_attachBuyItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachBuyItem, attachBuyAbs, mBuyItemImage.transform, false);
			}

			if (m_attachItem02 != null)
			{
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnItemItem, _loadGO => { mItemImage02 = _loadGO.GetComponent<Dy.CmnItemItem>(); });
				while (mItemImage02 == null) { yield return null; }

				AbsoluteLayout attachAbs = mLayoutRuntime.FindViewBase(m_attachItem02) as AbsoluteLayout;
				DyUtility.SetParent(m_attachItem02, attachAbs, mItemImage02.transform, false);
			}
		}

		/// <summary>
		/// The caller's onClick runs before the close check. A handler can therefore set
		/// enableButtonClickClose to false to keep the window open. Close only acts in the Stay
		/// state, so a click during the open animation runs onClick without closing.
		/// </summary>
		void OnClick(int buttonIndex)
		{
			clickButtonIndex = buttonIndex;

			if (onClick != null)
			{
				onClick(buttonIndex);
			}

			if (enableButtonClickClose)
			{
				Close();
			}
		}

		/// <summary>
		/// Looks up the field in the currently shown window, so the same fieldIndex maps to
		/// different InputFields per windowType. Nothing happens when that window has no fields.
		/// </summary>
		void OnClickInputField(int fieldIndex)
		{
			WindowInfo current = mWindowList[(int)windowType];
			if (0 < current.textInputList.Count)
			{
				current.textInputList[fieldIndex].ActivateInputField();
			}
		}

		void Update_Idle()
		{
			// 閉じきっている
		}

		/// <summary>
		/// Runs every frame until the in animation from Open ends. It then opens the web view once
		/// (WebView window only) and moves to Stay.
		/// </summary>
		void Update_Open()
		{
			// 開いている最中は何もしない
			if (IsPlaying())
			{
				return;
			}

			// Webページを開く
			if (windowType == WindowType.WebView)
			{
				// Webビュー
				GameManager.Instance.OpenWebView(url, mWebViewScreenRect, null);
			}

			mUpdate = Update_Stay;
		}

		/// <summary>
		/// Pushes the quantity and total every frame, so changes from the plus and minus buttons
		/// show immediately.
		/// </summary>
		void Update_Stay()
		{
			WindowInfo current = mWindowList[(int)windowType];

			if (null != current.buyNum)
			{
				current.buyNum.SetNumber(buyNum, false);
			}

			if (null != current.buyTotalPrice)
			{
				buyTotalPrice = buyPrice * buyNum;
				// ユーザーのポイント以下の場合はパーティクル表示 そうでない場合は変更禁止を指定
				int showParticle = (buyTotalPrice <= haveCost) ? -9999 : 1;
				current.buyTotalPrice.SetNumber(showParticle, buyTotalPrice, false);
			}
		}

		/// <summary>
		/// Switches to CloseWait and runs it in the same frame.
		/// </summary>
		void Update_WaitButtonAnim()
		{
			mUpdate = Update_CloseWait;
			Update_CloseWait();
		}

		/// <summary>
		/// Stays in this state, calling doClose each frame, until it returns true. A null doClose
		/// closes at once.
		/// </summary>
		void Update_CloseWait()
		{
			bool doCloseFlag = true;
			if (doClose != null)
			{
				doCloseFlag = doClose();
			}

			// 閉じる判定が通ってないので、抜ける
			if (!doCloseFlag)
			{
				return;
			}

			// Webページを閉じる
			if (windowType == WindowType.WebView)
			{
				GameManager.Instance.CloseWebView();
			}

			// Starts the out animation, which Update_Close waits on.
			mLayoutRuntime.Layout.StartAllAnimGoStop("go_out", "st_out");

			// メニューマスク
			if (null != mMask)
			{
				mMask.LeaveMain();
			}

			mUpdate = Update_Close;
			// Runs Update_Close in the same frame so the wait starts immediately.
			Update_Close();
		}

		void Update_Close()
		{
			// 閉じる最中は何もしない
			if (IsPlaying())
			{
				return;
			}

			// 改めて表示可能になったことを伝える
			visible = false;

			// Clears the item so a later Open without a fresh SetupHaveNumber, SetupItemQuantity
			// or SetupBuyItem shows no item.
			itemID = -1;

			// 閉じきるまでは何もしない
			mUpdate = Update_Idle;

			SetActive(false);

			WindowInfo current = mWindowList[(int)windowType];
			if (current.costItem != null)
			{
				current.costItem.RemoveImage();
			}

			// onClosed runs last, after the window is hidden and back in Idle, so a handler may
			// call Open again.
			if (onClosed != null)
			{
				onClosed();
			}
		}

		private void SetActive(bool flag)
		{
			mLayoutRuntime.IsUpdate = flag;

			mLayoutRuntime.SetActiveChildren(flag);
		}

		/// <summary>
		/// A missing anim root counts as still playing. Open and Close then never leave their
		/// waiting states.
		/// </summary>
		private bool IsPlaying()
		{
			AbsoluteLayout animeRootLayout = mLayoutRuntime.Layout.FindViewByExId("sw_pop_anim_pop_anim") as AbsoluteLayout;
			if (animeRootLayout == null)
			{
				return true;
			}

			return animeRootLayout.IsPlaying();
		}

		/// <summary>
		/// Does not check the current state. It applies all configured values to the window
		/// selected by windowType, starts the in animation and hands over to Update_Open.
		/// </summary>
		public void Open()
		{
			CmnFooter.SortingOrderedLock(0, mLayoutRuntime.rectTransform);

			SetActive(true);

			visible = true;        

			WindowInfo current = mWindowList[(int)windowType];
			if (current.textTitle != null)
			{
				current.textTitle.text = titleText;
			}
			if (current.textBody != null)
			{
				current.textBody.text = bodyText;
			}
			if (current.textSubBody != null)
			{
				// The Item window shows the item's name instead of bodySubText, and an empty
				// string when itemID is -1.
				if (windowType == WindowType.Item)
				{
					string itemName = string.Empty;
					if (itemID != -1)
					{
						itemName = DyUtility.GetItemName(itemID);
					}

					current.textSubBody.text = itemName;
				}
				else
				{
					current.textSubBody.text = bodySubText;
				}
			}

			if (current.costItem != null)
			{
				current.costItem.SetItemImage(costItemID);
			}

			if (current.haveNum != null)
			{
				current.haveNum.SetNumber(haveNum, false);
			}

			for (int i = 0; i < current.textInputList.Count; ++i)
			{
				InputField inputField = current.textInputList[i];
				// 文字の長さ制限
				inputField.characterLimit = inputLimit;

				inputField.text = inputDefaultText;

				// 入力テキストフィールドの入力制限
				inputField.contentType = (InputField.ContentType)inputContentType;
			}

			// パーツタイプ
			int frame = (int)windowType;
			for (int i = 0; i < mWindowList.Count; i++)
			{
				WindowInfo info = mWindowList[i];
				// 設定したフレーム番号でアニメーションさせていく
				info.absPopType.StartAllAnimGoStop(frame, frame);
			}

			// ボタン
			int artsButtonFrame = (int)buttonType;
			for (int i = 0; i < current.buttonList.Count; ++i)
			{
				AbsoluteLayout buttonLayout = current.buttonList[i] as AbsoluteLayout;
				buttonLayout.StartAllAnimGoStop(artsButtonFrame, artsButtonFrame);
			}

			// ボタンの箱
			for (int i = 0; i < current.buttonBaseList.Count; ++i)
			{
				// For a single button, slot i uses frame i. For two buttons, the table swaps slots
				// 0 and 1 to frames 1 and 0.
				int selectFrame = i;
				if (buttonType == ButtonType.Double)
				{
					selectFrame = cBTNBASE_DOUBLE_FRAME_TBL[i];
				}

				AbsoluteLayout buttonLayout = current.buttonBaseList[i] as AbsoluteLayout;
				buttonLayout.StartAllAnimGoStop(selectFrame, selectFrame);
			}

			// ボタンのテキスト
			for (int i = 0; i < current.buttonTextList.Count; ++i)
			{
				AbsoluteLayout buttonLayout = current.buttonTextList[i] as AbsoluteLayout;
				// Slot i reads mButtonTextList[i], so SetupButtonText indexes match button slots:
				// 0 is left and 1 is right.
				int btnTxtFrame = (int)mButtonTextList[i];
				buttonLayout.StartAllAnimGoStop(btnTxtFrame, btnTxtFrame);
			}

			// 入力用テキストフィールドレイアウト
			int inputRootFrame = (int)inputType;
			for (int i = 0; i < current.inputList.Count; ++i)
			{
				AbsoluteLayout inputRootLayout = current.inputList[i] as AbsoluteLayout;
				inputRootLayout.StartAllAnimGoStop(inputRootFrame, inputRootFrame);
			}

			// フレンドシンボルのめんどくさいことを…
			if (windowType == WindowType.FriendRequest && mFriend != null)
			{
				mFriend.eventID = eventID;
				mFriend.userData = userData;
				mFriend.UpdateDisplay();
			}

			// mItemImage and mBuyItemImage show the item with count 0, while mItemImage02 also
			// shows itemNum.
			if (null != mItemImage && itemID != -1)
			{
				mItemImage.itemID = itemID;
				mItemImage.itemNum = 0;
				mItemImage.UpdateDisplay();
			}

			if (null != m_attachBuyItem && itemID != -1)
			{
				mBuyItemImage.itemID = itemID;
				mBuyItemImage.itemNum = 0;
				mBuyItemImage.UpdateDisplay();
			}

			if (mItemImage02 != null && itemID != -1)
			{
				mItemImage02.itemID = itemID;
				mItemImage02.itemNum = itemNum;
				mItemImage02.UpdateDisplay();
			}

			// The pay image is visible exactly when isPay is true.
			if (mPayImage != null)
			{
				if (isPay == true)
				{
					mPayImage.enabled = true;
				}
				else
				{
					mPayImage.enabled = false;
				}
			}

			// SE再生
			GameSound.PlaySE(GameSound.SeID.Menu_Popup);

			// Update_Open waits for this animation before moving to Stay.
			mLayoutRuntime.Layout.StartAllAnimGoStop("go_in", "st_in");

			// メニューマスク
			if (null != mMask)
			{
				mMask.AppearMain();
			}

			mUpdate = Update_Open;
		}

		/// <summary>
		/// Ignored unless the window is visible and in Stay, so calls during the open animation or
		/// while already closing do nothing. Otherwise it starts CloseWait in the same frame.
		/// </summary>
		public void Close()
		{
			if (visible == false)
			{
				return;
			}

			if (mUpdate != Update_Stay)
			{
				return;
			}
			
			mUpdate = Update_CloseWait;
			Update_CloseWait();
		}

		public void SetupWindowStyle(WindowType wtype, ButtonType btype)
		{
			windowType = wtype;
			buttonType = btype;
		}

		public void SetupInputTextStyle(InputTextType inputTextType_, int inputLimit_, InputFieldContentType inputContentType_ = InputFieldContentType.Standard)
		{
			inputType = inputTextType_;
			inputLimit = inputLimit_;
			inputContentType = inputContentType_;
		}

		/// <summary>
		/// Also clears the sub text, so a value left over from a previous popup is not shown.
		/// </summary>
		public void SetupText(string title_, string body_)
		{
			titleText = title_;
			bodyText = body_;
			bodySubText = string.Empty;
		}

		public void SetupText(string title_, string body_, string subBody_)
		{
			titleText = title_;
			bodyText = body_;
			bodySubText = subBody_;
		}

		public void SetupURL(string url_)
		{
			url = url_;
		}

		public void SetupInputText(string text_)
		{
			inputDefaultText = text_;
		}

		/// <summary>
		/// Resets itemNum to 0, so mItemImage02 shows no count.
		/// </summary>
		public void SetupHaveNumber(int itemID_, int haveNum_, bool isPay_ = false)
		{
			itemID = itemID_;
			haveNum = haveNum_;
			itemNum = 0;

			isPay = isPay_;
		}

		public void SetupItemQuantity(int itemID_, int quantity_ = 0)
		{
			itemID = itemID_;
			itemNum = quantity_;
		}

		/// <summary>
		/// Resets the quantity to 1. An enableMaxNum of 0 or less becomes 99, which caps what the
		/// plus button can reach.
		/// </summary>
		public void SetupBuyItem(int costItemID_, int buyItemID_, int price_, int haveCost_, int enableMaxNum_)
		{
			costItemID = costItemID_; // 必要アイテムのID
			itemID = buyItemID_; // 購入対象のアイテムID
			buyPrice = price_;
			haveCost = haveCost_;
			buyNum = 1;
			itemNum = 0;

			if (enableMaxNum_ <= 0)
			{
				enableMaxNum = 99;
			}
			else
			{
				enableMaxNum = enableMaxNum_;
			}
		}

		public void SetupUserData(OtherUserData userData_, int eventID_ = 0)
		{
			userData = userData_;
			eventID = eventID_;
		}

		/// <summary>
		/// Copies btts into the leading slots. Later slots keep their previous values.
		/// </summary>
		public void SetupButtonTexts(ButtonTextType[] btts)
		{
			for (int i = 0; i < btts.Length; ++i)
			{
				mButtonTextList[i] = btts[i];
			}
		}

		public void SetupButtonText(int index, ButtonTextType btt)
		{
			mButtonTextList[index] = btt;
		}

		/// <summary>
		/// Changes only slot 0, the left slot. Slot 1 keeps its earlier text.
		/// </summary>
		public void SetupButtonText(ButtonTextType btn1)
		{
			mButtonTextList[0] = btn1;
		}

		public void SetupButtonText(ButtonTextType btn1, ButtonTextType btn2)
		{
			mButtonTextList[0] = btn1;
			mButtonTextList[1] = btn2;
		}

		public void OnCallbackChangedInputText(string text)
		{
			if (onChangedInputText != null)
			{
				onChangedInputText(text);
			}
		}

		public void OnCallbackEditedInputText(string text)
		{
			if (onEditedInputText != null)
			{
				onEditedInputText(text);
			}
		}
	}
}
