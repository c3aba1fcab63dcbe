/*
 * Activates only the object at the given index and deactivates every other one; an index outside
 * the array leaves all inactive.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;

	public class DySchoolObjSwitch : MonoBehaviour, IDySchoolObjSwitch
	{
		[SerializeField]
		private GameObject[] m_switchObj;

		public void Switch(int index)
		{
			for (int i = 0; i < this.SwitchCount; i++)
			{
				m_switchObj[i].SetActive(i == index);
			}
		}

		public int SwitchCount
		{
			get { return m_switchObj.Length; }
		}
	}
}
