using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LandeLor.Servers;
using Xunit;

namespace LandeLor.Tests.Pvp
{
	/// <summary>
	/// PvP lobby: the root menu asks for the player's room (pvp/pvpAnteRoom) and leads to the locker room, the event to
	/// play first, the matching under way or the battle under way.
	/// </summary>
	public class LobbyTests : PvpTest
	{
		/// <summary>
		/// Each row gives the entry state, the event to play first and the screen the lobby must
		/// reach; a non-zero play event wins over state None.
		/// </summary>
		[Theory]
		[InlineData(PvpEntryState.None, 0, UIAssetManager.Type.PvpLockerRoom)]
		[InlineData(PvpEntryState.None, 7001, UIAssetManager.Type.PvpPlayEvent)]
		[InlineData(PvpEntryState.AlreadyEntry, 0, UIAssetManager.Type.PvpMatching)]
		[InlineData(PvpEntryState.PlayBattle, 0, UIAssetManager.Type.PvpBattle)]
		public void RootMenuLeadsByTheEntryState(PvpEntryState state, int playEventID, UIAssetManager.Type screen)
		{
			m_server.On("pvp/pvpAnteRoom", r => AnteRoom(state, playEventID));
			OpenPvp();
			RunUntil(() => TransitionManager.Get(screen) != null, 60f, screen.ToString());

			GameServer.Request anteRoom = m_server.requests.Find(r => r.action == "pvp/pvpAnteRoom");
			Assert.Equal(EVENT, System.Convert.ToInt32(anteRoom.parameters[0]));
			PvpDatabase pdb = Database.Instance.pvp;
			// Whatever screen follows, the ante room's reply is stored: the event, the locker
			// room's leader and the rate 1500 from AnteRoom.
			Assert.Equal(EVENT, pdb.joinedEventID);
			Assert.Equal(LEADER, pdb.lockerRoomStatus.leaderCharaID);
			Assert.Equal(1500, pdb.userStatus.rate);
		}
	}
}
