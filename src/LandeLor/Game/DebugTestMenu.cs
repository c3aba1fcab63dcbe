using LandeLor.Game;
using UnityEngine;

namespace LandeLor.Game
{
	/// <summary>
	/// Debug test menu.
	/// </summary>
	[SerializeField]
	public sealed class DebugTestMenu : DebugMenu
	{
        /// <summary>
        /// Menu titled "Test" that holds only the Back and Span items added by the base
        /// constructor.
        /// </summary>
        public int mTest = 0;
		/// <summary>
		/// Initializes a new instance of the <see cref="LandeLor.Game.DebugTestMenu"/> class.
		/// </summary>
		public DebugTestMenu () : base("Test")
		{
		}
	}
}
