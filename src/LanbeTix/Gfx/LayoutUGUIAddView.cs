using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 貼り付けたビューの uGUI オブジェクトの下に、外から GameObject を置くためのスクリプトの基底
	/// </summary>
	public class LayoutUGUIAddView : LayoutUGUIScriptBase
	{
		/// <summary>
		/// このビューの下に置く
		/// </summary>
		public void AddView(GameObject go)
		{
			LayoutUGUIUtility.AddView(gameObject, FindOwnView(), go);
		}

		/// <summary>
		/// AddView で置いたものを外す
		/// </summary>
		/// <param name="go">外すもの</param>
		/// <param name="isDetach">親子関係を切るか (親が非アクティブ化の途中などで切れないときは false)</param>
		public void RemoveView(GameObject go, bool isDetach)
		{
			if (isDetach) {
				LayoutUGUIUtility.RemoveView(gameObject, FindOwnView(), go, false);
			}
		}

		private AbsoluteLayout FindOwnView()
		{
			var runtime = LayoutUGUIUtility.GetParentRuntime(transform);
			return runtime != null ? runtime.FindViewBase(transform as RectTransform) as AbsoluteLayout : null;
		}
	}
}
