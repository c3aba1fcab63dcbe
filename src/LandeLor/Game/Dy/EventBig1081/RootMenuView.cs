/*
 * Top menu of the event. SetRankingInfo and SetValentineInfo copy network results into fields, and
 * Refresh writes those fields to the rank and point texts, the box counts and their plus and max
 * markers, the boss button and a row of AP pips. Appearing starts a per-frame countdown for the
 * limited quest and plays the in animation, waiting on the heading layout. PlayEncountBoss places
 * a loaded mask behind an encounter animation, removes it afterwards and then runs the callback.
 * The data setters must run before Refresh or appear for the display to show current values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class RootMenuView : BaseMenuView
	{
		[SerializeField]
		private ReplaceTextFont m_rptxtRank;
		[SerializeField]
		private ReplaceTextFont m_rptxtEvPointTotal;
		[SerializeField]
		private BaseMenuBtnParts m_bossBtn;
		[SerializeField]
		private Text		m_txtSpQuestTime;
		[SerializeField]
		private Text		m_txtFixRichBoxMine;
		[SerializeField]
		private Text		m_txtFixRichBoxFriend;

		public int	eventPointTotal { get; private set; }
		public int	rankNo { get; private set; }

		public MenuSetting menuSetting { get; set; }

		private ViewBase		m_vbRareBoss;
		private ViewBase		m_vbSpQuestTime;
		private AbsoluteLayout	m_absLytEncountRareBoss;

		private AbsoluteLayout	m_absLytControl;
		
		private List< ViewBase >	m_vbAPs;

		private ViewBase			m_vbFixRichBoxMinePlus;
		private ViewBase			m_vbFixRichBoxFriendPlus;
		private ViewBase			m_vbFixRichBoxFriendMax;
		
		private Rect[]			m_apUVs;
		private int				m_nowAP;
		private bool			m_bExistRareBoss;
		private bool			m_bExistBoss;
		private bool			m_bRareBoss;
		/// <summary>
		/// A value of -1 means there is no limited quest, and co_worker_spquest_time hides the
		/// timer for any negative value.
		/// </summary>
		private long			m_SpQuestTime	= -1L;
		
		private int				m_fixRichBoxMine;
		private int				m_fixRichBoxFriend;
		private int				m_fixRichBoxFriendMax;

		public override bool InitializeFromLayout ( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout ( layout, uvMan );

			m_animInOutAbs = layout.FindViewByExId ( "root_area_select_layout_root" ) as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault ();

			m_absLytControl = layout.FindViewByExId ( "root_area_select_heading" ) as AbsoluteLayout;

			m_vbRareBoss	= layout.FindViewByExId ( "root_area_select_boss" );
			m_vbSpQuestTime	= layout.FindViewByExId ( "root_area_select_sp_que_time" );
			m_absLytEncountRareBoss = layout.FindViewByExId ( "root_area_select_mov_boss" ) as AbsoluteLayout;
			// The encounter layout stays hidden until PlayEncountBoss turns it on, and that method
			// hides it again after playback.
			m_absLytEncountRareBoss.enabled = false;

			m_vbFixRichBoxMinePlus		= layout.FindViewByExId ( "sw_area_select_friend_choco_count_plus" );
			m_vbFixRichBoxFriendPlus	= layout.FindViewByExId ( "sw_area_select_friend_choco_count_friend_plus" );
			m_vbFixRichBoxFriendMax		= layout.FindViewByExId ( "sw_area_select_friend_choco_count_max" );

			m_vbAPs = new List< ViewBase > ();
			const int ApMax = 9;
			// Pips are looked up with 1-based numbers, and the loop stops at the first missing
			// name. A layout with five pips gives a list of five, and later names are never
			// searched.
			for ( int i = 0; i < ApMax; ++i ) {
				string apKeyName = string.Format ( "sw_area_select_ap_ap_{0}_tc", i + 1 );
				ViewBase vbAP = layout.FindViewByExId ( apKeyName );
				if ( null == vbAP ) {
					break;
				}

				m_vbAPs.Add ( vbAP );
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount ();

			// Only the point total is reset here; rankNo keeps its last value.
			eventPointTotal = 0;

			if ( null != m_rptxtRank ) {
				yield return StartCoroutine ( m_rptxtRank.Co_Restart () );
			}

			if ( null != m_rptxtEvPointTotal ) {
				yield return StartCoroutine ( m_rptxtEvPointTotal.Co_Restart () );
			}

			SubRefreshCount ();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount ();

			if ( null != m_rptxtRank ) {
				yield return StartCoroutine ( m_rptxtRank.Co_Clear () );
			}

			if ( null != m_rptxtEvPointTotal ) {
				yield return StartCoroutine ( m_rptxtEvPointTotal.Co_Clear () );
			}

			SubRefreshCount ();
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount ();
			
			// The countdown starts without being awaited, so it runs beside the in animation and
			// keeps updating every frame until the end time passes.
			StartCoroutine ( co_worker_spquest_time () );
			
			m_animInOutAbs.StartAllAnimIn ();
			
			// One frame passes so the heading reports the animation that was just started before
			// the wait loop checks it.
			yield return null;
			
			// The transition is judged finished by the heading layout alone, not by the whole
			// root.
			while ( m_absLytControl.IsPlaying() ) {
				yield return null;
			}
			
			SubTransitionCount ();
			
			yield return null;
		}
		
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount ();
			
			m_animInOutAbs.StartAllAnimOut ();
			
			yield return null;
			
			while ( m_absLytControl.IsPlaying() ) {
				yield return null;
			}
			
			SubTransitionCount ();
			
			yield return null;
		}

		protected override IEnumerator Co_Show()
		{
			AddTransitionCount ();
			m_animInOutAbs.StartAllAnimGoStop ( ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL );

			while ( m_animInOutAbs.IsPlaying () ) {
				yield return null;
			}
			
			SubTransitionCount ();
		}

		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount ();
			m_animInOutAbs.StartAllAnimGoStop ( ANIM_GO_HIDE_LABEL, "st_stop_01" );

			while ( m_animInOutAbs.IsPlaying () ) {
				yield return null;
			}
			
			SubTransitionCount ();
		}
		
		public void PlayEncountBoss ( System.Action _callback = null )
		{
			StartCoroutine ( Co_PlayEncountBoss ( _callback ) );
		}
		
		private IEnumerator Co_PlayEncountBoss ( System.Action _callback )
		{
			CmnMenuMask	tmpMask	= null;
			// The load callback may run later, so the loop below polls until the mask component
			// has been set.
			GameManager.Instance.uiAssetManager.LoadPrefab
				( UIAssetManager.Type.CmnMenuMask, ( GameObject _loadGO ) => {
					tmpMask	= _loadGO.GetComponent< CmnMenuMask > ();
				} );
			
			while ( null == tmpMask ) {
				yield return null;
			}
			
			// The mask is inserted under the same parent at the encounter layout's sibling index.
			// This pushes the encounter layout one slot later, so it renders above the mask.
			RectTransform rtTrf = layoutRuntime.FindRectTransform ( m_absLytEncountRareBoss );
			int index			= rtTrf.GetSiblingIndex ();
			if ( null != tmpMask ) {
				tmpMask.transform.SetParent ( rtTrf.transform.parent,	false );
				tmpMask.transform.SetSiblingIndex ( index );
			}
			
			m_absLytEncountRareBoss.enabled = true;
			
			var absCtrl		= m_absLytEncountRareBoss.FindViewByExId ( "sw_area_select_mov_boss_txt" ) as AbsoluteLayout;
			m_absLytEncountRareBoss.StartAllAnimGoStop ( "go_in", "st_out" );
			
			// One frame passes before the text layout's IsPlaying is polled.
			yield return null;
			
			tmpMask.AppearMain ();
			
			// Only the text child is awaited before the mask is told to leave.
			while ( absCtrl.IsPlaying () ) {
				yield return null;
			}
			
			tmpMask.LeaveMain ();
			
			// The do-while yields at least once, so the mask's leave transition has started before
			// isPlayTransition is checked.
			do {
				yield return null;
			} while ( tmpMask.isPlayTransition );
			
			GameManager.Instance.uiAssetManager.FreePrefab ( UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject );
			
			m_absLytEncountRareBoss.enabled = false;
			
			if ( null != _callback ) {
				_callback ();
			}
		}

		public void SetRankingInfo ( NetEventGetRanking _netResult )
		{
			rankNo = _netResult.retRank;
			eventPointTotal = _netResult.retTotalPoint;
		}
		
		public void SetValentineInfo ( NetEventGetValentineInfo _netResult )
		{
			// A boss exists when the boss area array is non-empty. The rare-boss flag counts only
			// when it is exactly 1.
			m_bExistBoss	= 0 < _netResult.retBossArea.Length;
			m_bExistRareBoss	= 1 == _netResult.retFlagExistRareBoss ? true : false;
			m_nowAP			= _netResult.retAP;

			m_fixRichBoxMine		= _netResult.retFriendChocoMine;
			m_fixRichBoxFriend		= _netResult.retFriendChocoFriend;
			m_fixRichBoxFriendMax	= _netResult.retFriendChocoFriendMax;

			m_SpQuestTime	= _netResult.retLimitedQuestEndDate;
		}

		public void Refresh ()
		{
			StartCoroutine ( Co_Refresh () );
		}

		private IEnumerator Co_Refresh ()
		{
			// The coroutine has no yield before its final yield break, so it runs to the end
			// within the StartCoroutine call, and the refreshing flag is never seen as set by
			// other frames.
			isRefreshing_ = true;

			int fixRichBoxMine		= m_fixRichBoxMine;
			int fixRichBoxFriend	= m_fixRichBoxFriend;
			
			bool isFixRichBoxMineOver	= false;
			bool isFixRichBoxFriendOver	= false;
			// The max check uses the raw friend count before any capping. With a max of 30, a
			// count of 30 turns the max marker on.
			bool isFixRichBoxFriendMax	= m_fixRichBoxFriendMax <= fixRichBoxFriend;

			if ( null != menuSetting ) {
				if ( menuSetting.isRoundFixRichBoxMineCount ) {
					// With a round digit of 2, a count of 150 is shown as 99 and the over flag is
					// set, which turns on the plus marker.
					fixRichBoxMine	= GetClampNumber ( fixRichBoxMine, menuSetting.fixRichBoxMineRoundDigit, out isFixRichBoxMineOver );
				}

				if ( menuSetting.isRoundFixRichBoxFriendCount ) {
					fixRichBoxFriend = GetClampNumber ( fixRichBoxFriend, menuSetting.fixRichBoxFriendRoundDigit, out isFixRichBoxFriendOver );
				}
			}

			if ( null != m_rptxtRank ) {
				// A rank of 0 or below shows a single image-font glyph in place of a number.
				if ( 0 < rankNo ) {
					m_rptxtRank.uiText.text = rankNo.ToString () + "位";
				} else {
					int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo ( "out" ).ExtCharaNo;
					m_rptxtRank.uiText.text	= ( ( System.Char )ptChar ).ToString ();
				}
			}
			
			if ( null != m_rptxtEvPointTotal ) {
				int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo ( "pt" ).ExtCharaNo;
				m_rptxtEvPointTotal.uiText.text	= eventPointTotal.ToString () + ( ( System.Char )ptChar );
			}

			if ( null != m_txtFixRichBoxMine ) {
				m_txtFixRichBoxMine.text = GetRichBoxCountText ( fixRichBoxMine );
			}
			
			if ( null != m_txtFixRichBoxFriend ) {
				m_txtFixRichBoxFriend.text = GetRichBoxCountText ( fixRichBoxFriend, isFixRichBoxFriendMax );
			}

			if ( null != m_vbFixRichBoxMinePlus ) {
				m_vbFixRichBoxMinePlus.enabled = isFixRichBoxMineOver;
			}
			
			if ( null != m_vbFixRichBoxFriendPlus ) {
				m_vbFixRichBoxFriendPlus.enabled = isFixRichBoxFriendOver;
			}
			
			if ( null != m_vbFixRichBoxFriendMax ) {
				m_vbFixRichBoxFriendMax.enabled = isFixRichBoxFriendMax;
			}

			update_state_boss_button ();
			
			for ( int i = 0; i < m_vbAPs.Count; ++i ) {
				// Pip i is on when AP is greater than i, so an AP of 3 lights the first three
				// pips. An AP above the pip count lights every pip.
				m_vbAPs [ i ].enabled = m_nowAP > i;
			}
			
			isRefreshing_ = false;
			
			yield break;
		}

		private IEnumerator co_worker_spquest_time()
		{
			if ( m_SpQuestTime < 0 ) {
				if ( m_vbSpQuestTime != null ) {
					m_vbSpQuestTime.enabled = false;
				}

				yield break;
			}

			while ( true ) {
				long currentUnixTime	= TimeUtility.GetCurrentTime ();
				// The loop ends only once the current time is past the end time, so an equal time
				// still shows a zero remainder.
				if ( m_SpQuestTime < currentUnixTime ) {
					break;
				}

				string strRemTime	= DyUtility.GetRemainingTimeText ( m_SpQuestTime - currentUnixTime );
				if ( m_vbSpQuestTime != null ) {
					m_vbSpQuestTime.enabled = true;
				}

				if ( null != m_txtSpQuestTime ) {
					m_txtSpQuestTime.text = strRemTime;
				}

				// While the quest is running, the text updates once per frame.
				yield return null;
			}

			if ( m_vbSpQuestTime != null ) {
				m_vbSpQuestTime.enabled = false;
			}

			yield break;
		}

		private void update_state_boss_button ()
		{
			// The rare-boss marker follows its flag. The boss button is reset from idle and made
			// touchable when a boss area exists; otherwise it is marked impossible and made
			// untouchable.
			m_vbRareBoss.enabled = m_bExistRareBoss;
			
			if ( m_bExistBoss ) {
				m_bossBtn.ForceOffIdle ();
			} else {
				m_bossBtn.SetImpossibleTouch ();
			}
			
			m_bossBtn.SetEnableTouch ( m_bExistBoss );
		}

		private int GetClampNumber ( int _number, int _maxDigit, out bool _isOver )
		{
			int max	= 1;
			for ( int i = 0; i < _maxDigit; ++i ) {
				max	*= 10;
			}
			// max is 10 to the power of the digit count, minus 1. A digit count of 3 gives 999,
			// and 0 gives 0.
			max--;

			// Numbers above max return max with _isOver set. Equal or smaller numbers pass through
			// unchanged.
			_isOver	= max < _number;
			if ( _isOver ) {
				return max;
			}

			return _number;
		}

		private string GetRichBoxCountText ( int _count, bool _isMax = false )
		{
			// When the event's message bank is loaded, the count is formatted into its message;
			// otherwise only the bare number is shown.
			if ( LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.IsExistBank ( "big_event_1081" ) ) {
				var msg			= LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetMessage ( "big_event_1081", "use_choco_num" );
				return string.Format ( msg, _count );
			}

			return _count.ToString ();
		}
	}
}
