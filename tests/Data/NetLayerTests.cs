/*
 * Tests the request layer. Net objects go through NetController to a local GameServer, and the
 * replies are parsed into the objects' fields, shared state and callbacks. The constructor resets
 * NetState and the static session and sequence values and starts the game world, since static
 * values would otherwise carry from one test to the next. Each test registers reply handlers by
 * action name, sends the request, then checks the Net object and the server's recorded requests.
 */
using System;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Net;
using LandeLor.Servers;
using LandeLor.Start;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>The net request layer: Net classes through NetController to the game server and back.</summary>
	public class NetLayerTests : GameTest
	{
		readonly GameServer m_server = new GameServer();
		readonly NetController m_controller;

		public NetLayerTests()
		{
			NetState.Reset();
			UrlRequestRaw.sessionID = string.Empty;
			UrlRequestRaw.sequenceID = 0;
			GameWorld.Start();
			m_controller = NetController.Instance;
		}

		void Send(NetBase net)
		{
			m_controller.Request(net);
			// Send waits for isCompleted. The popup test calls Request directly because
			// isCompleted stays false there.
			RunUntil(() => m_controller.isCompleted, 30f, net.actionName);
		}

		[Fact]
		public void LoginSessionCarriesIntoTheNextRequest()
		{
			m_server.serverTime = 1700001234;
			// Reply fields map to the session ID, the nickname, sequence start 41 and max level
			// 99.
			m_server.On("auth/login", r => new object[] { "session-7", "Akari", 41L, 99L, 80L });
			// A first value of 1 is read as retIsExist true. The nested arrays give one login
			// bonus whose first base bonus has item 300001.
			m_server.On("bonus/loginBonusExist", r => new object[]
			{
				1L, 2L, 0L, 5L,
				new object[] { new object[] { 5L, new object[] { new object[] { 300001L, 10L, 1L } } } },
				new object[0],
			});
			NetAuthLogin login = new NetAuthLogin();
			Send(login);
			NetLoginBonusExist bonus = new NetLoginBonusExist();
			Send(bonus);

			Assert.Equal("Akari", login.nickname);
			Assert.Equal(99, Database.Instance.user.maxLevel);
			Assert.Equal(1700001234L, TimeUtility.Instance.latestServerTime);
			Assert.True(bonus.retIsExist);
			Assert.Equal(300001, bonus.retLoginBonusList[0].baseBonusList[0].itemID);
			List<GameServer.Request> requests = m_server.requests;
			// The login carries no sequence ID. The next request carries the session and the 41
			// from the login reply, and the counter then stands at 42.
			Assert.Null(requests[0].sequenceID);
			Assert.Equal("session-7", requests[1].sessionID);
			Assert.Equal(41L, Convert.ToInt64(requests[1].sequenceID));
			Assert.Equal(42L, UrlRequestRaw.sequenceID);
		}

		/// <summary>
		/// Each row sets returnCode, serviceMode and clientDataVersion and names the one callback
		/// expected. Code 0 with serviceMode 1 or 2 gives maintenance or serviceEnd. Code 0 with
		/// version 5, above the client's 3, gives clientData. Each negative code maps to its own
		/// callback; -10201 reaches exceptionFailCallback and -10401 reaches failedCallback.
		/// </summary>
		[Theory]
		[InlineData(0L, 1L, -1L, "maintenance")]
		[InlineData(0L, 2L, -1L, "serviceEnd")]
		[InlineData(0L, 0L, 5L, "clientData")]
		[InlineData(-10001L, 0L, -1L, "appUpdate")]
		[InlineData(-10003L, 0L, -1L, "sessionExpired")]
		[InlineData(-10004L, 0L, -1L, "unavailable")]
		[InlineData(-10005L, 0L, -1L, "doubleLogin")]
		[InlineData(-10006L, 0L, -1L, "reset")]
		[InlineData(-10009L, 0L, -1L, "abnormal")]
		[InlineData(-10201L, 0L, -1L, "exception")]
		[InlineData(-10401L, 0L, -1L, "failed")]
		public void ReplyCodesGoToTheirCallbacks(long code, long serviceMode, long clientDataVersion, string expected)
		{
			NetState.clientDataVersion = 3;
			// The flag is cleared only for this theory and set back to true in finally, so other
			// tests keep it set.
			NetState.stopUpdateClientData = false;
			m_server.On("bonus/loginBonusExist", r => new GameServer.Reply { returnCode = code, serviceMode = serviceMode, clientDataVersion = clientDataVersion });
			List<string> called = new List<string>();
			NetLoginBonusExist net = new NetLoginBonusExist();
			net.failedCallback = r => called.Add("failed");
			net.timeOutCallback = r => called.Add("timeOut");
			net.exceptionFailCallback = r => called.Add("exception");
			net.maintenanceCallback = () => called.Add("maintenance");
			net.serviceEndCallback = () => called.Add("serviceEnd");
			net.appUpdateCallback = () => called.Add("appUpdate");
			net.qaVersionCallback = () => called.Add("qaVersion");
			net.unavailableCallback = () => called.Add("unavailable");
			net.sessionExpiredCallback = () => called.Add("sessionExpired");
			net.doubleLoginCallback = () => called.Add("doubleLogin");
			net.clientDataVersionCallback = () => called.Add("clientData");
			net.resetRequestCallback = () => called.Add("reset");
			net.abnormalCodeCallback = () => called.Add("abnormal");
			try
			{
				Send(net);
			}
			finally
			{
				NetState.stopUpdateClientData = true;
			}

			Assert.Equal(new[] { expected }, called);
			// The reply's code is kept on the Net object, whichever callback ran.
			Assert.Equal(code, net.returnCode);
		}

		[Fact]
		public void TimedOutRequestCallsItsTimeOut()
		{
			System.Threading.ManualResetEventSlim answered = new System.Threading.ManualResetEventSlim();
			m_server.On("bonus/loginBonusExist", r =>
			{
				// The handler answers after 1.5 s while the client timeout is 0.5 s, so the client
				// gives up first.
				System.Threading.Thread.Sleep(1500);
				answered.Set();
				return new object[0];
			});
			UrlRequestManager.Instance.timeOut = 0.5f;
			List<string> called = new List<string>();
			NetLoginBonusExist net = new NetLoginBonusExist();
			net.failedCallback = r => called.Add("failed");
			net.timeOutCallback = r => called.Add("timeOut");
			try
			{
				Send(net);
			}
			finally
			{
				// The default 30 s timeout is restored even if Send throws.
				UrlRequestManager.Instance.timeOut = 30f;
			}

			// Only timeOut fires, not failed, and the request is still marked failed.
			Assert.Equal(new[] { "timeOut" }, called);
			Assert.True(net.isFailed);
			// let the late reply go out before the server closes
			answered.Wait(5000);
			System.Threading.Thread.Sleep(300);
		}

		[Fact]
		public void FailedRequestHoldsOnTheRetryPopup()
		{
			// The system bank must hold system_net_failed before the failure, because the popup
			// body is built from it with the code filled into {0}.
			Singleton<MessageManager>.Instance.RegisterBank("system", System.Text.Encoding.UTF8.GetBytes("system_net_failed\t通信に失敗しました ({0})\\n{1}\n"));
			// The cast picks the handler overload that returns object[]. The throw makes the
			// server fail the request, which the client reports as -99999.
			m_server.On("bonus/loginBonusExist", (Func<GameServer.Request, object[]>)(r => { throw new InvalidOperationException("server down"); }));
			NetLoginBonusExist net = new NetLoginBonusExist();
			m_controller.Request(net);
			PopupWindow popup = GameManager.Instance.systemPopup;
			RunUntil(() => popup.visible, 30f, "the failure popup");
			// Ten more ticks show the popup stays up without a retry: the request is not
			// completed, and the server saw it only once.
			for (int i = 0; i < 10; i++)
			{
				Engine.Tick();
			}

			Assert.Equal("通信に失敗しました (-99999)", popup.bodyText);
			Assert.Equal(PopupWindow.ButtonType.Double, popup.buttonType);
			Assert.False(m_controller.isCompleted);
			Assert.Single(m_server.requests);
		}

		public override void Dispose()
		{
			m_server.Dispose();
			base.Dispose();
		}
	}
}
