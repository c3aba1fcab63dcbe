using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Social
{
	/// <summary>
	/// User profile: editing the comment sends the entered text (user/registComment) and keeps it as the user's comment;
	/// a comment with an NG word is refused with a notice and sends nothing. The record (event/getEventRecord) shows a row for
	/// each past event with its high score, points and rank.
	/// </summary>
	public class UserProfileTests : ScreenTest
	{
		public UserProfileTests()
		{
			// The notice text the NG-word test compares against.
			PutSheet("day", "user_input_name_error_ngword\tNG word");
		}

		[Fact]
		public void TheRecordShowsARowForEachPastEvent()
		{
			// Event 1021 (high score 1200, 500 points, rank 3) and 1001 (300 points, no rank): page 1 of one.
			m_server.On("event/getEventRecord", r => new object[] { new object[] { new object[] { 1021L, 500L, 3L, 1200L },
				new object[] { 1001L, 300L, 0L, -1L } }, 1L, 10L, 2L });
			UserProfile profile = Open<UserProfile>(UIAssetManager.Type.UserProfile);

			profile.OnClick_Record();
			RecordListItem[] rows = null;
			// Waits for exactly two rows that each have their history data set, so the texts are
			// filled in.
			RunUntil(() => (rows = UnityEngine.Object.FindObjectsOfType<RecordListItem>()).Length == 2 && Array.TrueForAll(rows, row => row.historyData != null), 30f, "the record's rows");

			RecordListItem first = Array.Find(rows, row => row.eventID == 1021);
			// The child texts, in order, are the high score, the points and the rank.
			Assert.Equal(new[] { "1200", "500", "3" }, Array.ConvertAll(first.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text));
			AssertNoErrors();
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
			// Sets the input text as the popup's edit callback does when the user types.
			popup.OnCallbackEditedInputText(comment);
			// The right button submits the input.
			Press(1, "the comment input");
			if (registered)
			{
				Assert.Equal(comment, WaitRequest("user/registComment").parameters[0]);
				RunUntil(() => Database.Instance.user.comment == comment, 30f, "the comment kept");
			}
			else
			{
				// On refusal the same popup opens again, now with the notice.
				RunUntil(() => popup.visible, 30f, "the NG word notice");
				Assert.Equal("NG word", popup.bodyText);
				// No comment request is sent at all.
				Assert.DoesNotContain(m_server.requests, r => r.action == "user/registComment");
			}
		}
	}
}
