using System;
using System.Collections.Generic;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Tests.Social;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Events
{
	/// <summary>
	/// Base of the event screen tests: the account logs in to Home, opens the quest list (Home's START) and touches an
	/// event's quest, which joins the event (joinOpenEventData) and opens the event's root menu. Each event's settings
	/// bundle (open_event_setting/id_NNNN) and message sheet are the ones the file server ships.
	/// </summary>
	public abstract class EventTest : ScreenTest
	{
		protected EventTest()
		{
			// The quest list's own requests get empty lists. The event's quest is reached by its
			// id below, not through a row these replies would supply.
			m_server.On("battle/getQuest", r => new object[] { new object[0] });
			m_server.On("event/getEventQuest", r => new object[] { new object[0], new object[0] });
			// The account's team 1 (leader at the centre), with no girls in it yet.
			m_server.On("formation/getTeamList", r => new object[] { new object[] { new object[] { 1L, 2L, -1L, -1L, -1L, -1L, -1L, "team", 0L, 0L, 0L, 0L, 0L, 0L, 0L } }, new object[0], new object[0] });
		}

		/// <summary>
		/// Logs in, opens the quest list and touches the event's quest (its list item calls the view's quest callback);
		/// waits until the screen of the type is in, and fails if the game logged an error on the way.
		/// </summary>
		protected T OpenEvent<T>(DyConst.QuestType questType, int eventID, UIAssetManager.Type type) where T : TransitionRoot
		{
			OpenHome();
			DyScene.Instance.MenuTransition(UIAssetManager.Type.QuestSelect);
			QuestSelect quests = WaitScreen<QuestSelect>(UIAssetManager.Type.QuestSelect);
			// Calls the view's quest callback directly with the quest type's number and the event
			// id, as a touch on the list item would.
			quests.GetComponent<QstSelView>().touchQuest(((int)questType), eventID);
			T screen = WaitScreen<T>(type);
			// Checked only after the screen is in, so errors logged during the transition also
			// fail the test.
			AssertNoErrors();
			return screen;
		}

		/// <summary>
		/// Logs in to Home with the master DB that the file server ships and three girls (1, 2 and 3, present and well),
		/// and fails unless each of Home's groups plays a normal talk (a group without one would go to the special event screen).
		/// </summary>
		protected void OpenHomeWithThreeGirls()
		{
			long[] ids = { 1, 2, 3 };
			m_server.On("closet/getCharacterList", r => new object[] { Array.ConvertAll(ids, id => (object)new object[]
			{
				id, 10L, 0L, 100001L, 0L, 6100001L + id, id, 6100001L + id, 0L, 0L, 0L, 0L, 0L, 1L, 1L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 0L, 0L, 1L, 0L,
			}) });
			// Neutral to each other, and at school.
			m_server.On("closet/getCharacterRelation", r => new object[] { Array.ConvertAll(ids, id => (object)new object[]
			{
				id, Array.ConvertAll(Array.FindAll(ids, to => to != id), to => (object)new object[] { to, 0L, 0L, 0L }),
			}) });
			m_server.On("closet/getCharacterConditionList", r => new object[]
			{
				Array.ConvertAll(ids, id => (object)new object[] { id, (long)DyConst.Condition.Normal, 0L, (long)DyConst.AttendanceType.Career, new object[0], 0L, 0L, 0L }),
				new object[0],
			});
			SaveAccount("login-9", 9);
			OpenTitle().GetComponent<TtlView>().OnClick_Start();
			// The cast to object makes the null test a plain reference check, untouched by any ==
			// the type defines.
			RunUntil(() => (object)TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home, 60f, "Home");
			// GroupList is read through the private m_groupSetting field. An empty list would pass
			// Assert.All.
			List<DyGroupSetting.GroupState> groups = Value<DyGroupSetting>(DyScene.Instance, "m_groupSetting").GroupList;
			Assert.All(groups, g => Assert.True(g.IsNormalTalk, "group " + g + " has no normal talk"));
		}

		/// <summary>The device's fingers on the screen (the start's typed commands).</summary>
		protected LandeLor.Start.Device Device()
		{
			// Seconds become whole frames, truncated. A wait shorter than one frame time still
			// runs one frame.
			return new LandeLor.Start.Device(new System.IO.StringWriter(), seconds => Engine.Run(Math.Max(1, (int)(seconds / Engine.frameTime))));
		}

		/// <summary>Waits for the formation of the area and for its briefing; returns the briefed stage.</summary>
		protected string WaitFormation()
		{
			WaitScreen<FormationSwitcher>(UIAssetManager.Type.Formation);
			// The briefing's first parameter is the stage name, e.g. B_01_001_N_1061_01 in the
			// 1061 area test.
			return (string)WaitRequest("battle/briefing").parameters[0];
		}

		/// <summary>An area of battle/getStage: index, not cleared, unlocked, no rank or score, no cut scenes, no rewards.</summary>
		protected static object[] Area(int index)
		{
			// All numbers are long, as the server replies carry them. Only the index varies
			// between areas.
			return new object[] { (long)index, 0L, 1L, 0L, 0L, 0L, 0L, 0L, 0L, -1L, -1L, new object[0], new object[0], new object[0], new object[0], new object[0], 0L, 1L, 0L, 1L, 0L };
		}

		/// <summary>The reply of battle/getStage: stage 1 with the areas on the normal difficulty.</summary>
		protected static object[] Stage(params object[] areas)
		{
			// One stage, id 1, with a single difficulty "N" whose second field is empty.
			return new object[] { new object[] { new object[] { 1L, new object[] { new object[] { "N", "", areas } } } } };
		}

		/// <summary>The requests of the action, in order.</summary>
		protected List<GameServer.Request> Sent(string action)
		{
			// Kept in the order recorded. The list is empty when none was sent, and indexing [0]
			// then throws.
			return m_server.requests.FindAll(r => r.action == action);
		}

		/// <summary>What the game logged, and where its coroutines wait (the routines of each, innermost last, with their states).</summary>
		protected override string LogText()
		{
			// Instance fields of either access, for the coroutine fields read below.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(base.LogText());
			sb.Append("\nasset: ").Append(GameAssetManager.assetPath).Append("\ncoroutines:\n");
			// Engine's private static s_behaviours is read by name. A rename there makes GetField
			// return null, and this log fails with a null reference rather than a compile error.
			foreach (MonoBehaviour mb in (System.Collections.IEnumerable)typeof(Engine).GetField("s_behaviours", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
			{
				foreach (object co in (System.Collections.IEnumerable)typeof(MonoBehaviour).GetField("m_coroutines", flags).GetValue(mb))
				{
					List<string> frames = new List<string>();
					foreach (object e in (System.Collections.IEnumerable)co.GetType().GetField("m_stack", flags).GetValue(co))
					{
						// Enumerators without such a state field are listed by their type name
						// alone.
						FieldInfo state = e.GetType().GetField("<>1__state", flags);
						// Inserting at the front reverses the order in which m_stack yields its
						// entries.
						frames.Insert(0, e.GetType().Name + (state != null ? "@" + state.GetValue(e) : ""));
					}
					sb.Append("  ").Append(mb.GetType().FullName).Append(": ").Append(string.Join(" > ", frames)).Append('\n');
				}
			}
			return sb.ToString();
		}
	}
}
