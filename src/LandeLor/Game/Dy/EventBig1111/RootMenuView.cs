/*
 * Extends the shared root menu view with a text that shows the held event points. Restart and
 * Clear first run the base coroutine and then the point text's own coroutine. AddRefreshCount and
 * SubRefreshCount wrap both, so the view counts as busy until both finish. Rebuild writes the
 * point text before the base rebuild runs.
 */
using UnityEngine;
using System.Collections;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1111
{
    public class RootMenuView : BaseRootMenuView
    {
        /// <summary>有イベントポイント表示テキスト</summary>
        [SerializeField]
        private ReplaceTextFont m_rptxtEvPointHave;

        /// <summary>UI初期化</summary>
        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            // Binds the base class's in/out animation layout and its condition text base to this
            // layout's elements. The cast gives null if the found view is not an AbsoluteLayout.
            m_animInOutAbs = layout.FindViewByExId("root_1_event_pic_list") as LanbeTix.Gfx.AbsoluteLayout;
            m_vbRootTextCond = layout.FindViewByExId("root_1_event_pic_text_base");
            return true;
        }
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            yield return StartCoroutine(base.Co_Restart());
            if (null != m_rptxtEvPointHave)
                yield return StartCoroutine(m_rptxtEvPointHave.Co_Restart());
            // The counter is zeroed after the text restarts, but the shown text changes only on
            // the next RefreshHaveEventPoint.
            eventPointHave = 0;
            SubRefreshCount();
        }
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            yield return StartCoroutine(base.Co_Clear());
            if (null != m_rptxtEvPointHave)
                yield return StartCoroutine(m_rptxtEvPointHave.Co_Clear());
            SubRefreshCount();
        }
        protected override IEnumerator Co_Rebuild()
        {
            // isRefreshing_ stays true across both the point text update and the base rebuild, so
            // callers that poll it wait for both.
            isRefreshing_ = true;
            RefreshHaveEventPoint();
            yield return StartCoroutine(base.Co_Rebuild());
            isRefreshing_ = false;
        }
        public int eventPointHave { get; set; }

        /// <summary>集めたイベントポイント表示を更新</summary>
        public void RefreshHaveEventPoint()
        {
            var extChara = UGuiImgFontAssetManager.GetExtCharaInfo("pt");
            if (null != m_rptxtEvPointHave)
                m_rptxtEvPointHave.uiText.text = eventPointHave.ToString() + (char)extChara.ExtCharaNo;
        }
    }
}
