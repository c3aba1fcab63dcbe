/*
 * Base for popups that appear and leave with the "go_in"/"go_out" animations and close on a touch
 * outside themselves. Appear and Leave share one coroutine slot, so a newer call stops the older
 * one. isVisible, isAppearing and isLeaving track the phase and fire the opened or closed
 * callbacks. The popup registers with UITouchManager while enabled, and CallbackTouch calls Leave
 * unless something else should get the touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ポップアップ基底クラス
	/// </summary>
	public class PopupBase : UIObject, IUITouchListener
	{
		public Action onClickOpened { get; set; }
		public Action onClickClosed { get; set; }
		/// <summary>
		/// Listener registration follows enable and disable, so a disabled popup gets no touch
		/// callbacks.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			LanbeTix.SingletonBehaviour<UITouchManager>.Instance.RegistListener(this);
		}
		protected override void OnDisable()
		{
			LanbeTix.SingletonBehaviour<UITouchManager>.Instance.UnregistListener(this);
		}
		private Coroutine m_workTrans = null;

		private bool m_isVisible = false;
		public bool isVisible
		{
			get { return m_isVisible; }
		}
		private bool m_isAppearing = false;
		public bool isAppearing
		{
			get { return m_isAppearing; }
		}
		private bool m_isLeaving = false;
		public bool isLeaving
		{
			get { return m_isLeaving; }
		}
		public bool isTrans
		{
			get { return m_isAppearing || m_isLeaving; }
		}

		public override void AppearMain()
		{
			Appear();
		}

		public override void LeaveMain()
		{
			Leave();
		}

		// 表示する
		public void Appear()
		{
			if (m_workTrans != null)
			{
				StopCoroutine(m_workTrans);
			}

			m_workTrans = StartCoroutine(Co_AppearImp());
		}

		/// <summary>
		/// 表示実装
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_AppearImp()
		{
			// Waits one frame before becoming visible, so a touch in the frame that opened the
			// popup does not reach CallbackTouch and close it.
			yield return null;

			m_isVisible = true;
			m_isLeaving = false;
			m_isAppearing = true;
			yield return StartCoroutine(Co_Appear());
			if(onClickOpened != null)
			{
				onClickOpened();
			}
			
			// Flags are cleared only after the animation and the onClickOpened callback.
			m_workTrans = null;
			m_isAppearing = false;
		}

		/// <summary>
		/// 表示演出
		/// </summary>
		/// <returns></returns>
		protected virtual IEnumerator Co_Appear()
		{
			if (m_animInOutAbs != null)
			{
				// スタックをOFF状態で止める
				m_animInOutAbs.StartSiblingAnimGoStop("go_in", "st_stop");
			}

			// With no animation root this loop does not run, and the popup counts as appeared at
			// once.
			while (m_animInOutAbs != null && m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}
		}


		public void Leave()
		{
			if (m_workTrans != null)
			{
				StopCoroutine(m_workTrans);
			}

			m_workTrans = StartCoroutine(Co_LeaveImp());
		}

		/// <summary>
		/// 退場実装
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_LeaveImp()
		{
			m_isAppearing = false;
			m_isLeaving = true;
			yield return StartCoroutine(Co_Leave());
			if(onClickClosed != null)
			{
				onClickClosed();
			}
			// Stays visible until the leave animation and onClickClosed finish, so touches during
			// the leave are still caught by the isLeaving check.
			m_isVisible = false;
			m_isLeaving = false;
		}

		/// <summary>
		/// 退場演出
		/// </summary>
		/// <returns></returns>
		protected virtual IEnumerator Co_Leave()
		{
			if (m_animInOutAbs != null)
			{
				// スタックをON状態で止める
				m_animInOutAbs.StartSiblingAnimGoStop("go_out", "st_out");
			}
			while (m_animInOutAbs != null && m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}
		}

		public virtual void CallbackTouch(UITouchManager.State _state, TouchInfo _touchInfo, List<GameObject> _results)
		{
			// Touches are ignored while hidden, while leaving, while a window manager window is
			// open, or while the system popup shows.
			if (!isVisible)
			{
				return;
			}

			if (isLeaving)
			{
				// 勝手に閉じない
				return;
			}
			if(SingletonMonoBehaviour<WindowManager>.Instance.currentWindow != null)
			{
				return;
			}
			//systemPopup追加処理
			if (GameManager.Instance.systemPopup.visible)
			{
				return;
			}

			//-----------

			for (int i = 0; i < LanbeTix.SingletonBehaviour<UITouchManager>.Instance.latestBeginList.Count; i++)
			{
				// A touch that began on anything DyUtility.IsExistHierarchy matches to this
				// popup's transform keeps it open. Any other touch closes it.
				Transform trans = LanbeTix.SingletonBehaviour<UITouchManager>.Instance.latestBeginList[i].transform;
				if (DyUtility.IsExistHierarchy(transform, trans))
				{
					return;
				}
			}

			Leave();
		}
	}
}
