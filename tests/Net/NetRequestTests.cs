using System.Collections;
using LandeLor.Game.Common;
using LandeLor.Net;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Net
{
	/// <summary>The net request layer: a request class sent through NetController to the server and read back.</summary>
	public class NetRequestTests : GameTest
	{
		readonly GameServer m_server = new GameServer();

		[Fact]
		public void UserStatusFillsTheUserFromTheReply()
		{
			m_server.On("user/status", r => new object[] { 5L, 7L, 0L, 0L, 120L, 0L, 0L, 1L, 0L, 3L, 12L });
			NetController controller = new GameObject("NetController").AddComponent<NetController>();
			NetUserStatus net = new NetUserStatus();
			controller.Request(net);
			RunUntil(() => controller.isCompleted, what: "user/status");

			Assert.Equal(0L, net.returnCode);
			Assert.Equal(5L, Database.Instance.user.payMC);
			Assert.Equal(120L, Database.Instance.user.jewel);
			Assert.Equal(12L, Database.Instance.user.level);
			Assert.Single(m_server.requests);
			Assert.Equal("user/status", m_server.requests[0].action);
		}

		public override void Dispose()
		{
			m_server.Dispose();
			base.Dispose();
		}
	}
}
