/*
 * Shows an event's period as two dates formatted by DyUtility and joined by " - ", and loads the
 * event's title image by its ID.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
	/// <summary>
	/// イベント開催のお知らせの表示: イベントのタイトル画像と開催期間.
	/// </summary>
	public class EvCmnOpenAlertRootView : UIObject
	{
		[SerializeField]
		private Text m_uiPeriod = null;

		[SerializeField]
		private LoadImageIcon m_uiImage = null;

		/// <summary>
		/// イベントの表示.
		/// </summary>
		public void SetEvent(int _eventID, long _beginDate, long _endDate)
		{
			m_uiPeriod.text = DyUtility.GetDateFormatText_mmdd_hhMM(_beginDate) + " - " + DyUtility.GetDateFormatText_mmdd_hhMM(_endDate);
			m_uiImage.SetEventDetailImage(TextureLoader.TextureType.EventDetailTitle, DyConst.QuestType.BigEvent, _eventID);
		}

		public override IEnumerator Co_Clear()
		{
			// The image is released between the refresh count calls, and clearing finishes in the
			// same frame.
			AddRefreshCount();
			m_uiImage.RemoveImage();
			SubRefreshCount();
			yield break;
		}
	}
}
