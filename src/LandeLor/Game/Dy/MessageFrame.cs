/*
 * Queued dialogue box that shows one message at a time with an optional speaker icon. AddMessage
 * only queues. PlayMessage enables the layout root, shows the first message and plays the appear
 * animation. Messages then advance either by a countdown in Update or by NextMessage calls. Once
 * the queue is empty, the next advance plays the leave animation, whose end disables the root
 * again. The open flag, the current message and the queue are shared by all of these, and advances
 * are ignored while an in or out transition plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メッセージフレーム。キャラの会話を1つずつ表示する (お出かけ・アクティビティ画面)。
	/// </summary>
	/// <remarks>
	/// AddMessage で積んだメッセージを PlayMessage で開いて順に出す。
	/// 表示時間が負のメッセージは NextMessage (画面タップ) まで出したまま、正なら時間で次へ進む。
	/// 最後のメッセージの次でフレームを閉じる。
	/// </remarks>
	public class MessageFrame : UIObject
	{
		/// <summary>
		/// 積まれたメッセージ
		/// </summary>
		private class Message
		{
			public string text;
			/// <summary>
			/// Seconds on screen; a negative value waits for NextMessage.
			/// </summary>
			public float time;
			public int charaID;
		}

		/// <summary>
		/// 位置を合わせるフレーム (未設定なら自身)
		/// </summary>
		[SerializeField]
		private RectTransform m_frame = null;

		/// <summary>
		/// メッセージ
		/// </summary>
		[SerializeField]
		private Text m_uiMessage = null;

		/// <summary>
		/// 話しているキャラのアイコン
		/// </summary>
		[SerializeField]
		private LoadImageIcon m_uiCharaIcon = null;

		private AbsoluteLayout m_absRoot = null;
		private Queue<Message> m_messageQueue = new Queue<Message>();
		private Message m_crntMessage = null;
		private float m_crntTime = 0f;
		private bool m_isOpen = false;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_absRoot = layout.Root;
			// The layout root is both the target of the in and out animation and the switch that
			// hides the whole frame.
			m_animInOutAbs = m_absRoot;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// 閉じた状態から始める.
			m_messageQueue.Clear();
			// Anything queued from before is dropped and the root disabled, so a restarted frame
			// stays hidden until PlayMessage.
			m_crntMessage = null;
			m_isOpen = false;
			SetText(string.Empty);
			if (m_absRoot != null)
			{
				m_absRoot.enabled = false;
			}

			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// メッセージを積む
		/// </summary>
		/// <param name="_msg">メッセージ</param>
		/// <param name="_time">表示時間 (負なら NextMessage まで)</param>
		/// <param name="_charaID">話すキャラ (-1 でなし)</param>
		public void AddMessage(string _msg, float _time, int _charaID)
		{
			Message msg = new Message();
			msg.text = _msg;
			msg.time = _time;
			msg.charaID = _charaID;
			m_messageQueue.Enqueue(msg);
		}

		/// <summary>
		/// 積んだメッセージを消す (開いていれば閉じる)
		/// </summary>
		public void ClearMessage()
		{
			m_messageQueue.Clear();
			if (m_isOpen)
			{
				LeaveMain();
			}
			m_crntMessage = null;
			SetText(string.Empty);
		}

		/// <summary>
		/// フレームを開いて、積んだメッセージの表示を始める
		/// </summary>
		public void PlayMessage()
		{
			if (m_isOpen == false)
			{
				// Opening with nothing queued does nothing and leaves the frame closed.
				if (m_messageQueue.Count <= 0)
				{
					return;
				}
				m_isOpen = true;
				if (m_absRoot != null)
				{
					m_absRoot.enabled = true;
				}
				// The first message is set before the appear animation, so it is already visible
				// as the frame comes in.
				ShowNext();
				AppearMain();
			}
			else if (m_crntMessage == null)
			{
				// When already open with no current message, the next queued one is shown without
				// replaying the animation.
				ShowNext();
			}
		}

		/// <summary>
		/// 次のメッセージへ進む (なければ閉じる)
		/// </summary>
		public void NextMessage()
		{
			// Taps during an open or close animation are ignored, so a message cannot be skipped
			// mid-transition.
			if (m_isOpen == false || isPlayTransition)
			{
				return;
			}
			if (0 < m_messageQueue.Count)
			{
				ShowNext();
			}
			else
			{
				LeaveMain();
			}
		}

		/// <summary>
		/// フレームが閉じきっているか
		/// </summary>
		public bool IsClosedMessage()
		{
			// Closed means not open and no transition still running, so a caller waiting on this
			// sees the close animation finish.
			return (m_isOpen == false && isPlayTransition == false);
		}

		/// <summary>
		/// フレームの位置 X
		/// </summary>
		public void SetFramePositionX(float _x)
		{
			// Only the one axis changes; the other coordinates stay.
			RectTransform rt = (m_frame != null) ? m_frame : rectTransform;
			Vector3 pos = rt.localPosition;
			pos.x = _x;
			rt.localPosition = pos;
		}

		/// <summary>
		/// フレームの位置 Y
		/// </summary>
		public void SetFramePositionY(float _y)
		{
			RectTransform rt = (m_frame != null) ? m_frame : rectTransform;
			Vector3 pos = rt.localPosition;
			pos.y = _y;
			rt.localPosition = pos;
		}

		/// <summary>
		/// 閉じる演出
		/// </summary>
		protected override IEnumerator Co_LeaveMain()
		{
			// State is cleared before the animation, so Update and NextMessage stop acting while
			// the frame leaves.
			m_isOpen = false;
			m_crntMessage = null;

			AddTransitionCount();
			yield return StartCoroutine(base.Co_LeaveMain());
			// If PlayMessage reopened the frame during the animation, the open flag is true again
			// and the root stays enabled.
			if (m_isOpen == false && m_absRoot != null)
			{
				m_absRoot.enabled = false;
			}
			SubTransitionCount();
		}

		private void ShowNext()
		{
			m_crntMessage = m_messageQueue.Dequeue();
			// The countdown restarts from each message's own time.
			m_crntTime = m_crntMessage.time;
			SetText(m_crntMessage.text);
			if (m_uiCharaIcon != null)
			{
				// A speaker ID of -1 hides the icon instead of loading an image.
				m_uiCharaIcon.gameObject.SetActive(m_crntMessage.charaID != -1);
				if (m_crntMessage.charaID != -1)
				{
					m_uiCharaIcon.SetCharacterImage(TextureLoader.CharaPackType.Icon, m_crntMessage.charaID);
				}
			}
		}

		private void SetText(string _text)
		{
			if (m_uiMessage != null)
			{
				m_uiMessage.text = _text;
			}
		}

		private void Update()
		{
			// 表示時間つきのメッセージは時間で次へ.
			if (m_isOpen && m_crntMessage != null && 0f <= m_crntMessage.time && isPlayTransition == false)
			{
				m_crntTime -= Time.deltaTime;
				if (m_crntTime <= 0f)
				{
					NextMessage();
				}
			}
		}
	}
}
