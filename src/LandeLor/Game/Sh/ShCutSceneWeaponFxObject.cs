/*
 * Toggles weapon effect nodes for cutscene characters so that one of four variants is visible per
 * character. SetupComponent builds m_charaFxTable from the hierarchy under the node named "ch". It
 * makes one entry per child, finds each character root by name, and collects the root's none,
 * single, rapid and flash nodes. SetActive maps a WeaponType through s_wepNodeIds to one of those
 * nodes, and SetActiveRoot shows or hides a whole character. The table must already be filled, by
 * SetupComponent or serialization, before either setter is called.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShCutSceneWeaponFxObject : MonoBehaviour
	{
		private enum WeaponNodeId : int
		{
			None = 0,
			Single = 1,
			Rapid = 2,
			Flash = 3,
		}

		[System.Serializable]
		private class CharaFxInfo
		{
			public string name;
			public Transform rootNode;
			public Transform[] weaponNodes;

			/// <summary>
			/// Turns every node off and then turns on the one at the enum's numeric value, so
			/// weaponNodes must be ordered None, Single, Rapid, Flash.
			/// </summary>
			public void SetActive(WeaponNodeId wepNodeId)
			{
				for (int i = 0; i < weaponNodes.Length; ++i)
				{
					weaponNodes[i].gameObject.SetActive(false);
				}
				weaponNodes[(int)wepNodeId].gameObject.SetActive(true);
			}

			public void SetActiveRoot(bool actived)
			{
				rootNode.gameObject.SetActive(actived);
			}
		}


		[SerializeField] private CharaFxInfo[] m_charaFxTable;

		/// <summary>
		/// Indexed by the numeric value of WeaponType. For example, value 3 gives Rapid, value 7
		/// gives Flash and value 0 gives None.
		/// </summary>
		static WeaponNodeId[] s_wepNodeIds = new WeaponNodeId[]
		{
			WeaponNodeId.None,
			WeaponNodeId.Single,
			WeaponNodeId.Single,
			WeaponNodeId.Rapid,
			WeaponNodeId.Single,
			WeaponNodeId.Single,
			WeaponNodeId.Rapid,
			WeaponNodeId.Flash,
			WeaponNodeId.Flash,
		};

		public void SetActive(int charaIndex, LandeLor.Game.Common.WeaponType wepType)
		{
			// An index at or past the table length is ignored.
			if (charaIndex >= m_charaFxTable.Length)
			{
				return;
			}
			var wepNodeId = s_wepNodeIds[(int)wepType];
			var charaFx = m_charaFxTable[charaIndex];
			charaFx.SetActive(wepNodeId);
		}

		public void SetActiveRoot(int charaIndex, bool actived)
		{
			if (charaIndex >= m_charaFxTable.Length)
			{
				return;
			}
			var charaFx = m_charaFxTable[charaIndex];
			charaFx.SetActiveRoot(actived);
		}

		public void SetupComponent()
		{
			var chObj = Utility.SearchComponentRecursively<Transform>("ch", transform);
			m_charaFxTable = new CharaFxInfo[chObj.childCount];
			for (int chIndex = 0; chIndex < chObj.childCount; ++chIndex)
			{
				// Characters are found by the names ch_0, ch_1 and so on, not by child order, so
				// the child count only decides how many names are tried.
				var charaNodeName = "ch_" + chIndex;
				var charaNode = Utility.SearchComponentRecursively<Transform>(charaNodeName, chObj);
				var charaFx = new CharaFxInfo();
				charaFx.name = charaNodeName;
				charaFx.rootNode = charaNode;
				charaFx.weaponNodes = new Transform[4]
				{
					Utility.SearchContainsTransformRecursively("none", charaNode),      // WeaponNodeId.None
					Utility.SearchContainsTransformRecursively("single", charaNode),    // WeaponNodeId.Single
					Utility.SearchContainsTransformRecursively("rapid", charaNode),     // WeaponNodeId.Rapid
					Utility.SearchContainsTransformRecursively("flash", charaNode),     // WeaponNodeId.Flash
				};
				for (int wepIndex = 0; wepIndex < charaFx.weaponNodes.Length; ++wepIndex)
				{
					charaFx.weaponNodes[wepIndex].gameObject.SetActive(false);
				}
				// Every character starts with the Single variant shown.
				charaFx.weaponNodes[(int)WeaponNodeId.Single].gameObject.SetActive(true);
				m_charaFxTable[chIndex] = charaFx;
			}
		}
	}
}
