/*
 * Declares this event's area button parts type, adding nothing to BaseAreaListItemBtnParts.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventPic.P3002
{
    public class RootMenuListItemBtnParts : BaseAreaListItemBtnParts
    {
    }
}
