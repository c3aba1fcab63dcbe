/*
 * Puts buttons on the root view. Each has a serialized PartsType, and a change from Off to OffIdle
 * counts as a press. The type decides which RootMenuView click handler the press calls. Illegal,
 * the enum's first value, matches no case, so an unset button does nothing; so does one with no
 * m_root.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;


namespace LandeLor.Game.Dy.EventPic3001
{
    public class RootMenuViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			HowToPlay,
			GoToRoom,
			UseEventItem,
		}

        public PartsType partsType { get { return m_partsType; } }

		[SerializeField]
		private PartsType m_partsType;
        [SerializeField]
        private RootMenuView m_root;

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
            // Each handler only calls the delegate the owner set on the view, so the final action
            // is decided there.
            switch (m_partsType)
            {
                case PartsType.HowToPlay:
                    m_root.OnClick_HowToPlay();
                    break;
                case PartsType.GoToRoom:
                    m_root.OnClick_GoToRoom();
                    break;
                case PartsType.UseEventItem:
                    m_root.OnClick_UseEventItem();
                    break;
            }
        }
    }
}
