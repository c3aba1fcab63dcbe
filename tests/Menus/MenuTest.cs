using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Tests.Data;
using LandeLor.Tests.Quests;

namespace LandeLor.Tests.Menus
{
	/// <summary>
	/// Base of the day-menu tests: the account of HomeTest with girl 1 and 2 in the master DB, logged in to Home;
	/// the test then opens its menu through the footer's buttons and answers popups as the user would. The girls
	/// attend school only once Home has settled (so the school's talk groups need no 3D models of them).
	/// </summary>
	public abstract class MenuTest : QuestTest
	{
		/// <summary>
		/// Pack indexes of the master DB.
		/// </summary>
		const int SYSTEM = 0;
		const int EVENT_SETTING = 2;

		/// <summary>The master DB the file server gives at login (a test may add packs before Login).</summary>
		protected readonly DbFile m_db = new DbFile();

		/// <summary>Whether the girls attend school (closet/getCharacterConditionList).</summary>
		bool m_attending;

		/// <summary>How many requests were sent before the part under test.</summary>
		int m_mark;

		protected MenuTest()
		{
			// HomeTest's system settings and normal talk, and two girls (DbCharacter, as in MasterDbTests).
			m_db.Pack(SYSTEM);
			// The system pack holds 22 strings; index 8 must be TERMS_URL, the others are
			// placeholder pages.
			for (int i = 0; i < 22; i++)
			{
				m_db.String(i == 8 ? TERMS_URL : "http://example.test/page" + i);
			}
			m_db.Pack(EVENT_SETTING).Int(NORMAL_TALK, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			m_db.Pack(DbFile.CHARACTER);
			foreach ((int id, string name) in new[] { (1, "真白 あかり"), (2, "黒川 みお") })
			{
				// Each girl's row must match the layout the game reads; a missing or extra field
				// shifts every later value.
				m_db.Int(id).String(name).Int(1).Int(1, 100, 300).Ints(18, 0).Int(7).Ints(4, 0).Ints(5, 0);
			}
			// The girls' weapon (as PvpTest has it).
			m_db.Pack(DbFile.WEAPON).Int(100001).String("Blaster").Short(2).Ints(4, 0).Byte(0xff, 1, 0, 0).Short(0, 0)
				.Ints(21, 0).Short(0).Ints(3, 0).Int(0, 0, 4).Ints(18, 0).Int(50).Ints(12, 0);
			// Six lists, ch0000 to ch0005.
			for (int i = 0; i <= 5; i++)
			{
				// The girls' own file lists: nothing to install.
				m_files.Put(string.Format("system/update_list_ch{0:D4}.bytes", i), FileList());
			}
		}

		/// <summary>
		/// The account owns the girls (closet/getCharacterList: id, level 10 × id, weapon 100001, equipment levels 1, no
		/// skills), they are neutral to each other (closet/getCharacterRelation) and attend school once Home has
		/// settled (closet/getCharacterConditionList).
		/// </summary>
		protected void ServeCharacters(params int[] ids)
		{
			// Each girl has a relation row for every served girl, herself included, all zero.
			m_server.On("closet/getCharacterRelation", r => new object[] { Array.ConvertAll(ids, id => (object)new object[]
			{
				(long)id, Array.ConvertAll(ids, to => (object)new object[] { (long)to, 0L, 0L, 0L }),
			}) });
			// Level is 10 × id: girl 1 is level 10 and girl 2 is level 20, so lists sorted by
			// level put girl 2 first.
			m_server.On("closet/getCharacterList", r => new object[] { Array.ConvertAll(ids, id => (object)new object[]
			{
				(long)id, 10L * id, 0L, 100001L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 1L, 1L, 1L, 1L, 0L, 0L, 0L, 0L, new object[0], 0L, 0L, 1L, 1L,
			}) });
			// m_attending is read at each request, so the answer changes once Login sets it:
			// before that the girls are absent.
			m_server.On("closet/getCharacterConditionList", r => new object[]
			{
				Array.ConvertAll(ids, id => (object)new object[] { (long)id, 0L, 0L, (long)(m_attending ? DyConst.AttendanceType.Career : DyConst.AttendanceType.Absence), new object[0], 0L, 0L }),
				new object[0],
			});
		}

		/// <summary>The girls' crystal slots (closet/getCharacterCrystals): 2 crystal slots, 1 skill slot, no crystals.</summary>
		protected void ServeNoCrystals()
		{
			m_server.On("closet/getCharacterCrystals", r => new object[] { 2L, 1L, 0L, 0L, 0L, 0L, new object[0] });
		}

		/// <summary>Logs in and waits for Home to settle.</summary>
		protected void Login()
		{
			// The DB is bundled here, not in the constructor, so packs a test adds after
			// construction are included.
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000.bytes", m_db.ToBytes())));
			OpenHome();
			// Home has settled only once the school's group change ends; the girls must not attend
			// before.
			RunUntil(() => !DyScene.Instance.IsChangeGroup, 30f, "the school's group");
			m_attending = true;
			// Requests made while logging in are left out of Since.
			Mark();
		}

		/// <summary>Logs in and opens the girls' list as the footer's STUDENT button does (the Student root hands over to it).</summary>
		protected StudentCharacterSelect OpenStudentList()
		{
			Login();
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.STUDENT);
			return WaitScreen<StudentCharacterSelect>(UIAssetManager.Type.StudentCharacterSelect);
		}

		/// <summary>Starts counting the actions sent from here.</summary>
		protected void Mark()
		{
			m_mark = m_server.requests.Count;
		}

		/// <summary>The actions sent since the last Mark.</summary>
		protected string Since()
		{
			return string.Join(",", m_server.requests.GetRange(m_mark, m_server.requests.Count - m_mark).ConvertAll(r => r.action));
		}

		/// <summary>The parameters of the last request of the action, as numbers.</summary>
		protected long[] Params(string action)
		{
			// Parameters may arrive as int or long; Convert.ToInt64 makes both comparable to long
			// arrays.
			return Array.ConvertAll(m_server.requests.FindLast(r => r.action == action).parameters, Convert.ToInt64);
		}
	}
}
