/*
 * Plays the event point result: an intro animation, an optional looping logo, and an outro that
 * can start from wherever the loop currently is. Rebuild writes the icon and the absolute point
 * value into serialized widgets. Co_AppearMain runs the intro and sets appeared only when it ran
 * to its end without a skip. That appeared flag and skipped together choose the path in
 * Co_LeaveMain and co_close. OnClick_Close is overridden so that a button press first plays the
 * closing frames before the window's close callback runs.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EvntBgRsltPtWndwView : IEvCmnResultWindowView
	{
		//--------------------------------------------------------------
		[SerializeField] private LoadImageIcon		m_uiItemIcon;
		[SerializeField] private ManualNumberDigit	m_uiPointNum;
		
		//--------------------------------------------------------------
		private AbsoluteLayout 		m_absLytFrameCtrl;		// アニメ終了フレームの取得に使用

		//--------------------------------------------------------------
		// vars
		[NonSerialized]
		public int		acquiredEventPoint;
		[NonSerialized]
		public int		acquiredItemIconID = -1;

		//--------------------------------------------------------------
		// property
		public bool appeared { get; set; }

		//--------------------------------------------------------------
		public override bool InitializeFromLayout( Layout _layout, TexUVListManager uv_man )
		{
			base.InitializeFromLayout( _layout, uv_man );
			
			m_animInOutAbs = _layout.FindViewByExId("root_1_result_ev_pt_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();
			
			m_absLytFrameCtrl = _layout.FindViewByExId("root_1_result_ev_pt_point") as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			
			this.skipped	= false;
			this.appeared	= false;

			m_uiItemIcon.RemoveImage();

			SubRefreshCount();
			yield break;
		}
		public override IEnumerator	Co_Clear()
		{
			AddRefreshCount();
			
			m_uiItemIcon.RemoveImage();

			acquiredItemIconID	= -1;
			acquiredEventPoint	= 0;

			SubRefreshCount();
			yield break;
		}

		//--------------------------------------------------------------
		// methods
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			if( m_uiItemIcon!= null ){ m_uiItemIcon.SetItemImage( acquiredItemIconID, 1 ); }
			// The sign is dropped, so -120 and 120 both show as 120.
			if( m_uiPointNum!= null ){ m_uiPointNum.SetNumber( Mathf.Abs(acquiredEventPoint) ); }

			isRefreshing_ = false;
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			
			m_animInOutAbs.StartAllAnimGoStop( "go_in", "st_in" );
			
			yield return null;
			
			// m_absLytFrameCtrl, not the root layout, decides when the intro is over; a skip
			// breaks out early.
			while( m_absLytFrameCtrl.IsPlaying() )
			{
				if( skipped )
				{
					break;
				}
				yield return null;
			}

			this.appeared = false;
			if( !skipped )
			{
				this.appeared = true;
				m_animInOutAbs.StartAllAnimLoop("logo_");
			}
			
			SubTransitionCount();

			// A skipped intro closes the window at once: appeared is false here, so co_close goes
			// straight to the base close.
			if( !this.appeared && skipped )
			{
				StartCoroutine( co_close() );
			}
		}
		
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			
			// Only a fully shown window plays the whole out animation; a skipped one jumps
			// straight to its st_out state.
			if( appeared && !skipped )
			{
				m_animInOutAbs.StartAllAnimOut();
			}
			else
			{
				m_animInOutAbs.StartAllAnimGoStop( "st_out", "st_out" );
			}
			
			yield return null;
			
			while( m_absLytFrameCtrl.IsPlaying() )
			{
				yield return null;
			}

			SubTransitionCount();
		}

		//--------------------------------------------------------------
		private IEnumerator co_close()
		{
			if( appeared && !skipped )
			{
				float nowAnimCount	= m_absLytFrameCtrl.FrameAnimation.AnimCount;
				int endFrameIdx		= m_absLytFrameCtrl.FrameAnimation.LabelDic["loen_"].FrameIdx;
				// Converts elapsed animation time to a frame index, truncating. For example, an
				// AnimCount of 1.0 with a FrameSec of 0.25 starts at frame 4, and the animation
				// then runs from there to the frame of the loen_ label.
				int startFrame		= (int)( nowAnimCount / m_absLytFrameCtrl.FrameAnimation.FrameSec );
				
				m_absLytFrameCtrl.StartSiblingAnimGoStop( startFrame, endFrameIdx );
				
				while( m_absLytFrameCtrl.IsPlaying() )
				{
					yield return null;
				}
			}

			base.OnClick_Close();
		}

		public override void OnClick_Close()
		{
			StartCoroutine( co_close() );
		}
	}
}
