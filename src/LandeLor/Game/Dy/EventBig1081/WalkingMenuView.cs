/*
 * Walking screen that, during Co_Restart, loads one small character item for each attach point
 * plus a message frame, and frees them in Co_Clear. Callers set member data, event points and bar
 * progress, and Refresh then pushes these to the display. While screen tap is enabled, Update
 * watches the first touch outside UI objects and raises onClickScreenTap. Leaving closes an open
 * message frame alongside the base leave animation and waits for it. Co_Restart must finish before
 * Refresh or leaving, since both use the loaded items and frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class WalkingMenuView : BaseMenuView
	{
		[SerializeField]
		private RectTransform						m_attachMessage;
		[SerializeField]
		private List< RectTransform >				m_attachCharaList;
		[SerializeField]
		private ReplaceTextFont						m_rpltxtEventPoint;

		public Action								onClickScreenTap				{ get; set; }

		private List< CmnCharaListItem >			m_charaItemList;
		private MessageFrame						m_msgFrame;
		private AbsoluteLayout						m_absLytBar;
		private List< CharacterData >				m_memberCharaDataList			= new List< CharacterData > ();
		private ViewBase							m_viewTapGuide;
		private bool								m_isEnableScreenTap;
		private bool								m_isVisible;

		public override bool InitializeFromLayout ( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout ( layout, uvMan );

			m_animInOutAbs	= layout.FindViewByExId ( "root_ptr_chara" ) as AbsoluteLayout;
			m_viewTapGuide	= layout.FindViewByExId ( "root_ptr_msg" );
			m_absLytBar		= layout.FindViewByExId ( "swfrm_ptr_bar_anim_load_bar_01" ) as AbsoluteLayout;

			return true;
		}

		protected override void Update ()
		{
			if ( !m_isEnableScreenTap) {
				return;
			}
			
			// Touches over a UI object are ignored, so pressing a button does not also count as a
			// screen tap.
			if ( !Utility.IsPointerOverGameObject () ) {
				TouchInfo info = InputManager.Instance.GetTouchInfo ( 0 );
				if ( null != info && DyConst.IsTap ( info ) ) {
					OnClick_ScreenTap ();
				}
			}
		}

		#region 初期化/終了処理
		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount ();

			yield return StartCoroutine ( Co_SetupCharaItem () );
			yield return StartCoroutine ( Co_SetupMessageFrame () );
			
			if ( null != m_rpltxtEventPoint ) {
				yield return StartCoroutine ( m_rpltxtEventPoint.Co_Restart () );
			}
			
			// These resets come after loading, so a restarted view stays inert, with no tap
			// handling and the guide hidden, until SetEnableScreenTap(true).
			m_isEnableScreenTap	= false;
			m_isVisible			= false;
			eventPoint			= 0;
			
			SetVisibleTapGuide ( false );
			
			SubRefreshCount ();
		}
		
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount ();

			// Each item prefab is freed in turn before the list is dropped; Co_SetupCharaItem
			// creates a new list on the next restart.
			if ( null != m_charaItemList ) {
				for ( int i = 0; i < m_charaItemList.Count; ++i ) {
					yield return StartCoroutine ( Co_FreePrefab ( UIAssetManager.Type.CmnCharaListItemS,
					                                             m_charaItemList [ i ].gameObject ) );
				}
				m_charaItemList.Clear ();
				
				m_charaItemList	= null;
			}
			
			if ( null != m_msgFrame ) {
				yield return StartCoroutine ( Co_FreePrefab ( UIAssetManager.Type.MessageFrame,
				                                             m_msgFrame.gameObject ) );
				
				m_msgFrame		= null;
			}
			
			if ( null != m_rpltxtEventPoint ) {
				yield return StartCoroutine ( m_rpltxtEventPoint.Co_Clear () );
			}

			SubRefreshCount ();
		}
		
		private IEnumerator Co_SetupCharaItem()
		{
			// One item is created per serialized attach point, so that list's count sets how many
			// members can be shown.
			m_charaItemList	= new List< CmnCharaListItem > ( m_attachCharaList.Count );
			for ( int i = 0; i < m_attachCharaList.Count; ++i ) {
				CmnCharaListItem item	= null;
				yield return StartCoroutine ( Co_LoadUIObjectPref ( UIAssetManager.Type.CmnCharaListItemS,
				                                                   ( GameObject _loadObj ) => {
					item	= _loadObj.GetComponent< CmnCharaListItem > ();
				}, true ) );
				
				// These lines use item right after the awaited load, relying on the load callback
				// having set it.
				item.useType					= CmnCharaListItem.UseType.Result;
				item.isForceShowCondition		= true;
				item.showMode					= DyConst.ParamDispMode.Condition;
				
				item.SetEnableTouch ( false );
				
				m_charaItemList.Add ( item );
				
				RectTransform attachRT			= m_attachCharaList [ i ];
				
				var attachAbs	= layoutRuntime.FindViewBase ( attachRT ) as AbsoluteLayout;
				

				// The item is reparented under its attach point and that point's layout view.
				DyUtility.SetParent ( attachRT, attachAbs, item.rectTransform, false );
			}
		}

		private IEnumerator Co_SetupMessageFrame()
		{
			yield return StartCoroutine ( Co_LoadUIObjectPref ( UIAssetManager.Type.MessageFrame, ( GameObject _loadObj ) => {
				m_msgFrame	= _loadObj.GetComponent< MessageFrame > ();
			}, true ) );

			// The frame is centred at x 0 and placed at the message attach point's local y.
			m_msgFrame.SetFramePositionX ( 0.0f );
			m_msgFrame.SetFramePositionY ( m_attachMessage.localPosition.y );
		}
		
		protected override IEnumerator Co_AppearMain()
		{
			m_isVisible	= true;

			yield return StartCoroutine ( base.Co_AppearMain () );
		}
		
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount ();

			// Only a frame still showing a message is told to leave. It leaves alongside the base
			// animation and is awaited afterwards.
			bool doLeaveMsgFrame	= !m_msgFrame.IsClosedMessage ();
			if ( doLeaveMsgFrame ) {
				m_msgFrame.LeaveMain ();
			}
			
			yield return StartCoroutine ( base.Co_LeaveMain () );
			
			if ( doLeaveMsgFrame ) {
				while ( m_msgFrame.isPlayTransition ) {
					yield return null;
				}
			}

			// The view counts as hidden only after both transitions have ended.
			m_isVisible	= false;

			SubTransitionCount ();
		}

		public MessageFrame msgFrame
		{
			get {
				return m_msgFrame;
			}
		}

		public bool isVisible
		{
			get {
				return m_isVisible;
			}
		}

		#endregion

		public int eventPoint { get; set; }
		public int barProgress { get; set; }

		public void SetMember ( List< CharacterData > _dataList )
		{
			// The list is copied, so later changes to the caller's list do not affect it; null
			// leaves no members.
			m_memberCharaDataList.Clear ();
			
			if ( null != _dataList ) {
				m_memberCharaDataList.AddRange ( _dataList );
			}
		}

		public void Refresh ()
		{
			refleshPoint ();

			for ( int i = 0; i < m_charaItemList.Count; ++i ) {
				var item	= m_charaItemList [ i ];
				// Items beyond the member count are hidden, so 4 items and 2 members show only the
				// first two.
				if ( i < m_memberCharaDataList.Count ) {
					var data	= m_memberCharaDataList [ i ]; 
					item.gameObject.SetActive ( true );
					item.characterData	= data;
					item.UpdateDisplay ();
				} else {
					item.gameObject.SetActive ( false );
				}
			}
			
			if ( null != m_absLytBar ) {
				// barProgress is passed as both the start and end value, while PlayProgress takes
				// separate start and end values.
				m_absLytBar.StartSiblingAnimGoStop ( this.barProgress, this.barProgress );
			}
		}

		private void refleshPoint()
		{
			int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo ( "pt" ).ExtCharaNo;
			// The point text is the number followed by an image-font glyph.
			m_rpltxtEventPoint.uiText.text = eventPoint.ToString () + ( ( System.Char )ptChar );
		}

		public void PlayProgress ( int _st, int _ed )
		{
			if ( null != m_absLytBar ) {
				m_absLytBar.StartSiblingAnimGoStop ( _st, _ed );
			}
		}
		
		public void SetVisibleTapGuide ( bool _isVisible )
		{
			if ( null != m_viewTapGuide ) {
				m_viewTapGuide.enabled	= _isVisible;
			}
		}
		
		public void SetEnableScreenTap ( bool _isEnable )
		{
			m_isEnableScreenTap	= _isEnable;
		}
		
		public void OnClick_ScreenTap ()
		{
			// The callback is optional, and a tap with no handler does nothing.
			if ( null != onClickScreenTap ) {
				onClickScreenTap ();
			}
		}
	}
}
