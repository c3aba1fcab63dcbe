/*
 * Background panel for the PvP detail screen that loads an event detail image for a given event
 * ID. Restart and clear both drop the loaded image inside a refresh-count bracket, and the in/out
 * animation target is the background root node.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.Pvp
{
	public class PvpDetailBG : UIObject
	{
		[SerializeField]
		LoadImageIcon m_bgImage = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_pvp_det_common_bg_bg") as AbsoluteLayout;
			return true;
		}

		/** 初期化処理 */
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_bgImage.RemoveImage();

			SubRefreshCount();
			yield break;
		}

		/** クリア処理 */
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			m_bgImage.RemoveImage();

			SubRefreshCount();
			yield break;
		}

		public void SetupImage( int _eventID )
		{

			m_bgImage.SetEventDetailImage( TextureLoader.TextureType.EventDetailBG, DyConst.QuestType.BigEvent, _eventID );
		}

	}
}
