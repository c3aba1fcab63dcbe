/*
 * Shared state for the enhancement flow: the enhance type, event, selected owned equipment, owned
 * materials and who performs the enhancement. With nothing selected, the derived properties give
 * -1 or false and both getters return null. GetSelectEquipData returns the level entry for the
 * current version. GetResultEquipData returns the grade-up target's ID and version for grade-up
 * equipment, or otherwise the same ID at version + 1.
 */
using System.Collections.Generic;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class EnhTempDatabase
	{
		public int eventID;
		public EnhSelView.UseType enhanceType;
		public DyConst.EquipmentType selectedEquipType;
		public NetOwnEquipData selectedEquipData;
		public List<ItemOwnData> materialItemList = new List<ItemOwnData>();

		/// <summary>
		/// -1 means no executor. EnhanceConfirm then blocks the decide button and shows
		/// executorMessage.
		/// </summary>
		public int executorCharaID = -1;
		public string executorMessage = string.Empty;

		public long selectedEquipDataID
		{
			get
			{
				if (selectedEquipData != null) { return selectedEquipData.dataID; }
				return -1;
			}
		}

		public bool isSelectedEquipMaxVersion
		{
			get
			{
				if (selectedEquipData != null) { return selectedEquipData.isMaxVersion; }
				return false;
			}
		}

		public bool isSelectedEquipGradeUp
		{
			get
			{
				// Grade-up is reported only for equipment already at its maximum version.
				if(isSelectedEquipMaxVersion) { return selectedEquipData.isGradeUp; }
				return false;
			}
		}

		public NetOwnEquipData GetSelectOwnEquipData() { return selectedEquipData; }

		public EquipLvData GetSelectEquipData()
		{
			if (selectedEquipData != null)
			{ return DyUtility.GetEquipLvData((int)selectedEquipData.id, (int)selectedEquipData.version); }
			return null;
		}

		public EquipLvData GetResultEquipData()
		{
			if (selectedEquipData != null)
			{
				if (selectedEquipData.isGradeUp)
				{ return DyUtility.GetEquipLvData((int)selectedEquipData.gradeUpEquipID, (int)selectedEquipData.gradeUpEquipVersion); }
				return DyUtility.GetEquipLvData((int)selectedEquipData.id, (int)selectedEquipData.version + 1);
			}
			return null;
		}
	}
}
