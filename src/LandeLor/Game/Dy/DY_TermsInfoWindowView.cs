/*
 * Drives a window that shows two message-bank texts and the player's paid and free MC amounts,
 * with a back button. The owning menu calls Refresh, which runs Co_Refresh as a coroutine and
 * reports its progress through isRefreshing. A back button part reports its decision to the view,
 * which forwards it to whatever onClickBack the owner assigned.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 利用規約情報ウィンドウビュー.
	/// </summary>
	public class TrmsInfoWndwView : UIObject {
		[SerializeField]
		private Text m_uiMessage;
		[SerializeField]
		private Text m_uiInstructions;
		[SerializeField]
		private ManualNumberDigit m_uiPayMC;
		[SerializeField]
		private ManualNumberDigit m_uiFreeMC;

        /// <summary>更新中フラグ</summary>
        bool m_isRefreshing;

		/// <summary>戻るボタン押下時のコールバック</summary>
		public Action	onClickBack { get; set; }


        /// <summary>
        /// レイアウトを使用して初期化する.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            // The window root is found by its layout id, stored in the inherited m_animInOutAbs
            // field, and set to its st_wait animation straight away.
            m_animInOutAbs = layout.FindViewByExId("root_buy_info_window_pop") as AbsoluteLayout;
            m_animInOutAbs.StartSiblingAnimGoStop("st_wait");	// 待機
            return true;
        }

        /// <summary>
        /// 更新中かを取得
        /// </summary>
        public bool isRefreshing
        {
            get { return m_isRefreshing; }
        }

        /// <summary>
        /// 更新開始
        /// </summary>
        public void Refresh()
        {
            StartCoroutine(Co_Refresh());
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        IEnumerator Co_Refresh()
        {
            // The flag is set before the first yield. Unity runs a coroutine synchronously up to
            // its first yield, so isRefreshing is already true when Refresh returns, and a caller
            // polling it cannot miss the refresh.
            m_isRefreshing = true;
            yield return null;

            // Both texts are cleared first, so if the day bank is not found they stay blank
            // instead of keeping earlier text.
            m_uiMessage.text = string.Empty;
            m_uiInstructions.text = string.Empty;

            // 表示文字が入っているデータベースを取得
            MessageBank mb = MessageManager.Instance.GetBank("day");
            if (mb != null) {
                m_uiMessage.text    = mb.GetMessageByLabel("TERMS_MC_INFO_WINDOW_MESSAGE", 0);
                m_uiInstructions.text = mb.GetMessageByLabel("TERMS_MC_INFO_WINDOW_INSTRUCTIONS", 0);
            }

            // プレイヤー保持MC取得
            UserData udb = Database.Instance.user;
            // Both amounts are read from the user record at the time of the refresh and cast to
            // int before they are handed to the digit displays.
            m_uiPayMC.SetNumber((int)udb.payMC, false);
            m_uiFreeMC.SetNumber((int)udb.freeMC, false);

            m_isRefreshing = false;
        }

        /// <summary>
        /// 戻るボタン押下時イベント
        /// </summary>
        public void OnClick_Back()
        {
            if (onClickBack != null) {
                onClickBack();
            }
        }
	}

	/// <summary>
	/// ボタンパーツ.
	/// </summary>
	public class TrmsInfoWndwViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>Parts type.</summary>
		public enum PartsType
		{
			/// <summary>不正.</summary>
			Illegal = 0,
			/// <summary>戻る.</summary>
			Back,
		}

		/// <summary>パーツ種別.</summary>
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		/// <summary>親ビュー.</summary>
		[SerializeField]
		private TrmsInfoWndwView m_root;

		/// <summary>
		/// パーツ種別を取得.
		/// </summary>
		public PartsType partsType
		{
			get { return m_partsType; }
		}

        /// <summary>
        /// レイアウトを使用して初期化する.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            return true;
        }

		/// <summary>状態遷移のコールバック.</summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 非表示 → 非表示待機
			if (preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時コールバック.
		/// </summary>
		private void CallbackDecide()
		{
			// Without a parent view there is nothing to notify, so the decision is dropped;
			// Illegal matches no case and also does nothing.
			if (m_root == null) {
				return;
			}

			switch (m_partsType) {
				case PartsType.Back:			// 戻る.
					m_root.OnClick_Back();
					break;
			}
		}
	}
}
