using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// メニュー設定アセット(GameAssetManager.FileType.MenuSetting)の番号.
	/// </summary>
	public static class MenuSettingAssetLabel
	{
		/// <summary>同盟戦VS.</summary>
		public const int VersusMenu = (int)DyConst.eMenuAssetBundleIndex.pvp_versus;
	}
}
