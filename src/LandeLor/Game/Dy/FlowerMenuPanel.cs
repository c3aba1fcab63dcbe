/*
 * Makes one pressable flower-menu panel: it picks its icon from the layout's texture UVs by panel
 * number and reports presses to the scene's FlowerMenu. InitializeFromLayout must run before
 * SetNumber, which needs the stored UV manager.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class FlowerMenuPanel : AnimButtonBaseEx
    {
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_image;

        private const int TEX_COUNT = 6;

        private TexUVListManager m_uvMan;

        private int m_number;

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            m_uvMan = uvMan;
            return true;
        }

        public void SetNumber(int number)
        {
            m_number = number;
            // Numbers map to icons 1 to 6. Panel 0 uses "fwr_icon_01", and panel 7 is capped at
            // "fwr_icon_06".
            int texNumber = Mathf.Min(number + 1, TEX_COUNT);
            var uvData = m_uvMan.GetUVData(string.Format("fwr_icon_{0:d2}", texNumber));
            m_image.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            // A change from Off to OffIdle counts as a press and sends this panel's number to
            // OnClick_Panel.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        private void CallbackDecide()
        {
            DyScene.Instance.FlowerMenu.OnClick_Panel(m_number);
        }
    }
}
