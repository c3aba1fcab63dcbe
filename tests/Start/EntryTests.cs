using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>
	/// Account registration (Entry): the takeover password is issued by auth/setAccountShiftPass, the mail address
	/// typed in the popup is registered by user/registMail (an address the server refuses shows the error).
	/// </summary>
	public class EntryTests : HomeTest
	{
		public EntryTests()
		{
			// Titles and bodies for the refusal popup, and the texts shown while no address or
			// password is set.
			PutSheet("common", "net_error_title\terror", "net_error_mail_no_good\tbad address");
			PutSheet("day", "ENTRY_NON_MAIL_ADDRESS\t(none)", "ENTRY_NON_PASSWORD\t(none)");
		}

		[Fact]
		public void IssuingThePasswordShowsItWithTheCode()
		{
			m_server.On("auth/setAccountShiftPass", r => new object[] { "pass-42" });
			OpenHome();
			EntryView view = OpenFromHome<Entry>(UIAssetManager.Type.Entry).GetComponent<EntryView>();
			// No password exists before it is issued.
			Assert.Equal("", view.password);

			view.OnClick_IssuePassword();
			RunUntil(() => view.password == "pass-42" && !view.isRefreshing, 30f, "the password");

			// The code comes with the account, not from this call.
			Assert.Equal("SHIFT-1", view.code);
			Assert.Equal("pass-42", Database.Instance.user.shiftPassword);
			Assert.EndsWith(",auth/setAccountShiftPass", Actions());
			AssertNoErrors();
		}

		/// <summary>The address typed in the popup goes to user/registMail; the page shows it, or the refusal's error.</summary>
		[Theory]
		[InlineData(false, "me@example.test")]
		[InlineData(true, "")]
		public void TheTypedMailAddressIsRegistered(bool refused, string registered)
		{
			// The refusal is only a return code; neither reply carries fields.
			m_server.On("user/registMail", r => new GameServer.Reply { returnCode = refused ? (long)NetConst.ReturnCode.MAIL_NO_GOOD : 0L });
			OpenHome();
			EntryView view = OpenFromHome<Entry>(UIAssetManager.Type.Entry).GetComponent<EntryView>();

			view.OnClick_EntryMailAddress();
			PopupWindow popup = GameManager.Instance.systemPopup;
			RunUntil(() => popup.visible && popup.windowType == PopupWindow.WindowType.Input, 30f, "the mail address popup");
			popup.OnCallbackEditedInputText("me@example.test");
			// Confirms the input popup whatever its body text is.
			AnswerPopup(popup.bodyText, PopupWindow.ButtonIndex.Single_or_Double_Right);
			if (refused)
			{
				// On refusal a second popup shows the error and must be closed.
				AnswerPopup("bad address", PopupWindow.ButtonIndex.Single_or_Double_Right);
			}
			// After a refusal the page and the user data keep no address, hence the expected "".
			RunUntil(() => view.mailAddress == registered && !view.isRefreshing && NetController.Instance.isCompleted, 30f, "the registration");

			// The typed address is sent in both cases.
			Assert.Equal("me@example.test", m_server.requests.Find(r => r.action == "user/registMail").parameters[0]);
			Assert.Equal(registered, Database.Instance.user.mailAddress);
			AssertNoErrors();
		}
	}
}
