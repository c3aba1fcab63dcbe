using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// レイアウトに貼り付けて使うスクリプトの基底
	/// LayoutUGUIRuntime の準備ができたときに InitializeFromLayout が呼ばれる。
	/// </summary>
	public class LayoutUGUIScriptBase : MonoBehaviour, ILayoutUGUIPaste
	{
		/// <summary>
		/// レイアウトからの初期化 (派生クラスでビューを探す)
		/// </summary>
		/// <returns>初期化できたか</returns>
		public virtual bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			return layout != null;
		}
	}
}
