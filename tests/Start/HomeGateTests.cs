using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Tests.Data;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// Day scene host: after the login the Day scene resets the school's groups (event/getEvent, school/getSchoolStatus,
	/// closet/getCharacterRelation, school/getEvent, the local scheduling of a normal talk) and its home gate leads to
	/// the salary, the login bonus or Home (with user/status, event/getEventList, mission/updateMission).
	/// </summary>
	public class HomeGateTests : StartTest
	{
		const string GROUP_CALLS = "event/getEvent,school/getSchoolStatus,closet/getCharacterRelation,school/getEvent";
		const string BONUS_CALLS = "bonus/loginBonusExist,bonus/campaignLoginBonusExist";
		const string HOME_CALLS = "user/status,event/getEventList,mission/updateMission";

		/// <summary>The master DB pack of the school event settings (DbLoader's PACK_ID.EVENT_SETTING).</summary>
		const int EVENT_SETTING = 2;

		public HomeGateTests()
		{
			// The master DB: one normal talk of the morning (event 10000100, any members, Count match).
			DbFile db = new DbFile();
			db.Pack(EVENT_SETTING).Int(10000100, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000", db.ToBytes())));
			ServeAccount("Akari");
			m_server.On("event/getEvent", r => new object[] { new object[0], new object[0], new object[0] });
			m_server.On("school/getEvent", r => new object[] { 0L, "", 0L, 0L, 0L, new object[0] });
			m_server.On("bonus/campaignLoginBonusExist", r => new object[] { new object[0] });
			m_server.On("event/getEventList", r => new object[] { new object[0] });
			m_server.On("mission/updateMission", r => new object[0]);
		}

		[Theory]
		[InlineData(false, false, UIAssetManager.Type.Home, BONUS_CALLS + "," + HOME_CALLS)]
		[InlineData(true, false, UIAssetManager.Type.Salary, "")]
		[InlineData(false, true, UIAssetManager.Type.LoginBonusCount, BONUS_CALLS)]
		public void LoginGoesThroughTheHomeGate(bool salaryPaid, bool loginBonus, UIAssetManager.Type screen, string gateCalls)
		{
			// School status: the morning (1), the salary flag, no characters, no volunteers, no new characters.
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, salaryPaid ? 1L : 0L, new object[0], new object[0], new object[0] });
			m_server.On("bonus/loginBonusExist", r => new object[] { loginBonus ? 1L : 0L, 0L, 0L, 3L, new object[0], new object[0] });
			SaveAccount("login-9", 9);
			Title title = OpenTitle();

			title.GetComponent<TtlView>().OnClick_Start();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == screen, 30f, screen.ToString());

			// (The screen goes on with its own calls.)
			Assert.StartsWith("auth/login," + LOGIN_CALLS + "," + GROUP_CALLS + "," + gateCalls, Actions() + ",");
			Assert.Equal(10000100, DyScene.Instance.SelectGroupState.EventID);
			if (loginBonus)
			{
				Assert.IsType<NetLoginBonusExist>(TransitionRoot.crnt.TransitionArgs[0]);
			}
			if (screen == UIAssetManager.Type.Home)
			{
				// Home shows with the footer menu (the school's 3D parts are placeholders).
				RunUntil(() => TransitionRoot.IsFinishChangeTransition() && !DyScene.Instance.IsChangeGroup, 30f, "Home to settle");
				Assert.True(DyScene.Instance.CommonMenu is CommonMenu2);
				AssertNoErrors();
			}
		}
	}
}
