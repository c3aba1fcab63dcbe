/*
 * Screen announcing a newly opened event. It reads the event ID and the start and end times from
 * its transition arguments and hands them to its view. Detail forwards the same three values to a
 * detail screen.
 */
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
	/// <summary>
	/// イベント開催のお知らせ(EvCmnOpenAlertRoot、対戦イベントは EvBig1051AlertRoot のプレハブ).
	/// 開催されたばかりのイベントがあると、ホームに入る前にホームの門(DyScene)がこの画面に来る(ホームは履歴に積まれている).
	/// 引数はイベントID、開始日時、終了日時. 戻るとホームへ、詳細はイベントの詳細へ(バナーと同じ引数で).
	/// </summary>
	public class EvCmnOpenAlertRoot : MenuBase
	{
		/// <summary>
		/// イベントID.
		/// </summary>
		private int m_eventID = -1;

		/// <summary>
		/// 開始日時.
		/// </summary>
		private long m_beginDate;

		/// <summary>
		/// 終了日時.
		/// </summary>
		private long m_endDate;

		private EvCmnOpenAlertRootView myView
		{
			get { return m_menuView as EvCmnOpenAlertRootView; }
		}

		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());

			// With fewer than three arguments the defaults stay: -1 and 0. The arguments must be
			// boxed int, long and long exactly, since unboxing to another type throws.
			if (TransitionArgs != null && TransitionArgs.Length >= 3)
			{
				m_eventID = (int)TransitionArgs[0];
				m_beginDate = (long)TransitionArgs[1];
				m_endDate = (long)TransitionArgs[2];
			}
			myView.SetEvent(m_eventID, m_beginDate, m_endDate);
		}

		/// <summary>
		/// クリック : 詳細.
		/// </summary>
		public void OnClick_Detail()
		{
			// When opened as EvBig1051AlertRoot, Detail goes to PvpDetail; under any other
			// transition name it goes to EventBigDetail.
			UIAssetManager.Type detail = (transitionName == UIAssetManager.Type.EvBig1051AlertRoot) ? UIAssetManager.Type.PvpDetail : UIAssetManager.Type.EventBigDetail;
			DyScene.Instance.MenuTransition(detail, true, m_eventID, m_beginDate, m_endDate);
		}
	}
}
