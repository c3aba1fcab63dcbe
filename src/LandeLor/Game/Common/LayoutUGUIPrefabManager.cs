using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// uGUIレイアウトのプレハブ管理.
	/// </summary>
	public static class LayoutUGUIPrefabManager
	{
		/// <summary>
		/// プレハブ更新時の処理(エディタでプレハブに付ける). 継承先が設定項目を持つ.
		/// </summary>
		public class ProcessEditor : MonoBehaviour
		{
		}
	}
}
