using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// レイアウトの uGUI 表示まわりの便利関数
	/// </summary>
	public static class LayoutUGUIUtility
	{
		/// <summary>
		/// UV データを Unity の UV 矩形に変換 (null のときはテクスチャ全体)
		/// </summary>
		public static Rect MakeUnityUVRect(TexUVData data)
		{
			if (data == null) {
				return new Rect(0f, 0f, 1f, 1f);
			}
			return data.MakeUnityUVRect();
		}

		/// <summary>
		/// 自分か親にあるコンポーネント (近いもの、ない場合は null)
		/// </summary>
		public static T GetParentComponent<T>(this Transform trans)
		{
			for (Transform t = trans; t != null; t = t.parent) {
				T c = t.GetComponent<T>();
				if (c != null) {
					return c;
				}
			}
			return default(T);
		}

		/// <summary>
		/// 自分か親にある LayoutUGUIRuntime
		/// </summary>
		public static LayoutUGUIRuntime GetParentRuntime(Transform trans)
		{
			return GetParentComponent<LayoutUGUIRuntime>(trans);
		}

		/// <summary>
		/// ビューの uGUI オブジェクトにあるコンポーネント (ない場合は null)
		/// </summary>
		public static T SearchComponent<T>(LayoutUGUIRuntime runtime, ViewBase view)
		{
			var rt = runtime != null ? runtime.FindRectTransform(view) : null;
			if (rt == null) {
				return default(T);
			}
			return rt.GetComponent<T>();
		}

		/// <summary>
		/// ビューの uGUI オブジェクトと子孫にあるコンポーネント (1 つもない場合は null)
		/// </summary>
		public static T[] SearchComponentsInChildren<T>(LayoutUGUIRuntime runtime, ViewBase view)
		{
			var rt = runtime != null ? runtime.FindRectTransform(view) : null;
			if (rt == null) {
				return null;
			}
			var found = rt.GetComponentsInChildren<T>(true);
			return found.Length > 0 ? found : null;
		}

		/// <summary>
		/// 自分から親へたどり、条件に合った最初の GameObject (ない場合は null)
		/// </summary>
		public static GameObject SearchParentGameObject(Transform trans, Func<Transform, bool> match)
		{
			for (Transform t = trans; t != null; t = t.parent) {
				if (match(t)) {
					return t.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// GameObject と子孫の画像のタッチ判定の有無
		/// </summary>
		public static void SetImageRaycastTarget(this GameObject go, bool enable)
		{
			foreach (var graphic in go.GetComponentsInChildren<Graphic>(true)) {
				if (graphic is RawImage || graphic is Image) {
					graphic.raycastTarget = enable;
				}
			}
		}

		/// <summary>
		/// 親ビュー (parentView) の uGUI オブジェクト (parent) の子に GameObject を置く
		/// (uGUI の親子なので、親ビューの表示・位置・拡大率に従う)
		/// </summary>
		public static void AddView(GameObject parent, AbsoluteLayout parentView, GameObject child)
		{
			child.transform.SetParent(parent.transform, false);
		}

		/// <summary>
		/// AddView で置いた GameObject を親から外す
		/// </summary>
		public static void RemoveView(GameObject parent, AbsoluteLayout parentView, GameObject child, bool worldPositionStays)
		{
			if (child.transform.parent == parent.transform) {
				child.transform.SetParent(null, worldPositionStays);
			}
		}
	}
}
