using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 名前入力ウィンドウ.
	/// </summary>
	public class StartNameWindow : WindowMenuBase
	{
		/// <summary> myキャッシュ. </summary>
		private StrtNmWndwView m_myView = null;

		/// <summary>
		/// ビューの取得.
		/// </summary>
		private StrtNmWndwView myView
		{
			get
			{
				// The cast is cached only once it succeeds; if m_menuView is not a StrtNmWndwView
				// it stays null and the cast is retried on each access.
				if(m_myView == null) { m_myView = m_menuView as StrtNmWndwView; }
				return m_myView;
			}
		}

		/// <summary> 決定時に呼ばれるコールバック. </summary>
		public Action<string> onClickOK { get; set; }

		// ------------------------------------------------
		// MenuBase
		// ------------------------------------------------
		/// <summary>
		/// 準備.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			myView.Setup(null);
			// The callback is wired only after the view reports ready, so OK presses during setup
			// notify nothing.
			while(myView.isReady == false) { yield return null; }

			// ビューからコールバックを通知できるようにする.
			myView.onClickOK = OnClick_OK;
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
		public void OnClick_OK(string _inputText)
		{
			// 通知.
			if(onClickOK != null) { onClickOK(_inputText); }
		}
	}

	/// <summary>
	/// 名前入力ビュー.
	/// </summary>
	public class StrtNmWndwView : UIObject
	{
		/// <summary> メッセージ. </summary>
		[SerializeField] private Text m_uiMessage = null;
		/// <summary> 入力テキスト. </summary>
		[SerializeField] private InputField m_uiInputText = null;

		/// <summary>
		/// 決定コールバック.
		/// </summary>
		public Action<string> onClickOK { get; set; }

		/// <summary>
		/// レイアウト情報から初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout l, TexUVListManager uvMan)
		{
			// The base result is ignored; this always reports success.
			base.InitializeFromLayout(l, uvMan);

			// ルート.
			m_animInOutAbs = l.FindViewByExId("root_name_window_name_pop") as AbsoluteLayout;

			// 入力制限.
			m_uiInputText.characterLimit = 15;

			return true;
		}

		/// <summary>
		/// 開始更新.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// Add and Sub must stay paired, or the refresh count is left unbalanced.
			AddRefreshCount();

			// 表示初期化.
			m_uiMessage.text = string.Empty;
			// Cleared on every restart, so a reopened window never shows the previous entry.
			m_uiInputText.text = string.Empty;
			// 文言設定.
			var bank = MessageManager.Instance.GetBank( "day" );
			// Without the "day" bank the message stays empty instead of failing.
			if( bank != null )
			{
				m_uiMessage.text = bank.GetMessageByLabel("FIRST_START_INPUT_NAME_MESSAGE");
			}

			SubRefreshCount();
			yield break;
		}
		/// <summary>
		/// 終了処理.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// 入力テキストを取得.
		/// </summary>
		public string inputText { get { return m_uiInputText.text; } }

		/// <summary>
		/// 押下：入力フィールド.
		/// </summary>
		public void OnClick_InputField()
		{
			// Gives the field focus so typing can begin.
			m_uiInputText.ActivateInputField();
		}

		/// <summary>
		/// 押下：OK.
		/// </summary>
		public void OnClick_OK()
		{
			// 決定通知.
			if(onClickOK != null) { onClickOK(inputText); }
		}
	}

	/// <summary>
	/// 名前入力ビューのボタンパーツ.
	/// </summary>
	public class StrtNmWndwViewBtnParts : AnimButtonBaseEx
	{
		/// <summary> パーツ種別. </summary>
		public enum PartsType
		{
			Illegal = 0,
			InputField,
			OK,
		}

		/// <summary> パーツ種別. </summary>
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;
		/// <summary> ルートになるスクリプト. </summary>
		[SerializeField] private StrtNmWndwView m_root = null;

		/// <summary>
		/// インエフェクト切り替え.
		/// </summary>
		override protected void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// The base handler runs first; the decision fires only on the Off to OffIdle change,
			// not on any other state change.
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

			// Illegal, the serialized default, matches no case, so an unconfigured part does
			// nothing.
			switch(m_partsType)
			{
				case PartsType.InputField: m_root.OnClick_InputField(); break;
				case PartsType.OK: m_root.OnClick_OK(); break;
			}
		}
	}
}
