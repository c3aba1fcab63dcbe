/*
 * Builds the list of terms-related buttons and routes each button's decision to a matching
 * callback that the owning menu assigns. Each TrmsLstViewBtnParts derives its type from its
 * serialized one-based index through a fixed table and picks its label texture from that type. On
 * its Off to OffIdle transition it calls the matching OnClick method of its parent TrmsLstView.
 * The view then invokes the corresponding Action if one is set, so a button with an unassigned
 * callback does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 利用規約一覧ビュー.
	/// </summary>
	public class TrmsLstView : UIObject
	{
        /// <summary>ボタンリスト</summary>
        [SerializeField]
        private List<TrmsLstViewBtnParts> m_btnList;

		/// <summary>利用規約ボタン押下時のコールバック</summary>
		public Action	onClickUserPolicy { get; set;}
		/// <summary>特定商取引法ボタン押下時のコールバック</summary>
		public Action	onClickSpecific { get; set;}
		/// <summary>決済事業法ボタン押下時のコールバック</summary>
		public Action	onClickSettlement { get; set;}
		/// <summary>Mcやチケットの購入</summary>
		public Action	onClickPurchase { get; set;}
		/// <summary>クレジットボタン押下時のコールバック</summary>
		public Action	onClickCredit { get; set;}
		/// <summary>プライバシーポリシーボタン押下時のコールバック</summary>
		public Action	onClickPrivatePolicy { get; set;}
		/// <summary>ご利用ガイドボタン押下時のコールバック</summary>
		public Action	onClickUseGuide { get; set;}

        /// <summary>
        /// レイアウトを使用して初期化する.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            // The list root is found by its layout id, stored in the inherited m_animInOutAbs
            // field, and set to its st_wait animation straight away.
            m_animInOutAbs = layout.FindViewByExId("root_menu_terms_back") as AbsoluteLayout;
            m_animInOutAbs.StartSiblingAnimGoStop("st_wait");	// 待機
            return true;
        }

        /// <summary>
        /// メイン出現開始.
        /// </summary>
        protected override IEnumerator Co_AppearMain()
        {
            if( m_btnList != null ) {
                // The final entry of m_btnList is hidden each time the main appearance starts,
                // before the in animation begins. Its position in the list, not its type, decides
                // which button this is.
                m_btnList[m_btnList.Count-1].SetVisible( false );
            }
            m_animInOutAbs.StartSiblingAnimIn();
            // The coroutine yields once per frame until the in animation stops, so anything
            // waiting on the appearance resumes only after it has finished.
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }
        }

        /// <summary>
        /// 利用規約ボタン押下時イベント
        /// </summary>
        public void OnClick_UserPolicy()
        {
            if (onClickUserPolicy != null) {
                onClickUserPolicy();
            }
        }


        /// <summary>
        /// 特定商取引法ボタン押下時イベント
        /// </summary>
        public void OnClick_Specific()
        {
            if(onClickSpecific != null)
            {
                onClickSpecific();
            }
        }

        /// <summary>
        /// 決済事業法への対応ボタン押下時イベント
        /// </summary>
        public void OnClick_Settlement()
        {
            if (onClickSettlement != null)
            {
                onClickSettlement();
            }
        }

        /// <summary>
        /// Mcやチケットの購入ボタン押下時イベント
        /// </summary>
        public void OnClick_Purchase()
        {
            if (onClickPurchase != null) {
                onClickPurchase();
            }
        }

        /// <summary>
        /// クレジットボタン押下時イベント
        /// </summary>
        public void OnClick_Credit()
        {
            if (onClickCredit != null) {
                onClickCredit();
            }
        }

        /// <summary>
        /// プライバシーポリシーボタン押下時イベント
        /// </summary>
        public void OnClick_PrivatePolicy()
        {
            if (onClickPrivatePolicy != null) {
                onClickPrivatePolicy();
            }
        }

        /// <summary>
        /// ご利用ガイドボタン押下時イベント
        /// </summary>
        public void OnClick_UseGuide()
        {
            if (onClickUseGuide != null) {
                onClickUseGuide();
            }
        }
    }

	/// <summary>
	/// ボタンパーツ.
	/// </summary>
	public class TrmsLstViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>Parts type.</summary>
		public enum PartsType
		{
			/// <summary>不正.</summary>
			Illegal = 0,
			/// <summary>利用規約.</summary>
			UserPolicy,
			/// <summary>特定商取引法に基づく表記.</summary>
			Specific,
            /// <summary>決済事業法への対応.</summary>
            Settlemen,
			/// <summary>Mcやチケットの購入.</summary>
            Purchase,
			/// <summary>クレジット.</summary>
			Credit,
			/// <summary>プライバシーポリシー.</summary>
			PrivatePolicy,
			/// <summary>ご利用ガイド.</summary>
			UseGuide,
		}

		/// <summary>
		/// Maps a button's one-based m_Index to its type: index 1 is UserPolicy, 3 is Purchase and
		/// 7 is Settlemen. The order differs from the enum, where Settlemen comes before Purchase,
		/// so this table and not the enum decides which position each type takes.
		/// </summary>
		private static PartsType[] mBtnTextureTbl = new PartsType[] {
			PartsType.UserPolicy,
			PartsType.Specific,
            PartsType.Purchase,
			PartsType.Credit,
			PartsType.PrivatePolicy,
			PartsType.UseGuide,
			PartsType.Settlemen,
		};


		/// <summary>パーツ種別.</summary>
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		/// <summary>親ビュー.</summary>
		[SerializeField]
		private TrmsLstView m_root;

		/// <summary>テクスチャ.</summary>
		[SerializeField]
		private RawImageEx m_uiImage;

		/// <summary>ボタン番号.</summary>
		[SerializeField]
		private int m_Index;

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

			// m_Index is one-based; zero or negative values are clamped to the first table entry,
			// so they become UserPolicy.
			int idx = ( m_Index - 1 );
			if (idx < 0) {
				idx = 0;
			}
			// The serialized m_partsType is overwritten here, so a value set in the inspector has
			// no effect once the layout is initialized.
			m_partsType = mBtnTextureTbl[ idx ];
			if (m_uiImage != null) {
				// The texture name uses the enum value as two digits, not the index. m_Index 3
				// gives Purchase with value 4, so list_btn_txt_04 is used; m_Index 7 gives
				// Settlemen with value 3, so list_btn_txt_03 is used.
				string format = "list_btn_txt_{0:D2}";
				// テクスチャ選択.
				TexUVData uvData = uvMan.GetUVData(string.Format(format, (int)m_partsType));
				m_uiImage.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}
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
			// Without a parent view the decision is dropped; Illegal matches no case and does
			// nothing.
			if (m_root == null) {
				return;
			}

			switch (m_partsType) {
				case PartsType.UserPolicy:	// 利用規約.
					m_root.OnClick_UserPolicy();
					break;
				case PartsType.Specific:    // 特定商取引法に基づく表記.
					m_root.OnClick_Specific();
					break;
				case PartsType.Settlemen:   // 決済事業法への対応.
					m_root.OnClick_Settlement();
					break;
				case PartsType.Purchase:    // Mcやチケットの購入.
					m_root.OnClick_Purchase();
					break;
				case PartsType.Credit:      // クレジット.
					m_root.OnClick_Credit();
					break;
				case PartsType.PrivatePolicy: // プライバシーポリシー.
					m_root.OnClick_PrivatePolicy();
					break;
				case PartsType.UseGuide:    // ご利用ガイド.
                    m_root.OnClick_UseGuide();
                    break;
			}
		}
	}
}
