using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 利用規約ウィンドウ.
	/// </summary>
	public class StartTermsWindow : WindowMenuBase
	{
		/// <summary> myキャッシュ. </summary>
		private StrtTrmsWndwView m_myView = null;

		/// <summary>
		/// ビューの取得.
		/// </summary>
		private StrtTrmsWndwView myView
		{
			get
			{
				// The cast result is cached only when non-null, so a mismatched view type is
				// re-cast on every access.
				if(m_myView == null) { m_myView = m_menuView as StrtTrmsWndwView; }
				return m_myView;
			}
		}

		/// <summary> 規約を読む押下時に呼ばれるコールバック. </summary>
		public Action onClickReadTerms { get; set; }
		/// <summary> 同意する押下時に呼ばれるコールバック. </summary>
		public Action onClickAgree { get; set; }
		/// <summary> 同意しない押下時に呼ばれるコールバック. </summary>
		public Action onClickNotAgree { get; set; }

		// ------------------------------------------------
		// MenuBase
		// ------------------------------------------------
		/// <summary>
		/// 準備.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			myView.Setup(null);
			// Callbacks are assigned only after the view is ready; until then all three buttons
			// notify nothing.
			while(myView.isReady == false) { yield return null; }

			// ビューからコールバックを通知できるようにする.
			myView.onClickReadTerms = OnClick_ReadTerms;
			myView.onClickAgree = OnClick_Agree;
			myView.onClickNotAgree = OnClick_NotAgree;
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
		/// 規約を読む押下.
		/// </summary>
		public void OnClick_ReadTerms()
		{
			// 通知.
			if(onClickReadTerms != null) { onClickReadTerms(); }
		}
		/// <summary>
		/// 同意する押下.
		/// </summary>
		public void OnClick_Agree()
		{
			// 通知.
			if(onClickAgree != null) { onClickAgree(); }
		}
		/// <summary>
		/// 同意しない押下.
		/// </summary>
		public void OnClick_NotAgree()
		{
			// 通知.
			if(onClickNotAgree != null) { onClickNotAgree(); }
		}
	}

	/// <summary>
	/// 利用規約ビュー.
	/// </summary>
	public class StrtTrmsWndwView : UIObject
	{
		/// <summary> メッセージ. </summary>
		[SerializeField] private Text m_uiMessage = null;

		/// <summary> 規約を読む押下時に呼ばれるコールバック. </summary>
		public Action onClickReadTerms { get; set; }
		/// <summary> 同意する押下時に呼ばれるコールバック. </summary>
		public Action onClickAgree { get; set; }
		/// <summary> 同意しない押下時に呼ばれるコールバック. </summary>
		public Action onClickNotAgree { get; set; }

		/// <summary>
		/// レイアウト情報から初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout l, TexUVListManager uvMan)
		{
			// The base return value is discarded; initialization always reports success.
			base.InitializeFromLayout(l, uvMan);

			// ルート.
			m_animInOutAbs = l.FindViewByExId("root_terms_window_terms_pop") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 開始更新.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// Every AddRefreshCount needs its SubRefreshCount before the coroutine ends.
			AddRefreshCount();
			// 表示初期化.
			m_uiMessage.text = string.Empty;
			// 文言設定.
			var bank = MessageManager.Instance.GetBank( "day" );
			// If the "day" bank is missing, the message is left blank.
			if( bank != null )
			{
				m_uiMessage.text = bank.GetMessageByLabel("FIRST_START_CONFIRM_TERM_MESSAGE");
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
		/// 押下：規約を読む押下.
		/// </summary>
		public void OnClick_ReadTerms()
		{
			// 通知.
			if(onClickReadTerms != null) { onClickReadTerms(); }
		}

		/// <summary>
		/// 押下：同意する.
		/// </summary>
		public void OnClick_Agree()
		{
			// 通知.
			if(onClickAgree != null) { onClickAgree(); }
		}
		/// <summary>
		/// 押下：同意しない.
		/// </summary>
		public void OnClick_NotAgree()
		{
			// 通知.
			if(onClickNotAgree != null) { onClickNotAgree(); }
		}
	}

	/// <summary>
	/// 利用規約ビューのボタンパーツ.
	/// </summary>
	public class StrtTrmsWndwViewBtnParts : AnimButtonBaseEx
	{
		/// <summary> パーツ種別. </summary>
		public enum PartsType
		{
			Illegal = 0,
			ReadTerms,
			Agree,
			NotAgree,
		}

		/// <summary> パーツ種別. </summary>
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;
		/// <summary> ルートになるスクリプト. </summary>
		[SerializeField] private StrtTrmsWndwView m_root = null;

		/// <summary>
		/// インエフェクト切り替え.
		/// </summary>
		override protected void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the Off to OffIdle change counts as a decision, after the base class has
			// handled the state change.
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
			// Without a root, presses are dropped silently.
			if(m_root == null) { return; }

			// Each part forwards to exactly one view handler; Illegal forwards to none.
			switch(m_partsType)
			{
				case PartsType.ReadTerms: m_root.OnClick_ReadTerms(); break;
				case PartsType.Agree: m_root.OnClick_Agree(); break;
				case PartsType.NotAgree: m_root.OnClick_NotAgree(); break;
			}
		}
	}
}
