/*
 * Holds the button overlay shown while a cutscene plays. It can be re-parented under the play
 * view, and its finish click is forwarded through onClickFinish, which PlybckPlyView points at its
 * skip request.
 */
using System;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class PlybckPlayUI : UIObject
	{
		public System.Action onClickFinish { get; set; }

		protected override void Update()
		{
			if (isPlayTransition)
			{
				return;
			}
		}
		#region Initialize

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_menu_playback_playing_btn") as AbsoluteLayout;

			return true;
		}
		#endregion

		public void SetParent(UnityEngine.Transform _parent)
		{
			// The false argument keeps local position and scale instead of preserving world
			// placement.
			rectTransform.SetParent(_parent, false);
		}

		#region 操作
		public void OnClick_Finish()
		{
			if(onClickFinish != null)
			{
				onClickFinish();
			}
		}
		#endregion
	}
}
