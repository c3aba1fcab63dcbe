/*
 * Button part of a gacha list item. Its serialized partsType decides what a completed press does,
 * forwarding Detail, Arrow and Gacha presses to m_root's OnClick methods. Gacha buttons also show
 * a cost label and an image whose UV rectangle is chosen by the stored draw count and cached per
 * key. InitializeFromLayout must run first to supply the UV manager and the cache.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class GchTpGachaListItemBtnParts : AnimButtonBaseEx
    {
        public enum PartsType
        {
            /// <summary>
            /// An Illegal part does nothing when pressed, and neither do FinisherDetail and
            /// SkillDetail, because CallbackDecide's switch has no case for them.
            /// </summary>
            Illegal,
            Detail,
            Arrow,
            Gacha,
            FinisherDetail,
            SkillDetail,
        }
        public enum ArrowType
        {
            Left,
            Right,
        }
        public enum GachaType
        {
            Single,
            Multi,
        }

        [SerializeField] private PartsType m_partsType = PartsType.Illegal;
        [SerializeField] private ArrowType m_arrowType = ArrowType.Left;
        [SerializeField] private GachaType m_gachaType = GachaType.Single;
        [SerializeField] private GchTpGachaListItem m_root;
        [SerializeField] private Text m_uiCost;
        [SerializeField] private Text m_uiCostShadow;
        [SerializeField] private LoadImageIcon m_uiCurrencyIcon;
        [SerializeField] private RawImageEx m_uiImage;

        public PartsType partsType { get { return m_partsType; } }
        public ArrowType arrowType { get { return m_arrowType; } }
        public GachaType gachaType { get { return m_gachaType; } }



        private TexUVListManager m_texUVMgr;
        private Dictionary<string, Rect> m_texUVRectDic;
        private int m_gachaCount;
        /// <summary>
        /// Reused to build UV keys without allocating a new builder on each call.
        /// </summary>
        private System.Text.StringBuilder m_str = new System.Text.StringBuilder(32);

        //====================================================================================================================
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            m_texUVMgr = uvMan;
            m_texUVRectDic = new Dictionary<string, Rect>();
            return true;
        }
        public void SetCurrecyItemID(int _itemID)
        {
            if (m_uiCurrencyIcon != null)
            {
                m_uiCurrencyIcon.SetItemImage(_itemID, 1);
            }
        }
        /// <summary>
        /// Writes the same text to the label and its shadow; unless both are assigned, nothing
        /// changes.
        /// </summary>
        public void SetCost(bool _isPay, int _cost)
        {
            if (m_uiCost != null && m_uiCostShadow != null)
            {
                var temp = string.Format("ｘ {0}", _cost);
                m_uiCost.text = temp;
                m_uiCostShadow.text = temp;
            }
        }
        public int gachaCount
        {
            get { return (m_gachaCount); }
        }
        public void SetCount(int _count)
        {

            // The count is stored even when the image or UV manager is absent, and it is what a
            // Gacha press passes to OnClick_Gacha.
            m_gachaCount = _count;        // NOTE 引く回数の表示
            if (m_uiImage != null && m_texUVRectDic != null && m_texUVMgr != null)
            {
                m_str.Clear();
                // A Multi button with count 10 gets the key "top_btn_gacha_m_10"; a Single button
                // with count 1 gets "top_btn_gacha_s_01".
                m_str.AppendFormat("top_btn_gacha_{0}_{1:D2}", (gachaType == GachaType.Single) ? "s" : "m", m_gachaCount);
                var uvKey = m_str.ToString();
                if (m_texUVRectDic.ContainsKey(uvKey) == false)
                {
                    var uvData = m_texUVMgr.GetUVData(uvKey);
                    // A key with no UV data is cached as an empty rect, so it is not looked up
                    // again.
                    var uvRect = (uvData != null) ? LayoutUGUIUtility.MakeUnityUVRect(uvData) : new Rect(0, 0, 0, 0);
                    m_texUVRectDic.Add(uvKey, uvRect);
                }
                m_uiImage.uvRect = m_texUVRectDic[uvKey];
            }
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);
            // The action runs only on the change from Off to OffIdle; other transitions get the
            // base handling alone.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }
        private void CallbackDecide()
        {
            if (m_root == null) { return; }
            switch (m_partsType)
            {
                case PartsType.Detail:
                    m_root.OnClick_Detail();
                    break;      
                case PartsType.Arrow:
                    m_root.OnClick_Arrow(m_arrowType);
                    break;
                case PartsType.Gacha:
                    m_root.OnClick_Gacha(gachaCount);
                    break;
            }

        }
    }
}
