/*
 * Runs the takeover code input window. StartTakeoverWindow sets up its view, waits until it is
 * ready, then attaches the view's OK and back callbacks to itself. On restart the view clears both
 * input fields and all three texts, then fills the message and captions from the system message
 * bank when that bank exists. Button parts act on the Off to OffIdle animation change and call the
 * view according to their serialized part type. OK passes the code and password text on to the
 * window's onClickOK, and back returns to the previous menu through DyScene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 引き継ぎコード入力ウィンドウ.
	/// </summary>
	public class StartTakeoverWindow : WindowMenuBase
	{
		/// <summary> myキャッシュ. </summary>
		private StrtTkvrWndwView m_myView = null;

		/// <summary>
		/// ビューの取得.
		/// </summary>
		private StrtTkvrWndwView myView
		{
			get
			{
				// The cast result is cached. If m_menuView is not a StrtTkvrWndwView, the result
				// stays null and the cast is tried again on the next access.
				if(m_myView == null) { m_myView = m_menuView as StrtTkvrWndwView; }
				return m_myView;
			}
		}

		/// <summary> 決定時に呼ばれるコールバック. </summary>
		public Action<string, string> onClickOK { get; set; }
		/// <summary> 戻る時に呼ばれるコールバック. </summary>
		public Action onClickBack { get; set; }

		// ------------------------------------------------
		// MenuBase
		// ------------------------------------------------
		/// <summary>
		/// 準備.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// The view is started with no arguments. The loop waits one frame at a time until the
			// view is ready, and only then are the callbacks attached.
			myView.Setup(null);
			while(myView.isReady == false) { yield return null; }

			// ビューからコールバックを通知できるようにする.
			myView.onClickOK = OnClick_OK;
			// Back is bound to the override below, which goes to the previous menu directly.
			myView.onClickBack = OnClick_Back;
		}

		/// <summary>
		/// アウト遷移が終了した時の処理.
		/// </summary>
		protected override IEnumerator ExecutePreTransition()
		{ yield break; }

		// ------------------------------------------------
		// 汎用
		// ------------------------------------------------
		/// <summary>
		/// 決定押下.
		/// </summary>
		public void OnClick_OK(string _code, string password)
		{
			// 決定通知.
			if(onClickOK != null) { onClickOK(_code, password); }
		}
		/// <summary>
		/// 戻る押下.
		/// </summary>
		public override void OnClick_Back()
		{
			// Goes back to the previous menu through DyScene, passing isDestroy as true and no
			// arguments.
			DyScene.Instance.PrevTransition(isDestroy: true, args: null);
		}
	}

	/// <summary>
	/// 引き継ぎコード入力ビュー.
	/// </summary>
	public class StrtTkvrWndwView : UIObject
	{
		/// <summary> メッセージ. </summary>
		[SerializeField] private Text m_uiMessage = null;
		/// <summary> コードキャプション. </summary>
		[SerializeField] private Text m_uiCodeCaption = null;
		/// <summary> パスワードキャプション. </summary>
		[SerializeField] private Text m_uiPasswordCaption = null;
		/// <summary> コード入力テキスト. </summary>
		[SerializeField] private InputField m_uiCodeInputText = null;
		/// <summary> パスワード入力テキスト. </summary>
		[SerializeField] private InputField m_uiPasswordInputText = null;
		/// <summary>
		/// 決定コールバック.
		/// </summary>
		public Action<string, string> onClickOK { get; set; }
		/// <summary>
		/// 戻るコールバック.
		/// </summary>
		public Action onClickBack { get; set; }

		/// <summary>
		/// レイアウト情報から初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout l, TexUVListManager uvMan)
		{
			// Returns true whatever the base reports. The pop animation root is looked up by its
			// layout ID.
			base.InitializeFromLayout(l, uvMan);

			// ルート.
			m_animInOutAbs = l.FindViewByExId("root_takeover_window_takeover_pop") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 開始更新.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// 表示初期化.
			m_uiMessage.text = string.Empty;
			// Everything is cleared before the bank lookup. A missing system bank therefore leaves
			// every text blank, and no earlier input survives a restart.
			m_uiCodeCaption.text = string.Empty;
			m_uiPasswordCaption.text = string.Empty;
			m_uiCodeInputText.text = string.Empty;
			m_uiPasswordInputText.text = string.Empty;
			// 文言設定.
			var bank = MessageManager.Instance.GetBank( "system" );
			if( bank != null )
			{
				// Each label fills one text: the message and the two field captions.
				m_uiMessage.text = bank.GetMessageByLabel("transfer_message");
				m_uiCodeCaption.text = bank.GetMessageByLabel("transfer_caption_code");
				m_uiPasswordCaption.text = bank.GetMessageByLabel("transfer_caption_password");
			}

			SubRefreshCount();
			yield break;
		}
		/// <summary>
		/// 終了処理.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// There is nothing to release, and the paired calls keep the refresh counter balanced.
			AddRefreshCount();

			SubRefreshCount();
			yield break;
		}


		/// <summary>
		/// Both getters read the live field text when OK is pressed, so edits made up to the click
		/// are included.
		/// </summary>
		public string inputTextCode { get { return m_uiCodeInputText.text; } }
		public string inputTextPassword { get { return m_uiPasswordInputText.text; } }

		/// <summary>
		/// 押下：入力フィールド.
		/// </summary>
		public void OnClick_InputField(StrtTkvrWndwViewBtnParts.InputFieldType _inputType)
		{
			// Only Code and Password activate a field. Illegal matches no case and does nothing.
			switch(_inputType)
			{
				case StrtTkvrWndwViewBtnParts.InputFieldType.Code: m_uiCodeInputText.ActivateInputField(); break;
				case StrtTkvrWndwViewBtnParts.InputFieldType.Password: m_uiPasswordInputText.ActivateInputField(); break;
			}
		}

		/// <summary>
		/// 押下：OK.
		/// </summary>
		public void OnClick_OK()
		{
			// 決定通知.
			if(onClickOK != null) { onClickOK(inputTextCode, inputTextPassword); }
		}

		/// <summary>
		/// 押下：戻る.
		/// </summary>
		public void OnClick_Back()
		{
			// 戻る通知.
			if(onClickBack != null) { onClickBack(); }
		}
	}

	/// <summary>
	/// 引き継ぎコード入力ビューのボタンパーツ.
	/// </summary>
	public class StrtTkvrWndwViewBtnParts : AnimButtonBaseEx
	{
		/// <summary> パーツ種別. </summary>
		public enum PartsType
		{
			/// <summary>
			/// Illegal is the default, and a part left at it is ignored by CallbackDecide.
			/// </summary>
			Illegal = 0,
			InputField,
			OK,
			Back,
		}

		/// <summary> 入力フィールドの種類. </summary>
		public enum InputFieldType
		{
			/// <summary>
			/// This value is used only by InputField parts; the other part types ignore it.
			/// </summary>
			Illegal = 0,
			Code,
			Password,
		}

		/// <summary> パーツ種別. </summary>
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;
		/// <summary> ルートになるスクリプト. </summary>
		[SerializeField] private StrtTkvrWndwView m_root = null;
		/// <summary> 入力フィールドの種類. </summary>
		[SerializeField] private InputFieldType m_inputType = InputFieldType.Code;

		/// <summary>
		/// インエフェクト切り替え.
		/// </summary>
		override protected void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the change from Off to OffIdle counts as a press; other changes run only the
			// base handling.
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}
		/// <summary>
		/// 決定コールバック.
		/// </summary>
		private void CallbackDecide()
		{
			// A part with no root assigned ignores presses.
			if(m_root == null) { return; }

			switch(m_partsType)
			{
				// Each input part passes its own serialized field type, so one view handler serves
				// both fields.
				case PartsType.InputField: m_root.OnClick_InputField(m_inputType); break;
				case PartsType.OK: m_root.OnClick_OK(); break;
				case PartsType.Back: m_root.OnClick_Back(); break;
			}
		}
	}
}
