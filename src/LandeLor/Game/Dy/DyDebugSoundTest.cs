namespace LandeLor.Game.Dy
{
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTix;
    using LandeLor.Game.Common;

    /// <summary>
    ///     サウンドテスト.
    /// </summary>
    public class DyDebugSoundTest : DyDebugMenu.ChildMenu
    {
    }
}
