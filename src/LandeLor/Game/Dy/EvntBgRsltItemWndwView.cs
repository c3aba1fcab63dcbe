/*
 * Displays one item icon with its count and plays an in-animation that ends by closing the window.
 * Co_Restart loads a CmnItemItem prefab, fills it with the acquired id and count, and parents it
 * under the TrfItem transform; Co_Clear frees that prefab again. Co_AppearMain plays the layout
 * animation and watches a separate effect layout to know when it has ended. It then invokes
 * onClickClose, so the window closes without a tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EvntBgRsltItemWndwView : IEvCmnResultWindowView
	{
		//--------------------------------------------------------------
		public RectTransform	TrfItem;

		//--------------------------------------------------------------
		private CmnItemItem			cmnItem;
		private AbsoluteLayout 		m_absLytFrameCtrl;		// アニメ終了フレームの取得に使用

		//--------------------------------------------------------------
		// vars
		[NonSerialized]
		public int	acquiredItemNum;
		[NonSerialized]
		public int	acquiredItemID = -1;

		//--------------------------------------------------------------
		public override bool InitializeFromLayout( Layout _layout, TexUVListManager uv_man )
		{
			base.InitializeFromLayout( _layout, uv_man );

			m_animInOutAbs = _layout.FindViewByExId("root_1_result_item_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			m_absLytFrameCtrl = _layout.FindViewByExId("root_1_result_item_ef_02") as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			
			// Reset on each open so a skip from the previous showing does not cut this animation
			// short.
			this.skipped = false;
			this.cmnItem = null;
			
			yield return StartCoroutine(Co_LoadUIObjectPref
			(
               	 UIAssetManager.Type.CmnItemItem
             	,(loadObj)=>
             	{
				 	if( null != loadObj )
				 	{
                    	this.cmnItem = loadObj.GetComponent<CmnItemItem>();
						cmnItem.itemID	= acquiredItemID ;
						cmnItem.itemNum	= acquiredItemNum;

						var layout = this.layoutRuntime.FindViewBase( this.TrfItem ) as AbsoluteLayout;
						DyUtility.SetParent( this.TrfItem.transform, layout, cmnItem.transform ); // anchor用に仮親
					}
              	}
               	,true
               	));
			
			// Runs after the load coroutine has finished, so the item id and count set in the
			// callback are what gets displayed.
			cmnItem.UpdateDisplay();
			
			SubRefreshCount();
		}
		
		public override IEnumerator	Co_Clear()
		{
			AddRefreshCount();

			acquiredItemID = -1;
			acquiredItemNum = 0;

            yield return StartCoroutine(Co_FreePrefab
			(
                UIAssetManager.Type.CmnItemItem,
                cmnItem.gameObject
			));
			
            cmnItem = null;

			SubRefreshCount();
		}

		//--------------------------------------------------------------
		// methods
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}
		private IEnumerator Co_Rebuild()
		{
			// Nothing to refresh here because the item is filled in during Co_Restart, so the flag
			// is raised and lowered at once.
			isRefreshing_ = true;

			isRefreshing_ = false;
			yield break;
		}
		
		protected override IEnumerator Co_AppearMain()
		{	
			AddTransitionCount();
			
			m_animInOutAbs.StartAllAnimGoStop("go_in", "st_out");

			yield return null;

			// Loops until the effect layout stops; while skipped is set, each frame jumps the
			// animation to its st_out label.
			while( m_absLytFrameCtrl.IsPlaying() )
			{
				if( skipped )
				{
					m_animInOutAbs.StartAllAnimGoStop("st_out", "st_out");
				}
				yield return null;
			}

			// The close is triggered from here once the animation is over, rather than from a
			// button.
			onClickClose();
			SubTransitionCount();
		}
		
		protected override IEnumerator Co_LeaveMain()
		{
			yield break;
		}
	}
}
