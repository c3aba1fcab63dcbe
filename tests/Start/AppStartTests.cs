using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// First start and account transfer: AppStartController's phases as the title screen runs them (terms, auth/start1-2
	/// with the RSA-encrypted login id, the minimum download, the login calls, name entry, takeover with a code).
	/// </summary>
	public class AppStartTests : StartTest
	{
		public AppStartTests()
		{
			// Message sheets for the name errors the name window shows.
			PutSheet("day", "user_input_name_error_ngword\tNG word", "user_input_name_error_blank\tblank");
			// Only start_a_v2 has a file served; the first-start test checks that it is fetched.
			m_files.Put("system/update_list_start.bytes", FileList("layout/start_a,-,layout/start_a_v2,2,1"));
			m_files.Put("layout/start_a_v2", new byte[] { 1, 2, 3 });
		}

		/// <summary>
		/// First start: agreeing to the terms makes the account (auth/start1 gives the login id, encrypted with the
		/// device's public key), downloads the minimum files, sends auth/start2 and opens the opening; refusing goes
		/// back to the title without an account.
		/// </summary>
		[Theory]
		[InlineData(true, "auth/getClientData,auth/start1,auth/start2")]
		[InlineData(false, "auth/getClientData")]
		public void FirstStartMakesTheAccountOnceTheTermsAreAgreed(bool agree, string actions)
		{
			// The reply carries the login id already encrypted. The client must decrypt it to
			// "login-123" and send the encrypted form back unchanged in auth/start2.
			string encrypted = GameServer.EncryptLoginId("login-123");
			m_server.On("auth/start1", r => new object[] { encrypted, 77L });
			m_server.On("auth/start2", r => new object[0]);
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Start();

			// The window is used only once its agree callback is set.
			StartTermsWindow terms = WaitWindow<StartTermsWindow>(UIAssetManager.Type.StartTermsWindow, w => w.onClickAgree != null);
			StrtTrmsWndwView view = terms.GetComponent<StrtTrmsWndwView>();
			if (agree)
			{
				view.OnClick_Agree();
				RunUntil(() => TransitionRoot.crnt is Opening, 30f, "the opening");
				Assert.Equal("login-123", UserData.Instance.loginID);
				Assert.Equal(77L, UserData.Instance.customerID);
				Assert.Equal(encrypted, m_server.requests.Find(r => r.action == "auth/start2").parameters[0]);
				Assert.Contains("files/layout/start_a_v2", m_files.requests);
			}
			else
			{
				view.OnClick_NotAgree();
				// Refusing ends the start, and the title is again the current screen with the
				// terms window hidden.
				RunUntil(() => !AppStart.IsExecuting() && TransitionRoot.crnt == title && !terms.IsVisible, 30f, "the title again");
				Assert.False(UserData.Instance.HasLoginID());
			}
			// The exact call list: refusing stops after auth/getClientData.
			Assert.Equal(actions, Actions());
			AssertNoErrors();
		}

		/// <summary>
		/// An account without a nickname: after the login calls the name window opens; a name with an NG word is refused
		/// with a warning, the next one is registered (user/registNickname) and the start completes.
		/// </summary>
		[Fact]
		public void LoginWithoutANicknameRegistersTheEnteredName()
		{
			SaveAccount("login-9", 9);
			ServeAccount("");
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Start();

			EnterName("my badword");
			// The NG-word warning is closed with the right (or single) button before the second
			// name.
			AnswerPopup("NG word", PopupWindow.ButtonIndex.Single_or_Double_Right);
			EnterName("Akari");
			RunUntil(() => !AppStart.IsExecuting(), 30f, "the start to complete");

			// StartsWith because the start goes on with further calls after registNickname.
			Assert.StartsWith("auth/login," + LOGIN_CALLS + ",user/registNickname", Actions());
			Assert.Equal("Akari", m_server.requests.Find(r => r.action == "user/registNickname").parameters[0]);
			Assert.Equal("Akari", UserData.Instance.nickname);
			AssertNoErrors();
		}

		void EnterName(string name)
		{
			StartNameWindow window = WaitWindow<StartNameWindow>(UIAssetManager.Type.StartNameWindow, w => w.onClickOK != null);
			StrtNmWndwView view = window.GetComponent<StrtNmWndwView>();
			// true includes inactive objects, so the field is found even while not active.
			view.GetComponentInChildren<InputField>(true).text = name;
			view.OnClick_OK();
			RunUntil(() => !window.IsVisible, 30f, "the name window to close");
		}

		/// <summary>
		/// Takeover: the code and password go to auth/accountShift; a known code gives the account's login id (kept on the
		/// device) and the login runs, an unknown one (-10102) shows the error and ends the start.
		/// </summary>
		[Theory]
		[InlineData(0, "auth/getClientData,auth/accountShift,auth/login," + LOGIN_CALLS)]
		[InlineData(-10102, "auth/getClientData,auth/accountShift")]
		public void TransferTakesOverTheAccountOfTheCode(int returnCode, string actions)
		{
			PutSheet("common", "label\tcommon");
			// Messages the takeover needs, including the error popup's body and title.
			TestArt.WriteMessageSheet(this, "system", "app_version\t{0}", "non_user_id\t-", "transfer_message_error\tnot found", "transfer_message_error_title\terror");
			string encrypted = GameServer.EncryptLoginId("login-old");
			// Success carries the encrypted login id as the only field; the error reply carries no
			// fields.
			m_server.On("auth/accountShift", r => new GameServer.Reply { returnCode = returnCode, fields = returnCode == 0 ? new object[] { encrypted } : new object[0] });
			ServeAccount("Akari");
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Takeover();

			StartTakeoverWindow window = WaitWindow<StartTakeoverWindow>(UIAssetManager.Type.StartTakeoverWindow, w => w.onClickOK != null);
			StrtTkvrWndwView view = window.GetComponent<StrtTkvrWndwView>();
			view.transform.Find("m_uiCodeInputText").GetComponentInChildren<InputField>(true).text = "CODE-1";
			view.transform.Find("m_uiPasswordInputText").GetComponentInChildren<InputField>(true).text = "secret";
			view.OnClick_OK();
			// Ends on either outcome: the start finishes on success, or the error popup appears on
			// failure.
			RunUntil(() => !AppStart.IsExecuting() || GameManager.Instance.systemPopup.visible, 30f, "the takeover");

			Assert.StartsWith(actions, Actions());
			// The range takes the first two parameters: the code, then the password.
			Assert.Equal(new object[] { "CODE-1", "secret" }, m_server.requests.Find(r => r.action == "auth/accountShift").parameters[0..2]);
			if (returnCode == 0)
			{
				Assert.Equal("login-old", UserData.Instance.loginID);
				// The device keeps the login id and the encrypted id in one string, "login-old - "
				// followed by the encrypted form.
				Assert.StartsWith("login-old - " + encrypted, PlayerPrefs.GetString("UserInfo_Pro"));
			}
			else
			{
				Assert.Equal("not found", GameManager.Instance.systemPopup.bodyText);
				Assert.DoesNotContain("auth/login", Actions());
				Assert.False(UserData.Instance.HasLoginID());
			}
			AssertNoErrors();
		}

		/// <summary>After a failed takeover's popup, the title's buttons take touches again (a second takeover opens its window).</summary>
		[Fact]
		public void AFailedTakeoverLeavesTheTitlesButtonsOn()
		{
			TestArt.WriteMessageSheet(this, "system", "app_version\t{0}", "non_user_id\t-", "transfer_message_error\tnot found", "transfer_message_error_title\terror");
			m_server.On("auth/accountShift", r => new GameServer.Reply { returnCode = -10102, fields = new object[0] });
			Title title = OpenTitle();
			title.GetComponent<TtlView>().OnClick_Takeover();
			StartTakeoverWindow window = WaitWindow<StartTakeoverWindow>(UIAssetManager.Type.StartTakeoverWindow, w => w.onClickOK != null);
			window.GetComponent<StrtTkvrWndwView>().OnClick_OK();
			AnswerPopup("not found", PopupWindow.ButtonIndex.Single_or_Double_Right);
			RunUntil(() => !AppStart.IsExecuting(), 30f, "the takeover to end");

			System.IO.StringWriter output = new System.IO.StringWriter();
			// Presses the title's button by name through the device command, which reports
			// "pressed" only if the press was accepted. Each of its waits ticks the engine once.
			new LandeLor.Start.Device(output, seconds => Engine.Tick()).Command("press OnClick_Takeover");
			Assert.StartsWith("pressed OnClick_Takeover", output.ToString());
			// The reopened window shows that the second takeover went through.
			WaitWindow<StartTakeoverWindow>(UIAssetManager.Type.StartTakeoverWindow, w => w.IsVisible);
			AssertNoErrors();
		}
	}
}
