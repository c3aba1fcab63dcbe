/*
 * Fills each equipment icon from the character status according to the icon's own slot type. It
 * sets the equipment ID and level on the icon and then asks it to redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class PrflEquipmentItem : UIObject
	{
		[SerializeField]
		private List<EqpEquipmentIcon> m_equipIconList;

		public CharacterStatusData statusData { get; set; }

		public void UpdateDisplay()
		{
			if( this.m_equipIconList != null ) {
				for( int i = 0; i < this.m_equipIconList.Count; i ++ ) {
					// Icons whose type matches none of the four slots keep these defaults, ID -1
					// and level 0, and still redraw.
					int id = -1;
					int lv = 0;
					EqpEquipmentIcon icon = this.m_equipIconList[i];
					switch( icon.type ) {
						case DyConst.EquipmentType.Weapon:
							id = this.statusData.equipWeaponID;
							lv = this.statusData.equipWeaponLv;
							break;
						case DyConst.EquipmentType.Dress:
							id = this.statusData.equipDressID;
							lv = this.statusData.equipDressLv;
							break;
						case DyConst.EquipmentType.Accessory:
							id = this.statusData.equipAccessoryID;
							lv = this.statusData.equipAccessoryLv;
							break;
						case DyConst.EquipmentType.Wing:
							id = this.statusData.equipWingID;
							lv = this.statusData.equipWingLv;
							break;
					}
					icon.equipID = id;
					// The slot level is stored in the icon's version field.
					icon.version = lv;
					icon.UpdateDisplay();
				}
			}
		}
	}
}
