using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.Pvp;
using LandeLor.Net;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Pvp
{
	/// <summary>
	/// The locker room's active talk with its fallen girl (DyActivePvp, as the talk opens it with her id): her script, which
	/// the file server ships, stands her where the group stands; two taps on her head fill the gauge and win the talk
	/// (pvp/activeEventResult with the event), and the result popup's OK returns to the locker room.
	/// </summary>
	public class ActiveTalkTests : PvpTest
	{
		[Fact]
		public void TwoTapsOnHerHeadWinTheActiveTalk()
		{
			m_server.On("pvp/pvpAnteRoom", r => AnteRoom(PvpEntryState.None, 0));
			m_server.On("pvp/activeEventResult", r => new object[] { new object[0] });
			OpenPvp();
			WaitScreen<LockerRoom>(UIAssetManager.Type.PvpLockerRoom);
			DyScene.Instance.MenuTransition(UIAssetManager.Type.ActivePvp, true, new object[] { LEADER });
			CommuSingleScene scene = null;
			// The taps below need the talk scene standing and done with its entry transition, not
			// only created.
			RunUntil(() => (scene = TransitionManager.Get(UIAssetManager.Type.CommuSingle) as CommuSingleScene) != null && !scene.IsExecTransition, 60f, "the active talk");
			// The device's wait runs whole engine frames and never fewer than one; at a 0.02 s
			// frame time, "wait 1" runs 50 frames.
			LandeLor.Start.Device device = new LandeLor.Start.Device(new System.IO.StringWriter(), seconds => Engine.Run(Mathf.Max(1, (int)(seconds / Engine.frameTime))));
			DyPlayer girl = DyScene.Instance.PlayerManager.GetPlayerScript(LEADER);
			GameObject head = girl.PlayerHit.ObjList.Find(o => o.name == "hit_head");
			// The tap goes where the centre of her head's collider lands on screen, cut to whole
			// pixels in the touch commands.
			Vector3 p = Camera.main.WorldToScreenPoint(head.GetComponent<Collider>().bounds.center);

			device.Command("wait 1");
			device.Command("touch " + (int)p.x + " " + (int)p.y);
			device.Command("wait 1");
			// Per the class summary, this second tap fills the gauge, and the win sends the
			// pvp/activeEventResult awaited below.
			device.Command("touch " + (int)p.x + " " + (int)p.y);

			// The event sent with the result is the one the ante room opened.
			Assert.Equal(EVENT, Convert.ToInt32(WaitRequest("pvp/activeEventResult").parameters[0]));
			Press(1, "the result popup");
			WaitScreen<LockerRoom>(UIAssetManager.Type.PvpLockerRoom);
			AssertNoErrors();
		}
	}
}
