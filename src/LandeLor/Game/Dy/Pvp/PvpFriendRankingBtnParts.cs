/*
 * Friend ranking button that adds nothing to the PvP ranking button it extends.
 */
using UnityEngine;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
	public class PvpFriendRankingBtnParts : PvpRankingBtnParts
	{
	}
}
