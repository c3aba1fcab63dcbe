/*
 * One row of the comment list. It holds one comment record and writes a date and a message into
 * its Text fields. The message comes from the "day" bank under a six-digit key; for example,
 * commentID 42 becomes attendance_reason_000042.
 */
namespace LandeLor.Game.Dy
{
  using UnityEngine;
  using UnityEngine.UI;
  using LanbeTix;
  using LandeLor.Game.Common;
  using LandeLor.Net;
  using LanbeTix.Gfx;

  public class MmbrCmmntCommentItem : UIObject
  {
    [SerializeField]
    private Text m_uiDate;
    [SerializeField]
    private Text m_uiComment;

    public MmbrCmmntCommentItem()
    {
    }

    public NetAttendanceCommentData commentData { get; set; }

    public string dateText
    {
      get { return (string.Empty); }
    }

    public string comment
    {
      get
      {
        // An empty string is returned if the bank is missing or no comment data has been assigned.
        if (Singleton<MessageManager>.Instance.IsExistBank("day") == true
          && commentData != null)
        {
          int commentId = commentData.commentID;
          return (Singleton<MessageManager>.Instance.GetMessage("day", string.Format("attendance_reason_{0:D6}", commentId)));
        }
        return (string.Empty);
      }
    }

    /// <summary>
    /// A Text field that is not assigned is skipped.
    /// </summary>
    public void UpdateDisp()
    {
      if (m_uiDate != null)
      {
        m_uiDate.text = dateText;
      }

      if (m_uiComment != null)
      {
        m_uiComment.text = comment;
      }
    }
  }
}
