namespace LandeLor.Game.Dy
{
    using UnityEngine;
    using UnityEngine.UI;
    using LanbeTix;

    /// <summary>
    ///     デバッグメニュー共通.
    /// </summary>
    public class DyDebugMenu : MonoBehaviour
    {
        #region ChildMenu

        /// <summary>
        ///     子メニュー.
        /// </summary>
        public class ChildMenu : MonoBehaviour
        {
        }

        #endregion ChildMenu
    }
}
