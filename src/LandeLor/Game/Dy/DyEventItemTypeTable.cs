/*
 * Asset that gives, for each event item type index, the bundle and prefab name DyEventItemManager
 * loads for that type. Hash keeps the table's own load handle for later release.
 */
using UnityEngine;
using System.Collections.Generic;


namespace LandeLor.Game.Dy
{
	public class DyEventItemTypeTable : ScriptableObject
	{
		[System.Serializable]
		public class TypeTable
		{
			public DyEventItemManager.eAssetBundle assetBundle = DyEventItemManager.eAssetBundle.type_table;
			public string prefabName = null;
		}

		[SerializeField]
		private List<TypeTable> m_typeTable = null;
		public int Hash { get; set; }

		/// <summary>指定したテーブルを返す</summary>
		public TypeTable Get(int type)
		{
			// Indexed directly by the type number that CreatePool receives.
			return m_typeTable[type];
		}
	}
}
