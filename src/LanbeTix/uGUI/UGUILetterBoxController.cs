/*
 * Styles and shows or hides the bars under this object. SetMode recolors every child RawImage,
 * inactive ones included, and sets its uvRect; SetVisible toggles the active state of each direct
 * child.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTix.uGUI
{
	/// <summary>
	/// 画面の縦横比が基準と違うときに出来る余白 (レターボックス) の帯の表示
	/// 帯は子の RawImage。Black は黒一色、Tiled は帯のテクスチャを等倍で敷き詰める。
	/// </summary>
	public class UGUILetterBoxController : MonoBehaviour
	{
		/// <summary>
		/// 帯の描き方
		/// </summary>
		public enum Mode
		{
			/// <summary>黒一色</summary>
			Black,
			/// <summary>テクスチャを敷き詰める</summary>
			Tiled,
		}

		[SerializeField]
		private Mode m_mode = Mode.Black;

		[SerializeField]
		private bool m_visible = true;

		/// <summary>帯を表示しているか</summary>
		public bool visible
		{
			get { return m_visible; }
		}

		/// <summary>
		/// 描き方の変更
		/// </summary>
		/// <param name="mode">描き方</param>
		/// <param name="force">同じ描き方でも帯を描き直すか</param>
		public void SetMode(Mode mode, bool force)
		{
			if (!force && mode == m_mode) {
				return;
			}
			m_mode = mode;
			foreach (var bar in GetComponentsInChildren<RawImage>(true)) {
				var tex = bar.texture;
				// Tiling needs a texture of non-zero size to divide by, otherwise the bar falls
				// back to black. For example, a 200 by 100 bar with a 50 by 50 texture gets a
				// uvRect of width 4 and height 2.
				if (m_mode == Mode.Tiled && tex != null && tex.width > 0 && tex.height > 0) {
					var size = bar.rectTransform.rect.size;
					bar.color = Color.white;
					bar.uvRect = new Rect(0f, 0f, size.x / tex.width, size.y / tex.height);
				} else {
					bar.color = Color.black;
					bar.uvRect = new Rect(0f, 0f, 1f, 1f);
				}
			}
		}

		/// <summary>
		/// 帯の表示・非表示
		/// </summary>
		public void SetVisible(bool visible)
		{
			m_visible = visible;
			for (int i = 0; i < transform.childCount; ++i) {
				transform.GetChild(i).gameObject.SetActive(visible);
			}
		}
	}
}
