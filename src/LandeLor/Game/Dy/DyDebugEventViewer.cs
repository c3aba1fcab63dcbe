/*
 * Declares an empty debug child menu deriving from DyDebugMenu.ChildMenu.
 */
namespace LandeLor.Game.Dy
{
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTix;
    using LandeLor.Game.Common;

    public class DyDebugEventViewer : DyDebugMenu.ChildMenu
    {
    }
}
