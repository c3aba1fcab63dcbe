/*
 * Builds a list cell pairing a clothing item with a rental item, plus a drag-and-drop box sized to
 * the clothing item. Restart loads both items, measures the clothing item and then places the box;
 * Clear frees each loaded prefab and nulls its property. Both wrap their work in the refresh
 * counter, so the cell counts as refreshing until they finish.
 */
using LanbeTix.Gfx;
using UnityEngine;
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class ClthChngWearBoxPair : UIObject
	{
		[SerializeField] private GameObject m_prefDragDropBox;
		
		//--------------------------------------------
		// プロパティ
		//--------------------------------------------
		public DragDropBox dragDropBox { get; private set; }
		public CmnClotheListItem equipItem { get; private set; }
		public CmnCharaRentalListItem rentalItem { get; private set; }
		
		//--------------------------------------------
		// Lifecycle
		//--------------------------------------------
		public override IEnumerator Co_Restart()
		{
			// The count is raised for the whole rebuild and lowered only after the box is placed.
			AddRefreshCount();
			
			yield return StartCoroutine(Co_SetupEquipItem());
			yield return StartCoroutine(Co_SetupRentalItem());
			
			// Size is measured after the equip item exists and before the box is set up, because
			// the box takes its position and size from it.
			CalcSize();
			yield return StartCoroutine(Co_SetupDragDropBox());
	
			SubRefreshCount();
		}
		
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			
			if(equipItem != null)
			{
				// Each part is freed only if it was loaded, then nulled so a repeat Clear skips
				// it.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnClotheListItem, equipItem.gameObject));
				equipItem = null;
			}
			
			if(rentalItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaRentalListItemL, rentalItem.gameObject));
				rentalItem = null;
			}
			
			if(dragDropBox != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.DragDropBox, dragDropBox.gameObject));
				dragDropBox = null;
			}

			SubRefreshCount();
		}
		
		//--------------------------------------------
		// アイテムの設置
		
		private IEnumerator Co_SetupEquipItem()
		{
			// The property is set in the load callback and used only after the load coroutine
			// finishes.
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnClotheListItem, loadObj => equipItem = loadObj.GetComponent<CmnClotheListItem>()));
			DyUtility.SetParent(this.transform, equipItem.transform);
		}
		
		private IEnumerator Co_SetupRentalItem()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaRentalListItemL, loadObj => rentalItem = loadObj.GetComponent<CmnCharaRentalListItem>()));
			rentalItem.isVisibleCoef = false;
			DyUtility.SetParent(this.transform, rentalItem.transform);
		}
		
		private IEnumerator Co_SetupDragDropBox()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.DragDropBox, loadObj => dragDropBox = loadObj.GetComponent<DragDropBox>()));
			dragDropBox.Reset();
			// Offsets the box by half the width to the left and half the height upward, then gives
			// it the full measured size.
			dragDropBox.rectTransform.anchoredPosition = new Vector2(size.x * -0.5f, size.y * 0.5f);
			dragDropBox.rectTransform.sizeDelta = size;
			DyUtility.SetParent(this.transform, dragDropBox.transform);
		}
		
		protected override void CalcSize()
		{
			// With no equip item loaded, m_size keeps its previous value.
			if(equipItem != null)
			{
				m_size = DyUtility.CalcBoundingSize(equipItem.layoutRuntime.Layout.Root);
			}
		}
	}
}
