/*
 * Holds a character list item and a weapon category list item as children of one UI object, and
 * converts between weapon types and list category types. Co_Restart loads the character prefab and
 * then the weapon prefab, parents each under this transform, and then sizes the pair. Co_Clear
 * frees whichever of the two exist. Both coroutines wrap their work in AddRefreshCount and
 * SubRefreshCount.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Gfx = LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class EnhSelCharaWeapPair : UIObject
	{
		public CmnCharaListItem charaItem{get;private set;}
		public CmnWeaponCategoryListItem weaponItem{get;private set;}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			// The loads run one after the other. CalcSize is called only after both finish, so the
			// character item is set by the time the size is read.
			yield return this.StartCoroutine(this.Co_SetupCharaItem());
			yield return this.StartCoroutine(this.Co_SetupWeapItem());

			this.CalcSize();
			this.SubRefreshCount();
		}
		
		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();

			// Each item is freed only if it exists and is then set to null, so Co_Clear is safe to
			// run before a restart or to run twice.
			if( this.charaItem != null )
			{
				yield return this.StartCoroutine(this.Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CmnCharaListItemS, this.charaItem.gameObject));
				this.charaItem = null;
			}
			if( this.weaponItem != null )
			{
				yield return this.StartCoroutine(this.Co_FreePrefab( LandeLor.Game.Common.UIAssetManager.Type.CmnWeaponCategoryListItem, this.weaponItem.gameObject));
				this.weaponItem = null;
			}

			this.SubRefreshCount();
		}

		private IEnumerator Co_SetupCharaItem()
		{
			// The callback stores the loaded component. SetParent runs after this yield, so it
			// uses the item the callback just stored.
			yield return this.StartCoroutine(this.Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CmnCharaListItemS , (loadObj) =>
			{
				this.charaItem = loadObj.GetComponent<CmnCharaListItem>();
			} , true ));

			DyUtility.SetParent(this.transform, charaItem.transform , false );
		}

		private IEnumerator Co_SetupWeapItem()
		{
			yield return this.StartCoroutine(this.Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CmnWeaponCategoryListItem , (loadObj) =>
			{
				this.weaponItem = loadObj.GetComponent<CmnWeaponCategoryListItem>();
			} , true ));

			DyUtility.SetParent(this.transform, weaponItem.transform , false );
		}
		
		protected override void CalcSize()
		{
			// The pair takes its size from the character item alone; while that item is not
			// loaded, m_size keeps its previous value.
			if( this.charaItem != null )
			{
				this.m_size = this.charaItem.size;
			}
		}



	}

	public class EnhSelConst
	{
		/// <summary>
		/// Off and any weapon type not listed both map to AllWeapon.
		/// </summary>
		public static CmnCategoryListItem.CategoryType GetCategoryTypeFromWeaponType( Common.WeaponType _weaponType )
		{
			switch (_weaponType)
			{
				case Common.WeaponType.Off:			return CmnCategoryListItem.CategoryType.AllWeapon;
				case Common.WeaponType.Revolver:	return CmnCategoryListItem.CategoryType.Revolver;
				case Common.WeaponType.Automatic:	return CmnCategoryListItem.CategoryType.Automatic;
				case Common.WeaponType.AssaultRifle:return CmnCategoryListItem.CategoryType.AssaultRifle;
				case Common.WeaponType.SniperRifle:	return CmnCategoryListItem.CategoryType.SniperRifle;
				case Common.WeaponType.Laser:		return CmnCategoryListItem.CategoryType.Laser;
				case Common.WeaponType.HeavyGun:	return CmnCategoryListItem.CategoryType.HeavyGun;
				case Common.WeaponType.Funnel:		return CmnCategoryListItem.CategoryType.Funnel;
				case Common.WeaponType.Sword:		return CmnCategoryListItem.CategoryType.Sword;
			}
			return CmnCategoryListItem.CategoryType.AllWeapon;
		}
		/// <summary>
		/// This is the inverse of the mapping above. AllWeapon and any unlisted category give Off,
		/// so Laser goes to Laser and back to Laser.
		/// </summary>
		public static Common.WeaponType GetWeaponTypeFromCategoryType( CmnCategoryListItem.CategoryType _categoryType )
		{
			switch (_categoryType)
			{
				case CmnCategoryListItem.CategoryType.AllWeapon:		return Common.WeaponType.Off;
				case CmnCategoryListItem.CategoryType.Revolver:			return Common.WeaponType.Revolver;
				case CmnCategoryListItem.CategoryType.Automatic:		return Common.WeaponType.Automatic;
				case CmnCategoryListItem.CategoryType.AssaultRifle:		return Common.WeaponType.AssaultRifle;
				case CmnCategoryListItem.CategoryType.SniperRifle:		return Common.WeaponType.SniperRifle;
				case CmnCategoryListItem.CategoryType.Laser:			return Common.WeaponType.Laser;
				case CmnCategoryListItem.CategoryType.HeavyGun:			return Common.WeaponType.HeavyGun;
				case CmnCategoryListItem.CategoryType.Funnel:			return Common.WeaponType.Funnel;
				case CmnCategoryListItem.CategoryType.Sword:			return Common.WeaponType.Sword;
			}
			return Common.WeaponType.Off;
		}
	}
}
