using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// Day scene host: after the login the Day scene resets the school's groups (event/getEvent, school/getSchoolStatus,
	/// closet/getCharacterRelation, school/getEvent, the local scheduling of a normal talk) and its home gate leads to
	/// the salary, the login bonus or Home (with user/status, event/getEventList, mission/updateMission).
	/// </summary>
	public class HomeGateTests : HomeTest
	{
		/// <summary>
		/// The order in which the Day scene resets the school's groups.
		/// </summary>
		const string GROUP_CALLS = "event/getEvent,school/getSchoolStatus,closet/getCharacterRelation,school/getEvent";
		const string BONUS_CALLS = "bonus/loginBonusExist,bonus/campaignLoginBonusExist";
		const string HOME_CALLS = "user/status,event/getEventList,mission/updateMission";

		[Fact]
		public void LoginLeadsHomeWithTheSchoolsNormalTalk()
		{
			OpenHome();

			// The order matters: login, then the group reset, then the bonus checks, then Home.
			Assert.StartsWith("auth/login," + LOGIN_CALLS + "," + GROUP_CALLS + "," + BONUS_CALLS + "," + HOME_CALLS, Actions());
			Assert.Equal(NORMAL_TALK, DyScene.Instance.SelectGroupState.EventID);
			// Home opens with its footer menu (the CommonMenu of type None).
			Assert.Equal(UIAssetManager.Type.None, DyScene.Instance.CommonMenu.transitionName);
			AssertNoErrors();
		}

		/// <summary>Home's normal talk (the placeholder script) ends, and after the talk's pause the school moves on (school/updPhase).</summary>
		[Fact]
		public void HomesNormalTalkEndsAndTheSchoolMovesOnToTheNextPhase()
		{
			OpenHome();

			// The talk and its pause run on their own, hence the longer wait.
			RunUntil(() => Actions().Contains("school/updPhase"), 60f, "the next phase");
			Assert.False(DyScene.Instance.TalkManager.Scheduler.IsExecuting);
			AssertNoErrors();
		}

		/// <summary>
		/// The login bonus plays its short event (the shipped placeholder's main part and its SECTION_ENTER, SECTION_JANKEN...
		/// parts) through the greeting to the choice, and the chosen hand goes to bonus/janken.
		/// </summary>
		[Fact]
		public void TheLoginBonusPlaysItsEventToTheJanken()
		{
			object[] bonus = { new object[] { 1L, new object[] { new object[] { 1000001L, 1L } } } };
			// A first field of 1 makes the gate open the login bonus screen. The same bonus list
			// is given in both last fields.
			m_server.On("bonus/loginBonusExist", r => new object[] { 1L, 0L, 0L, 1L, bonus, bonus });
			m_server.On("bonus/janken", r => new object[] { 1L });
			// The girl who greets: girl 1 of the shipped master DB, owned, with the handgun.
			m_server.On("closet/getCharacterList", r => new object[] { new object[] { new object[]
			{
				1L, 10L, 0L, 100001L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 1L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 0L, 0L, 0L, 0L,
			} } });
			SaveAccount("login-9", 9);
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Start();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.LoginBonusCount, 30f, "the login bonus");
			LgnBnsView view = Object.FindObjectOfType<LgnBnsView>();

			// The user taps the next button and then a hand, as often as the screen takes them.
			RunUntil(() =>
			{
				// OnClickNextButton is private and reached by reflection.
				typeof(LgnBnsView).GetMethod("OnClickNextButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(view, null);
				view.OnClick_Janken(JankenType.Rock);
				return Actions().Contains("bonus/janken");
			}, 60f, "bonus/janken");

			Assert.Equal((long)JankenType.Rock, System.Convert.ToInt64(m_server.requests.Find(r => r.action == "bonus/janken").parameters[0]));
			AssertNoErrors();
		}

		/// <summary>
		/// Back from the battle (the shooter scene marks IsFromQuest): the Day scene loads its data, asks user/status and
		/// goes through the gate to Home, without the title.
		/// </summary>
		[Fact]
		public void ReturnFromTheBattleGoesThroughTheGateToHome()
		{
			// Shooter only starts the world; Day builds the day scene, as after a battle.
			Engine.RegisterScene("Shooter", () =>
			{
				GameWorld.Start();
			});
			Engine.RegisterScene("Day", () => GameWorld.BuildDay());
			Engine.LoadScene("Shooter");
			// The master DB is loaded before the switch, since the scene change expects it.
			Singleton<DbLoader>.Instance.BeginDownload();
			RunUntil(() => Singleton<DbLoader>.Instance.IsLoaded, 30f, "the master DB");
			// The flag makes the Day scene skip the title and login.
			Database.Instance.school.IsFromQuest = true;

			Engine.LoadScene("Day");
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home && TransitionRoot.IsFinishChangeTransition(), 30f, "Home");

			// Exact list with no auth/login. user/status comes first and is not repeated before
			// Home.
			Assert.Equal("user/status," + GROUP_CALLS + "," + BONUS_CALLS + ",event/getEventList,mission/updateMission", Actions());
			// The flag is cleared once the return is handled.
			Assert.False(Database.Instance.school.IsFromQuest);
			Assert.True(GameManager.Instance.resumeTimeoutWatcher.IsValid);
			AssertNoErrors();
		}

		/// <summary>A paid salary is shown before Home, and so is the login bonus (with the bonus replies as arguments).</summary>
		[Theory]
		[InlineData(true, false, UIAssetManager.Type.Salary, "")]
		[InlineData(false, true, UIAssetManager.Type.LoginBonusCount, BONUS_CALLS)]
		public void HomeGateShowsTheSalaryOrTheLoginBonusFirst(bool salaryPaid, bool loginBonus, UIAssetManager.Type screen, string gateCalls)
		{
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, salaryPaid ? 1L : 0L, new object[0], new object[0], new object[0] });
			m_server.On("bonus/loginBonusExist", r => new object[] { loginBonus ? 1L : 0L, 0L, 0L, 3L, new object[0], new object[0] });
			SaveAccount("login-9", 9);
			Title title = OpenTitle();

			title.GetComponent<TtlView>().OnClick_Start();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == screen, 30f, screen.ToString());

			// (The screen goes on with its own calls.)
			Assert.StartsWith("auth/login," + LOGIN_CALLS + "," + GROUP_CALLS + "," + gateCalls, Actions() + ",");
			if (loginBonus)
			{
				// The screen receives the parsed loginBonusExist reply as its first argument.
				Assert.IsType<NetLoginBonusExist>(TransitionRoot.crnt.TransitionArgs[0]);
			}
		}

		/// <summary>
		/// An event that has just opened (event/getEvent's page transition flag) is announced before Home: the open alert of
		/// the event (a PvP event's own alert) with its id and period; closing it goes on through the gate to Home.
		/// </summary>
		[Theory]
		[InlineData(1021, UIAssetManager.Type.EvCmnOpenAlertRoot)]
		[InlineData(9001, UIAssetManager.Type.EvBig1051AlertRoot)]
		public void JustOpenedEventShowsItsAlertThenHome(int eventID, UIAssetManager.Type alert)
		{
			// The event: no item, its period, not an active event, the page transition flag on.
			m_server.On("event/getEvent", r => new object[] { new object[] { new object[] { (long)eventID, 0L, 0L, 1700000000L, 1900000000L, 0L, 1L, -1L, 0L, 0L } }, new object[0], new object[0] });
			SaveAccount("login-9", 9);
			Title title = OpenTitle();

			title.GetComponent<TtlView>().OnClick_Start();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == alert && TransitionRoot.IsFinishChangeTransition(), 30f, alert.ToString());
			// The alert's arguments are the event id as an int, then the reply's start and end
			// times.
			Assert.Equal(new object[] { eventID, 1700000000L, 1900000000L }, TransitionRoot.crnt.TransitionArgs);
			// The alert comes before any of Home's calls.
			Assert.EndsWith(GROUP_CALLS + "," + BONUS_CALLS, Actions());

			((MenuBase)TransitionRoot.crnt).OnClick_Back();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home && TransitionRoot.IsFinishChangeTransition(), 30f, "Home");
			Assert.EndsWith(HOME_CALLS, Actions());
			AssertNoErrors();
		}

		/// <summary>Home's banner tag hides the footer's banner and shows it again.</summary>
		[Fact]
		public void HomesBannerTagHidesAndShowsTheBanner()
		{
			OpenHome();
			CommonMenuBannerManager banner = DyScene.Instance.CommonMenu.GetComponentInChildren<CommonMenuBannerManager>(true);

			// false hides the banner and true shows it again; the school's flag follows each
			// change.
			banner.OnClick(false);
			RunUntil(() => !Database.Instance.school.isBannerDisplay, 30f, "the banner to hide");
			banner.OnClick(true);
			RunUntil(() => Database.Instance.school.isBannerDisplay, 30f, "the banner to show");
			AssertNoErrors();
		}
	}
}
