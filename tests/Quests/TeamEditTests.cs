using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Quests
{
	/// <summary>
	/// Team edit / strategy: the strategy menu opens the team formation (Formation2, no quest); a girl put into the team
	/// is registered when the user leaves (formation/registTeam with the team's positions, leader, name, background);
	/// an unchanged team is not sent.
	/// </summary>
	public class TeamEditTests : QuestTest
	{
		Formation OpenTeams()
		{
			OpenHome();
			// Girls 11, 12 and 13 must be owned for the team list and the drag to resolve them.
			ServeGirls(11, 12, 13);
			// Girls 11 and 12 in team 1 (11 leads at the centre); 13 waits in the list.
			m_server.On("formation/getTeamList", r => new object[] { new object[]
			{
				new object[] { 1L, 2L, -1L, -1L, 11L, 12L, -1L, "team", 0L, 0L, 0L, 0L, 0L, 0L, 0L },
			}, new object[0], new object[0] });
			m_server.On("formation/registTeam", r => new object[0]);
			// Goes through the footer's formation button and the strategy menu, the same path the
			// user takes.
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.FORMATION);
			StrategySelect strategy = WaitScreen<StrategySelect>(UIAssetManager.Type.StrategySelect);
			strategy.OnClick_Formation();
			Formation formation = WaitScreen<FormationSwitcher>(UIAssetManager.Type.Formation2).GetComponent<Formation>();
			// The menu formation has no quest, which is why no briefing is asked.
			Assert.True(formation.isMenuFormation);
			return formation;
		}

		[Fact]
		public void AGirlPutIntoTheTeamIsRegisteredOnLeaving()
		{
			Formation formation = OpenTeams();
			// No quest: no briefing, the conditions are asked instead.
			Assert.Empty(Sent("battle/briefing"));

			// Girl 13 is dragged from the list to the team's left end (position 0), once the team's models are shown.
			RunUntil(() => !DyScene.Instance.PlayerManager.IsLoading, 30f, "the team's models");
			// Stands in for the drop callback of a drag from the list into team 1's slot 0.
			formation.frmView.onCallbackEditListToTeam(new FormationBase.EditData { teamNo = 1, toPos = 0, fromCharaID = 13 });
			formation.OnClick_BackFormation();
			// Waits for both the request and the screen change, so the parameters are read only
			// after the leave has fully run.
			RunUntil(() => Sent("formation/registTeam").Count == 1 && TransitionRoot.crnt.transitionName != UIAssetManager.Type.Formation2, 30f, "the team registration");

			object[] team = Sent("formation/registTeam")[0].parameters;
			Assert.Equal(1L, Convert.ToInt64(team[0]));
			Assert.Equal(2L, Convert.ToInt64(team[1]));
			object[] members = (object[])team[2];
			// Each member is sent as [position, girl, 0]. Girl 13 takes position 0, while 11 and
			// 12 keep positions 2 and 3, so adding a member moves nobody else.
			Assert.Equal(new long[] { 0, 13, 0 }, Array.ConvertAll((object[])members[0], Convert.ToInt64));
			Assert.Equal(new long[] { 2, 11, 0 }, Array.ConvertAll((object[])members[1], Convert.ToInt64));
			Assert.Equal(new long[] { 3, 12, 0 }, Array.ConvertAll((object[])members[2], Convert.ToInt64));
			Assert.Equal("team", team[3]);
			// The local team data is updated too, not just the request.
			Assert.Equal(13, Database.Instance.chara.GetTeamDataByIndex_(0).GetCharacterID(0));
			AssertNoErrors();
		}

		[Fact]
		public void AnUnchangedTeamIsNotSent()
		{
			Formation formation = OpenTeams();

			formation.OnClick_BackFormation();
			// Waits until the strategy menu has fully settled, so an absent registTeam is not
			// checked before the leave could have sent it.
			RunUntil(() => TransitionRoot.crnt.transitionName == UIAssetManager.Type.StrategySelect && TransitionRoot.IsFinishChangeTransition(), 30f, "the strategy menu");

			Assert.Empty(Sent("formation/registTeam"));
			AssertNoErrors();
		}
	}
}
