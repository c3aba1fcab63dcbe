using System;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using Xunit;

namespace LandeLor.Tests.Social
{
	/// <summary>
	/// Friends: the screen opens on the friend list (user/status, friend/getFriendList); removing a friend asks first,
	/// sends friend/cancelFriend with the friend's user id and shows the list again.
	/// </summary>
	public class FriendTests : ScreenTest
	{
		/// <summary>A user of the friend lists (friend/getFriendList element): level 12, a girl of level 5, no equipment.</summary>
		static object[] User(int id, string name)
		{
			// Only the id and name vary; every other field is the same for every user.
			return new object[] { (long)id, name, 1700000000L, "hi", 1L, 5L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, new object[0], 1L, 0L, 12L, 0L, 0L };
		}

		public FriendTests()
		{
			// The friend count is formatted "{0}/{1}". Two friends with the reply's limit of 30
			// show "2/30".
			PutSheet("common", "num_per_num\t{0}/{1}");
		}

		[Fact]
		public void RemovingAFriendSendsItsIdAndShowsTheListAgain()
		{
			object[][] friends = { User(501, "Mio"), User(502, "Rin") };
			m_server.On("friend/getFriendList", r => new object[] { friends, 30L });
			// After the removal the list holds only the second friend. This only matches a removal
			// of 501, the first entry.
			m_server.On("friend/cancelFriend", r => { friends = new[] { friends[1] }; return new object[0]; });
			Friend friend = Open<Friend>(UIAssetManager.Type.Friend);
			FrndView view = friend.GetComponent<FrndView>();
			Assert.Equal(FrndView.Mode.FriendList, view.mode);
			Assert.StartsWith("2/", Value<UnityEngine.UI.Text>(view, "m_uiFriendCountMessage").text);
			// The request count before the removal, so ActionsSince sees only the calls the
			// removal causes.
			int sent = m_server.requests.Count;

			view.OnClick_Delete(501, "Mio");
			// Button 1 confirms the removal; button 0 closes the notice that follows.
			Press(1, "the confirmation");
			Press(0, "the removal notice");
			// The second friend list request is the reload after the removal.
			WaitRequest("friend/getFriendList", 2);

			Assert.Equal("friend/cancelFriend,friend/getFriendList", ActionsSince(sent));
			Assert.Equal(501L, Convert.ToInt64(m_server.requests[sent].parameters[0]));
		}

		/// <summary>A friend's team (formation/getFriendTeam) shows her girls 1 and 2 at their places.</summary>
		[Fact]
		public void AFriendsTeamShowsHerGirls()
		{
			m_server.On("friend/getFriendList", r => new object[] { new object[] { User(501, "Mio") }, 30L });
			m_server.On("formation/getFriendTeam", r => new object[] { "Mio's team", 0L, new object[]
			{
				new object[] { 1L, 5L, 2L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, -1L },
				new object[] { 2L, 5L, 3L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, -1L },
			} });
			Friend friend = Open<Friend>(UIAssetManager.Type.Friend);

			friend.OnClick_Team(501, "Mio");
			WaitWindow<TeamShowWindow>(UIAssetManager.Type.FormationEditTeamShow, w => true);
			DyPlayerManager players = DyScene.Instance.PlayerManager;
			// Both girls must have a player object that is active before the team counts as shown.
			RunUntil(() => players.GetPlayerScript(1) != null && players.GetPlayerScript(1).gameObject.activeSelf
				&& players.GetPlayerScript(2) != null && players.GetPlayerScript(2).gameObject.activeSelf, 30f, "the friend's girls");

			Assert.Equal(501L, Convert.ToInt64(WaitRequest("formation/getFriendTeam").parameters[0]));
			AssertNoErrors();
		}
	}
}
