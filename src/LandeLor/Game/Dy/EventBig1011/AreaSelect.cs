/*
 * Menu for choosing a shooting area. Setup wires the view's area, back and reward callbacks to
 * this class. Start waits for the event setting assets, takes the sound setting, requests the area
 * list, keeps a copy of it, and passes it with the bonus end date to the view before waiting for
 * its refresh. The entry transition plays the area-select BGM only when that request succeeded. An
 * area click stores the area id in the sortie data and moves to formation; a reward click opens an
 * overlay with that area's lists. Coming back from another menu triggers a fresh school event
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1011
{
	/// 「巡回」 メニュー処理.
	public class AreaSelect : QuestMenuBase
	{
		private AreaSelectView m_myView;

		/// <summary>
		/// Casts m_menuView on first use; the result is null if the view is not an AreaSelectView.
		/// </summary>
		private AreaSelectView myView { 
			get {
				if(m_myView == null) {
					m_myView = m_menuView as AreaSelectView;
				}
				return m_myView;
			}
		}

		private OpenEventSoundSetting m_sound_setting;
		private List<NetCampusGetShootingList.AreaData> shootAreaList;

		/// <summary>
		/// 初期化.
		/// </summary>
		protected override IEnumerator ExecuteSetup() {
			yield return StartCoroutine( base.ExecuteSetup() );

			myView.onClickArea = this.OnClick_Area;
			myView.onClickBack = this.OnClick_Back;
			myView.onClickReward = this.OnClick_Reward;
		}

		/// <summary>
		/// 開始処理.
		/// </summary>
		protected override IEnumerator ExecuteStart() {
			yield return StartCoroutine( base.ExecuteStart() );

			var	sdb = Database.Instance.school;
			var sortieData = sdb.sortieData;
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// 汎用設定読込
			OpenEventSettingAssetManager.Instance.LoadStart(sortieData.playAreaID.eventID, (OpenEventSettingAssetManager.openEventSettingAssets s ) => { 
				assets = s;
			});

			// Polls every frame until the loader callback hands over the assets.
			while (assets == null) { yield return null; }
			m_sound_setting = assets.GetAssetObject( "OpenEventSoundSetting" ) as OpenEventSoundSetting;

			int eventID = sortieData.playAreaID.eventID;
			NetCampusGetShootingList netGetShootingList = new NetCampusGetShootingList(eventID);
			yield return StartCoroutine( base.Co_RequestNet(netGetShootingList) );
			if( isLatestRequestNetSuccess == true ) {
				// ここで挟まるかもしれないので退避しておく
				this.shootAreaList = new List<NetCampusGetShootingList.AreaData>( netGetShootingList.retAreaList );
				m_myView.SetEventData(sdb.schoolFesBonusEndDate);
				m_myView.SetAreaList(this.shootAreaList);

				myView.Refresh();
				while (myView.isRefreshing_) { yield return null; }
			}
		}

		/// <summary>
		/// 開始演出処理.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition() {
			// When the list request failed, both the BGM and the base entry transition are
			// skipped.
			if( isLatestRequestNetSuccess == false ) {
				// リクエスト失敗しているので何もしない!
				yield break;
			}

			OpenEventSoundSetting.Data		bgmSetting = m_sound_setting.GetSoundSetting( "BGM_AreaSelect" );
			if( bgmSetting != null ) {
				DyScene.Instance.PlayBGM( bgmSetting.BgmID );
			}

			yield return StartCoroutine( base.ExecuteEntryTransition() );
		}

		/// <summary>
		/// 終了演出処理.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition() {
			yield return StartCoroutine( base.ExecuteExitTransition() );
		}

		/// <summary>
		/// 終了処理.
		/// </summary>
		protected override IEnumerator ExecuteEnd() {
			yield return StartCoroutine( base.ExecuteEnd() );
		}

		private NetCampusGetShootingList.AreaData getAreaData(Const.ShootingAreaType _type)
		{
			if( shootAreaList == null ) {
				return null;
			}

			foreach( var area in shootAreaList )
			{
				// Area indexes start at 1, so Easy (0) matches index 1 and Hard (2) matches index
				// 3; null means no list was loaded or nothing matched.
				if (area.index == (int)_type+1)
				{
					return area;
				}
			}
			return null;
		}

		public void OnClick_Area( Const.ShootingAreaType _area ) {
			// エリア選択メニュー表示 ※エリア詳細データも渡しておく
			var areaData = getAreaData(_area);
			if(areaData == null)
			{
				return;
			}

			var sortieData = Database.Instance.school.sortieData;
			// string.Copy stores a separate string instance in the sortie data.
			sortieData.playAreaID.areaID = string.Copy( areaData.areaID );

			// パーティ選択へ移動
			DyScene.Instance.MenuTransition( UIAssetManager.Type.Formation, true );
			// After the transition call, records this menu as the one to return to from the
			// shooter.
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.SetReserveReturnMenuFromShooter(this.transitionName, null);
		}

		public void OnClick_Reward( Const.ShootingAreaType _area ) {
			// 報酬リスト表示
			var areaData = getAreaData(_area);
			if(areaData == null)
			{
				return;
			}

			// The reward, rank, perfect and score lists are passed to the overlay in this order.
			var arg = new object[]{ areaData.rewardList, areaData.achieveRankList, areaData.achievePerfectList, areaData.achieveScoreList};
			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.AreaReward, arg, true );
		}

		public void OnClick_Back() {
			DyScene.Instance.PrevTransition();
		}


		/// <summary>
		/// 他のメニューから戻ってきたとき用処理 (派生用).
		/// </summary>
		protected override IEnumerator Co_CallbackComMenuTransitionMenu() {
			yield return StartCoroutine( base.Co_CallbackComMenuTransitionMenu() );
			NetSchoolGetEvent requestExchange = new NetSchoolGetEvent( 0, 0 );
			yield return StartCoroutine( base.Co_RequestNet( requestExchange ) );
		}


		/// <summary>
		/// 各処理中に発生したネットワークエラーを捕捉する処理.
		/// ここでリトライ処理が成功したら、isLatestRequestNetSuccessを true にすること!!
		/// </summary>
		protected override IEnumerator Co_CatchNetExceptionError( NetConst.ReturnCode _returnCode, NetBase _net ) {
			yield return StartCoroutine( base.Co_CatchNetExceptionError( _returnCode, _net ) );
		}
	}
}
