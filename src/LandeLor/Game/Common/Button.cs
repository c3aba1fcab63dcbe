using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 共通のボタン(アニメーション付きボタン).
	/// </summary>
	public class Button : AnimButtonBaseEx
	{
	}
}
