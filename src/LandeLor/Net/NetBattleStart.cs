/*
 * Builds the battle start request from an area ID, a guest user ID and a list of distinct sortie
 * character IDs. It then parses the reply into drop item groups and stores the continue cost on
 * the shared battle database. Parameters go out in the order area, guest, then the character
 * array.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Net
{
	public class NetBattleStart : NetBase
	{
		public string reqAreaID { get; set; }
		public int reqGuestUserID { get; set; }
		public List<int> reqSortieCharaList { get; private set; }

		public List<NetBattleDropItemGroup> retDropItemGroupList { get; private set; } = null;

		public NetBattleStart() : this(string.Empty, 0)
		{
		}

		public NetBattleStart(string areaID, int guestUserID) : base("battle/start")
		{
			reqAreaID = areaID;
			reqGuestUserID = guestUserID;
			reqSortieCharaList = new List<int>();
		}

		/// <summary>
		/// 編成キャラ
		/// </summary>
		/// <param name="characterID">キャラID</param>
		public void AddCharacter(int characterID)
		{
			// Ignores a character that is already listed, so adding ID 7 twice sends it once.
			if (!reqSortieCharaList.Contains(characterID)) { reqSortieCharaList.Add(characterID); }
		}

		protected override void DoRequest()
		{
			AddParam(reqAreaID);
			AddParam(reqGuestUserID);

			List<object> sortieCharaList = AddArray();
			for (int i = 0; i < reqSortieCharaList.Count; i++)
			{
				sortieCharaList.Add(reqSortieCharaList[i]);
			}

			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			// With only the common response present, retDropItemGroupList stays null.
			if (onlyCommonResponse) return true;

			var array = NextResultArray();
			retDropItemGroupList = new List<NetBattleDropItemGroup>(array.Count);
			for (int i = 0; i < array.Count; i++)
			{
				var dicNode = GetArrayElement(array, i);
				var data = new NetBattleDropItemGroup();
				// Each group node holds the drop rarity at element 0 and its quantity at element
				// 1.
				data.dropRarity = (BattleDropItemRarity)GetElementValue<long>(dicNode, 0);
				data.quantity = (int)GetElementValue<long>(dicNode, 1);
				retDropItemGroupList.Add(data);
			}

			var database = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.battle;
			// Written to the battle database rather than to a property of this request.
			database.continueQuartzCount = (int)NextResultValue<long>(1);

			return true;
		}

		protected override bool IsExceptionFail()
		{
			// These three codes return true; any other code defers to NetBase.
			switch (NetState.returnCode)
			{
				case NetConst.ReturnCode.BATTLE_CONDITION_DOWN:
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
				case NetConst.ReturnCode.BATTLE_START_NG:
					return true;
			}

			return base.IsExceptionFail();
		}
	}
}
