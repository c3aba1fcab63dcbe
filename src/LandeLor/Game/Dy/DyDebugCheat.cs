namespace LandeLor.Game.Dy
{
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTix;
    using LandeLor.Game.Common;

    /// <summary>
    ///     デバッグのチートメニュー.
    /// </summary>
    public class DyDebugCheat : DyDebugMenu.ChildMenu
    {
    }
}
