using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.Pvp;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;
using PvpGame = LandeLor.Game.Dy.Pvp.Game;

namespace LandeLor.Tests.Pvp
{
	/// <summary>
	/// PvP battle: with a battle under way the lobby reopens it; the battle fetches both teams (pvp/pvpGetEntry) and the
	/// battle's state (pvp/pvpGetBattleInfo), then each command goes to the server (pvp/pvpBattle); a lost battle leads
	/// to the result (pvp/pvpResult).
	/// </summary>
	public class BattleTests : PvpTest
	{
		public BattleTests()
		{
			// PlayBattle makes the lobby reopen the battle directly, skipping the locker room and
			// the matching.
			m_server.On("pvp/pvpAnteRoom", r => AnteRoom(PvpEntryState.PlayBattle, 0));
			// Both teams: the player (user 9, her leader at 4) and the rival (her leader at 1).
			m_server.On("pvp/pvpGetEntry", r => new object[] { new object[]
			{
				new object[] { 9L, "Akari", 3L, 1500L, 1L, new object[] { Member(LEADER, 4, true) } },
				new object[] { (long)RIVAL, "Rival", 3L, 1480L, 3L, new object[] { Member(RIVAL_LEADER, 1, true) } },
			} });
			// The battle's short event (event/shortevent/67000000): a script that ends at once.
			m_files.Put("event/shortevent/67000000_ch0000", FileServer.Bundle(("script.bytes", TestArt.Script("WaitSecond", "0"))));
			// Turn 1; each team: leader, [character, position, initial HP, HP, finisher]; no active skills.
			m_server.On("pvp/pvpGetBattleInfo", r => new object[] { 1L, new object[]
			{
				new object[] { (long)LEADER, new object[] { new object[] { (long)LEADER, 4L, 100L, 100L, 0L } } },
				new object[] { (long)RIVAL_LEADER, new object[] { new object[] { (long)RIVAL_LEADER, 1L, 100L, 100L, 0L } } },
			}, new object[0], new object[0] });
		}

		[Fact]
		public void ALostTurnLeadsToTheResult()
		{
			// Lost: no actions, both girls' states.
			m_server.On("pvp/pvpBattle", r => new object[] { (long)NetConst.ePvpSideResult.eL, 0L, 1L, new object[0], new object[0], new object[0] });
			OpenPvp();
			PvpGame game = WaitScreen<PvpGame>(UIAssetManager.Type.PvpBattle);

			// Command 1 goes to pvp/pvpBattle, whose reply above says the turn was lost.
			game.OnClickCommand(1);
			// Only the result screen's existence is awaited, not the end of its entry.
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.PvpResult) != null, 60f, "the result");

			object[] entry = m_server.requests.Find(r => r.action == "pvp/pvpGetEntry").parameters;
			// The second parameter lists the players whose teams are fetched: both sides, so two.
			Assert.Equal(2, ((object[])entry[1]).Length);
			object[] battle = m_server.requests.Find(r => r.action == "pvp/pvpBattle").parameters;
			// pvp/pvpBattle carries the event first and, at the head of its command list, the
			// command chosen above.
			Assert.Equal(new long[] { EVENT, 1 }, new[] { Convert.ToInt64(battle[0]), Convert.ToInt64(((object[])battle[1])[0]) });
			AssertNoErrors();
		}
	}
}
