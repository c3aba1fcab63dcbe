using LandeLor.Game.Dy;

namespace LandeLor.Game.Menu
{
	/// <summary>
	/// メニューのUI部品(キャラステータス表示などが UIParts の別名で参照する).
	/// </summary>
	public class UIParts : UIObject
	{
	}
}
