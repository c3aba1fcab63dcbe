using System;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.Pvp;
using LandeLor.Net;
using LandeLor.Servers;
using LandeLor.Start;
using LandeLor.Tests.Data;
using LandeLor.Tests.Start;
using UnityEngine;

namespace LandeLor.Tests.Pvp
{
	/// <summary>
	/// Base of the PvP tests: an account with one girl logs in to Home (HomeTest), then the test opens the PvP screens as
	/// the quest list does (DyScene.MenuTransition(PvpRootMenu, eventID)).
	/// </summary>
	public abstract class PvpTest : HomeTest
	{
		/// <summary>The PvP event.</summary>
		protected const int EVENT = 9001;

		/// <summary>The account's girl (Character.Enum LGD), the locker room's leader.</summary>
		protected const int LEADER = 1;

		/// <summary>The rival's leader (Character.Enum YOI).</summary>
		protected const int RIVAL_LEADER = 2;

		/// <summary>The locker room's talk (a PvP normal talk in the classroom).</summary>
		protected const int PVP_TALK = 10000200;

		/// <summary>
		/// Pack ids of the master DB, like DbFile.CHARACTER and DbFile.WEAPON.
		/// </summary>
		const int EVENT_SETTING = 2;
		const int COSTUME = 11;

		/// <summary>The girl's weapon and costume.</summary>
		protected const int WEAPON = 100001, DRESS = 200001;

		/// <summary>The game server's time (GameServer.serverTime).</summary>
		protected const long SERVER_TIME = 1700000000;

		protected PvpTest()
		{
			// The master DB: Home's normal talk and the locker room's talk (PvP normal, any members).
			DbFile db = new DbFile();
			// Both talk rows share the period, time, place and 2; they differ in the id, the
			// fourth string and the first of the last three ints.
			db.Pack(EVENT_SETTING).Int(NORMAL_TALK, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0)
				.Int(PVP_TALK, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("分類_PvP通常").String("").String("").Int(1, 0, 0);
			// The girl (no skill), her weapon (DbWeapon, as in MasterDbTests) and her costume (DbCostume: id, name, 10 ints up
			// to the owner and the asset ids, accessory node, passive skill, 21 status values, 20 tastes, 9 more).
			db.Pack(DbFile.CHARACTER).Int(LEADER).String("真白 あかり").Int(1).Int(1, 100, 300).Ints(18, 0).Int(0).Ints(4, 0).Ints(5, 0);
			db.Pack(DbFile.WEAPON).Int(WEAPON).String("Blaster").Short(2).Ints(4, 0).Byte(0xff, 1, 0, 0).Short(0, 0)
				.Ints(21, 0).Short(0).Ints(3, 0).Int(0, 0, 4).Ints(18, 0).Int(50).Ints(12, 0);
			db.Pack(COSTUME).Int(DRESS).String("Uniform").Int(0, 0, 0, 50, 0, 0, 3, LEADER, 0, 0).Short(0).Int(0).Ints(21, 0).Ints(20, 0).Ints(9, 0);
			// The master DB ships as a bundle holding one file named after the bundle.
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000.bytes", db.ToBytes())));
			// The popup texts are short tags so tests can compare a popup's body;
			// boss_battle_confirm keeps its {0} to be filled.
			PutSheet("pvp", "boss_battle_confirm\t{0}", "pvp_not_exist_rival\tno rival", "pvp_not_exist_rival_recover_kakunin\trecover?", "pvp_matching_reload_confirm\treload?", "pvp_entry_not_enough_ap\tno AP", "matching_error_short_cost\tno cost");
			m_server.On("closet/getCharacterList", r => new object[] { new object[] { Girl(LEADER) } });
			// She is away from school (no 3D model of her is loaded on the school's scenes).
			m_server.On("closet/getCharacterConditionList", r => new object[] { new object[] { new object[] { (long)LEADER, (long)DyConst.Condition.Normal, 0L, (long)DyConst.AttendanceType.Absence, new object[0], 0L, 0L, 0L } }, new object[0] });
			// The PvP class icons (texture pack: a UV list only, the art is missing).
			foreach (string size in new[] { "s", "m", "l" })
			{
				// Each of the three sizes gets the same UV list of five entries.
				m_files.Put("texture/pvp_class_pack/0000_" + size, FileServer.Bundle(("pvp_class_uv.bytes", System.Text.Encoding.UTF8.GetBytes(BlankLayout.UVListText(new[] { "0000", "0001", "0002", "0003", "0004" })))));
			}
			// No entry prize waits in the PvP locker room.
			m_server.On("pvp/pvpGetExtraPrize", r => new GameServer.Reply { returnCode = (long)NetConst.ReturnCode.PVP_REWARD_NOT_PRIZE });
		}

		/// <summary>A girl of the closet list (closet/getCharacterList element): level 10, the weapon and the costume, no skills.</summary>
		protected static object[] Girl(int id)
		{
			// Weapon and dress go by the shared constants, so the closet, the master DB and Member
			// agree.
			return new object[] { (long)id, 10L, 0L, (long)WEAPON, 0L, (long)DRESS, (long)id, (long)DRESS, 0L, 0L, 0L, 0L, 0L, 1L, 1L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 0L, 0L, 1L, 0L };
		}

		/// <summary>The reply of pvp/pvpAnteRoom: the entry state, the enemy, the event to play first, the status and the locker room.</summary>
		protected static object[] AnteRoom(PvpEntryState state, int playEventID, int ap = 5)
		{
			// The reply is one flat list read by position: a value moved breaks every field after
			// it. Recovery times are absolute, e.g. the next at 1700000600 and the full at
			// 1700003000.
			return new object[]
			{
				(long)state, 77L, 0L, (long)playEventID,
				// class, rate, latest battle date and result, AP now / max / max by recovery, next and full recovery times
				3L, 1500L, 0L, 0L, (long)ap, 10L, 5L, SERVER_TIME + 600, SERVER_TIME + 3000,
				// battles, wins, rest battles, rest wins, needed battles, needed wins, class type, next class, total wins, medals, rank
				2L, 1L, 3L, 2L, 5L, 3L, 0L, 4L, 1L, 0L, 0L, 12L,
				// locker room: object type, leader, members
				0L, (long)LEADER, new object[] { (long)LEADER },
			};
		}

		/// <summary>Logs in to Home, then opens the PvP lobby of the event as the quest list's PvP entry does.</summary>
		protected void OpenPvp()
		{
			OpenHome();
			// The PvP transition is issued only once Home's group change has ended.
			RunUntil(() => !DyScene.Instance.IsChangeGroup, 30f, "Home's talk");
			DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpRootMenu, true, EVENT);
		}

