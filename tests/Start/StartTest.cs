using System;
using System.Text;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using LandeLor.Start;
using UnityEngine;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// Base of the app-start tests: the game server with its shipped replies and the file server with the shipped files
	/// (the file lists of client data version 1, the master DB), message sheets with a label each and an NG word list,
	/// and the app started as it starts: the boot scene, then the Day scene that opens the title screen.
	/// </summary>
	public abstract class StartTest : GameTest
	{
		protected readonly GameServer m_server = new GameServer();
		protected readonly FileServer m_files = new FileServer();

		/// <summary>The message sheets the first load reads from the file server.</summary>
		static readonly string[] s_sheets = { "common", "day", "day_event", "item", "skill", "training", "quest", "quest_chara", "cut_scene" };

		/// <summary>
		/// Every sheet gets one line "label\t&lt;sheet&gt;", so a test can tell that a sheet
		/// loaded: GetMessage("day", "label") gives "day".
		/// </summary>
		protected StartTest()
		{
			foreach (string sheet in s_sheets)
			{
				PutSheet(sheet, "label\t" + sheet);
			}
			// The NG list holds the single word "badword"; NGWordManager.Check("a badword here")
			// in TitleTests depends on it.
			PutSheet("ng", "ng_0001\tbadword");
			// The system sheet is written to Resources instead of being served, and its texts keep
			// their {0} placeholders.
			TestArt.WriteMessageSheet(this, "system", "app_version\t{0}", "user_id\t{0}", "non_user_id\t-");
		}

		/// <summary>A file list (update_list_*.bytes): a header, then base name, -, real name, version, install (1/0).</summary>
		protected static byte[] FileList(params string[] rows)
		{
			return Encoding.UTF8.GetBytes("base,-,real,version,install\n" + string.Join("\n", rows));
		}

		/// <summary>Serves a message sheet bundle (label TAB text per line).</summary>
		protected void PutSheet(string sheet, params string[] lines)
		{
			// Enum.Parse throws on a name that is not an eSheet member (the match is
			// case-sensitive), so the sheet names must be spelled exactly as the enum members.
			string name = MessageLoader.GetFileName((MessageLoader.eSheet)Enum.Parse(typeof(MessageLoader.eSheet), sheet));
			m_files.Put("message/" + name, FileServer.Bundle((name + ".bytes", Encoding.UTF8.GetBytes(string.Join("\n", lines)))));
		}

		/// <summary>An account kept on the device (UserData's saved login id).</summary>
		protected static void SaveAccount(string loginId, long customerId)
		{
			// The saved value is the login id, its encrypted form and the customer id, joined by "
			// - ". For example, SaveAccount("gone-1", 5) gives "gone-1 - <encrypted> - 5".
			PlayerPrefs.SetString("UserInfo_Pro", loginId + " - " + GameServer.EncryptLoginId(loginId) + " - " + customerId);
		}

		/// <summary>The login of an account with the nickname (status: tutorial over) that the server does not keep.</summary>
		protected void ServeAccount(string nickname)
		{
			// Replies are positional arrays, and the client reads the values by their place. Keep
			// the order when changing a value.
			m_server.On("auth/login", r => new object[] { "session-1", nickname, 1L, 100L, 80L });
			m_server.On("auth/getAccountShiftCode", r => new object[] { "SHIFT-1", "" });
			// Index 9 is the tutorial phase and index 23 the nickname. The TutorialTests replies
			// use the same layout.
			m_server.On("user/status", r => new object[] { 0L, 0L, 0L, 0L, 10L, 0L, 0L, 0L, 0L, (long)UserData.TutorialPhase.END, 3L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, "", 9L, -1L, -1L, "", nickname, "", 0L, 0L, 0L });
		}

		/// <summary>The actions of the login phase after auth/login.</summary>
		protected const string LOGIN_CALLS = "auth/getAccountShiftCode,user/status,user/getItemList,closet/getCharacterList,closet/getCharacterConditionList,formation/getTeamList,closet/getCharacterRelation";

		/// <summary>Starts the app (boot scene, then the Day scene) and waits for the title screen.</summary>
		protected Title OpenTitle()
		{
			Engine.RegisterScene("Boot", () =>
			{
				GameWorld.Start();
				new GameObject("BootScene").AddComponent<BootScene>();
			});
			Engine.RegisterScene("Day", () => GameWorld.BuildDay());
			Engine.LoadScene("Boot");
			// Seeing a Title is not enough: the condition also waits for its change transition to
			// finish, so the returned screen is fully shown.
			RunUntil(() => TransitionRoot.crnt != null && TransitionRoot.crnt is Title && TransitionRoot.IsFinishChangeTransition(), 30f, "the title screen");
			return (Title)TransitionRoot.crnt;
		}

		/// <summary>Waits until the window is open and its caller has set its callbacks.</summary>
		protected T WaitWindow<T>(UIAssetManager.Type type, Func<T, bool> ready) where T : TransitionRoot
		{
			T window = null;
			// The window is assigned inside the condition, so the last value looked up is
			// returned. ready only runs once the window is visible and no longer in transition.
			RunUntil(() => (window = TransitionManager.Get(type) as T) != null && window.IsVisible && !window.IsExecTransition && ready(window), 30f, type.ToString());
			return window;
		}

		/// <summary>Waits for the system popup to be open with the body text, then presses its button (ButtonIndex).</summary>
		protected void AnswerPopup(string body, PopupWindow.ButtonIndex button)
		{
			PopupWindow popup = GameManager.Instance.systemPopup;
			RunUntil(() => popup.visible && popup.bodyText == body, 30f, "the popup \"" + body + "\"");
			// (It opens over a frame.)
			Engine.Tick();
			Engine.Tick();
			GameWorld.PressPopupButton((int)button);
			RunUntil(() => !popup.visible, 30f, "the popup to close");
		}

		/// <summary>The actions the client sent, in order.</summary>
		protected string Actions()
		{
			// The requests are joined by commas in the order they were sent, so the tests compare
			// whole or partial call sequences as strings.
			return string.Join(",", m_server.requests.ConvertAll(r => r.action));
		}

		/// <summary>What the game logged, and the actions it sent.</summary>
		protected override string LogText()
		{
			return "actions: " + Actions() + "\n" + base.LogText();
		}

		public override void Dispose()
		{
			// The servers are disposed before the base class resets the engine and deletes the
			// scratch folder.
			m_server.Dispose();
			m_files.Dispose();
			base.Dispose();
		}
	}
}
