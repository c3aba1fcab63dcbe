/*
 * Treats a button change from Off to OffIdle as a decided press and passes it to the owning
 * RootMenuListItem's OnClick_Select. The base state handling runs first, and the press is ignored
 * when no m_root is assigned.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;


namespace LandeLor.Game.Dy.EventPic3001
{
    public class RootMenuListItemBtnParts : AnimButtonBaseEx
    {
        [SerializeField]
        private RootMenuListItem m_root;

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState,AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState,nextState);
            if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }
            m_root.OnClick_Select();
        }
    }
}
