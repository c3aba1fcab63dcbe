/*
 * Shows an event detail background image: SetupImage loads the BigEvent detail background for an
 * event id, and both Co_Restart and Co_Clear remove it again.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// イベント詳細背景.
    /// </summary>
    public class EventBigDetailBG : UIObject
    {
        [SerializeField]
        private LoadImageIcon m_bgImage;

        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout _layout, LanbeTix.Gfx.TexUVListManager _uvMan)
        {
            base.InitializeFromLayout(_layout, _uvMan);
            m_animInOutAbs = _layout.FindViewByExId("root_ev_big_det_common_bg_bg") as LanbeTix.Gfx.AbsoluteLayout;
            return true;
        }

        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            // Clearing the image on restart means no earlier event's background is shown before
            // SetupImage runs.
            m_bgImage.RemoveImage();

            SubRefreshCount();
            yield break;
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            m_bgImage.RemoveImage();

            SubRefreshCount();
            yield break;
        }

        /// <summary>
        /// Loads the EventDetailBG texture for the given event id.
        /// </summary>
        public void SetupImage(int _eventID)
        {
            m_bgImage.SetEventDetailImage(TextureLoader.TextureType.EventDetailBG,DyConst.QuestType.BigEvent, _eventID);
        }
    }
}
