/*
 * Adds to GameAssetManager an enum of menu-setting assets, whose values are taken from the
 * matching DyConst menu asset bundle indices.
 */
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Game.Common
{
	public partial class GameAssetManager : SingletonBehaviour<GameAssetManager>
	{
		/// <summary>
		/// メニュー設定アセット(FileType.MenuSetting)の番号.
		/// </summary>
		public enum MenuSetting
		{
			PvP = (int)DyConst.eMenuAssetBundleIndex.pvp_battle,	// PvP
		}
	}
}
