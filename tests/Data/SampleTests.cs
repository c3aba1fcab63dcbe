/*
 * Drives the framework samples, the Debug and weapon viewer scenes, and the cheat and echo
 * commands frame by frame. Each test queues GUI input or calls a handler, then waits with
 * RunUntil. It then checks what the GameServer or FileServer recorded, what the GUI showed, or
 * private fields read with Value.
 */
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Net;
using LandeLor.Sample;
using LandeLor.Servers;
using LandeLor.Start;
using LandeLor.Test;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>The framework samples (URL request, message bank, purchase) and the in-game cheat commands.</summary>
	public class SampleTests : GameTest
	{
		/// <summary>
		/// Ticks the engine once per frame; a count of zero or less ticks nothing.
		/// </summary>
		void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Engine.Tick();
			}
		}

		/// <summary>
		/// Each case pairs the server's reply with the expected number of posts: a readable JSON
		/// reply is posted once, an unreadable one four times in all.
		/// </summary>
		[Theory]
		[InlineData("{\"id\":7,\"name\":\"Akari\",\"age\":16,\"method\":\"POST\"}", 1)]
		[InlineData("not json", 4)]
		public void UrlRequestSamplePostsJsonTestAndRetriesAnUnreadableReply(string reply, int posts)
		{
			using (GameServer server = new GameServer())
			{
				server.OnPage("json_test.php", body => reply);
				new GameObject("SampleUrlReqeust").AddComponent<SampleUrlReqeust>();
				Frames(1);
				// Fills the sample's text field with the server's root before the start button is
				// clicked.
				GUI.QueueText(null, server.root);
				Frames(1);
				GUI.QueueClick("通信開始");
				Frames(1);
				// Waits up to 30 seconds for the sample to show "Request : 0".
				RunUntil(() => GUI.shownTexts.Contains("Request : 0"), 30f, "the request");

				Assert.Equal(posts, server.requests.FindAll(p => p.action == "json_test.php").Count);
			}
		}

		/// <summary>The device's typing reaches an OnGUI scene's second text field by its number (the push sample's URL).</summary>
		[Fact]
		public void TheDeviceTypesIntoTheSecondGuiField()
		{
			SamplePushNotification sample = new GameObject("SamplePushNotification").AddComponent<SamplePushNotification>();
			Frames(2);
			// The device writes to a throwaway StringWriter, and each of its waits runs one frame;
			// "#2" picks the second text field.
			new Device(new System.IO.StringWriter(), seconds => Frames(1)).Command("type #2 http://127.0.0.1:1/db");
			Frames(1);

			Assert.Equal("http://127.0.0.1:1/db", Value<string>(sample, "mURL"));
			// The sender id keeps its default, so only the second field was typed into.
			Assert.Equal("YOUR_SENDER_ID", Value<string>(sample, "mSenderId"));
		}

		[Fact]
		public void MessageSampleShowsTheSheetLoadedFromAFile()
		{
			// Two tab-separated rows of three cells each, so the load should report "Count : 2".
			System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "sheet.txt"), "first\tone\tuno\nsecond\ttwo\tdos\n");
			new GameObject("SampleMessage").AddComponent<SampleMessage>();
			Frames(1);
			// The two queued texts go to the sample's fields in turn; "sheet.txt" is the name the
			// load reads.
			GUI.QueueText(null, "x");
			GUI.QueueText(null, "sheet.txt");
			Frames(1);
			GUI.QueueClick("Load From File");
			RunUntil(() => GUI.shownTexts.Contains("Count : 2"), 30f, "the sheet");
			// After ">", the second row's cells ("second", "two") are expected on screen.
			GUI.QueueClick(">");
			Frames(2);

			Assert.Contains("Column : 2", GUI.shownTexts);
			Assert.Contains("second", GUI.shownTexts);
			Assert.Contains("two", GUI.shownTexts);
		}

		[Theory]
		[InlineData(false, false)]
		[InlineData(true, true)]
		public void PurchaseSampleGetsAReceiptOnlyWhenPaid(bool paid, bool receipt)
		{
			// The store is reset before and after the test, so its product and paid flag do not
			// carry into other tests.
			Purchase.Store.Reset();
			Purchase.Store.SetProduct(new PurchaseProductInfo("jewel_100", "100 jewels", "jewels", "120", 120000000, "JPY"));
			Purchase.Store.SetPaid(paid);
			PlayerPrefs.SetString("SamplePurchase-Product0", "jewel_100");
			Prefab.Create<SamplePurchase>();
			Frames(1);
			GUI.QueueClick("初期化");
			RunUntil(() => GUI.shownTexts.Contains("商品情報要求"), 30f, "the store start");
			GUI.QueueClick("商品情報要求");
			RunUntil(() => GUI.shownTexts.Contains("購入"), 30f, "the product list");
			GUI.QueueClick("購入");
			// Waits until the purchase has left Purchasing and its state line is shown, then gives
			// two more frames for a receipt line.
			RunUntil(() => Purchase.state != PurchaseState.Purchasing && System.Linq.Enumerable.Any(GUI.shownTexts, t => t.StartsWith("Purchase.state = ")), 30f, "the payment");
			Frames(2);

			Assert.Equal(receipt, System.Linq.Enumerable.Any(GUI.shownTexts, t => t.StartsWith("レシート：")));
			Purchase.Store.Reset();
		}

		/// <summary>The Debug scene's Exit ends the application.</summary>
		[Fact]
		public void DebugScenesExitQuits()
		{
			bool quit = false;
			System.Action onQuit = () => quit = true;
			// The handler is removed after the click so it does not outlive this test.
			Application.quitting += onQuit;
			Scenes.Register();
			Engine.LoadScene("Debug");
			Frames(2);
			GUI.QueueClick("Exit");
			Frames(1);
			Application.quitting -= onQuit;

			Assert.True(quit);
		}

		/// <summary>The weapon viewer's load fetches the weapon of the type and id typed in its fields, the asset it names.</summary>
		[Fact]
		public void WeaponViewerLoadsTheTypedWeapon()
		{
			using (FileServer files = new FileServer())
			{
				Scenes.Register();
				Engine.LoadScene("TestWeaponViewer");
				Frames(2);
				TestWeaponViewer viewer = Object.FindObjectOfType<TestWeaponViewer>();
				// Type 1 and id 5 give the asset name we0001_0005: each number is padded to four
				// digits.
				Value<TestUGUIInputItem>(viewer, "m_weaponType").OnEndEdit("1");
				Value<TestUGUIInputItem>(viewer, "m_weaponID").OnEndEdit("5");
				viewer.OnClickLoad();
				RunUntil(() => Value<GameObject>(viewer, "mCurrentObject") != null, 30f, "the weapon");

				Assert.Equal("we0001_0005", Value<UnityEngine.UI.Text>(viewer, "m_assetname").text);
				// The file server recorded the fetch of that asset's path.
				Assert.Contains("files/weapon/we0001_0005", files.requests);
			}
		}

		[Fact]
		public void CheatAndEchoSendTheirCommands()
		{
			using (GameServer server = new GameServer())
			{
				server.On("admincmd/cheat", r => new object[0]);
				server.On("admincmd/echo", r => new object[] { 1L, new object[0], new object[0] });
				GameWorld.Start();
				// The login id is the first word of the cheat's argument string, "login-1 300001
				// 5".
				UserData.Instance.loginID = "login-1";
				NetController controller = NetController.Instance;
				controller.Request(new NetAdmincmdCheatAddItem(300001, 5));
				controller.Request(new NetAdmincmdEcho());
				RunUntil(() => controller.isCompleted, 30f, "the cheat");

				List<GameServer.Request> requests = server.requests;
				// The requests are checked in the order they were issued: the cheat first, then
				// the echo.
				Assert.Equal(new object[] { "add-item", "login-1 300001 5" }, requests[0].parameters);
				object[] echo = requests[1].parameters;
				Assert.Equal(1234, System.Convert.ToInt32(echo[0]));
				// The echo's second value is a nested array; its third element holds the list
				// whose third entry is checked.
				object[] second = (object[])((object[])echo[1])[2];
				Assert.Equal("param4-2", second[2]);
			}
		}
	}
}
