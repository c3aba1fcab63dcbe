using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Social
{
	/// <summary>
	/// User profile: editing the comment sends the entered text (user/registComment) and keeps it as the user's comment;
	/// a comment with an NG word is refused with a notice and sends nothing.
	/// </summary>
	public class UserProfileTests : ScreenTest
	{
		public UserProfileTests()
		{
			PutSheet("day", "user_input_name_error_ngword\tNG word");
		}

		[Theory]
		[InlineData("see you at school", true)]
		[InlineData("a badword here", false)]
		public void EditedCommentIsRegisteredUnlessItHasAnNGWord(string comment, bool registered)
		{
			m_server.On("user/registComment", r => new object[0]);
			UserProfile profile = Open<UserProfile>(UIAssetManager.Type.UserProfile);

			profile.OnClick_EditComment();
			PopupWindow popup = GameManager.Instance.systemPopup;
			RunUntil(() => popup.visible, 30f, "the comment input");
			popup.OnCallbackEditedInputText(comment);
			Press(1, "the comment input");
			if (registered)
			{
				Assert.Equal(comment, WaitRequest("user/registComment").parameters[0]);
				RunUntil(() => Database.Instance.user.comment == comment, 30f, "the comment kept");
			}
			else
			{
				RunUntil(() => popup.visible, 30f, "the NG word notice");
				Assert.Equal("NG word", popup.bodyText);
				Assert.DoesNotContain(m_server.requests, r => r.action == "user/registComment");
			}
		}
	}
}
