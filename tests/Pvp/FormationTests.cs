using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.Pvp;
using Formation = LandeLor.Game.Dy.Pvp.Formation;
using LandeLor.Net;
using Xunit;

namespace LandeLor.Tests.Pvp
{
	/// <summary>
	/// PvP formation: after the versus window the formation loads the saved grid (pvp/pvpGetFormationList) and shows both
	/// teams; deciding sends the grid (pvp/pvpSetFormation) and the team's status (pvp/pvpStart) and starts the battle.
	/// </summary>
	public class FormationTests : PvpTest
	{
		public FormationTests()
		{
			// ServeRival puts the lobby on the matching, where the rival is picked to reach this
			// formation.
			ServeRival();
			// One formation: the leader at position 4; no position conditions.
			m_server.On("pvp/pvpGetFormationList", r => new object[] { new object[] { new object[] { new object[] { (long)LEADER, 4L } } }, new object[0] });
			m_server.On("pvp/pvpSetFormation", r => new object[0]);
			m_server.On("pvp/pvpStart", r => new object[0]);
		}

		[Fact]
		public void DecidingSendsTheGridAndTheTeamThenStartsTheBattle()
		{
			OpenMatching().OnClick_Player(false, RIVAL);
			Formation formation = WaitScreen<Formation>(UIAssetManager.Type.PvpFormation);

			formation.GetComponentInChildren<FormationInfo>().OnClick_Decide();
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.PvpBattle) != null, 60f, "the battle");

			object[] grid = m_server.requests.Find(r => r.action == "pvp/pvpSetFormation").parameters;
			// The first row of the sent grid holds the leader and position 4, as the saved
			// formation loaded.
			Assert.Equal(new long[] { LEADER, 4 }, Array.ConvertAll((object[])((object[])grid[1])[0], Convert.ToInt64));
			object[] start = m_server.requests.Find(r => r.action == "pvp/pvpStart").parameters;
			// The start request opens with the event and the rival's user id; the two values after
			// them are pinned as the client sends them.
			Assert.Equal(new long[] { EVENT, RIVAL, 0, 3 }, Array.ConvertAll(start[..4], Convert.ToInt64));
			object[] girl = (object[])((object[])start[4])[0];
			// Each member's status opens with her id and her grid position.
			Assert.Equal(new long[] { LEADER, 4, 1, 10 }, Array.ConvertAll(girl[..4], Convert.ToInt64));
		}
	}
}
