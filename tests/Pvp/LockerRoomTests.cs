using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Game.Dy.Pvp;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Pvp
{
	/// <summary>
	/// PvP locker room: it loads the event's settings and the PvP talk and shows the player's PvP status; its entry leads
	/// to the PvP member select (the formation screen in PvP mode) while AP lasts, else it offers the AP recovery.
	/// </summary>
	public class LockerRoomTests : PvpTest
	{
		LockerRoomView OpenLockerRoom(int ap)
		{
			// AP is the only part of the ante room these tests vary.
			m_server.On("pvp/pvpAnteRoom", r => AnteRoom(PvpEntryState.None, 0, ap));
			OpenPvp();
			return WaitScreen<LockerRoom>(UIAssetManager.Type.PvpLockerRoom).GetComponent<LockerRoomView>();
		}

		[Fact]
		public void EntryLeadsToThePvpMemberSelect()
		{
			LockerRoomView view = OpenLockerRoom(5);

			view.onClick_Entry();
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.Formation) != null && TransitionManager.Get(UIAssetManager.Type.Formation).GetComponent<MemberSelect>() != null, 60f, "the PvP member select");

			Assert.Contains("pvp/pvpAnteRoom,event/getEvent", Actions());
			// AP still reads 5 after the entry: the client does not spend it here.
			Assert.Equal(5, view.ap);
		}

		[Fact]
		public void EntryWithoutApOffersTheRecoveryAndWarnsOfNoRival()
		{
			// No opponent is left, so the no-rival popup follows the AP shortage.
			m_server.On("pvp/pvpGetOpponentNum", r => new object[] { 0L });
			LockerRoomView view = OpenLockerRoom(0);

			view.onClick_Entry();
			// The right button of the shortage popup leads on to the opponent count request.
			string shortage = Press(1, "the AP shortage").bodyText;
			GameServer.Request opponents = WaitRequest("pvp/pvpGetOpponentNum");
			// Press returns the shared system popup once closed, so the body read below is the
			// last text it showed.
			PopupWindow popup = Press(0, "no rival");

			Assert.Equal("no AP", shortage);
			Assert.Equal(new long[] { EVENT, 0L }, System.Array.ConvertAll(opponents.parameters, System.Convert.ToInt64));
			Assert.Equal("recover?", popup.bodyText);
			// Without AP the member select never opens.
			Assert.Null(TransitionManager.Get(UIAssetManager.Type.Formation));
		}
	}
}
