using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Social
{
	/// <summary>
	/// Web pages: the notice (DyUtility.ExecuteWebView → GameManager.OpenWebView) opens the in-app web view on the notice
	/// page of the master DB, under the game server's domain with the app version before the query; a "browser_…"
	/// message from the page closes the view and opens that address in the browser, "close" just closes it.
	/// </summary>
	public class WebViewTests : ScreenTest
	{
		public WebViewTests()
		{
			// The master DB's system record: 22 addresses, the 5th the notice page.
			m_db.Pack(0);
			for (int i = 0; i < 22; i++)
			{
				// The query stays in the stored address; the URL check below shows where the
				// version goes.
				m_db.String(i == 4 ? "info/top?lang=ja" : "");
			}
		}

		[Theory]
		[InlineData("browser_https://example.com/Help", "https://example.com/Help")]
		[InlineData("close", null)]
		public void NoticePageOpensAndClosesOnThePagesMessage(string message, string browser)
		{
			OpenHome();
			WebViewObject page = GameManager.Instance.GetComponentInChildren<WebViewObject>();
			// Collects each callback argument: true when the view opens, false when it closes.
			List<bool> called = new List<bool>();

			DyUtility.ExecuteWebView(DyUtility.GetInfomationURL(), called.Add);

			// "info/top?lang=ja" becomes the root without "mc/", then "info/top", then the app
			// version, then "/?lang=ja".
			Assert.Equal(m_server.rootUrl.Replace("mc/", "") + "info/top" + LanbeTix.Platform.GetApplicationVersion() + "/?lang=ja", page.url);
			Assert.True(page.GetVisibility());
			// Kept so the "close" case can show that no new address was opened.
			string opened = Application.lastOpenedURL;
			page.CallFromJS(message);
			Assert.False(page.GetVisibility());
			Assert.Equal(new[] { true, false }, called);
			Assert.Equal(browser ?? opened, Application.lastOpenedURL);
		}

		/// <summary>The footer's CHAT opens the official community page in the browser, as on a device without its app.</summary>
		[Fact]
		public void ChatOpensTheCommunityPage()
		{
			OpenHome();
			RunUntil(() => DyScene.Instance.CommonMenu != null && TransitionRoot.IsFinishChangeTransition(), 30f, "the footer");

			// The community page is opened in the browser, so Application.lastOpenedURL records
			// it.
			DyScene.Instance.CommonMenu.OnClick_NoticeButton((int)CommonMenu.eNoticeButton.CHAT);

			Assert.Equal("https://web.lobi.co/special/community-lp/majigirl?backScheme=belletra.majigirl://jp.co.belletra.majigirl:", Application.lastOpenedURL);
			AssertNoErrors();
		}
	}
}
