/*
 * Shows a range power rank as one region of a texture atlas on a RawImageEx. InitializeFromLayout
 * must run first: it looks up one UV rect per RangePowerRank member by a numbered atlas name and
 * keeps them in a table. SetRank then copies the rect for a rank into the image, and SstRank does
 * the same from the rank's name.
 */
using UnityEngine;
using LandeLor.Game.Dy.EventCommon;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// 決戦用レンジパワーランク表記.
    /// </summary>
    public class FormRangePowerRankItem : UIObject
    {
        [SerializeField]
        private DyBillboard m_billboard;

        [SerializeField]
        private RawImageEx  m_uiRank;

        private Rect[]          m_rankUVs;
        private AbsoluteLayout  m_absRoot;

        #region オーバライド

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_absRoot = layout.Root;

            // The capacity is the format string's length plus 8, enough for the formatted name
            // without regrowing.
            System.Text.StringBuilder buf = new System.Text.StringBuilder("form_rage_power_{0:D2}".Length + 8);
            // Slot i is read later with the rank's integer value and holds the atlas entry
            // numbered i + 1, so slot 0 uses suffix "01" and slot 1 uses "02".
            m_rankUVs = new Rect[Utility.EnumCount<PvpConst.RangePowerRank>()];

            for (int i = 0; i < m_rankUVs.Length; ++i)
            {
                buf.Clear();
                buf.AppendFormat("form_rage_power_{0:D2}", i + 1);

                TexUVData uvData = uvMan.GetUVData(buf.ToString());
                // A name missing from the atlas gives a default Rect instead of failing.
                m_rankUVs[i] = (uvData != null) ? uvData.MakeUnityUVRect() : new Rect();
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 表示.
        /// </summary>
        public bool isVisible
        {
            // Reports false when no image is bound; setting is then ignored.
            get { return m_uiRank != null ? m_uiRank.enabled : false; }
            set 
            { 
                if(m_uiRank != null)
                {
                    m_uiRank.enabled = value;
                }
            }
        }

        /// <summary>
        /// ランク表示.
        /// </summary>
        /// <param name="_rank"></param>
        public void SstRank(string _rank)
        {
            // The name is upper-cased before lookup and E is passed as the default, so "c" is
            // looked up as "C".
            SetRank(EvCmnUtil.NameToEnum<PvpConst.RangePowerRank>(_rank.ToUpper(), PvpConst.RangePowerRank.E));
        }

        /// <summary>
        /// ランク変更.
        /// </summary>
        /// <param name="_rank"></param>
        public void SetRank(PvpConst.RangePowerRank _rank)
        {
            // Without an image, or before InitializeFromLayout has built the table, the call does
            // nothing.
            if (m_uiRank == null)
            {
                return;
            }

            if (m_rankUVs == null) 
            {
                return; 
            }

            int rank = (int)_rank;
            // A rank whose integer value lies outside the table leaves the current image
            // unchanged.
            if ((0 <= rank) && (rank < m_rankUVs.Length))
            {
                m_uiRank.uvRect = m_rankUVs[rank];
            }
        }
    }
}
