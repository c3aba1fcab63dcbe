/*
 * Runs a crystal-equipment screen for one character at a time. It loads the character's crystals
 * from the server and keeps three copies of the equipped-slot map and the registered-skill list:
 * base is the state as loaded, prev is a snapshot, and next holds the edits in progress. The
 * lifecycle overrides run in order. ExecuteSetup wires the view callbacks, ExecuteStart clears all
 * state, ExecuteEntryTransition builds the character lists and loads the first character through
 * Co_ChangeTarget, and ExecuteExitTransition sends pending edits. Drag, reset, auto and recycle
 * callbacks change the next map, then recompute the skills the equipped crystals offer. Edits are
 * committed whenever the target character changes or the screen is left and IsSomeChange reports a
 * difference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Game.UI;
using LandeLor.Net;
using CommonMenu4 = LandeLor.Game.Dy.CommonMenu2;


namespace LandeLor.Game.Dy
{
	public partial class CrystalChange : MenuBase
	{
		/// <summary>
		/// Describes one drag edit coming from the view: the source slot position and crystal data
		/// ID, and the target slot position and data ID. A value of -1 means unset;
		/// OnCallback_EditSlotToSlot reads a toDataID of -1 as a drop onto an empty slot.
		/// </summary>
		public class EditData
		{
			public int fromPos = -1;
			public long fromDataID = -1;
			public int toPos = -1;
			public long toDataID = -1;
		}

		CryChngView m_cryView = null;
		/// <summary>
		/// Looked up from the same GameObject on first access and cached after that.
		/// </summary>
		CryChngView cryView
		{
			get
			{
				if ( m_cryView == null ) { m_cryView = GetComponent<CryChngView>(); }
				return m_cryView;
			}
		}

		CryChngSkillPopup m_skillView = null;
		CryChngSkillPopup skillView
		{
			get
			{
				if ( m_skillView == null ) { m_skillView = GetComponent<CryChngSkillPopup>(); }
				return m_skillView;
			}
		}

		/// <summary>
		/// True while the skill popup is shown. The popup transitions set it, and
		/// ExecuteExitTransition reads it to choose which leave animation to play.
		/// </summary>
		bool m_isOpenPopup = false;
		int m_targetCharaID = -1;
		/// <summary>
		/// Response for the current character. While it is null, IsSomeChange and RegistSkill treat
		/// nothing as loaded. Once set, it supplies retSkillSlotCount and retCrystalSlotCount.
		/// </summary>
		NetClosetGetCharacterCrystals m_netCrystalData = null;

		/// <summary>
		/// Every character, sorted by the school sort settings, fed to the character-select window.
		/// The reserve list keeps only characters that pass the apraxia and attendance checks and
		/// drives the prev/next arrows.
		/// </summary>
		List<CharacterData> m_charaDataList = new List<CharacterData>();
		List<CharacterData> m_reserveCharaDataList = new List<CharacterData>();

		/// <summary>
		/// All crystals from the last response. m_appliedDataList is the filtered and sorted subset
		/// shown in the list.
		/// </summary>
		List<NetCrystalData> m_dataList = new List<NetCrystalData>();
		List<NetCrystalData> m_appliedDataList = new List<NetCrystalData>();
		/// <summary>
		/// The skill lists and the dictionaries come in base/prev/next sets; each dictionary maps
		/// slot position to crystal data ID. Only the next set is sent to the server and written to
		/// the database.
		/// </summary>
		List<SkillData> m_baseRegistSkillIDList = new List<SkillData>();
		List<SkillData> m_prevRegistSkillIDList = new List<SkillData>();
		List<SkillData> m_nextRegistSkillIDList = new List<SkillData>();
		Dictionary<int, long> m_baseRegistCrystalDic = new Dictionary<int, long>();
		Dictionary<int, long> m_prevRegistCrystalDic = new Dictionary<int, long>();
		Dictionary<int, long> m_nextRegistCrystalDic = new Dictionary<int, long>();
		/// <summary>
		/// Skills offered by the crystals in the next map. Each skill's level equals the number of
		/// equipped crystals carrying it.
		/// </summary>
		List<SkillData> m_exerciseSkillList = new List<SkillData>();


		// -----------------------------------
		// GUIManager functions

		protected override IEnumerator ExecuteSetup()
		{
			// ビュー設定
			{
				// Callbacks are assigned only after the view's setup wait ends.
				cryView.Setup();
				while ( cryView.isReady ) { yield return null; }

				cryView.onClickRecycle = OnClick_Recycle;
				cryView.onClickCrystal = OnClick_Crystal;
				cryView.onClickChangeSkill = OnClick_ChangeSkill;
				cryView.onClickReset = OnClick_Reset;
				cryView.onClickFilterSort = OnClick_FilterSort;
				cryView.onClickAuto = OnClick_Auto;
				cryView.onClickSkillDetail = OnClick_DetailSkill;
				cryView.onClickChangeChara = OnClick_ChangeChara;
				cryView.onClickChangeCharaPrev = OnClick_ChangeCharaPrev;
				cryView.onClickChangeCharaNext = OnClick_ChangeCharaNext;
				cryView.onCallbackEditListToSlot = OnCallback_EditListToSlot;
				cryView.onCallbackEditSlotToSlot = OnCallback_EditSlotToSlot;
				cryView.onCallbackEditRemove = OnCallback_EditRemove;
				cryView.onCallbackEditRecycle = OnCallback_EditRecycle;

				skillView.Setup();
				while ( skillView.isReady ) { yield return null; }

				skillView.onClickOK = OnClick_SkillPopupOK;
				skillView.onClickCancel = OnClick_SkillPopupCancel;
				skillView.onClickSkill = OnClick_DetailSkill;
			}
		}

		protected override IEnumerator ExecuteStart()
		{
			// Base start runs first, then both views restart before the state is cleared.
			yield return StartCoroutine( base.ExecuteStart() );

			cryView.Restart();
			while ( cryView.doRefreshing ) { yield return null; }

			skillView.Restart();
			while ( skillView.doRefreshing ) { yield return null; }

			// Clearing the response makes IsSomeChange return false until a character is loaded,
			// so a previous visit cannot trigger a commit.
			this.m_netCrystalData = null;
			m_charaDataList.Clear();
			m_reserveCharaDataList.Clear();

			m_dataList.Clear();
			m_appliedDataList.Clear();
			m_baseRegistSkillIDList.Clear();
			m_prevRegistSkillIDList.Clear();
			m_nextRegistSkillIDList.Clear();
			m_baseRegistCrystalDic.Clear();
			m_prevRegistCrystalDic.Clear();
			m_nextRegistCrystalDic.Clear();
			m_exerciseSkillList.Clear();

			// Switches the shared menu's user-info display to recycle mode; ExecuteEnd restores
			// the default.
			CommonMenu4 comMenu = DyScene.Instance.CommonMenu4Menu as CommonMenu4;
			if ( null != comMenu ) {
				comMenu.SwitchUserInfoDisplay( CommonMenuUserInfo.DisplayMode.Recycle );
			}
		}

		protected override IEnumerator ExecuteEnd()
		{
			cryView.Clear();
			while ( cryView.doRefreshing ) { yield return null; }

			skillView.Clear();
			while ( skillView.doRefreshing ) { yield return null; }

			CommonMenu4 comMenu = DyScene.Instance.CommonMenu4Menu as CommonMenu4;
			if ( null != comMenu ) {
				comMenu.SetDefaultUserInfoDisplay();
			}

			yield return StartCoroutine( base.ExecuteEnd() );
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			Student myRoot = TransitionManager.Get( UIAssetManager.Type.Student ) as Student;

			// The first character shown is whichever one the Student root has selected.
			m_targetCharaID = myRoot.selectedCharacterID;

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
			m_charaDataList.Clear();
			// Copies every character from the database, then sorts with the stored school sort key
			// and order.
			for ( int i = 0; i < cdb.GetDataNum_(); ++i ) {
				m_charaDataList.Add( cdb.GetDataByIndex_( i ) );
			}
			DataUtility.SortDataList( sdb.charaSortKey, sdb.charaSortOrder, m_charaDataList );

			m_reserveCharaDataList.Clear();
			// Only characters that are not apraxia-conditioned and are attending can be reached
			// with the arrow buttons.
			for ( int i = 0; i < m_charaDataList.Count; ++i ) {
				CharacterData data = m_charaDataList[i];
				if ( !data.isApraxiaCondition && data.IsAttendance ) {
					m_reserveCharaDataList.Add( data );
				}
			}

			// 最初に表示するキャラ
			yield return StartCoroutine( Co_ChangeTarget( m_targetCharaID, _doAppearCry: false ) );

			// メニューインジケータ表示
			CommonMenu4 comMenu = DyScene.Instance.CommonMenu4Menu;
			// Enables the back button and slides the menu in after the first character has loaded.
			comMenu.isEnableBackButton = true;
			comMenu.slideMgr.Appear();

			// 遷移演出
			cryView.AppearMain();
			// The main panel finishes appearing before the sub panel and the crystals start
			// together.
			while ( cryView.isPlayTransition ) { yield return null; }
			cryView.AppearSub();
			cryView.AppearCrystal();
			while ( cryView.isPlayTransition ) { yield return null; }

			Singleton<IndicatorController>.Instance.HideTips();
		}

		IEnumerator Co_CrystalEquipmentChange()
		{
			// Sends the next slot map as (data ID, position) pairs and the registered skill IDs in
			// list order. It then mirrors the same state into the local character data through
			// ApplyToDatabase.
			NetClosetChangeCharacterCrystals net = new NetClosetChangeCharacterCrystals();
			net.reqCharacterID = m_targetCharaID;
			foreach ( KeyValuePair<int, long> kvp in m_nextRegistCrystalDic ) {
				net.AddRequestCrystal( kvp.Value, kvp.Key );
			}
			for ( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
				SkillData skillData = m_nextRegistSkillIDList[i];
				net.AddRequestSkill( skillData.id );
			}
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( net ) );

			ApplyToDatabase();
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// Pending edits are committed, then the character list is requested again, before any
			// leave animation plays.
			if ( IsSomeChange() ) {
				yield return StartCoroutine( Co_CrystalEquipmentChange() );
				yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetClosetGetCharacterList() ) );
			}

			DyScene.Instance.CommonMenu4Menu.slideMgr.Leave();

			// When the skill popup is open, only it plays a leave animation; otherwise the sub and
			// main panels leave in that order.
			if ( IsVisible ) {
				if ( !m_isOpenPopup ) {
					cryView.LeaveSub();
					while ( cryView.isPlayTransition ) { yield return null; }

					cryView.LeaveMain();
					while ( cryView.isPlayTransition ) { yield return null; }
				} else {
					skillView.LeaveMain();
					while ( skillView.isPlayTransition ) { yield return null; }
				}
			}
			// Exit completes only once the shared slide menu reports it is hidden.
			while ( DyScene.Instance.CommonMenu4Menu.slideMgr.isShow ) {
				yield return null;
			}
		}

		IEnumerator Co_ChangeTarget( int _targetCharaID, bool _doAppearCry, bool _dontTouch = false )
		{
			// With _dontTouch, all touch input is blocked for the whole switch and restored at the
			// end.
			if ( _dontTouch ) { SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false ); }
			Singleton<IndicatorController>.Instance.Show();

			// The current character's edits are committed before the target changes, because the
			// commit uses m_targetCharaID and the next lists.
			if ( IsSomeChange() ) { yield return StartCoroutine( Co_CrystalEquipmentChange() ); }

			Student myRoot = TransitionManager.Get( UIAssetManager.Type.Student ) as Student;
			// Writing the ID back to the Student root keeps the selection when the screen is
			// reopened.
			myRoot.selectedCharacterID = _targetCharaID;

			this.m_targetCharaID = _targetCharaID;
			// A fresh request object is stored before sending, so later code reads slot counts
			// from this character's response.
			this.m_netCrystalData = new NetClosetGetCharacterCrystals();
			this.m_netCrystalData.reqCharacterID = m_targetCharaID;
			yield return StartCoroutine( Co_RequestNet( this.m_netCrystalData ) );

			// If the request fails, the view is not rebuilt, but the indicator is still hidden and
			// touch is restored.
			if ( isLatestRequestNetSuccess ) {
				SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
				CharacterData charaData = SingletonBehaviour<Database>.Instance.chara.GetData_( m_targetCharaID );

				// Must run before the view setters, which are given the lists and dictionary that
				// it has just refilled.
				SetupCharacterCrystalData( charaData, this.m_netCrystalData );
				cryView.SetUICamera( DyUtility.FindUICamera() );
				cryView.SetCrystalDataList( m_dataList, m_appliedDataList );
				cryView.SetRegistCrystalDataDic( m_nextRegistCrystalDic );
				cryView.SetRegistSkillDataList( m_nextRegistSkillIDList );
				cryView.SetCharacterCrystalData( charaData, this.m_netCrystalData );
				cryView.SetFilterSortKey( sdb.crystalFilterKey, sdb.crystalSortKey, sdb.crystalSortOrder );
				cryView.Rebuild();
				while ( cryView.isRefreshing_ ) { yield return null; }

				if ( _doAppearCry ) {
					cryView.AppearCrystal();
					while ( cryView.isPlayTransition ) { yield return null; }
				}
			}

			Singleton<IndicatorController>.Instance.Hide();
			if ( _dontTouch ) { SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true ); }
		}

		IEnumerator Co_TransitionCrystalToSkill()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			// Builds the popup from the current offered skills and the next registrations;
			// m_isOpenPopup is set only after the appear animation ends.
			skillView.Rebuild( m_netCrystalData, m_exerciseSkillList, m_nextRegistSkillIDList );
			while ( cryView.isRefreshing_ ) { yield return null; }

			skillView.AppearMain();
			while ( skillView.isPlayTransition ) { yield return null; }

			m_isOpenPopup = true;
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
		}

		IEnumerator Co_TransitionSkillToCrystal()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			// Touch stays disabled until the popup has fully left and the flag is cleared.
			skillView.LeaveMain();
			while ( skillView.isPlayTransition ) { yield return null; }

			m_isOpenPopup = false;
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
		}

		IEnumerator Co_RecycleCrystal( long _dataID, int _ID, bool isEquip )
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			// isEquip comes from the crystal's server-side equip flag. The next map never holds
			// the crystal here, so committing first sends an equipment set without it before the
			// recycle request.
			if ( isEquip ) {
				yield return StartCoroutine( Co_CrystalEquipmentChange() );
			}

			NetClosetRecycle net = new NetClosetRecycle();
			net.reqRecycleType = NetClosetData.TargetType.Crystal;
			net.reqDataID = _dataID;
			yield return StartCoroutine( Co_RequestNet( net ) );

			// On success the result message, with the crystal's name filled in, is shown first.
			// After it closes, the user info refreshes and ApplyRecycle removes the crystal
			// locally.
			if ( isLatestRequestNetSuccess ) {
				// 結果
				PopupWindow sysPop = GameManager.Instance.systemPopup;
				string msg = Singleton<MessageManager>.Instance.GetMessage( "day", "crystal_recycle_result" );
				string crystal_name = SingletonBehaviour<Database>.Instance.crystal.GetCrystalName( _ID );
				msg = string.Format( msg, crystal_name );
				sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
				sysPop.SetupButtonText( PopupWindow.ButtonTextType.Yes );
				sysPop.SetupText( string.Empty, msg );
				sysPop.onClosed = () => { sysPop.onClosed = null; };
				sysPop.Open();
				while ( sysPop.visible ) { yield return null; }

				CommonMenu4 menu = DyScene.Instance.CommonMenu4Menu as CommonMenu4;
				if ( menu != null ) {
					menu.UpdateUserInfo();
				}

				ApplyRecycle( _dataID );
			}

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
		}

		IEnumerator Co_CancelSkillRegist()
		{
			// Rebuilding from m_nextRegistSkillIDList throws away the popup's unsaved edits while
			// the popup stays open.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			skillView.Rebuild( m_netCrystalData, m_exerciseSkillList, m_nextRegistSkillIDList );
			while ( cryView.isRefreshing_ ) { yield return null; }

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
		}


		public void ApplyToDatabase()
		{
			// Resets all seven boosts and the skill list, then rebuilds them from the next map and
			// the next skill list. For example, two equipped crystals with boostHP 5 and 3 give a
			// boostHP of 8.
			CharacterData charaData = SingletonBehaviour<Database>.Instance.chara.GetData_( this.m_targetCharaID );

			charaData.status.boostHP = 0.0f;
			charaData.status.boostAttack = 0.0f;
			charaData.status.boostDefense = 0.0f;
			charaData.status.boostEvasion = 0.0f;
			charaData.status.boostReload = 0.0f;
			charaData.status.boostPrecision = 0.0f;
			charaData.status.boostFOV = 0.0f;
			charaData.status.characterSkillList.Clear();

			if ( charaData != null ) {
				// ステータス
				foreach ( KeyValuePair<int, long> kvp in m_nextRegistCrystalDic ) {
					// The crystal is looked up through the view; data IDs it cannot resolve add
					// nothing.
					NetCrystalData crystalData = cryView.GetCrystalData( kvp.Value );
					if ( crystalData == null ) { continue; }

					charaData.status.boostHP += crystalData.boostHP;
					charaData.status.boostAttack += crystalData.boostAttack;
					charaData.status.boostDefense += crystalData.boostDefense;
					charaData.status.boostEvasion += crystalData.boostEvasion;
					charaData.status.boostReload += crystalData.boostReload;
					charaData.status.boostPrecision += crystalData.boostPrecision;
					charaData.status.boostFOV += crystalData.boostFOV;
				}

				// スキル
				for ( int i = 0; i < m_nextRegistSkillIDList.Count; ++i ) {
					SkillData skillData = m_nextRegistSkillIDList[i];

					// Skills are stored as new SkillData copies, so the character does not share
					// objects with this menu's lists.
					charaData.status.characterSkillList.Add( new SkillData( skillData ) );
				}
			}
		}


		Dictionary<int, long> GenerateAutoSlot( DataConst.AutoKey _key )
		{
			// Orders a copy of all crystals by the chosen stat, highest first, and fills slot keys
			// 0, 1, 2 and so on with the top entries. For example, 3 slots and 5 crystals give
			// keys 0 to 2; 2 crystals and 3 slots give only keys 0 and 1.
			Dictionary<int, long> ret = new Dictionary<int, long>();

			// Sorting a copy keeps m_dataList in its received order.
			List<NetCrystalData> backupList = new List<NetCrystalData>( m_dataList );
			backupList.Sort( ( _x, _y ) => {
				switch ( _key ) {
					case DataConst.AutoKey.Attack:
						return (int)( _y.attack - _x.attack );
					case DataConst.AutoKey.Defense:
						return (int)( _y.defense - _x.defense );
					case DataConst.AutoKey.Evasion:
						return (int)( _y.evasion - _x.evasion );
					case DataConst.AutoKey.Precision:
						return (int)( _y.precision - _x.precision );
					default:
						// An unknown key compares every pair as equal, so the resulting order is
						// not defined by any stat.
						return 0;
				}
			} );

			int slotCount = cryView.charaCrystalData.retCrystalSlotCount;
			int totalCount = backupList.Count;
			for ( int i = 0; i < slotCount && i < totalCount; ++i ) {
				ret.Add( i, backupList[i].dataID );
			}

			return ret;
		}


		/// <summary>
		/// 「クリスタルを回収ボタン」を押した時
		/// </summary>
		public void OnClick_Recycle()
		{
			// Touch stays blocked until the explanation popup closes.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			// 回収の説明
			string msg = Singleton<MessageManager>.Instance.GetMessage( "day", "crystal_recycle_icon_message" );
			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			popup.SetupButtonText( PopupWindow.ButtonTextType.Yes );
			popup.SetupText( string.Empty, msg );
			popup.onClosed = () => {
				popup.onClosed = null;
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
			};
			popup.Open();
		}


		/// <summary>
		/// 「スキルを確認する」を押した時
		/// </summary>
		public void OnClick_ChangeSkill()
		{
			StartCoroutine( Co_TransitionCrystalToSkill() );
		}


		/// <summary>
		/// 「外す」の時
		/// </summary>
		public void OnClick_Reset()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			string msg = Singleton<MessageManager>.Instance.GetMessage( "day", "crystal_reset_confirm" );
			bool doReset = false;
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			// Buttons are No then Yes, so index 1 means Yes.
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.No ,PopupWindow.ButtonTextType.Yes );
			sysPop.SetupText( string.Empty, msg );
			sysPop.onClick = ( int _idx ) => {
				sysPop.onClick = null;
				doReset = _idx == 1;
			};
			sysPop.onClosed = () => {
				sysPop.onClosed = null;
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
				// Touch is re-enabled before ApplyReset runs.
				if ( doReset ) { ApplyReset(); }
			};
			sysPop.Open();
		}


		/// <summary>
		/// ゴミ箱ボタン押下後コールバック
		/// </summary>
		public void OnCallback_Recycle( long dataID, int _ID, bool isEquip )
		{
			// A negative data ID means no crystal, so nothing happens.
			if ( dataID < 0 ) {
				return;
			}

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			bool isEquipment = false;
			// A crystal in the next map cannot be recycled; the user is only told so.
			foreach ( KeyValuePair<int, long> kvp in m_nextRegistCrystalDic ) {
				if ( kvp.Value == dataID ) {
					isEquipment = true;
					break;
				}
			}

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			if ( isEquipment ) {
				// 装着中はNG
				string msg = Singleton<MessageManager>.Instance.GetMessage( "day", "crystal_not_recycle" );
				sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
				sysPop.SetupButtonText( PopupWindow.ButtonTextType.Yes );
				sysPop.SetupText( string.Empty, msg );
				sysPop.onClosed = () => {
					sysPop.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
				};
			}
			else {
				// 回収確認
				bool doRecycle = false;
				string msg = Singleton<MessageManager>.Instance.GetMessage( "day", "crystal_recycle_confirm" );
				string crystal_name = SingletonBehaviour<Database>.Instance.crystal.GetCrystalName( _ID );
				msg = string.Format( msg, crystal_name );
				sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
				sysPop.SetupButtonText( PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes );
				sysPop.SetupText( string.Empty, msg );
				sysPop.onClick = ( int _idx ) => {
					// Index 1 is the Yes button of the No/Yes pair.
					doRecycle = _idx == 1;
				};
				sysPop.onClosed = () => {
					sysPop.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
					// The recycle coroutine starts only after the popup has closed.
					if ( doRecycle ) { StartCoroutine( Co_RecycleCrystal( dataID, _ID, isEquip ) ); }
				};
			}
			sysPop.Open();
		}


		/// <summary>
		/// スキル演出のOKボタンを押した時の
		/// </summary>
		public void OnClick_SkillPopupOK()
		{
			// Takes the popup's registration list as the new next list, then refreshes the status
			// panels before the popup leaves.
			m_nextRegistSkillIDList.Clear();
			m_nextRegistSkillIDList.AddRange( skillView.registSkillList );

			cryView.RefreshCharaStatus();
			cryView.RefreshSkillStatus();

			StartCoroutine( Co_TransitionSkillToCrystal() );
		}


		/// <summary>
		/// スキル演出のキャンセルボタンを押した時
		/// </summary>
		public void OnClick_SkillPopupCancel()
		{
			// Checks whether the popup's list holds the same skill IDs as the next list, ignoring
			// order. For example, next [A,B] and popup [B,A] give a count of 2 each, so the popup
			// closes with no prompt.
			int iCount = 0;
			int iBaseCount = m_nextRegistSkillIDList.Count;
			int iNextCount = skillView.registSkillList.Count;
			if ( iBaseCount == iNextCount ) {
				for ( int i = 0; i < iNextCount; i++ ) {
					SkillData nextSkillData = m_nextRegistSkillIDList[i];
					for ( int j = 0; j < skillView.registSkillList.Count; j++ ) {
						SkillData baseSkillData = skillView.registSkillList[j];
						if ( nextSkillData.id == baseSkillData.id ) {
							iCount++;
							break;
						}
					}
				}
			}
			if ( iNextCount == iCount && iBaseCount == iCount ) {
				StartCoroutine( Co_TransitionSkillToCrystal() );
				return;
			}

			// If the lists differ, the user is asked to confirm. Yes runs Co_CancelSkillRegist,
			// which reverts the popup's list but leaves the popup open.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, false );

			bool isApply = false;
			string msg = Singleton<MessageManager>.Instance.GetMessage( "day", "crystal_confirm_skill_regist_cancel" );
			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
			popup.SetupButtonText( PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes );
			popup.SetupText( string.Empty, msg );
			popup.onClick = ( int idx ) => {
				popup.onClick = null;
				isApply = ( idx == 1 );
			};
			popup.onClosed = () => {
				popup.onClosed = null;
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( MenuTouchManager.Target.All, true );
				if ( isApply ) { StartCoroutine( Co_CancelSkillRegist() ); }
			};
			popup.Open();
		}


		/// <summary>
		///「自動」の時
		/// </summary>
		public void OnClick_Auto()
		{
			// configStatus is static and shared with the sort popup, so it is cleared and refilled
			// before each opening.
			CmnSortListPopupMenu.configStatus.Clear();
			CmnSortListPopupMenu.configStatus.useType = CmnSortListPopup.UseType.Auto;
			CmnSortListPopupMenu.configStatus.autoKeys.AddRange( DataConst.CRYSTAL_AUTO_KEYS );
			CmnSortListPopupMenu.configStatus.onClickOk = this.OnClick_AutoPopupOK;
			DyScene.Instance.ChildMenuOverTransition( UIAssetManager.Type.CmnSortListPopup );
		}


		/// <summary>
		///「並び替え」を押した時
		/// </summary>
		public void OnClick_FilterSort()
		{
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			// ソート用
			CmnSortListPopupMenu.configStatus.Clear();
			CmnSortListPopupMenu.configStatus.useType = CmnSortListPopup.UseType.Sort2;
			CmnSortListPopupMenu.configStatus.sortKeys.AddRange( DataConst.CRYSTAL_SORT_KEYS );
			CmnSortListPopupMenu.configStatus.defaultFilterKey = sdb.crystalFilterKey;
			CmnSortListPopupMenu.configStatus.defaultSortKey = sdb.crystalSortKey;
			CmnSortListPopupMenu.configStatus.defaultSortOrder = sdb.crystalSortOrder;
			CmnSortListPopupMenu.configStatus.onClickOk = this.OnClick_FilterSortPopupOK;

			DyScene.Instance.ChildMenuOverTransition( UIAssetManager.Type.CmnSortListPopup );
		}


		/// <summary>
		/// 選択中自動設定の「OK」を押した時
		/// </summary>
		public void OnClick_AutoPopupOK( CmnSortListPopupMenu _popup )
		{
			DataConst.AutoKey autoKey = _popup.selectedAutoKey;
			// None is ignored, so the slots stay unchanged.
			if ( autoKey != DataConst.AutoKey.None ) {
				Dictionary<int, long> autoSlotCrystalDic = GenerateAutoSlot( autoKey );
				ApplyAutoSetting( autoSlotCrystalDic );
			}
		}


		/// <summary>
		/// 間隔指定のソート・フィルターの時の「OK」を押した時
		/// </summary>
		public void OnClick_FilterSortPopupOK( CmnSortListPopupMenu _popup )
		{
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			// Saves and refilters only when the filter, sort key or order actually changed.
			if ( _popup.selectedFilterKey != sdb.crystalFilterKey || _popup.selectedSortKey != sdb.crystalSortKey || _popup.selectedSortOrder != sdb.crystalSortOrder ) {
				// api相談不要
				sdb.crystalFilterKey = _popup.selectedFilterKey;
				sdb.crystalSortKey = _popup.selectedSortKey;
				sdb.crystalSortOrder = _popup.selectedSortOrder;
				sdb.SaveOperationInfo();

				m_appliedDataList.Clear();
				DataUtility.FilterDataList( sdb.crystalFilterKey, m_dataList, m_appliedDataList );
				DataUtility.SortDataList( sdb.crystalSortKey, sdb.crystalSortOrder, m_appliedDataList );
				cryView.SetFilterSortKey( sdb.crystalFilterKey, sdb.crystalSortKey, sdb.crystalSortOrder );
				cryView.ApplyFilterSort();
			}
		}


		/// <summary>
		/// 「キャラ切り替え」のタッチ時コールバック
		/// </summary>
		public void OnClick_ChangeChara()
		{
			// Stays the current ID unless a character is clicked. Closing the window switches the
			// target only when the choice differs.
			int selectCharaID = m_targetCharaID;
			SingletonMonoBehaviour<WindowManager>.Instance.OpenOver( UIAssetManager.Type.CryChngCharaSelWindow, ( _window ) => {
				CmnCharaSelectWindow ctrlWindow = _window as CmnCharaSelectWindow;
				ctrlWindow.SetSelectCharacterID( m_targetCharaID );
				ctrlWindow.SetCharacterDataList( m_charaDataList );
				ctrlWindow.onClickChara = ( _charaID ) => {
					ctrlWindow.onClickChara = null;
					selectCharaID = _charaID;
				};
				ctrlWindow.onClosed = () => {
					ctrlWindow.onClosed = null;
					if ( selectCharaID != m_targetCharaID ) {
						StartCoroutine( Co_ChangeTarget( selectCharaID, _doAppearCry: true, _dontTouch: true ) );
					}
				};
			} );
		}


		/// <summary>
		/// 「キャラ切り替え（前）」のタッチ時コールバック
		/// </summary>
		public void OnClick_ChangeCharaPrev()
		{
			OnClick_ChangeCharaArrow( -1 );
		}


		/// <summary>
		/// 「キャラ切り替え（次）」のタッチ時コールバック
		/// </summary>
		public void OnClick_ChangeCharaNext()
		{
			OnClick_ChangeCharaArrow( 1 );
		}


		private void OnClick_ChangeCharaArrow( int _addIndexValue )
		{
			// Starts from index 0 if the current character is not in the reserve list, then wraps
			// at both ends. For example, with 4 entries, index 0 minus 1 becomes 3, and index 3
			// plus 1 becomes 0.
			int selectIndex = 0;
			for ( int i = 0; i < m_reserveCharaDataList.Count; ++i ) {
				if ( m_reserveCharaDataList[i].id == m_targetCharaID ) {
					selectIndex = i;
					break;
				}
			}
			selectIndex += _addIndexValue;
			if ( selectIndex < 0 ) { selectIndex = m_reserveCharaDataList.Count - 1; }
			if (m_reserveCharaDataList.Count <= selectIndex) { selectIndex = 0; }

			StartCoroutine( Co_ChangeTarget( m_reserveCharaDataList[selectIndex].id, _doAppearCry: true, _dontTouch: true ) );
		}


		void SetupCharacterCrystalData( CharacterData _charaData, NetClosetGetCharacterCrystals _charaCryData )
		{
			// Rebuilds every list from the response, so any earlier edits for another character
			// are dropped.
			this.m_dataList.Clear();
			this.m_appliedDataList.Clear();
			this.m_dataList.AddRange( _charaCryData.retCrystalList );
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			DataUtility.FilterDataList( sdb.crystalFilterKey, m_dataList, m_appliedDataList );
			DataUtility.SortDataList( sdb.crystalSortKey, sdb.crystalSortOrder, m_appliedDataList );

			this.m_baseRegistCrystalDic.Clear();
			this.m_baseRegistSkillIDList.Clear();
			this.m_prevRegistCrystalDic.Clear();
			this.m_prevRegistSkillIDList.Clear();
			this.m_nextRegistCrystalDic.Clear();
			this.m_nextRegistSkillIDList.Clear();

			for ( int i = 0; i < _charaCryData.retCrystalList.Count; i++ ) {
				NetCrystalData crystalData = _charaCryData.retCrystalList[i];

				if ( crystalData.isEquip ) {
					// All three maps start from the crystals the server flags as equipped, keyed
					// by position. Dictionary.Add throws if two equipped crystals share a
					// position.
					this.m_baseRegistCrystalDic.Add( crystalData.position, crystalData.dataID );
					this.m_prevRegistCrystalDic.Add( crystalData.position, crystalData.dataID );
					this.m_nextRegistCrystalDic.Add( crystalData.position, crystalData.dataID );
				}
			}

			// The offered skills must be computed before RegistSkill, which only accepts skills
			// found in m_exerciseSkillList.
			UpdateExerciseSkillList();

			for ( int i = 0; i < _charaData.status.characterSkillList.Count; i++ ) {
				// Re-registers the character's saved skills in their stored order. A skill is
				// skipped if no equipped crystal offers it or the slots are full.
				RegistSkill( _charaData.status.characterSkillList[i].id );
			}

			for ( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
				SkillData skillData = m_nextRegistSkillIDList[i];
				// Base and prev keep their own copies, so later level changes in the next entries
				// do not change them.
				this.m_baseRegistSkillIDList.Add( new SkillData( skillData ) );
				this.m_prevRegistSkillIDList.Add( new SkillData( skillData ) );
			}
		}


		public void ApplyReset()
		{
			// 今回装着情報を初期化
			m_nextRegistCrystalDic.Clear();
			// Restores the next map from base, dropping crystals no longer present in m_dataList,
			// such as ones recycled since loading.
			foreach ( KeyValuePair<int, long> kvp in m_baseRegistCrystalDic ) {
				NetCrystalData netCrystalData = GetCrystalDataByDataID( kvp.Value );
				if ( netCrystalData != null ) {
					m_nextRegistCrystalDic.Add( kvp.Key, kvp.Value );
				}
			}

			// スキル
			m_nextRegistSkillIDList.Clear();
			UpdateExerciseSkillList();
			// Re-registers base skills in base order, but only those the restored crystals still
			// offer.
			for ( int i = 0; i < m_baseRegistSkillIDList.Count; i++ ) {
				int targetSkillID = m_baseRegistSkillIDList[i].id;
				SkillData targetSkillData = null;
				for ( int j = 0; j < m_exerciseSkillList.Count; j++ ) {
					if ( m_exerciseSkillList[j].id == targetSkillID ) {
						targetSkillData = m_exerciseSkillList[j];
						break;
					}
				}
				if ( targetSkillData != null ) {
					RegistSkill( targetSkillData.id );
				}
			}

			cryView.ApplyReset();
		}


		public void ApplyRecycle( long _dataID )
		{
			// Removes the crystal from the next and prev maps and from the full list. The base map
			// is left as it is, so IsSomeChange reports a difference if the crystal was equipped
			// at load.
			int position = -1;
			foreach ( KeyValuePair<int, long> kvp in m_nextRegistCrystalDic ) {
				if ( kvp.Value == _dataID ) {
					position = kvp.Key;
					break;
				}
			}
			if ( 0 <= position ) {
				m_nextRegistCrystalDic.Remove( position );
			}

			position = -1;
			foreach ( KeyValuePair<int, long> kvp in m_prevRegistCrystalDic ) {
				if ( kvp.Value == _dataID ) {
					position = kvp.Key;
					break;
				}
			}
			if ( 0 <= position ) {
				m_prevRegistCrystalDic.Remove( position );
			}

			NetCrystalData targetData = null;
			for ( int i = 0; i < m_dataList.Count; i++ ) {
				if ( _dataID == m_dataList[i].dataID ) {
					targetData = m_dataList[i];
					break;
				}
			}
			if ( targetData != null ) {
				m_dataList.Remove( targetData );
			}

			m_appliedDataList.Clear();
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			DataUtility.FilterDataList( sdb.crystalFilterKey, m_dataList, m_appliedDataList );
			DataUtility.SortDataList( sdb.crystalSortKey, sdb.crystalSortOrder, m_appliedDataList );

			UpdateExerciseSkillList();

			// prev is resnapshotted from the next list after the offered skills are recomputed.
			m_prevRegistSkillIDList.Clear();
			for ( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
				SkillData skillData = m_nextRegistSkillIDList[i];
				m_prevRegistSkillIDList.Add( new SkillData( skillData ) );
			}

			cryView.ApplyRecycle();
		}


		public void ApplyAutoSetting( Dictionary<int, long> _registList )
		{
			// 装着情報を強制置換
			m_nextRegistCrystalDic.Clear();
			foreach ( KeyValuePair<int, long> kvp in _registList ) {
				m_nextRegistCrystalDic.Add( kvp.Key, kvp.Value );
			}

			m_nextRegistSkillIDList.Clear();
			UpdateExerciseSkillList();
			// Registers offered skills in m_exerciseSkillList order until retSkillSlotCount is
			// reached.
			for ( int i = 0; i < m_exerciseSkillList.Count && i < m_netCrystalData.retSkillSlotCount; i++ ) {
				SkillData data = m_exerciseSkillList[i];
				RegistSkill( data.id );
			}

			// 表示更新
			cryView.RefreshList();
			cryView.RefreshSlot();
			cryView.RefreshCharaStatus();
			cryView.RefreshSkillStatus();
			cryView.RefreshRegistCrystalInfo();
		}


		/// <summary>
		/// スキル演出の並べ替えを行った時
		/// </summary>
		public void ApplyRegistSkill( List<SkillData> _skillList )
		{
			// The given list replaces the next registrations as is, with no slot-count or
			// offered-skill check.
			m_nextRegistSkillIDList.Clear();
			m_nextRegistSkillIDList.AddRange( _skillList );

			cryView.RefreshCharaStatus();
			cryView.RefreshSkillStatus();
		}


		private void UpdateExerciseSkillList( List<SkillData> _lvupList = null )
		{
			// When a list is passed, it first receives copies of the old offered skills so levels
			// can be compared afterwards.
			if ( _lvupList != null ) {
				_lvupList.Clear();
				for ( int i = 0; i < m_exerciseSkillList.Count; i++ ) {
					SkillData newData = new SkillData( m_exerciseSkillList[i] );
					_lvupList.Add( newData );
				}
			}

			m_exerciseSkillList.Clear();
			// Counts, per skill, how many equipped crystals carry it; crystals with a skillID of 0
			// or less add nothing. For example, equipped crystals with skills 7, 7 and 9 give
			// skill 7 at level 2 and skill 9 at level 1.
			foreach ( KeyValuePair<int, long> kvp in m_nextRegistCrystalDic ) {
				for ( int i = 0; i < m_dataList.Count; i++ ) {
					NetCrystalData data = m_dataList[i];
					if ( data.skillID <= 0 ) { continue; }

					if ( data.dataID == kvp.Value ) {
						SkillData updateData = null;
						for ( int j = 0; j < m_exerciseSkillList.Count; j++ ) {
							if ( m_exerciseSkillList[j].id == data.skillID ) {
								updateData = m_exerciseSkillList[j];
								break;
							}
						}
						if ( updateData == null ) {
							updateData = new SkillData( data.skillID );
							updateData.level = 0;
							m_exerciseSkillList.Add( updateData );
						}
						updateData.level++;
						break;
					}
				}
			}

			List<SkillData> tmpRegistList = new List<SkillData>();
			// Swaps each registered entry for the newly built entry with the same ID, so
			// registered levels follow the new counts. Registered skills that are no longer
			// offered are dropped.
			for ( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
				SkillData nextData = m_nextRegistSkillIDList[i];
				for ( int j = 0; j < m_exerciseSkillList.Count; j++ ) {
					SkillData exerciseData = m_exerciseSkillList[j];
					if ( nextData.id == exerciseData.id ) {
						tmpRegistList.Add( exerciseData );
						break;
					}
				}
			}
			m_nextRegistSkillIDList.Clear();
			m_nextRegistSkillIDList.AddRange( tmpRegistList );

			// Removes old entries whose level did not rise. What remains are skills that levelled
			// up, plus skills no longer offered; new skills never appear. For example, skill 7
			// going from level 1 to 2 stays in the list.
			if ( _lvupList != null ) {
				tmpRegistList.Clear();
				tmpRegistList.AddRange( _lvupList );
				for ( int i = 0; i < m_exerciseSkillList.Count; i++ ) {
					SkillData data = m_exerciseSkillList[i];
					for ( int j = 0; j < tmpRegistList.Count; j++ ) {
						if ( data.id == tmpRegistList[j].id ) {
							if ( data.level <= tmpRegistList[j].level ) { _lvupList.Remove( tmpRegistList[j] ); }
							break;
						}
					}
				}
			}
			tmpRegistList.Clear();
			tmpRegistList = null;
		}


		private bool RegistSkill( int _skillID )
		{
			// Returns false when nothing is loaded, the slots are full, the skill is not offered,
			// or the skill is already registered.
			if ( m_netCrystalData == null ) { return false; }
			if ( m_nextRegistSkillIDList.Count >= m_netCrystalData.retSkillSlotCount ) { return false; }

			SkillData newSkillData = null;
			for ( int i = 0; i < m_exerciseSkillList.Count; i++ ) {
				if ( m_exerciseSkillList[i].id == _skillID ) {
					newSkillData = m_exerciseSkillList[i];
					break;
				}
			}
			if ( newSkillData != null ) {
				bool hasRegist = false;
				for ( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
					if ( m_nextRegistSkillIDList[i].id == newSkillData.id ) {
						hasRegist = true;
						break;
					}
				}
				if ( !hasRegist ) {
					// Adds the same object held in m_exerciseSkillList, not a copy.
					m_nextRegistSkillIDList.Add( newSkillData );
					return true;
				}
			}

			return false;
		}


		private bool UnregistSkill( int _skillID )
		{
			// Removes only the first entry with the given ID.
			for ( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
				if ( m_nextRegistSkillIDList[i].id == _skillID ) {
					m_nextRegistSkillIDList.RemoveAt( i );
					return true;
				}
			}
			return false;
		}


		public bool IsSomeChange()
		{
			// With no loaded response, nothing counts as changed.
			if ( m_netCrystalData == null ) {
				return false;
			}
			if ( m_baseRegistSkillIDList.Count != m_nextRegistSkillIDList.Count ) { return true; }
			if ( m_baseRegistCrystalDic.Count != m_nextRegistCrystalDic.Count ) { return true; }

			// Skills are compared pairwise in order, so reordering the same skills counts as a
			// change, and so does a level difference.
			for ( int i = 0, max = m_baseRegistSkillIDList.Count; i < max; i++ ) {
				SkillData baseSkillData = m_baseRegistSkillIDList[i];
				SkillData nextSkillData = m_nextRegistSkillIDList[i];
				if ( baseSkillData.id != nextSkillData.id ) { return true; }
				if ( baseSkillData.level != nextSkillData.level ) { return true; }
			}

			// Checks slots 0 up to the slot count for presence and data ID. For example, base
			// {0:100} against next {1:100} differs at slot 0.
			for ( int i = 0; i < m_netCrystalData.retCrystalSlotCount; i++ ) {
				long baseDataID;
				bool baseHas = m_baseRegistCrystalDic.TryGetValue( i, out baseDataID );
				long nextDataID;
				bool nextHas = m_nextRegistCrystalDic.TryGetValue( i, out nextDataID );
				if ( baseHas != nextHas ) { return true; }
				if ( baseHas && baseDataID != nextDataID ) { return true; }
			}

			return false;
		}


		private NetCrystalData GetCrystalDataByDataID( long _dataID )
		{
			// Linear search by data ID; returns null when not found.
			for ( int i = 0; i < m_dataList.Count; i++ ) {
				if ( m_dataList[i].dataID == _dataID ) {
					return m_dataList[i];
				}
			}
			return null;
		}


		public void OnClick_Crystal( long _dataID )
		{
			NetCrystalData crystalData = GetCrystalDataByDataID( _dataID );
			cryView.crystalStatusPopup.crystalData = crystalData;
			cryView.crystalStatusPopup.UpdateDisplay();
			cryView.crystalStatusPopup.Appear();
		}


		private void OnCallback_EditListToSlot( EditData _editData )
		{
			NetCrystalData crystalData = GetCrystalDataByDataID( _editData.fromDataID );

			// Places the dragged crystal into the target slot, replacing any crystal already
			// there.
			if ( !m_nextRegistCrystalDic.ContainsKey( _editData.toPos ) ) {
				m_nextRegistCrystalDic.Add( _editData.toPos, crystalData.dataID );
			}
			else {
				m_nextRegistCrystalDic[_editData.toPos] = crystalData.dataID;
			}

			List<SkillData> lvUpList = new List<SkillData>();
			// Recomputes the offered skills while recording which existing skills gained a level,
			// then tries to register the dropped crystal's skill.
			UpdateExerciseSkillList( lvUpList );

			NetCrystalData data = GetCrystalDataByDataID( _editData.fromDataID );
			if ( data != null ) {
				RegistSkill( data.skillID );
			}

			// 表示更新
			cryView.RefreshSlot();
			cryView.RefreshList();
			cryView.RefreshCharaStatus();
			cryView.RefreshSkillStatus();
			cryView.RefreshRegistCrystalInfo();

			// Uses the level-up record to decide how the skill popup is shown.
			TryOpenSkillPopup( crystalData.dataID, lvUpList );
		}


		private void OnCallback_EditSlotToSlot( EditData _editData )
		{
			// A target holding a crystal means the two slots swap. Otherwise the crystal moves to
			// the empty slot. The equipped set is unchanged either way, so skills are not
			// recomputed.
			if ( _editData.toDataID != -1 ) {
				NetCrystalData fromCrystalData = GetCrystalDataByDataID( _editData.fromDataID );
				NetCrystalData toCrystalData = GetCrystalDataByDataID( _editData.toDataID );
				m_nextRegistCrystalDic[_editData.fromPos] = toCrystalData.dataID;
				m_nextRegistCrystalDic[_editData.toPos] = fromCrystalData.dataID;
			}
			else {
				NetCrystalData fromCrystalData = GetCrystalDataByDataID( _editData.fromDataID );
				m_nextRegistCrystalDic.Remove( _editData.fromPos );
				m_nextRegistCrystalDic.Add( _editData.toPos, fromCrystalData.dataID );
			}

			cryView.RefreshSlot();
		}


		private void OnCallback_EditRemove( EditData _editData )
		{
			// Emptying a slot can lower levels or remove skills, which also drops them from the
			// registered list.
			if ( m_nextRegistCrystalDic.ContainsKey( _editData.fromPos ) ) {
				m_nextRegistCrystalDic.Remove( _editData.fromPos );
			}

			UpdateExerciseSkillList();

			// 表示更新
			cryView.RefreshSlot();
			cryView.RefreshList();
			cryView.RefreshCharaStatus();
			cryView.RefreshSkillStatus();
			cryView.RefreshRegistCrystalInfo();
		}

		private void OnCallback_EditRecycle( EditData _editData )
		{
			NetCrystalData fromCrystalData = GetCrystalDataByDataID( _editData.fromDataID );
			// Passes the server-side equip flag, which decides whether Co_RecycleCrystal commits
			// first.
			OnCallback_Recycle( fromCrystalData.dataID, fromCrystalData.ID, fromCrystalData.isServerEquip );
		}

		/// <summary>
		/// スキル获得演出
		/// </summary>
		private void TryOpenSkillPopup( long _dataID, List<SkillData> _lvUpList )
		{
			// Shows the popup when the crystal's skill is registered, marking it as a level-up if
			// the skill is in the level-up list. For example, a crystal with skill 7, registered
			// at level 2 and present in the list, shows level 2 as a level-up.
			NetCrystalData crystalData = GetCrystalDataByDataID( _dataID );
			if ( crystalData != null ) {
				SkillData skillData = null;
				for ( int i = 0; i < m_nextRegistSkillIDList.Count; i++ ) {
					if ( m_nextRegistSkillIDList[i].id == crystalData.skillID ) {
						skillData = m_nextRegistSkillIDList[i];
						break;
					}
				}
				if ( skillData != null ) {
					bool isLevelUp = false;
					if ( 0 < crystalData.skillID ) {
						for ( int i = 0; i < _lvUpList.Count; i++ ) {
							if ( _lvUpList[i].id == skillData.id ) {
								isLevelUp = true;
								break;
							}
						}
					}
					cryView.skillPopup.skillID = skillData.id;
					cryView.skillPopup.skillLv = skillData.level;
					cryView.skillPopup.isLevelUp = isLevelUp;
					cryView.skillPopup.UpdateDisplay();
					cryView.skillPopup.Appear();
				}
				else if ( cryView.skillPopup.isVisible ) {
					cryView.skillPopup.Leave( 0.0f );
				}
			}
		}
	}
}
