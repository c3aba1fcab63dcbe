using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Menus
{
	/// <summary>The member list (Home's LIST): the girls' conditions, and a girl's history, the comment window beside the list.</summary>
	public class MemberListTests : MenuTest
	{
		public MemberListTests()
		{
			ServeCharacters(1, 2);
		}

		[Fact]
		public void AGirlsHistoryOpensHerComment()
		{
			Login();
			// The footer's LIST.
			DyScene.Instance.CommonMenu.OnClick_HomeOnlyButton(1);
			MemberConfirm list = WaitScreen<MemberConfirm>(UIAssetManager.Type.MemberConfirm);

			// (A girl's row calls the list view's handler with her id.)
			list.GetComponent<MmbrCnfrmView>().OnClick_History(2);
			MmbrCmmntView comment = TransitionManager.Get(UIAssetManager.Type.MemberComment).GetComponentInChildren<MmbrCmmntView>(true);
			// Waits for the girl's data and for the refresh to end; until both hold, the window is
			// not yet showing her.
			RunUntil(() => Value<CharacterData>(comment, "m_charaData") != null && !comment.isRefreshing, 30f, "the comment");

			Assert.Equal(2, Value<CharacterData>(comment, "m_charaData").id);
			AssertNoErrors();
		}
	}
}
