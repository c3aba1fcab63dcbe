/*
 * Drives the PvP matching screen through a logged-in client against the scripted server.
 * ServeRival arranges an entry already under way, so the lobby moves straight on to the matching.
 * Each test acts on the view or on a list row, waits for the next screen or request, then checks
 * what the client sent and stored.
 */
using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.Pvp;
using LandeLor.Net;
using LandeLor.Servers;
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
		public MatchingTests()
		{
			// Registered in the constructor so that every test's replies are in place before
			// OpenPvp logs in.
			ServeRival();
		}

		[Fact]
		public void PickingAnOpponentFetchesItsTeamAndLeadsToTheFormation()
		{
			MatchingView view = OpenMatching();
			GameServer.Request matching = m_server.requests.Find(r => r.action == "pvp/pvpMatching");

			view.OnClick_Player(false, RIVAL);
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.PvpFormation) != null, 60f, "the PvP formation");

			// Parameter 3 of this first matching is 0, while the reload test expects 1 on the
			// second matching.
			Assert.Equal((long)EVENT, Convert.ToInt64(matching.parameters[0]));
			Assert.Equal((long)LEADER, Convert.ToInt64(matching.parameters[1]));
			Assert.Equal(0L, Convert.ToInt64(matching.parameters[3]));
			object[] entry = m_server.requests.Find(r => r.action == "pvp/pvpGetEntry").parameters;
			// The rival is asked for as the pair { RIVAL, 0 }, the first element of the array in
			// parameter 1.
			Assert.Equal(new long[] { RIVAL, 0 }, Array.ConvertAll((object[])((object[])entry[1])[0], Convert.ToInt64));
			PvpPlayData playData = Database.Instance.pvp.playData;
			Assert.Equal("Rival", playData.enemyStatus.nickName);
			Assert.Equal(RIVAL_LEADER, playData.enemyLeaderCharaID);
			Assert.Equal(RIVAL_LEADER, playData.enemyMemberList[0].characterId);
		}

		[Fact]
		public void ADoubleTapOnAnOpponentFetchesItsTeamOnce()
		{
			MatchingView view = OpenMatching();
			MtchngListItem item = Array.Find(view.GetComponentsInChildren<MtchngListItem>(), i => i.userID == RIVAL);

			item.OnClick_Select();
			// Both taps land before any frame runs, yet only one pvp/pvpGetEntry may be sent.
			item.OnClick_Select();
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.PvpFormation) != null, 60f, "the PvP formation");

			Assert.Single(m_server.requests.FindAll(r => r.action == "pvp/pvpGetEntry"));
		}

		[Fact]
		public void ReloadAsksFirstThenAsksForNewOpponents()
		{
			MatchingView view = OpenMatching();

			view.OnClick_Reload();
			// Button 1, the right one, confirms the reload question.
			string question = Press(1, "the reload").bodyText;
			RunUntil(() => m_server.requests.FindAll(r => r.action == "pvp/pvpMatching").Count == 2, 30f, "the second matching");

			Assert.Equal("reload?", question);
			Assert.Equal(1L, Convert.ToInt64(m_server.requests.FindLast(r => r.action == "pvp/pvpMatching").parameters[3]));
		}

		[Fact]
		public void MatchingWithoutTheCostTellsSoAndGoesHome()
		{
			// Every matching fails with USER_SHORT_MC, so the notice shows as the lobby opens and
			// OpenMatching's wait is not used.
			m_server.On("pvp/pvpMatching", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.USER_SHORT_MC });
			OpenPvp();

			string message = Press(0, "the cost shortage").bodyText;
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home, 60f, "Home");

			Assert.Equal("no cost", message);
		}
	}
}
