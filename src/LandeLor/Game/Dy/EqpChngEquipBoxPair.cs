/*
 * Groups an equipment list item, a rental list item and a drag-drop box under one object.
 * Co_Restart loads the equipment item and then the rental item, takes the pair's size from the
 * equipment item, and then loads the drag-drop box sized to match. Co_Clear frees each loaded
 * prefab in turn and clears its property. The Regist methods instead attach objects supplied by
 * the caller.
 */
using System.Collections;
using LandeLor.Game.Common;
using Color = UnityEngine.Color;
using Vector2 = UnityEngine.Vector2;

namespace LandeLor.Game.Dy
{
	public class EqpChngEquipBoxPair : UIObject
	{
		public DragDropBox dragDropBox
		{
			get;
			private set;
		}

		public CmnListEquipItem equipItem
		{
			get;
			private set;
		}

		public CmnCharaRentalListItem rentalItem
		{
			get;
			private set;
		}

		public void RegistDragDropBox(DragDropBox dragDropBox)
		{
			this.dragDropBox = dragDropBox;
			DyUtility.SetParent(transform, this.dragDropBox.transform, false);
		}

		public void RegistEquipItem(CmnListEquipItem crystalItem)
		{
			this.equipItem = crystalItem;
			DyUtility.SetParent(transform, this.equipItem.transform, false);
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupEquipItem());

			yield return StartCoroutine(Co_SetupRentalItem());

			// Must run after the equipment item loads and before Co_SetupDragDropBox, which reads
			// size.
			CalcSize();

			yield return StartCoroutine(Co_SetupDragDropBox());

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Each prefab is freed under the asset type it was loaded with, then its property is
			// nulled so a second clear skips it.
			if (equipItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnListEquipItem, equipItem.gameObject));
				equipItem = null;
			}

			if (rentalItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaRentalListItemS, rentalItem.gameObject));
				rentalItem = null;
			}

			if (dragDropBox != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.DragDropBox, dragDropBox.gameObject));
				dragDropBox = null;
			}

			SubRefreshCount();
		}

		private IEnumerator Co_SetupEquipItem()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnListEquipItem, (loadObj) =>
			{
				equipItem = loadObj.GetComponent<CmnListEquipItem>();
			}, true));
			// Runs after the load finishes, because the load callback is what assigns equipItem.
			DyUtility.SetParent(transform, equipItem.transform, false);
		}

		private IEnumerator Co_SetupRentalItem()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaRentalListItemS, (loadObj) =>
			{
				rentalItem = loadObj.GetComponent<CmnCharaRentalListItem>();
			}, true));
			DyUtility.SetParent(transform, rentalItem.transform, false);
		}

		private IEnumerator Co_SetupDragDropBox()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.DragDropBox, (loadObj) =>
			{
				this.dragDropBox = loadObj.GetComponent<DragDropBox>();
			}, true));
			this.dragDropBox.Reset();
			// Moves the box half its width left and half its height up. For example, a size of
			// (200, 80) gives a position of (-100, 40) and a sizeDelta of (200, 80), so the box
			// covers the item.
			this.dragDropBox.rectTransform.anchoredPosition = new Vector2(size.x * -0.5f, size.y * 0.5f);
			this.dragDropBox.rectTransform.sizeDelta = this.size;
			DyUtility.SetParent(transform, this.dragDropBox.transform, false);
		}

		protected override void CalcSize()
		{
			// With no equipment item, m_size keeps its previous value.
			if (equipItem != null)
			{
				this.m_size = equipItem.size;
			}
		}
	}
}
