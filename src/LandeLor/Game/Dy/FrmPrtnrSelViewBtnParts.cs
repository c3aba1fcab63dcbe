/*
 * A button part for the partner selection screen that turns a finished press into a decide, reload
 * or view switch call on its view. The view switch kind also holds one label image rect per view
 * type, built during layout setup. It swaps the label whenever its view type changes, either when
 * a press cycles it or when the view sets viewType.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>パートナー選択画面のボタン群</summary>
    public class FrmPrtnrSelViewBtnParts : AnimButtonBaseEx
    {
        /// <summary>ボタン類の種類</summary>
        public enum PartsType
        {
            Illegal = 0,
            Decide,
            Reload,
            ViewSwitch,
        }

        /// <summary>表示中ビュータイプ</summary>
        private ComFriendItem.ViewType m_viewType;
        [SerializeField] private RawImageEx m_uiImage;
        [SerializeField] private PartsType m_partsType;
        [SerializeField] private FrmPrtnrSelView m_root;
        /// <summary>
        /// Filled only for the ViewSwitch kind; for the others it stays null, so SetViewTypeImage
        /// does nothing.
        /// </summary>
        private Rect[] m_uvRects = null;

        public PartsType partsType
        {
            get
            {
                return m_partsType;
            }
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            if (this.partsType == PartsType.ViewSwitch)
            {
                System.Text.StringBuilder name = new System.Text.StringBuilder("btn_kirikae_txt_{0:D2}".Length + 8);
                m_uvRects = new Rect[Utility.EnumCount<ComFriendItem.ViewType>()];
                // Slot i takes the image whose two-digit suffix is i + 1, so slot 0 uses suffix
                // 01. A missing image leaves an empty rect in that slot.
                for (int i = 0; i < m_uvRects.Length; ++i)
                {
                    name.Clear();
                    name.AppendFormat("btn_kirikae_txt_{0:D2}", i + 1);
                    TexUVData uvData = uvMan.GetUVData(name.ToString());
                    if (uvData != null)
                    {
                        m_uvRects[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                    }
                    else
                    {
                        m_uvRects[i] = new Rect(0f, 0f, 0f, 0f);
                    }
                }
                // Applies the image for the view type held at this point, which is the enum
                // default until viewType is set.
                SetViewTypeImage();
            }
            return true;
        }

        public ComFriendItem.ViewType viewType
        {
            get { return m_viewType; }
            set
            {
                m_viewType = value;
                SetViewTypeImage();
            }
        }

        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // As in the other button parts, only the change from Off to OffIdle triggers the
            // action.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// ボタン操作を受け付け、結果の実行をする関数
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            switch (m_partsType)
            {
                case PartsType.Decide:
                    m_root.OnClick_Decide();
                    break;
                case PartsType.Reload:
                    m_root.OnClick_Reload();
                    break;
                case PartsType.ViewSwitch:
                    // The type advances before the image is set and before the view is told,
                    // because the view reads the type back from its switch button.
                    UpdateViewType();
                    SetViewTypeImage();
                    m_root.OnClick_ViewSwitch();  //切り替え後のビュータイプを通知する
                    break;
            }

        }

        private void UpdateViewType()
        {
            // Cycles through the types and wraps to the first one. With three types, 2 moves to 3,
            // which is out of range, so it becomes 0. This assumes the enum values run from 0 with
            // no gaps.
            int viewTypeIndex = (int)m_viewType + 1;
            if (Utility.EnumCount<ComFriendItem.ViewType>() <= viewTypeIndex)
            {
                viewTypeIndex = 0;
            }
            m_viewType = (ComFriendItem.ViewType)viewTypeIndex;
        }
        private void SetViewTypeImage()
        {
            if (m_uiImage != null && m_uvRects != null)
            {
                // The image shown belongs to the following type, not the current one: with two
                // types, type 0 shows slot 1, and type 1 wraps to slot 0.
                int viewTypeIndex = (int)m_viewType + 1;
                if (Utility.EnumCount<ComFriendItem.ViewType>() <= viewTypeIndex)
                {
                    viewTypeIndex = 0;
                }
                m_uiImage.uvRect = m_uvRects[viewTypeIndex];
            }
        }
    }
}
