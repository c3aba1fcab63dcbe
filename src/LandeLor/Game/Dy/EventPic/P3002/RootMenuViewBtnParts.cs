/*
 * Declares this event's root view button parts type, adding nothing to BaseRootMenuViewBtnParts.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Dy.EventPic.Base;


namespace LandeLor.Game.Dy.EventPic.P3002
{
    public class RootMenuViewBtnParts : BaseRootMenuViewBtnParts
	{
    }
}
