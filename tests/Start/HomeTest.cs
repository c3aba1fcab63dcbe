using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Tests.Data;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// Base of the tests that go to Home: an account (nickname Akari) whose school has one normal talk in the morning
	/// (the master DB's event 10000100 in the classroom, with an empty script and a placeholder classroom), and the
	/// server's replies to the school's group reset and to the home gate (no salary, no login bonus, no event).
	/// </summary>
	public abstract class HomeTest : StartTest
	{
		/// <summary>The master DB packs of the system settings and the school event settings (DbLoader's PACK_ID).</summary>
		const int SYSTEM = 0;
		const int EVENT_SETTING = 2;

		/// <summary>The terms of use page (in the master DB's system settings).</summary>
		protected const string TERMS_URL = "http://example.test/terms";

		/// <summary>The normal talk of the morning.</summary>
		protected const int NORMAL_TALK = 10000100;

		protected HomeTest()
		{
			// Event setting: id, open, close, priority, time, place, member match (Count), place match, album, main
			// characters, characters, terms, parameter change, battle members, tap, result display, attribute.
			DbFile db = new DbFile();
			// System: the URLs of the store, the site, ... the terms (9th), ... (22 strings).
			db.Pack(SYSTEM);
			for (int i = 0; i < 22; i++)
			{
				db.String(i == 8 ? TERMS_URL : "http://example.test/page" + i);
			}
			db.Pack(EVENT_SETTING).Int(NORMAL_TALK, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000", db.ToBytes())));
			ServeAccount("Akari");
			m_server.On("event/getEvent", r => new object[] { new object[0], new object[0], new object[0] });
			// School status: the morning (1), salary not paid, no characters, no volunteers, no new characters.
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[0], new object[0], new object[0] });
			m_server.On("school/getEvent", r => new object[] { 0L, "", 0L, 0L, 0L, new object[0] });
			m_server.On("bonus/loginBonusExist", r => new object[] { 0L, 0L, 0L, 3L, new object[0], new object[0] });
			m_server.On("bonus/campaignLoginBonusExist", r => new object[] { new object[0] });
			m_server.On("event/getEventList", r => new object[] { new object[0] });
			m_server.On("mission/updateMission", r => new object[0]);
			m_server.On("school/updPhase", r => new object[0]);
		}

		/// <summary>Starts the app, logs in and waits for Home (the normal talk's art is put in place first).</summary>
		protected void OpenHome()
		{
			SaveAccount("login-9", 9);
			Title title = OpenTitle();
			GameWorld.PutPlace(DyConst.ePlace.CLASS_ROOM);
			GameWorld.PutNormalTalk(NORMAL_TALK, DyConst.ePlace.CLASS_ROOM);
			title.GetComponent<TtlView>().OnClick_Start();
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home && TransitionRoot.IsFinishChangeTransition(), 30f, "Home");
		}

		/// <summary>Opens a screen from Home as the footer menu does and waits for its entry to end.</summary>
		protected T OpenFromHome<T>(UIAssetManager.Type type) where T : TransitionRoot
		{
			DyScene.Instance.MenuTransition(type, true, null);
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == type && TransitionRoot.IsFinishChangeTransition(), 30f, type.ToString());
			return (T)TransitionRoot.crnt;
		}
	}
}
