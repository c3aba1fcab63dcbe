/*
 * Shows at most one hand part per side each frame and hides the rest. The shown index comes either
 * from a fixed id or from a value read from partsTform's local position. That value is sampled
 * only while the body animation is not cross-fading, so the last value is held through a
 * cross-fade.
 */
namespace LandeLor.Game.Common
{
	using System.Collections.Generic;
	using UnityEngine;

	public class PlayerHandController : MonoBehaviour
	{
		public Transform partsTform;
		public Transform leftPartsRootTform;
		public Transform rightPartsRootTform;
		public List<Transform> leftList;
		public List<Transform> rightList;
		/// <summary>
		/// -1 uses the sampled position value. Any id of 0 or more is used directly, where 1 shows
		/// the first list entry and 0 hides everything.
		/// </summary>
		public int leftPartsId = -1;
		public int rightPartsId = -1;
		private PlayerModel mPlayerModel;
		private float mLeftPartsIdPrevCrossFade;
		private float mRightPartsIdPrevCrossFade;

		public List<Transform> MakeList(Transform root, string dir)
		{
			List<Transform> list = new List<Transform>(root.childCount);
			for (int i = 0; i < root.childCount; i++)
			{
				// Children are found by name, not by sibling order. For dir "L" and i = 0 the name
				// is hand_L01_m. A name that is not found adds null, and UpdateParts skips it.
				string number = (i + 1).ToString("D2");
				string childName = "hand_" + dir + number + "_m";
				Transform child = root.FindChild(childName);
				list.Add(child);
			}
			return list;
		}

		private void Start()
		{
			this.mPlayerModel = base.gameObject.GetComponent<PlayerModel>();
		}

		private void Update()
		{
			this.UpdatePrevParts();
			this.UpdateParts(this.leftList, this.leftPartsId, this.mLeftPartsIdPrevCrossFade);
			this.UpdateParts(this.rightList, this.rightPartsId, this.mRightPartsIdPrevCrossFade);
		}

		private void UpdatePrevParts()
		{
			if (null == this.mPlayerModel)
			{
				return;
			}
			if (this.mPlayerModel.IsBodyAnimCrossFading())
			{
				return;
			}
			// x drives the left side and y drives the right.
			this.mLeftPartsIdPrevCrossFade = this.partsTform.localPosition.x;
			this.mRightPartsIdPrevCrossFade = this.partsTform.localPosition.y;
		}

		private void UpdateParts(List<Transform> list, int partsId, float partsValue)
		{
			int pattern;
			if (0 <= partsId)
			{
				pattern = partsId;
			}
			else
			{
				// The value is read in hundredths. For 0.03, (int)(3 + 0.5) gives 3, which becomes
				// index 2 after the decrement. Any value under 0.005 rounds to 0 and hides all
				// parts.
				pattern = (int)((Mathf.Abs(partsValue) * 100f) + 0.5f);
			}
			pattern -= 1;
			if (0 > pattern)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (null == list[i])
					{
						continue;
					}
					list[i].gameObject.SetActive(false);
				}
			}
			else
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (null == list[i])
					{
						continue;
					}
					// A pattern at or past the list's end matches no entry, so every part stays
					// hidden.
					if (i == pattern)
					{
						list[i].gameObject.SetActive(true);
					}
					else
					{
						list[i].gameObject.SetActive(false);
					}
				}
			}
		}

		public int GetLeftHandCount()
		{
			return this.leftList.Count;
		}

		public int GetRightHandCount()
		{
			return this.rightList.Count;
		}
	}
}
