using System;
using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Recovery: a team with a girl whose condition is down can't sortie; the formation offers the team's recovery
	/// (RecoverPopupWindow), which uses the party condition item (closet/useConditionRecoveryItem with the team) and
	/// reloads the conditions. The user can decline.
	/// </summary>
	public class RecoveryTests : QuestTest
	{
		/// <summary>The party condition item (Item.Type.LIME).</summary>
		const long LIME = 5000004;

		bool m_shooter;
		bool m_recovered;

		public RecoveryTests()
		{
			ServeSortie();
			m_server.On("closet/useConditionRecoveryItem", r =>
			{
				m_recovered = true;
				// After the use the test expects 1 party item owned, down from the 2 that the item
				// list serves.
				return new object[] { LIME, 1L };
			});
			Engine.RegisterScene("shooter", () => m_shooter = true);
		}

		/// <summary>The formation of girls 11 and 12; girl 12 is down until the recovery; the user owns 2 party items.</summary>
		Formation OpenFormationWithADownGirl()
		{
			Formation formation = OpenFormation(11, 12);
			// Served after the formation opened, so the formation loads with both girls well, and
			// only the check on deciding finds girl 12 down.
			m_server.On("user/getItemList", r => new object[] { new object[] { new object[] { LIME, 2L, 0L } } });
			m_server.On("closet/getCharacterConditionList", r => new object[] { new object[]
			{
				new object[] { 11L, (long)DyConst.Condition.Normal, 0L, (long)DyConst.AttendanceType.Career, new object[0], 0L, 0L, 0L },
				new object[] { 12L, (long)(m_recovered ? DyConst.Condition.Normal : DyConst.Condition.Down), 0L, (long)DyConst.AttendanceType.Career, new object[0], 0L, 0L, 0L },
			}, new object[0] });
			return formation;
		}

		[Fact]
		public void TheTeamIsRecoveredWithThePartyItemBeforeTheSortie()
		{
			Formation formation = OpenFormationWithADownGirl();
			int n = m_server.requests.Count;

			formation.frmView.onClickDecide();
			// Button 1 accepts the offer; declining is button 0.
			Press(1, "the recovery offer");
			Press(0, "the recovery notice");
			RunUntil(() => formation.GetComponent<RecoverPopupWindow>() == null, 30f, "the recovery to end");

			// The conditions are read again only after a successful use.
			Assert.Equal("friend/getBattlePartnerList,closet/getCharacterConditionList,user/getItemList,closet/useConditionRecoveryItem,closet/getCharacterConditionList", ActionsSince(n));
			// The formation's contents, the team's cure (multi) with both girls.
			object[] cure = Sent("closet/useConditionRecoveryItem")[0].parameters;
			Assert.Equal(2L, Convert.ToInt64(cure[1]));
			Assert.Equal(new long[] { 11, 12 }, Array.ConvertAll((object[])cure[2], Convert.ToInt64));
			Assert.Equal(1, Database.Instance.user.GetOwnDataQuantity((int)LIME));
			Assert.Equal(DyConst.Condition.Normal, Database.Instance.chara.GetData_(12).condition);

			// Now the team can go.
			formation.frmView.onClickDecide();
			RunUntil(() => m_shooter, 30f, "the shooter scene");
			AssertNoErrors();
		}

		/// <summary>When the server refuses the item (too few), the team stays down and no success is told.</summary>
		[Fact]
		public void ARefusedRecoveryLeavesTheGirlDown()
		{
			// Replaces the constructor's successful handler.
			m_server.On("closet/useConditionRecoveryItem", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.EXCHANGE_SHORTAGE_ITEM });
			Formation formation = OpenFormationWithADownGirl();
			int n = m_server.requests.Count;

			formation.frmView.onClickDecide();
			Press(1, "the recovery offer");
			Press(0, "the error");
			RunUntil(() => formation.GetComponent<RecoverPopupWindow>() == null, 30f, "the recovery to end");

			Assert.Equal("friend/getBattlePartnerList,closet/getCharacterConditionList,user/getItemList,closet/useConditionRecoveryItem", ActionsSince(n));
			// Nothing follows the error popup.
			Assert.False(GameManager.Instance.systemPopup.visible);
			Assert.Equal(DyConst.Condition.Down, Database.Instance.chara.GetData_(12).condition);
			AssertNoErrors();
		}

		[Fact]
		public void DecliningTheRecoveryKeepsTheTeamHome()
		{
			Formation formation = OpenFormationWithADownGirl();

			formation.frmView.onClickDecide();
			Press(0, "the recovery offer");
			RunUntil(() => formation.GetComponent<RecoverPopupWindow>() == null, 30f, "the offer to close");

			Assert.Empty(Sent("closet/useConditionRecoveryItem"));
			Assert.Empty(Sent("battle/start"));
			// The formation stays the current screen.
			Assert.Same(formation, TransitionRoot.crnt.GetComponent<Formation>());
			AssertNoErrors();
		}
	}
}
