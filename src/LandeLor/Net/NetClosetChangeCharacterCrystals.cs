/*
 * Builds a closet request that sets a character's skills and crystal slots. It sends the character
 * ID, then an array of skill IDs, then an array of [dataID, position] pairs.
 */
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetClosetChangeCharacterCrystals : NetBase
	{
		private List<int> reqSkillList = new List<int>();

		private Dictionary<long, int> reqCrystalList = new Dictionary<long, int>();

		public NetClosetChangeCharacterCrystals() : this(-1) { }

		public NetClosetChangeCharacterCrystals(int characterID) : base("closet/changeCharacterCrystals")
		{
			reqCharacterID = characterID;
			reqSkillList.Clear();
			reqCrystalList.Clear();
		}

		public int reqCharacterID { get; set; }

		public void AddRequestSkill(int skillID) { reqSkillList.Add(skillID); }

		/// <summary>
		/// Keyed by crystal data ID, so Dictionary.Add throws ArgumentException if the same crystal
		/// is added twice; skill IDs, by contrast, may repeat.
		/// </summary>
		public void AddRequestCrystal(long dataID, int position) { reqCrystalList.Add(dataID, position); }

		protected override void DoRequest()
		{
			AddParam(reqCharacterID);

			// スキル
			List<object> skill = AddArray();
			for (int i = 0; i < reqSkillList.Count; ++i)
			{
				skill.Add(reqSkillList[i]);
			}

			// クリスタル
			List<object> crystal = AddArray();
			// The order of the pairs follows dictionary enumeration, not necessarily the order
			// they were added.
			foreach (var pair in reqCrystalList)
			{
				List<object> element = AddArrayElement(crystal);
				element.Add(pair.Key);
				element.Add(pair.Value);
			}

			base.DoRequest();
		}
	}
}
