/*
 * Drives the event root menu. On start it writes the event's fixed play area into the shared
 * sortie data. It then runs a chain of server requests alongside the base info load, and continues
 * into the base start only when every request succeeded. The request results are kept in fields,
 * and the entry transition pushes them into the view before rebuilding it and starting the BGM.
 * Pressing the event-item button opens a character picker, and a chosen character leads into the
 * active-event menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LandeLor.Game.Dy.EventCommon;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1151
{
	//==============================================================
	/** @brief	イベントルートメニュー */
	//==============================================================
	public class RootMenu : BaseRootMenu
	{
		/// @brief  通信結果
		private BaseRootMenu.eNetResult m_net_resut_on_execute_start = BaseRootMenu.eNetResult.None;
		/// @brief   引き継ぎ用クラス
		private NetEventGetEventData netGetEventData;
		/// @brief	中身
		private RootMenuView myView
		{
			get
			{
				// Lazily casts the base's m_menuView and caches it. If the view is not a
				// RootMenuView, the cast gives null and is retried on the next access.
				if( m_myView == null )
				{
					m_myView = m_menuView as RootMenuView;
				}
				return m_myView;
			}
		}
		private RootMenuView m_myView;
		/** 開始処理 YieldReturn可 */
		protected override IEnumerator ExecuteStart()
		{
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;
			sortieData.playAreaID.questType = 8; // イベントは8なので固定
			sortieData.playAreaID.eventID = this.eventID;
			// World and stage indices are pinned to 1 before stageID is read for the stage request
			// below.
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.stageIndex = 1;

			// Reset to None first, because the loop below waits until the callback replaces None
			// with Success or Fail.
			m_net_resut_on_execute_start = BaseRootMenu.eNetResult.None;
			// Started without yield, so the network chain runs while the info load below proceeds.
			// Both must finish before the result is checked.
			this.StartCoroutine(
				this.co_networking_on_execute_start( 
					sortieData.playAreaID.stageID,
					( BaseRootMenu.eNetResult e ) => {
						m_net_resut_on_execute_start = e;
					} )
				);

			yield return this.StartCoroutine( this.co_loadinfo_on_execute_start() );
			while( m_net_resut_on_execute_start == BaseRootMenu.eNetResult.None )
			{
				yield return null;
			}

			// On Fail the base start is skipped. The entry and exit transitions also check this
			// field.
			if( m_net_resut_on_execute_start == BaseRootMenu.eNetResult.Fail ) yield break;

			yield return this.StartCoroutine( base.ExecuteStart() );
		}

		/** 開始演出処理 YieldReturn可 */
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Everything below reads m_net_activeEvInfo and netGetEventData, which are set only
			// when the whole network chain succeeded.
			if( m_net_resut_on_execute_start == BaseRootMenu.eNetResult.Fail ) yield break;
			//-------------------------------------
			this.myView.ActiveEventCondValue = m_net_activeEvInfo.retActiveEventRemVal;
			this.myView.eventPointHave = netGetEventData.retEventPointHave;
			// Cleared first, so the view gets an empty format when the message bank or its label
			// is missing.
			myView.StrFmtActiveEventCond = string.Empty;

			LanbeTix.MessageBank mb = MessageManager.Instance.GetBank( MessageBankName );
			if( mb != null )
			{
				myView.StrFmtActiveEventCond = mb.GetMessageByLabel( "info_active_event_value" );
			}

			myView.Rebuild();

			// Rebuild starts a view coroutine that keeps isRefreshing_ true until it ends. Waiting
			// here keeps the BGM and the base transition after the rebuilt view.
			while( myView.isRefreshing_ )
			{
				yield return null;
			}

			//-------------------------------------
			OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting( "BGM_RootMenu" );
			if( bgmSetting != null )
			{
				DyScene.Instance.PlayBGM( bgmSetting.BgmID );
			}

			yield return this.StartCoroutine( base.ExecuteEntryTransition() );
		}

		/** 終了演出処理 YieldReturn可 */
		protected override IEnumerator ExecuteExitTransition()
		{
			// 通常のリトライでは起動しない
			if( m_net_resut_on_execute_start == BaseRootMenu.eNetResult.Success )
			{
				yield return this.StartCoroutine( base.ExecuteExitTransition() );
			}

			// 遷移先が、アクティブイベントの場合は、バックのアクティブイベントへの遷移だけ、画面が白くなるのを防ぐためにフェードアウトさせる
			UIAssetManager.Type nxtTrans = nextTransition;
			// PREV is resolved to the transition from TransitionRoot.GetCrntTransition, so a back
			// move can still be matched against the active-event transition.
			if( nxtTrans == UIAssetManager.Type.PREV )
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			// Only when heading to the active-event menu: fade out and wait for the fade to end
			// before the exit completes.
			if( m_activeEventTransition == nxtTrans )
			{
				GameManager.FadeOut();
				while( GameManager.IsFading() )
				{
					yield return null;
				}
			}
		}

		/** 通信を行い成否を返す */
		protected override IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<BaseRootMenu.eNetResult> _callback)
		{
			// Both results are cleared first and stored only at the very end, so a failed chain
			// leaves them null.
			m_net_activeEvInfo = null;
			this.netGetEventData = null;
			NetEventGetEvent netEvent = new NetEventGetEvent( NetEventGetEvent.SceneType.None );
			// Six requests run one after another. After each, isLatestRequestNetSuccess decides
			// whether to report Fail to the callback and stop.
			yield return this.StartCoroutine( Co_RequestNet( netEvent ) );
			if( !isLatestRequestNetSuccess )
			{
				_callback( BaseRootMenu.eNetResult.Fail );
				yield break;
			}

			NetEventGetActiveEventInfo netInfo = new NetEventGetActiveEventInfo( eventID );
			yield return this.StartCoroutine( Co_RequestNet( netInfo ) );
			if( !this.isLatestRequestNetSuccess )
			{
				_callback( BaseRootMenu.eNetResult.Fail );
				yield break;
			}

			//-------------------------------------
			NetEventGetEventData netGetEventData = new NetEventGetEventData( eventID );
			yield return this.StartCoroutine( Co_RequestNet( netGetEventData ) );
			if( !isLatestRequestNetSuccess )
			{
				_callback( BaseRootMenu.eNetResult.Fail );
				yield break;
			}

			//------------------------------------------------------
			NetBattleGetStage netGetStage = new NetBattleGetStage( _battleStage, false );
			yield return this.StartCoroutine( Co_RequestNet( netGetStage ) );
			if( !isLatestRequestNetSuccess )
			{
				_callback( BaseRootMenu.eNetResult.Fail );
				yield break;
			}

			// Rebuilt from scratch: for each returned stage, its Normal-difficulty area list is
			// appended in stage order. A null or empty stage list leaves the list empty.
			m_areaDataList.Clear();
			if( netGetStage.retStageList != null && netGetStage.retStageList.Count > 0 )
			{
				for( int i = 0; i < netGetStage.retStageList.Count; ++i )
				{
					NetBattleGetStage.StageData stgData = netGetStage.retStageList[ i ];
					m_areaDataList.AddRange( stgData.diffStageDic[ DyConst.DifficultyType.Normal ].areaList );
				}
			}

			//------------------------------------------------------
			yield return this.StartCoroutine( Co_RequestNet( new NetUserGetItemList() ) );
			if( !isLatestRequestNetSuccess )
			{
				_callback( BaseRootMenu.eNetResult.Fail );
				yield break;
			}

			//_アクティブイベントでセレクトウインドウを開くので必要
			yield return this.StartCoroutine( Co_RequestNet( new NetClosetGetCharacterConditionList() ) );
			if( !isLatestRequestNetSuccess )
			{
				_callback( BaseRootMenu.eNetResult.Fail );
				yield break;
			}

			//-------------------------------------
			m_net_activeEvInfo = netInfo;
			this.netGetEventData = netGetEventData;

			_callback( BaseRootMenu.eNetResult.Success );
		}

		/** アクティブイベントへの遷移確認 */
		private IEnumerator Co_TryGoToActiveEvent( int _chara_id )
		{
			// Transitions only with a pic setting and a non-negative character id. The id is
			// passed as the single menu argument and the current menu is destroyed.
			if( null != m_picSetting && _chara_id >= 0 )
			{
				DyScene.Instance.IsNeedGenerateGroup = true;
				DyScene.Instance.MenuTransition( m_activeEventTransition, true, new object[] { _chara_id } );
			}
			yield break;

		}

		/// @brief  イベント過去キャラ補充押下
		public override void OnClick_UseEventItem()
		{
			// 親クラスでイベント補充ウィンドウを表示させないので、キャラセレクト画面を表示する

			MenuTouchManager.Instance.SetEnableApply( (int)MenuTouchManager.ApplyCategory.EventMenu, false );

			// リスト作成
			List<EvCmnCharaSelectWindow.CharaItemInfo> charaInfoList = new List<EvCmnCharaSelectWindow.CharaItemInfo>();
			// Every character is listed, enabled or not. isAnyEnable turns true as soon as one
			// passes the attendance and not-awakened filter.
			bool isAnyEnable = false;
			CharacterDatabase cdb = Database.Instance.chara;
			for( int i = 0; i < cdb.GetDataNum_(); ++i )
			{
				CharacterData cd = cdb.GetDataByIndex_( i );

				EvCmnCharaSelectWindow.CharaItemInfo item = new EvCmnCharaSelectWindow.CharaItemInfo();
				item.chara_id = cd.id;
				item.is_enable = ( cd.IsAttendance && !cd.status.flagArousal ); // 出勤しているキャラが対象＆覚醒済みは除外
				isAnyEnable |= item.is_enable;

				item.name_task1 = null;
				item.name_task2 = null;

				charaInfoList.Add( item );
			}

			// 出勤キャラ数が足りてない場合は未開催ポップアップ
			if( !isAnyEnable )
			{
				// With no eligible character, a system popup is shown instead of the picker.
				OpenSystemPopup( "active_not_start" );
				return;
			}

			// キャラセレクトウィンドウを開く
			EvCmnCharaSelectWindow.ViewSetting setting = new EvCmnCharaSelectWindow.ViewSetting();
			EvCmnCharaSelectWindow.OpenOnWindowManager(
				setting, 
				charaInfoList, 
				( EvCmnCharaSelectWindow w ) => {

					// A negative SelectCharaId means no choice was made, so touch on the event
					// menu is turned back on. Otherwise the transition coroutine takes over.
					if( w.SelectCharaId >= 0 )
					{
						this.StartCoroutine( Co_TryGoToActiveEvent( ( int )w.SelectCharaId ) );
					}
					else
					{
						MenuTouchManager.Instance.SetEnableApply( (int)MenuTouchManager.ApplyCategory.EventMenu, true );
					}

				} );
		}
	}
}
