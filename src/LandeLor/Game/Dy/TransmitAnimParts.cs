/*
 * Part that finds the AbsoluteLayout for its own RectTransform on first access and caches it. It
 * uses a layout runtime on this object if there is one, otherwise the parent's runtime.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using LanbeTix.Gfx;

	/// <summary>
	/// アニメーション終了をフックするオブジェクトの基底クラス.
	/// 使用時はコールバック用のメソッドを具象クラスに実装してください
	/// 例）OnFinish{Name}Anim（Name部にアニメーション名）
	/// </summary>
	public class TransmitAnimParts<RootType> : TransmitParts<RootType>
		where RootType : Dy.TransmitObject
	{
		protected AbsoluteLayout absLayout
		{
			get
			{
				if (m_absLayout == null)
				{
					RectTransform rt = transform as RectTransform;
					var runtime = GetComponent<LayoutUGUIRuntime>();
					if (runtime == null)
					{
						runtime = LayoutUGUIUtility.GetParentRuntime(rt);
					}
					var viewBase = runtime.FindViewBase(rt);
					// If the view is not an AbsoluteLayout, the cache stays null and the lookup
					// repeats on the next access.
					m_absLayout = viewBase as AbsoluteLayout;
				}
				return m_absLayout;
			}
		}

		private AbsoluteLayout m_absLayout;
	}
}
