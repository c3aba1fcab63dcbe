/*
 * Skip overlay shown during movie playback. As a TransitionRoot it plays Entry and Exit
 * automatically, unless IsManualMove is set, in which case the caller must run them itself. Skip
 * presses go to onClickSkip, or to the talk manager's special-event skip when no handler is set.
 * ResetSetting restores both defaults. InitializeFromLayout must run first, since Entry, Exit and
 * Clear all use m_abs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CmnMovie : TransitionRoot, ILayoutUGUIPaste
	{
		#region Define field.
		private AbsoluteLayout m_abs;
		#endregion // Define field.

		#region Property

		/// <summary> スキップコールバック.</summary>
		public Action onClickSkip
		{ get; set; }
		/// <summary> メソッドを使用してトランジション処理を行うか.</summary>
		public bool IsManualMove
		{ get; set; }
		#endregion // Property

		#region Public method.

		/// <summary>初期化</summary>
		public virtual bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			m_abs = layout.FindViewByExId( "root_mov_skip" ) as AbsoluteLayout;
			return true;
		}

		#endregion // Public method

		#region Transition

		protected override IEnumerator ExecuteEntryTransition()
		{
			// In manual mode the transition ends at once and nothing plays.
			if ( !IsManualMove ) yield return Entry();
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			if ( !IsManualMove ) yield return Exit();
		}

		#endregion // Transition

		#region Method
		/// <summary>入場</summary>
		public IEnumerator Entry()
		{
			// Waits frame by frame until the in animation ends.
			m_abs.StartSiblingAnimIn();
			while ( m_abs.IsPlaying() ) yield return null;
			yield break;
		}

		/// <summary>退場</summary>
		public IEnumerator Exit()
		{
			// Waits frame by frame until the out animation ends.
			m_abs.StartSiblingAnimOut();
			while ( m_abs.IsPlaying() ) yield return null;
			yield break;
		}

		/// <summary>クリア処理</summary>
		public void Clear()
		{
			m_abs.StartSiblingAnimDefault();
		}

		/// <summary>設定を初期化する</summary>
		public void ResetSetting()
		{
			// Returns to automatic transitions and the default skip behavior.
			IsManualMove = false;
			onClickSkip = null;
		}

		/// <summary>スキップボタンの処理</summary>
		public void OnClick_Skip()
		{
			if ( onClickSkip != null )
			{ 
				onClickSkip();
			}
			else
			{ 
				// Fallback used when no skip handler is set.
				DyScene.Instance.TalkManager.SkipSpecialEvent();
			}

		}
		#endregion // Method
	}
}
