using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Economy
{
	/// <summary>
	/// Missions: the list of the user's missions (mission/getMission, the cleared ones first); claiming a cleared
	/// mission's reward (mission/rewardMission) gives its items, and the list is updated and reloaded; a friend mission's row
	/// (mission/getMissionFriend) shows its conditions.
	/// </summary>
	public class MissionTests : EconomyTest
	{
		const int STAMINA_DRINK = 5000003;

		/// <summary>
		/// Read by the mission list handler, so the reload after a claim no longer holds mission
		/// 101.
		/// </summary>
		bool m_rewarded;

		public MissionTests()
		{
			// Mission 101 (daily, cleared: 1 of 1, two stamina drinks) until its reward is taken; mission 102 (0 of 3).
			m_server.On("mission/getMission", r => new object[] { m_rewarded
				? new object[] { Mission(102, 3, 0) }
				: new object[] { Mission(102, 3, 0), Mission(101, 1, 1) } });
		}

		static object[] Mission(long id, long conditions, long progress)
		{
			// The entry holds the ID, conditions to clear, progress, the reward as item and count,
			// and the daily type.
			return new object[] { id, conditions, progress, new object[] { new object[] { (long)STAMINA_DRINK, 2L } }, 1800000000L,
				(long)NetMissionConst.MissionType.Daily, 0L, "" };
		}

		/// <summary>Logs in and opens the missions over Home as the footer's MISSION does, with its list loaded.</summary>
		Mission OpenMissions()
		{
			OpenHome();
			// The footer's MISSION (its home-only button 2).
			DyScene.Instance.CommonMenu.OnClick_HomeOnlyButton(2);
			Mission mission = null;
			// Also waits for the first mission/getMission and the end of the refresh, so the
			// view's list is filled before any click.
			RunUntil(() => (mission = TransitionManager.Get(UIAssetManager.Type.Mission) as Mission) != null && mission.IsVisible
				&& !mission.IsExecTransition && Sent("mission/getMission").Count == 1 && !mission.GetComponent<MssnView>().isRefreshing, 30f, "the missions");
			return mission;
		}

		[Fact]
		public void ClaimingAClearedMissionGivesItsRewardAndReloadsTheList()
		{
			m_server.On("mission/rewardMission", r =>
			{
				m_rewarded = true;
				// The reply lists the items given, two stamina drinks. The user's count is then
				// checked against them.
				return new object[] { new object[] { new object[] { (long)STAMINA_DRINK, 2L } } };
			});
			Mission mission = OpenMissions();
			MssnView view = mission.GetComponent<MssnView>();
			int n = m_server.requests.Count;

			// The cleared mission's RECEIVE button (its list item reports to the view).
			view.OnClick_Recieve(101, (int)NetMissionConst.MissionType.Daily);
			Press(0, "the reward notice");
			RunUntil(() => Sent("mission/getMission").Count == 2 && !view.isRefreshing, 30f, "the list to reload");

			// A successful claim is followed by the update and then the reload, in that order.
			Assert.Equal("mission/rewardMission,mission/updateMission,mission/getMission", ActionsSince(n));
			GameServer.Request sent = Sent("mission/rewardMission")[0];
			Assert.Equal(101L, Convert.ToInt64(sent.parameters[0]));
			Assert.Equal((long)NetMissionConst.MissionType.Daily, Convert.ToInt64(sent.parameters[1]));
			Assert.Equal(2, Database.Instance.user.GetOwnDataQuantity(STAMINA_DRINK));
			AssertNoErrors();
		}

		[Fact]
		public void AFriendMissionRowShowsItsConditions()
		{
			// Friend mission 1: two conditions (one cleared), with girl 1, two stamina drinks.
			m_server.On("mission/getMissionFriend", r => new object[] { new object[] { new object[] { 1L, 2L, 1L,
				new object[] { new object[] { "Clear an area", 1L }, new object[] { "Win a PvP battle", 0L } }, 1800000000L,
				new object[] { new object[] { 1L } }, new object[] { new object[] { (long)STAMINA_DRINK, 2L } } } } });
			MssnView view = OpenMissions().GetComponent<MssnView>();

			view.OnClick_Tab(MssnView.Mode.Friend);
			MssnFriendListItem row = null;
			// The missionID must match the served friend mission's 1, so a row still being built
			// is not taken.
			RunUntil(() => (row = UnityEngine.Object.FindObjectOfType<MssnFriendListItem>()) != null && row.missionID == 1 && !view.isRefreshing, 30f, "the friend mission");

			string[] texts = Array.ConvertAll(row.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text);
			Assert.Contains("Clear an area", texts);
			Assert.Contains("Win a PvP battle", texts);
			AssertNoErrors();
		}

		[Fact]
		public void AMissionGoneMeanwhileIsReportedAndTheListReloaded()
		{
			// The mission was withdrawn (its master is gone) before the user claimed it.
			m_server.On("mission/rewardMission", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.MISSION_NOT_FOUND });
			Mission mission = OpenMissions();
			MssnView view = mission.GetComponent<MssnView>();
			int n = m_server.requests.Count;

			view.OnClick_Recieve(101, (int)NetMissionConst.MissionType.Daily);
			Press(0, "the not-found notice");
			RunUntil(() => Sent("mission/getMission").Count == 2 && !view.isRefreshing, 30f, "the list to reload");

			// On refusal there is no mission/updateMission, only the reload.
			Assert.Equal("mission/rewardMission,mission/getMission", ActionsSince(n));
			Assert.Equal(0, Database.Instance.user.GetOwnDataQuantity(STAMINA_DRINK));
			AssertNoErrors();
		}
	}
}
