/*
 * Copies a view's state onto its RectTransform, Graphic components and RawImage. It caches what it
 * last wrote so each Apply touches only what changed. Layout values are converted on the way: y
 * and rotation are negated, a ScrollView parent's scroll values are subtracted, and alpha is
 * multiplied down from every ancestor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// ビューの uGUI 上の実体 (RectTransform) と、最後に反映した値
	/// 値は変わったときだけ書き込むので、ゲーム側が直接変えた uGUI の値はビューが変わるまで残る
	/// (色は白のままなら最初も書き込まず、プレハブの色を残す)。
	/// 座標: レイアウトは親の左上原点・y 下向き、RectTransform はアンカー・ピボットとも左上。
	/// </summary>
	public class ViewUGUIInfo
	{
		private readonly bool mIsRoot;
		private bool mHasApplied;
		private bool mEnabled;
		private Vector2 mPos;
		private Vector2 mSize;
		private Vector2 mScale;
		private float mRot;
		private Color mColor = Color.white;
		private TexUVData mUVData;

		/// <param name="rectTrans">実体</param>
		/// <param name="isRoot">LayoutUGUIRuntime 自身の RectTransform か (位置・大きさは書き込まない)</param>
		public ViewUGUIInfo(RectTransform rectTrans, bool isRoot)
		{
			RectTrans = rectTrans;
			mIsRoot = isRoot;
		}

		/// <summary>実体</summary>
		public RectTransform RectTrans { get; private set; }

		/// <summary>
		/// 表示状態を GameObject のアクティブへ反映
		/// </summary>
		public void ApplyActive(bool enabled)
		{
			mEnabled = enabled;
			if (RectTrans != null && RectTrans.gameObject.activeSelf != enabled) {
				RectTrans.gameObject.SetActive(enabled);
			}
		}

		/// <summary>
		/// ビューの値のうち前回から変わったものを反映
		/// </summary>
		public void Apply(ViewBase view)
		{
			if (RectTrans == null) {
				return;
			}

			// The first call forces every write (colour excepted) so the cache starts out matching
			// the RectTransform.
			bool force = !mHasApplied;
			mHasApplied = true;

			// Compared against the value last recorded by ApplyActive, which ViewBase.enabled also
			// calls directly.
			if (force || mEnabled != view.enabled) {
				ApplyActive(view.enabled);
			}

			if (!mIsRoot) {
				// Move is the animation offset added to Pos; inside a ScrollView, the content
				// shifts back by the scroll bars' values.
				Vector2 pos = view.TransformData.Pos + view.TransformData.Move;
				var scroll = view.Parent as ScrollView;
				if (scroll != null) {
					pos.x -= scroll.ScrollBarH.Value;
					pos.y -= scroll.ScrollBarV.Value;
				}
				if (force || pos != mPos) {
					mPos = pos;
					// RectTransform y grows upward while layout y grows downward, so y is negated.
					RectTrans.anchoredPosition = new Vector2(pos.x, -pos.y);
				}

				var size = new Vector2(view.Width, view.Height);
				if (force || size != mSize) {
					mSize = size;
					RectTrans.sizeDelta = size;
				}

				var scale = new Vector2(view.ScaleX, view.ScaleY);
				if (force || scale != mScale) {
					mScale = scale;
					RectTrans.localScale = new Vector3(scale.x, scale.y, 1f);
				}

				if (force || view.TransformData.Rot != mRot) {
					mRot = view.TransformData.Rot;
					// The layout angle is clockwise and a positive z rotation turns the other way,
					// hence the minus sign.
					RectTrans.localEulerAngles = new Vector3(0f, 0f, -mRot);
				}
			}

			Color col = view.Col;
			for (var p = view.Parent; p != null; p = p.Parent) {
				// Alpha is the product of the view's alpha and every ancestor's alpha, so 0.5
				// under a parent at 0.5 gives 0.25; RGB comes from the view alone.
				col.a *= p.Col.a;
			}
			if (force ? col != Color.white : col != mColor) {
				mColor = col;
				foreach (var graphic in RectTrans.GetComponents<Graphic>()) {
					graphic.color = col;
				}
			}

			var image = view as ImageView;
			if (image != null) {
				var uv = image.CurrentUVData;
				// The UV rect is rewritten only when the image's current UV data differs from the
				// last one written. The texture is replaced only when the UV list carries one;
				// otherwise the RawImage keeps its own.
				if (uv != null && (force || uv != mUVData)) {
					mUVData = uv;
					var raw = RectTrans.GetComponent<RawImage>();
					if (raw != null) {
						raw.uvRect = uv.MakeUnityUVRect();
						if (uv.list.texture != null) {
							raw.texture = uv.list.texture;
						}
					}
				}
			}
		}
	}
}
