using UnityEngine.UI;

namespace LandeLor.Game.Menu.EpisodeDetail
{
	/// <summary>
	/// 当たり判定だけのuGUIグラフィック(描画しない. enabled で判定の有無を切り替える).
	/// </summary>
	public class LayoutUGUIHitOnly : Graphic
	{
	}
}
