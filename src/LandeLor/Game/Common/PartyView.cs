using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// パーティ表示(イベント画面が Pview の別名で参照する).
	/// </summary>
	public class PartyView : UIObject
	{
	}
}
