namespace LandeLor.Game.Dy
{
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTix;

    /// <summary>
    ///     オプションビュー.
    /// </summary>
    public class DyDebugOption : DyDebugMenu.ChildMenu
    {
    }
}
