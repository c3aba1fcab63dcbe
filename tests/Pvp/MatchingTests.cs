using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.Pvp;
using LandeLor.Net;
using Xunit;

namespace LandeLor.Tests.Pvp
{
	/// <summary>
	/// PvP matching: with the entry under way the lobby reopens the matching, which asks for opponents by the team's
	/// strength (pvp/pvpMatching); picking one fetches its team (pvp/pvpGetEntry), shows the versus window and leads
	/// to the PvP formation.
	/// </summary>
	public class MatchingTests : PvpTest
	{
		const int RIVAL = 501;

		public MatchingTests()
		{
			m_server.On("pvp/pvpAnteRoom", r => AnteRoom(PvpEntryState.AlreadyEntry, 0));
			m_server.On("user/status", r => new object[] { 0L, 0L, 0L, 0L, 10L, 0L, 0L, 0L, 0L, (long)UserData.TutorialPhase.END, 3L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, "", 9L, -1L, -1L, "", "Akari", "", 0L, 0L, 0L });
			// One player and one NPC: user id, NPC, name, title, formation, rate, strength, leader, members, class.
			m_server.On("pvp/pvpMatching", r => new object[] { new object[]
			{
				new object[] { (long)RIVAL, 0L, "Rival", 0L, 3L, 1480L, 900L, (long)RIVAL_LEADER, new object[] { (long)RIVAL_LEADER }, 3L },
				new object[] { 7L, 1L, "Npc", 0L, 1L, 1000L, 500L, 3L, new object[] { 3L }, 1L },
			} });
		}

		MatchingView OpenMatching()
		{
			OpenPvp();
			return WaitScreen<Matching>(UIAssetManager.Type.PvpMatching).GetComponent<MatchingView>();
		}

		[Fact]
		public void PickingAnOpponentFetchesItsTeamAndLeadsToTheFormation()
		{
			m_server.On("pvp/pvpGetEntry", r => new object[] { new object[] { new object[] { (long)RIVAL, "Rival", 3L, 1480L, 3L, new object[] { Member(RIVAL_LEADER, 1, true) } } } });
			MatchingView view = OpenMatching();
			GameServer.Request matching = m_server.requests.Find(r => r.action == "pvp/pvpMatching");

			view.OnClick_Player(false, RIVAL);
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.PvpFormation) != null, 60f, "the PvP formation");

			Assert.Equal((long)EVENT, Convert.ToInt64(matching.parameters[0]));
			Assert.Equal((long)LEADER, Convert.ToInt64(matching.parameters[1]));
			Assert.Equal(0L, Convert.ToInt64(matching.parameters[3]));
			object[] entry = m_server.requests.Find(r => r.action == "pvp/pvpGetEntry").parameters;
			Assert.Equal(new long[] { RIVAL, 0 }, Array.ConvertAll((object[])((object[])entry[1])[0], Convert.ToInt64));
			PvpPlayData playData = Database.Instance.pvp.playData;
			Assert.Equal("Rival", playData.enemyStatus.nickName);
			Assert.Equal(RIVAL_LEADER, playData.enemyLeaderCharaID);
			Assert.Equal(RIVAL_LEADER, playData.enemyMemberList[0].characterId);
		}

		/// <summary>A member of a PvP team (pvp/pvpGetEntry): character, position, leader, level, HP, equipment and status.</summary>
		static object[] Member(int id, int position, bool leader)
		{
			object[] member = new object[35];
			for (int i = 0; i < member.Length; i++)
			{
				member[i] = 10L;
			}
			member[0] = (long)id;
			member[1] = (long)position;
			member[2] = leader ? 1L : 0L;
			return member;
		}
	}
}
