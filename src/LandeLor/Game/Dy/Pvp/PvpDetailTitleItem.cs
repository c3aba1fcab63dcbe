/*
 * The title part of the PVP detail list. It shows the deadline text, loads the event's title image
 * by eventID, and its manual button calls the onClickWebManual callback set by the parent menu.
 * Restart and Clear both just release the loaded image, bracketed by the refresh counter.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// PVPランキングの詳細タイトルの箇所
    /// </summary>
    public class PvpDetailTitleItem : PvpDetailItemBase
    {
        [SerializeField]
        private UnityEngine.UI.Text m_uiLimitDate = null;
        [SerializeField]
        private LoadImageIcon m_uiImage = null;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="uvMan"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // If netData is not set yet, eventID is -1 and only the text is filled in.
            // PvpDetailTop calls UpdateDisplay again after it has assigned the data.
            base.InitializeFromLayout(layout, uvMan);

            UpdateDisplay();

            return true;
        }

        /// <summary>
        /// 再開生成コルーチン
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            m_uiImage.RemoveImage();

            SubRefreshCount();

            yield break;
        }

        /// <summary>
        /// クリーン生成コルーチン
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Clear()
        {
            // Same release as Co_Restart; AddRefreshCount and SubRefreshCount are called as a pair
            // around it.
            AddRefreshCount();

            m_uiImage.RemoveImage();

            SubRefreshCount();

            yield break;
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public override void UpdateDisplay()
        {
            if (m_uiLimitDate != null)
            {
                this.m_uiLimitDate.text = limitDateText;
            }
            // -1 is the base class's no-data value for eventID, so no image is requested until a
            // response is present.
            if (this.m_uiImage != null && eventID != -1)
            {
                this.m_uiImage.SetEventDetailImage(TextureLoader.TextureType.EventDetailTitle, DyConst.QuestType.BigEvent, eventID);
            }
        }

        /// <summary>
        /// 仕様書押下時
        /// </summary>
        public void OnClick_Manual()
        {
            // Does nothing when the parent has not assigned the callback.
            if (this.onClickWebManual != null) { this.onClickWebManual(); }
        }
    }
}
