/*
 * Looks up a fixed set of facial helper objects and facial joints under a given root and stores
 * their transforms in two public lists. Each list follows the order of its name array.
 */
namespace LandeLor.Game.Common
{
	using System.Collections.Generic;
	using UnityEngine;
	using LanbeTix;

	public class PlayerFacialTransforms : MonoBehaviour
	{
		public List<Transform> facialTforms;
		public List<Transform> jointTforms;
		/// <summary>
		/// The order here sets the list index, so facialTforms[i] always belongs to
		/// mFacialNullList[i]. The same holds for mFacialJointList and jointTforms.
		/// </summary>
		private static string[] mFacialNullList = new string[] { "anNULL_facial_1", "anNULL_facial_2", "anNULL_facial_3" };
		private static string[] mFacialJointList = new string[] { "JNT_f_eyebrow_end_L", "JNT_f_eyebrow_end_R", "JNT_f_eyebrow_start_L", "JNT_f_eyebrow_start_R", "JNT_f_eyelid_L", "JNT_f_eyelid_R", "JNT_f_mouth" };

		public void SearchTransform(Transform root)
		{
			// Each call replaces both lists instead of appending to them.
			this.facialTforms = new List<Transform>();
			for (int i = 0; i < mFacialNullList.Length; i++)
			{
				string nullName = mFacialNullList[i];
				GameObject nullObj = Utility.SearchGameObjectRecursively(nullName, root);
				if (null != nullObj)
				{
					this.facialTforms.Add(nullObj.transform);
				}
				else
				{
					// A null placeholder keeps every later transform at the same index as its name
					// when an earlier name is not found.
					this.facialTforms.Add(null);
				}
			}
			this.jointTforms = new List<Transform>();
			for (int i = 0; i < mFacialJointList.Length; i++)
			{
				string jointName = mFacialJointList[i];
				GameObject jointObj = Utility.SearchGameObjectRecursively(jointName, root);
				if (null != jointObj)
				{
					this.jointTforms.Add(jointObj.transform);
				}
				else
				{
					this.jointTforms.Add(null);
				}
			}
		}
	}
}
