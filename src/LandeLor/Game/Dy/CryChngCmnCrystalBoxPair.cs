/*
 * Pairs a loaded common crystal list item with a drag-and-drop box sized to match it. Co_Restart
 * loads the item, takes its size, then loads and places the box, while Co_Clear frees both prefabs
 * and clears the references. Both methods bracket their work with refresh-count calls.
 */
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// クリスタルボックステアクラス
	/// </summary>
	public class CryChngCmnCrystalBoxPair : UIObject
	{

		/// <summary>
		/// DragDropBoxの取得
		/// </summary>
		public DragDropBox dragDropBox
		{
			get; private set;
		}

		/// <summary>
		///	クリスタルアイテムの取得
		/// </summary>
		public CmnListCrystalItem crystalItem
		{
			get; private set;
		}

		/// <summary>
		/// 再構築
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// アイコンのセット
			yield return StartCoroutine(Co_SetupCrystalItem());
			// The size must be taken from the item before the box is set up, because the box's
			// position and size are read from it.
			CalcSize();

			// DragDropBoxのセット
			yield return StartCoroutine(Co_SetupDragDropBox());

			SubRefreshCount();
		}

		/// <summary>
		///	クリア
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// クリスタルアイテムの開放
			if (crystalItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnListCrystalItem, crystalItem.gameObject));
				crystalItem = null;
			}
			// DragDropBoxの開放
			if (dragDropBox != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.DragDropBox, dragDropBox.gameObject));
				dragDropBox = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		///	クリスタルアイテムのセット
		/// </summary>
		IEnumerator Co_SetupCrystalItem()
		{
			// アイコンのロード
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnListCrystalItem, loadObj =>
			{
				crystalItem = loadObj.GetComponent<CmnListCrystalItem>();
			}, true));
			// The load callback is what assigns crystalItem, so the item is only used after the
			// load coroutine returns.
			DyUtility.SetParent(transform, crystalItem.transform, false);
		}

		/// <summary>
		/// DragDropBoxのセット
		/// </summary>
		IEnumerator Co_SetupDragDropBox()
		{
			// アイコンのロード
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.DragDropBox, loadObj =>
			{
				dragDropBox = loadObj.GetComponent<DragDropBox>();
			}, true));
			dragDropBox.Reset();
			// The box is offset by half its size; for example, a size of (100, 80) gives an
			// anchored position of (-50, 40).
			dragDropBox.rectTransform.anchoredPosition = new UnityEngine.Vector2(size.x * -0.5f, size.y * 0.5f);
			dragDropBox.rectTransform.sizeDelta = size;

			DyUtility.SetParent(transform, dragDropBox.transform, false);
		}

		/// <summary>
		/// サイズの計算
		/// </summary>
		protected override void CalcSize()
		{
			if (crystalItem != null)
			{
				m_size = crystalItem.size;
			}
		}
	}
}
