/*
 * Tab button for the GchTpView screen. When its part type is Tab, InitializeFromLayout gives each
 * child image whose name contains "_tc" an on or off label texture chosen by the tab's mode. When
 * the button state changes from Off to OffIdle, CallbackDecide sends that mode to the parent
 * view's OnClick_Tab.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// [パーツ仕様] タブ・ボタン
    /// </summary>
	public class GchTpViewBtnParts : AnimButtonBaseEx
	{
        /// <summary>パーツの種類</summary>
        public enum PartsType
        {
            /// <summary>
            /// Illegal is the default, so a part left unset gets no label setup in
            /// InitializeFromLayout and no action in CallbackDecide.
            /// </summary>
            Illegal = 0,    // 非正規
            Tab,            // タブ
        }

        /// <summary>パーツの種類</summary>
        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;
        /// <summary>パーツの種類</summary>
        public PartsType partsType { get { return m_partsType; } }

        /// <summary>親ビュー</summary>
        [SerializeField]
        private GchTpView m_root = null;

        /// <summary>タブ：モード</summary>
        [SerializeField]
        private GchTpView.Mode m_tabType = GchTpView.Mode.Premium;
        /// <summary>タブ：モード</summary>
        public GchTpView.Mode tabType { get { return m_tabType; } }

	#region method
        /// <summary>
        /// レイアウトで初期化
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="uvMan">テクスチャ座標リスト管理</param>
        /// <returns>YesかNoか</returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            if (partsType == PartsType.Tab)
            {
                // The true argument includes inactive children, so both on and off labels are
                // found even when one of them is hidden.
                RawImageEx[] images = GetComponentsInChildren<RawImageEx>(true);
                for (int i = 0; i < images.Length; ++i)
                {
                    RawImageEx img = images[i];
                    if (img.name.Contains("_tc") == false)
                    {
                        continue;
                    }

                    // The callback returns true once an ancestor name containing "_on" or "_off"
                    // has set the image's UV, and false otherwise.
                    LayoutUGUIUtility.SearchParentGameObject(img.transform, (trans) =>
                    {
                        if (trans.name.Contains("_on"))
                        {
                            // The texture number is the mode's value plus one, zero-padded: a mode
                            // value of 0 gives "top_btn_tub_txt_01_on".
                            TexUVData tud = uvMan.GetUVData(string.Format("top_btn_tub_txt_{0:D2}_on", (int)tabType + 1));
                            img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(tud);
                            return true;
                        }
                        else if (trans.name.Contains("_off"))
                        {
                            TexUVData tud = uvMan.GetUVData(string.Format("top_btn_tub_txt_{0:D2}_off", (int)tabType + 1));
                            img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(tud);
                            return true;
                        }

                        return false;
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// 状態設定のコールおバック
        /// </summary>
        /// <param name="preState">前の状態</param>
        /// <param name="nextState">次の状態</param>
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Only the Off to OffIdle change triggers the decision; every other change does just
            // the base work.
            if (preState == AnimButtonBaseEx.State.Off && 
                nextState == AnimButtonBaseEx.State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// 決定ボタンが押された
        /// </summary>
        private void CallbackDecide()
        {
            // Without a parent view a press has no target, so it returns here.
            if (m_root == null)
            {
                return;
            }

            switch (m_partsType)
            {
                // The tab sends its own configured mode so the parent knows which tab was chosen.
                case PartsType.Tab:
                    m_root.OnClick_Tab(tabType);
                    break;
            }
        }
	#endregion // method
    }
}