		/// <summary>Waits until the screen of the type is the current one and its entry is over.</summary>
		protected T WaitScreen<T>(UIAssetManager.Type type, float seconds = 60f) where T : TransitionRoot
		{
			// The screen must be the current one and its change transition finished; a screen
			// merely created does not count.
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == type && TransitionRoot.IsFinishChangeTransition(), seconds, type.ToString());
			return (T)TransitionRoot.crnt;
		}

		/// <summary>What the game logged, the actions it sent and the files it fetched.</summary>
		protected override string LogText()
		{
			// The fetched files come first, so a failing test shows what the client asked the file
			// server for.
			return "files: " + string.Join(",", m_files.requests) + "\n" + base.LogText();
		}

		/// <summary>The rival player's user id.</summary>
		protected const int RIVAL = 501;

		/// <summary>
		/// The entry is under way (the lobby goes to the matching) and the matching finds the rival (her leader alone, formation
		/// 3) and an NPC; the rival's team (pvp/pvpGetEntry) is her leader in position 1.
		/// </summary>
		protected void ServeRival()
		{
			// AlreadyEntry sends the lobby to the matching, as LobbyTests checks.
			m_server.On("pvp/pvpAnteRoom", r => AnteRoom(PvpEntryState.AlreadyEntry, 0));
			m_server.On("user/status", r => new object[] { 0L, 0L, 0L, 0L, 10L, 0L, 0L, 0L, 0L, (long)UserData.TutorialPhase.END, 3L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, "", 9L, -1L, -1L, "", "Akari", "", 0L, 0L, 0L });
			// User id, NPC, name, title, formation, rate, strength, leader, members, class.
			m_server.On("pvp/pvpMatching", r => new object[] { new object[]
			{
				new object[] { (long)RIVAL, 0L, "Rival", 0L, 3L, 1480L, 900L, (long)RIVAL_LEADER, new object[] { (long)RIVAL_LEADER }, 3L },
				new object[] { 7L, 1L, "Npc", 0L, 1L, 1000L, 500L, 3L, new object[] { 3L }, 1L },
			} });
			m_server.On("pvp/pvpGetEntry", r => new object[] { new object[] { new object[] { (long)RIVAL, "Rival", 3L, 1480L, 3L, new object[] { Member(RIVAL_LEADER, 1, true) } } } });
		}

		/// <summary>Opens the PvP lobby, which goes on to the matching (ServeRival).</summary>
		protected MatchingView OpenMatching()
		{
			OpenPvp();
			return WaitScreen<Matching>(UIAssetManager.Type.PvpMatching).GetComponent<MatchingView>();
		}

		/// <summary>A member of a PvP team (pvp/pvpGetEntry): character, position, leader, level, HP, equipment and status.</summary>
		protected static object[] Member(int id, int position, bool leader)
		{
			// Every field starts at 10 so unset stats are non-zero; the fields below overwrite
			// their slots.
			object[] member = new object[35];
			for (int i = 0; i < member.Length; i++)
			{
				member[i] = 10L;
			}
			member[0] = (long)id;
			member[1] = (long)position;
			member[2] = leader ? 1L : 0L;
			// Type 0 weapon and the girl's costume, level 1.
			member[5] = 0L;
			member[6] = (long)WEAPON;
			member[8] = 1L;
			member[12] = (long)DRESS;
			member[13] = 1L;
			return member;
		}

		/// <summary>Waits for the system popup to stand open, presses its button (0: left/only, 1: right) and waits until it closed.</summary>
		protected PopupWindow Press(int button, string what = "a popup")
		{
			PopupWindow popup = GameManager.Instance.systemPopup;
			FieldInfo update = typeof(PopupWindow).GetField("mUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
			// The click is made only once the popup's private update step is Update_Stay, the
			// popup standing open.
			RunUntil(() => popup.visible && update.GetValue(popup) != null && ((Delegate)update.GetValue(popup)).Method.Name == "Update_Stay", 30f, what);
			// The popup's private click handler takes the button index.
			typeof(PopupWindow).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(popup, new object[] { button });
			RunUntil(() => !popup.visible, 30f, what + " to close");
			return popup;
		}

		/// <summary>Waits until the client has sent the action and its reply is handled (a few frames on).</summary>
		protected GameServer.Request WaitRequest(string action)
		{
			RunUntil(() => m_server.requests.Exists(r => r.action == action), 30f, action);
			// Ten more frames let the client handle the reply after the request was recorded.
			for (int i = 0; i < 10; i++)
			{
				Engine.Tick();
			}
			// FindLast returns the latest of repeated requests.
			return m_server.requests.FindLast(r => r.action == action);
		}
	}
}
