/*
 * Each index selects a list of object and flag pairs, and switching applies those flags. Objects
 * not in the chosen list keep their state, and the index must be below SwitchCount.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections.Generic;
	using UnityEngine;

	public class DySchoolObjSwitchList : MonoBehaviour, IDySchoolObjSwitch
	{
		[System.Serializable]
		private class SwitchObj
		{
			public GameObject obj;
			public bool enable;

			public void Set()
			{
				this.obj.SetActive(this.enable);
			}
		}

		[System.Serializable]
		private class SwitchObjList
		{
			public List<SwitchObj> list;
		}

		[SerializeField]
		private List<SwitchObjList> m_switchObjList;

		public void Switch(int index)
		{
			var list = m_switchObjList[index].list;

			for (int i = 0; i < list.Count; i++)
			{
				list[i].Set();
			}
		}

		public int SwitchCount
		{
			get { return m_switchObjList.Count; }
		}
	}
}
