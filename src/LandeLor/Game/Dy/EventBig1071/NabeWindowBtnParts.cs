using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>
	/// 鍋選択ボタンのパーツ.
	/// </summary>
    public class NabeWindowBtnParts : BaseMenuBtnParts
    {
		/// <summary>
		/// OnボタンOnアニメーションを行わない.
		/// </summary>
		protected override void PlayOnAnim()
		{
			//何もしない.
		}

		/// <summary>
		/// アニメーション行うのは外みたいなボタニコ.
		/// </summary>
		public void ExtPlayOnAnim()
		{
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("go_bot_on");
			}
		}

		/// <summary>
		/// アニメーション再生中かを返す.
		/// </summary>
		public bool IsExtPlayOnAnim()
		{
			return IsPlayingOnAnim();
		}
    }
}
