/*
 * Runs a tap mini-game that pays out a money total in several drops. Co_Restart reads SetGetMoney
 * and IsSuccess. It splits the money into one entry per drop, attaches an item icon to each tap
 * slot, picks the success or failed label as the tap animation and calls onStart. Each
 * OnClick_Item adds a random amount to a counter and releases one drop per full 100, animating the
 * next slots in order. isAllDrop, isPlayingTapAnims and PlayFinalTapAnim let the owner detect the
 * end and close out with onFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	public class RehearsalWindowView : UIObject
	{
		/// <summary>
		/// These tuning values are not serialized, so they keep the defaults here unless code sets
		/// them before Co_Restart.
		/// </summary>
		[NonSerialized]
		public int			DropNum			= 6;
		[NonSerialized]
		public int			TapAddValMin	= 10;
		[NonSerialized]
		public int			TapAddValMax	= 30;
		[NonSerialized]
		public float		DropRandScale	= 0.2f;
		[NonSerialized]
		public int			DropItemID		= 0;

		public Action		onStart;
		public Action		onTap;
		public Action		onFinish;
		public Action		onClickAllSelect { get; set; }
		protected int		dropLogicMax
		{
			get{ return ( m_absLytTapItemList != null ) ? m_absLytTapItemList.Count : 0; }
		}
		public OpenEventSoundSetting soundSetting
		{
			get{ return m_soundSetting; }
		}
		public bool IsSuccess { private get; set; }

		private List<NetGetItemData>	m_getDataList	= new List<NetGetItemData>();
		private List<CmnItemItem>		m_cmnItemList	= new List<CmnItemItem>();

		private	AbsoluteLayout	m_absLytRoot		= null;
		private	AbsoluteLayout	m_absLytTapAnim		= null;
		private	AbsoluteLayout	m_absLytSuccess		= null;
		private	AbsoluteLayout	m_absLytFailed		= null;

		private List<AbsoluteLayout>	m_absLytTapItemList = null;

		private int		m_dropedCount		= 0;
		private int		m_dropControlVal	= 0;

		private int		m_getMoney		= 0;
		private OpenEventSoundSetting	m_soundSetting	= null;

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			m_absLytRoot	= layout.FindViewByExId( "root_1_tap02_layout_root" ) as AbsoluteLayout;
			m_animInOutAbs	= layout.FindViewByExId( "root_1_tap02_pict_01" ) as AbsoluteLayout;
			m_absLytSuccess	= layout.FindViewByExId( "sw_tap02_pict_txt_01" ) as AbsoluteLayout;
			m_absLytFailed	= layout.FindViewByExId( "sw_tap02_pict2_txt_01" ) as AbsoluteLayout;

			m_absLytTapItemList	= new List<AbsoluteLayout>();

			// Looks up "root_1_tap02_tap_01" upward and stops at the first name not found. A slot
			// lacking an "icon_item" child is skipped without ending the search, so later slots
			// shift down one index.
			int	numItemMax	= 100;
			for( int a = 0; a < numItemMax; ++a )
			{
				string		bitemName	= string.Format( "root_1_tap02_tap_{0:D2}", a + 1 );
				ViewBase	vbItem		= layout.FindViewByExId( bitemName );
				AbsoluteLayout	absLytItem	= ( vbItem != null ) ? vbItem as AbsoluteLayout : null;

				if( null != absLytItem )
				{
					ViewBase	vbAttach	= absLytItem.FindViewById( "icon_item" );
					AbsoluteLayout	absLytAttach	= ( vbAttach != null ) ? vbAttach as AbsoluteLayout : null;

					if( absLytAttach != null )
					{
						m_absLytTapItemList.Add( absLytAttach );
					}
				}
				else
				{
					break;
				}
			}
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_getDataList.Clear();
			m_cmnItemList.Clear();

			// The number of drops is capped by the number of slots found in the layout.
			int	iNum	= ( DropNum <= dropLogicMax ) ? DropNum : dropLogicMax;
			int	remMoney	= m_getMoney;
			// Each drop is the even share plus a random offset of up to half of DropRandScale
			// times that share either way, truncated to a multiple of 10. The last drop takes
			// whatever remains, so the total is exact. With 1000 over 6 drops the share is 166 and
			// the offset lies within ±16.6, so five drops of 160 leave 200 for the last.
			int	divMoney	= m_getMoney / iNum;
			for( int i = 0; i < iNum; ++i )
			{
				float	rnd		= divMoney * ( UnityEngine.Random.value * DropRandScale - DropRandScale * 0.5f );
				int		mny		= divMoney + (int)rnd;
				mny	/= 10;
				mny	*= 10;

				NetGetItemData	dat	= new NetGetItemData();
				dat.quantity	= ( ( i < iNum - 1 ) ? mny : remMoney );
				dat.itemID		= DropItemID;

				remMoney	-= mny;

				m_getDataList.Add( dat );
			}

			// Icons are attached only when there are at least as many slots as drops. A slot whose
			// RectTransform is not found gets no icon, so m_cmnItemList can be shorter than
			// m_getDataList.
			if( m_absLytTapItemList != null && m_absLytTapItemList.Count >= iNum )
			{
				for( int a = 0; a < iNum; ++a )
				{
					RectTransform	rtfAttach	= null;
					AbsoluteLayout	absLytAttach	= m_absLytTapItemList[ a ];
					if( absLytAttach != null )
					{
						rtfAttach	= layoutRuntime.FindRectTransform( absLytAttach );
					}

					if( null == rtfAttach )
					{
						continue;
					}

					CmnItemItem	cmnItm	= null;

					yield return StartCoroutine( Co_LoadUIObjectPref
					( UIAssetManager.Type.CmnItemItem, 
					( _loadObj ) =>
					{
						cmnItm	= _loadObj.GetComponent<CmnItemItem>();
					}, true ) );

					cmnItm.SetEnableTouch( false );
					cmnItm.itemID	= m_getDataList[ a ].itemID;
					cmnItm.itemNum	= m_getDataList[ a ].quantity;
					cmnItm.UpdateDisplay();

					m_cmnItemList.Add( cmnItm );

					DyUtility.SetParent( rtfAttach, absLytAttach, cmnItm.transform, false );
				}
			}

			m_dropedCount		= 0;
			m_dropControlVal	= 0;

			// The unused label is hidden, and the chosen one becomes the target of every tap and
			// of the final animation.
			if( IsSuccess )
			{
				m_absLytFailed.StartSiblingAnimGoStop( ANIM_ST_HIDE_LABEL );
				m_absLytTapAnim	= m_absLytSuccess;
			}
			else
			{
				m_absLytSuccess.StartSiblingAnimGoStop( ANIM_ST_HIDE_LABEL );
				m_absLytTapAnim	= m_absLytFailed;
			}

			m_absLytRoot.StartAllAnimDefault();
			m_absLytTapAnim.StartSiblingAnimGoStop( "st_in" );

			if( onStart != null )
			{
				onStart();
			}

			yield return null;

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if( m_cmnItemList != null )
			{
				for( int a = 0; a < m_cmnItemList.Count; ++a )
				{
					CmnItemItem	cmnItm	= m_cmnItemList[ a ];
					yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnItemItem, cmnItm.gameObject ) );
				}
			}

			// Callbacks are dropped, so a later round must assign them again.
			onStart		= null;
			onTap		= null;
			onFinish	= null;

			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			if( m_absLytRoot != null )
			{
				// The check is on the root layout, but the wait is on the item animation layout;
				// one frame is yielded before IsPlaying is polled.
				m_animInOutAbs.StartSiblingAnimIn();

				yield return null;

				while( m_animInOutAbs.IsPlaying() )
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			if( m_absLytRoot != null )
			{
				m_absLytRoot.StartAllAnimOut();

				yield return null;

				while( m_animInOutAbs.IsPlaying() )
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		public bool isAllDrop
		{
			// With no drop entries this is true at once.
			get{ return ( m_dropedCount >= m_getDataList.Count ); }
		}

		public bool	isPlayingTapAnims
		{
			get
			{
				for( int a = 0; a < m_getDataList.Count; ++a )
				{
					// アニメ完了
					int	iii	= a;
					// Only the slots holding drops are checked; after them, the label's sibling
					// animations decide.
					AbsoluteLayout	itmAbs	= m_absLytTapItemList[ iii ];

					if( itmAbs.IsPlaying() )
					{
						return true;
					}
				}

				return m_absLytTapAnim.IsPlayingSibling();
			}
		}

		public void	SetGetMoney( int _money )
		{
			m_getMoney	= _money;
		}

		public void SetSoundSetting( OpenEventSoundSetting _soundSetting )
		{
			m_soundSetting	= _soundSetting;
		}

		public void	PlayFinalTapAnim()
		{
			m_absLytTapAnim.StartSiblingAnimGoStop( ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL );

			if( onFinish != null )
			{
				onFinish();
			}

			if(m_soundSetting != null)
			{
				OpenEventSoundSetting.Data	setting	= m_soundSetting.GetSoundSetting("Se_CardsEnd");
				if( setting != null )
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, setting);
				}
			}
		}

		public void OnClick_Item()
		{
			// Once every drop is out, further taps play no animation or sound.
			if( m_dropedCount >= m_getDataList.Count )
			{
				return;
			}

			int	addTapDropCnt	= 0;
			// Random.Range with ints excludes the upper bound, hence the +1, so each tap adds 10
			// to 30 with the defaults.
			m_dropControlVal	+= UnityEngine.Random.Range( TapAddValMin, TapAddValMax + 1 );

			if( m_dropControlVal >= 100 )
			{
				// Each full 100 releases one drop and the rest carries over: 95 plus 25 makes 120,
				// which releases one drop and leaves 20.
				addTapDropCnt		= m_dropControlVal / 100;
				m_dropControlVal	-= ( addTapDropCnt ) * 100;
			}

			m_absLytTapAnim.StartSiblingAnimGoStop( "go_in", "st_in" );

			if( onTap != null )
			{
				onTap();
			}
		
			if(m_soundSetting != null)
			{
				OpenEventSoundSetting.Data	setting	= m_soundSetting.GetSoundSetting("Se_CardsTap");
				if( setting != null )
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, setting);
				}
			}
			
			if( addTapDropCnt > 0 )
			{
				// Drops are released in slot order and never past the last slot found in the
				// layout.
				int	toNum	= Mathf.Min( m_absLytTapItemList.Count, m_dropedCount + addTapDropCnt );

				for( int a = m_dropedCount; a < toNum; ++a )
				{
					m_absLytTapItemList[ a ].StartAnimIn();
				}

				m_dropedCount	= toNum;
			}
		}
	}
}
