using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>Title &amp; login: START on the title screen logs in (or finds no account) and loads the game data.</summary>
	public class TitleTests : StartTest
	{
		/// <summary>
		/// Without an account on the device, or with one the server no longer knows (auth/login -10101), START loads the
		/// client data (file list, master DB, messages, NG words, the Day scene's data) and begins the first start.
		/// </summary>
		[Theory]
		[InlineData(false, "auth/getClientData")]
		[InlineData(true, "auth/login,auth/getClientData")]
		public void StartWithoutAnAccountLoadsTheDataAndBeginsTheFirstStart(bool savedAccount, string actions)
		{
			if (savedAccount)
			{
				SaveAccount("gone-1", 5);
			}
			// With no saved account auth/login is never sent (only auth/getClientData), so this
			// reply only matters in the second case.
			m_server.On("auth/login", r => new GameServer.Reply { returnCode = -10101 });
			Title title = OpenTitle();

			title.GetComponent<TtlView>().OnClick_Start();
			WaitWindow<StartTermsWindow>(UIAssetManager.Type.StartTermsWindow, w => w.onClickAgree != null);

			Assert.Equal(actions, Actions());
			Assert.Equal(AppStart.Phase.ConfirmTerms, AppStart.GetCurrentPhase());
			Assert.True(Singleton<DbLoader>.Instance.IsValid);
			Assert.True(Singleton<MessageManager>.Instance.IsExistBank("common"));
			// "day" comes from the one line that StartTest serves for every sheet.
			Assert.Equal("day", Singleton<MessageManager>.Instance.GetMessage("day", "label"));
			Assert.True(Singleton<NGWordManager>.Instance.Check("a badword here"));
			// The base file list of client data version 1 is requested by its eight-digit name.
			Assert.Contains("files/system/update_list_base_00000001.bytes", m_files.requests);
			AssertNoErrors();
		}
	}
}
