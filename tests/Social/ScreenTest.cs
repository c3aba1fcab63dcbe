using System;
using System.Reflection;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Tests.Data;
using LandeLor.Tests.Start;
using UnityEngine;

namespace LandeLor.Tests.Social
{
	/// <summary>
	/// Base of the social and event screen tests: an account logs in to Home (as in HomeGateTests), then the test opens
	/// the screen under test as the game does (DyScene.MenuTransition) and answers its popups as the user would.
	/// </summary>
	public abstract class ScreenTest : StartTest
	{
		/// <summary>
		/// Pack index of the event settings in the master DB.
		/// </summary>
		const int EVENT_SETTING = 2;

		/// <summary>The master DB the file server gives at login.</summary>
		protected readonly DbFile m_db = new DbFile();

		protected ScreenTest()
		{
			// The master DB: one normal talk of the morning (a test may add to it before OpenHome).
			m_db.Pack(EVENT_SETTING).Int(10000100, 0, int.MaxValue, 0, (int)DyConst.eTime.MORNING, (int)DyConst.ePlace.CLASS_ROOM, 2, 0)
				.String("").String("").String("学代").String("").String("").String("").Int(0, 0, 0);
			ServeAccount("Akari");
			m_server.On("event/getEvent", r => new object[] { new object[0], new object[0], new object[0] });
			m_server.On("school/getEvent", r => new object[] { 0L, "", 0L, 0L, 0L, new object[0] });
			m_server.On("school/getSchoolStatus", r => new object[] { 1L, 0L, new object[0], new object[0], new object[0] });
			m_server.On("bonus/loginBonusExist", r => new object[] { 0L, 0L, 0L, 3L, new object[0], new object[0] });
			m_server.On("bonus/campaignLoginBonusExist", r => new object[] { new object[0] });
			m_server.On("event/getEventList", r => new object[] { new object[0] });
			m_server.On("mission/updateMission", r => new object[0]);
		}

		/// <summary>Logs in and waits for Home to settle.</summary>
		protected void OpenHome()
		{
			// A saved account makes the title log in rather than run the first start.
			SaveAccount("login-9", 9);
			// The DB is packed here rather than in the constructor, so records a test adds before
			// OpenHome are included.
			m_files.Put("database/database_00000000", FileServer.Bundle(("database_00000000.bytes", m_db.ToBytes())));
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Start();
			// The cast to object compares the reference itself, bypassing any == operator the type
			// defines.
			RunUntil(() => (object)TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == UIAssetManager.Type.Home, 60f, "Home");
		}

		/// <summary>Logs in, opens the screen from Home as the footer menu does, and waits for its entry to end.</summary>
		protected T Open<T>(UIAssetManager.Type type, params object[] args) where T : TransitionRoot
		{
			OpenHome();
			// With no arguments, null is passed rather than an empty array.
			DyScene.Instance.MenuTransition(type, true, args.Length == 0 ? null : args);
			return WaitScreen<T>(type);
		}

		/// <summary>Waits until the screen of the type is the current one and its entry is over.</summary>
		protected T WaitScreen<T>(UIAssetManager.Type type, float seconds = 60f) where T : TransitionRoot
		{
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt.transitionName == type && TransitionRoot.IsFinishChangeTransition(), seconds, type.ToString());
			// The cast throws if the current screen is of another class than T.
			return (T)TransitionRoot.crnt;
		}

		/// <summary>Waits for the system popup to stand open, presses its button (0: left/only, 1: right) and waits until it closed.</summary>
		protected PopupWindow Press(int button, string what = "a popup")
		{
			PopupWindow popup = GameManager.Instance.systemPopup;
			// OnClick is non-public and reached by reflection. If it is renamed, click is null and
			// Invoke throws.
			MethodInfo click = typeof(PopupWindow).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
			// The popup counts as open only once its update step is Update_Stay, so the press
			// comes after its opening has finished.
			RunUntil(() => popup.visible && IsOpen(popup), 30f, what);
			click.Invoke(popup, new object[] { button });
			RunUntil(() => !popup.visible, 30f, what + " to close");
			return popup;
		}

		static bool IsOpen(PopupWindow popup)
		{
			FieldInfo update = typeof(PopupWindow).GetField("mUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
			Delegate d = (Delegate)update.GetValue(popup);
			// Ties the check to the private step's method name.
			return d != null && d.Method.Name == "Update_Stay";
		}

		/// <summary>Waits until the client has sent the action (count times) and its reply is handled (a few frames on).</summary>
		protected GameServer.Request WaitRequest(string action, int count = 1)
		{
			RunUntil(() => m_server.requests.FindAll(r => r.action == action).Count >= count, 30f, action);
			// Ten extra ticks let the client handle the reply after the request is seen.
			for (int i = 0; i < 10; i++)
			{
				Engine.Tick();
			}
			// count is 1-based: count 2 returns the second request of the action.
			return m_server.requests.FindAll(r => r.action == action)[count - 1];
		}

		/// <summary>The actions the client sent after the given number of requests.</summary>
		protected string ActionsSince(int first)
		{
			// first must not exceed the request count, or GetRange throws.
			return string.Join(",", m_server.requests.GetRange(first, m_server.requests.Count - first).ConvertAll(r => r.action));
		}
	}
}
