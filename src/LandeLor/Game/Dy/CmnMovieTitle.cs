/*
 * Finds the movie title's layout view when the layout initializes and disables it, so the title
 * starts hidden.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>動画タイトル</summary>
	public class CmnMovieTitle : UIObject
	{
		#region Override

		/// <summary>初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			AbsoluteLayout abs = layout.FindViewByExId("root_mov_title") as AbsoluteLayout;
			abs.enabled = false;

			return true;
		}
		#endregion // Override
	}
}
