/*
 * Runs the enhance-selection menu, which lists owned equipment, lets the player narrow it by
 * character or gear type, and sends the chosen item on to the enhance confirm screen. ExecuteSetup
 * builds the shared equip-change runtime m_ecr and binds the view's click callbacks.
 * ExecuteEntryTransition rebuilds the character lists, configures m_ecr from the transition
 * arguments, then loads effect and material data before the list is shown. Choices are handed to
 * the confirm screen through the school's enhance temp database: the selected item, its equipment
 * type and the character picked to perform the enhancement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Game.Dy {

  /// <summary>
  /// Menu controller for picking equipment to enhance; the filter/sort state shared with the view
  /// lives in m_ecr, set up by the base class.
  /// </summary>
  public class EnhanceSelect : StdEquipChangeBase {
    //========================================
    private EnhSelView m_myView;
    //----------------------------------------
    private bool m_doRebuild = true;
    /// <summary>
    /// Every character from the character database, refilled on each entry transition; this is the
    /// source list for filtering.
    /// </summary>
    private List<CharacterData> m_charaDataList = new List<CharacterData>();
    /// <summary>
    /// Filtered and sorted subset of m_charaDataList that the closet panel displays.
    /// </summary>
    private List<CharacterData> m_appliedCharaDataList = new List<CharacterData>();
    /// <summary>
    /// Reused buffer of IDs of characters that are attending and not in apraxia condition, rebuilt
    /// on each executor lookup.
    /// </summary>
    private List<int> m_tempExecutorCharaList = new List<int>();
    //========================================

    private EnhSelView myView {
      // Casts the base menu view to EnhSelView on first access and caches it.
      get {
        if (m_myView == null) {
          m_myView = m_menuView as EnhSelView;
        }
        return m_myView;
      }
    }

    private EnhTempDatabase tempDatabase {
      // Returns null when the database or its school section is absent.
      get {
        if (Database.Instance != null && Database.Instance.school != null) {
          return Database.Instance.school.enhTempDatabase;
        }
        return null;
      }
    }

    protected override IEnumerator ExecuteSetup() {
      SchoolDatabase sdb = Database.Instance.school;
      // numPerPage starts at 0 here and is set to the view's equipListItemCount in
      // ExecuteEntryTransition, before any list is requested.
      m_ecr = new StudentData.EquipChangeRuntime();
      m_ecr.SetupTargetCharacter( 0 );
      m_ecr.closetCharacterID = m_ecr.targetCharacterID;
      m_ecr.equipType = DyConst.ItemType.Weapon;
      m_ecr.page = 1;
      m_ecr.numPerPage = 0;
      m_ecr.weaponType = WeaponType.Off;
      m_ecr.filterKey = sdb.equipFilterKey;
      m_ecr.sortKey = sdb.equipSortKey;
      m_ecr.sortOrder = sdb.equipSortOrder;
      m_ecr.isContainWearOnly = false;
      m_ecr.isChangerWear = false;
      myView.Setup( null );
      // Callbacks are bound only after the view reports ready, so clicks cannot reach this
      // controller during view setup.
      while (!myView.isReady) {
        yield return null;
      }
      myView.onClickEquip = OnClick_Equip;
      myView.onClickCloset = OnClick_Closet;
      myView.onClickPrev = OnClick_PagePrev;
      myView.onClickNext = OnClick_PageNext;
      myView.onClickEquipFilterSort = OnClick_EquipFilterSort;
      myView.onClickClosetCharaFilterSort = OnClick_CharaFilterSort;
      myView.onClickDetailFinisher = OnClick_DetailSkill;
      myView.onClickDetailTraining = OnClick_DetailTraining;

      yield break;
    }

    protected override IEnumerator ExecuteStart() {
      yield return StartCoroutine( base.ExecuteStart() );

      CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
      if (comMenu != null) {
        // The title gets 0 for the costume use type and 1 for any other use type, followed by the
        // event ID.
        int[] args = new int[] {
          tempDatabase.enhanceType == EnhSelView.UseType.Costume ? 0 : 1,
          tempDatabase.eventID
        };

        comMenu.titleSetter.SetTitle( transitionName, args );
      }
      
      // データリクエスト.
      yield return StartCoroutine( Co_RequestNet( new NetClosetGetCharacterConditionList() ) );
    }

    protected override IEnumerator ExecuteEntryTransition() {
      // 強化実行.
      tempDatabase.executorCharaID = -1;
      tempDatabase.executorMessage = string.Empty;

      tempDatabase.selectedEquipType = DyConst.EquipmentType.Weapon;
      tempDatabase.selectedEquipData = null;

      CharacterDatabase cdb = Database.Instance.chara;
      SchoolDatabase sdb = Database.Instance.school;
      m_charaDataList.Clear();
      m_appliedCharaDataList.Clear();
      // The full list is rebuilt from the database, then filtered into the applied list and sorted
      // using the keys stored on the school database.
      for (int i = 0; i < cdb.GetDataNum_(); i++) {
        m_charaDataList.Add( cdb.GetDataByIndex_( i ) );
      }
      DataUtility.FilterDataList( sdb.charaFilterKey, m_charaDataList, m_appliedCharaDataList );
      DataUtility.SortDataList( sdb.charaSortKey, sdb.charaSortOrder, m_appliedCharaDataList );

      CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
      comMenu.isEnableBackButton = true;

      m_doRebuild = true;
      bool doInit = false;
      EnhSelView.UseType useType = myView.useType;
      // The first transition argument, when present, is a bool saying whether to reinitialise;
      // only then is the use type taken from the temp database instead of kept from the view.
      if (TransitionArgs != null && 0 < TransitionArgs.Length) {
        doInit = (bool)TransitionArgs[ 0 ];
        if (doInit) {
          useType = tempDatabase.enhanceType;
        }
      }

      m_ecr.eventID = tempDatabase.eventID;
      if (doInit) {
        // The tutorial forces the dress list for character 0, whatever the use type.
        if (TutorialManager.IsValid) {
          // チュートリアル中はドレスを優先表示する.
          m_ecr.SetupTargetCharacter( 0 );
          m_ecr.numPerPage = myView.equipListItemCount;
          m_ecr.equipType = DyConst.ItemType.Dress;
          m_ecr.closetCharacterID = m_ecr.targetCharacterID;
          m_ecr.weaponType = WeaponType.Off;
          m_ecr.page = 1;
        } else {
          // クローゼット対象キャラ.
          m_ecr.SetupTargetCharacter( -1 );
          m_ecr.numPerPage = myView.equipListItemCount;
          m_ecr.equipType = DyConst.ItemType.Weapon;
          m_ecr.closetCharacterID = -1;
          m_ecr.weaponType = WeaponType.Off;
          m_ecr.page = 1;
          if (useType == EnhSelView.UseType.Costume) {
            m_ecr.equipType = DyConst.ItemType.Dress;
            m_ecr.closetCharacterID = m_ecr.targetCharacterID;
            if (TutorialManager.IsValid) {
              m_ecr.closetCharacterID = 0;
            }
          } else if (useType == EnhSelView.UseType.Weapon) {
            m_ecr.equipType = DyConst.ItemType.Weapon;
            m_ecr.weaponType = WeaponType.Off;
          }
        }
      } else {
        // Without reinitialising, the current target character and the rest of m_ecr are kept;
        // only the page size is refreshed from the view.
        m_ecr.SetupTargetCharacter( m_ecr.targetCharacterID );
        m_ecr.numPerPage = myView.equipListItemCount;
      }
      myView.SetUseType( useType );
      myView.SetClosetFilterSortKey( sdb.charaFilterKey, sdb.charaSortKey, sdb.charaSortOrder );
      myView.SetEquipDatabaseRuntime( m_ecr );
      myView.SetCharacterDataList( m_charaDataList );
      myView.SetApplyedCharacterDataList( m_appliedCharaDataList );

      // 表示処理.
      comMenu.slideMgr.Appear();
      myView.AppearMain();
      while (myView.isPlayTransition) {
        yield return null;
      }

      // The main view finishes appearing first; then the effect list and material list are loaded
      // before Co_ChangeList(false) fills the equipment list and the sub panel appears.
      yield return StartCoroutine( Co_RequestNet( new NetClosetGetEquipEffectList() ) );

      yield return StartCoroutine( Co_SetupMaterialDataList() );

      yield return StartCoroutine( Co_ChangeList( false ) );

      // クローゼット操作情報更新.
      myView.SelectCloset();

      myView.AppearSub();
      while (myView.isPlayTransition) {
        yield return null;
      }

      // Tipsプロンプトを非表示.
      Singleton<IndicatorController>.Instance.HideTips();

      yield break;
    }

    private IEnumerator Co_SetupMaterialDataList() {
      // Cleared before the request, so a failed request leaves the material list empty rather than
      // stale.
      tempDatabase.materialItemList.Clear();

      // 素材アイテム一覧を取得.
      NetUserGeVersionUpMaterialList net = new NetUserGeVersionUpMaterialList();
      yield return StartCoroutine( Co_RequestNet( net ) );
      if (isLatestRequestNetSuccess) {
        for (int i = 0; i < net.retMaterialList.Count; i++) {
          ItemOwnData data = net.retMaterialList[ i ];
          // Copies only id and quantity into new ItemOwnData objects instead of storing the
          // response entries.
          tempDatabase.materialItemList.Add( new ItemOwnData( data.id, data.quantity ) );
        }
      }
    }

    protected override IEnumerator Co_RefreshView() {
      // 装備品リスト.
      if (m_doRebuild) {
        m_doRebuild = false;
        myView.Rebuild();
        while (myView.isRefreshing_) {
          yield return null;
        }
      }
      bool isVisibleOwner = false;
      // The owner column is shown only for dresses when no character is chosen (both IDs -1), i.e.
      // when dresses from several characters may be mixed in the list.
      if (m_ecr.equipType == DyConst.ItemType.Dress
        && m_ecr.targetCharacterID == -1
        && m_ecr.closetCharacterID == -1) {
        isVisibleOwner = true;
      }
      myView.SetVisibleOwner( isVisibleOwner );
      myView.SetEquipFilterSortKey( m_ecr.filterKey, m_ecr.sortKey, m_ecr.sortOrder );
      myView.RefreshEquipList();
      while (myView.isRefreshing_) {
        yield return null;
      }
    }

    protected override IEnumerator Co_ApplyCharaFilterSort( DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder ) {
      yield return StartCoroutine( base.Co_ApplyCharaFilterSort( _filterKey, _sortKey, _sortOrder ) );

      // Touch apply slot 1 is disabled while the closet refreshes and re-enabled afterwards.
      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

      // キャラクター.
      DataUtility.FilterDataList( _filterKey, m_charaDataList, m_appliedCharaDataList );
      DataUtility.SortDataList( _sortKey, _sortOrder, m_appliedCharaDataList );
      myView.SetApplyedCharacterDataList( m_appliedCharaDataList );
      myView.SetClosetFilterSortKey( _filterKey, _sortKey, _sortOrder );
      myView.RefreshCloset();
      while (myView.isRefreshing_) {
        yield return null;
      }

      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );

      yield break;
    }

    //----------------------------------------

    public void OnClick_Equip( long _dataID ) {
      NetOwnEquipData equipData = m_ecr.GetDataByDataID( _dataID );

      // Defaults stay Weapon with null data when the ID is not found, or when the item type
      // matches none of the four cases.
      tempDatabase.selectedEquipType = DyConst.EquipmentType.Weapon;
      tempDatabase.selectedEquipData = null;
      if (equipData != null) {
        switch (m_ecr.equipType) {
        case DyConst.ItemType.Weapon:  tempDatabase.selectedEquipType = DyConst.EquipmentType.Weapon;  break;
        case DyConst.ItemType.Dress:  tempDatabase.selectedEquipType = DyConst.EquipmentType.Dress;  break;
        case DyConst.ItemType.Accessory:  tempDatabase.selectedEquipType = DyConst.EquipmentType.Accessory;  break;
        case DyConst.ItemType.Wing:  tempDatabase.selectedEquipType = DyConst.EquipmentType.Wing;  break;
        }
        tempDatabase.selectedEquipData = equipData;
      }
      // The executor is chosen here, before the transition, so the confirm screen reads a fixed
      // character and any warning message from the temp database.
      tempDatabase.executorCharaID = GetExecutorCharacterID( tempDatabase.selectedEquipData, ref tempDatabase.executorMessage );

      DyScene.Instance.MenuTransition( UIAssetManager.Type.EnhanceConfirm );
    }

    public void OnClick_Closet( int _id ) {
      // Any selection change clears the loaded data and returns to page 1.
      m_ecr.ClearData();
      m_ecr.page = 1;

      if (myView.useType == EnhSelView.UseType.Costume) {
        // クローゼット対象キャラ.
        if (m_ecr.targetCharacterID == _id) {
          // 選択中のキャラだったら、選択を解除する.
          _id = -1;
        }
        m_ecr.SetupTargetCharacter( _id );
        m_ecr.closetCharacterID = _id;
      }
      else if (myView.useType == EnhSelView.UseType.Weapon) {
        // ギア種別.
        if ((int)m_ecr.weaponType == _id) {
          // 選択中のギア種別だったら、選択を解除する.
          _id = 0;
        }
        m_ecr.weaponType = (WeaponType)_id;
      }
      myView.SelectCloset();

      StartCoroutine( Co_ChangeList() );
    }

    /// <summary>
    /// Returns the ID of the character who will perform the enhancement, or -1. For weapons and
    /// wings with no current user, the result is chosen at random. _message is set to a warning
    /// when none is found or the owner cannot act.
    /// </summary>
    private int GetExecutorCharacterID( NetOwnEquipData _equipData, ref string _message ) {
      _message = string.Empty;
      if (_equipData != null) {
        CharacterDatabase db = Database.Instance.chara;
        m_tempExecutorCharaList.Clear();
        // Executable characters are those that are attending and not in apraxia condition.
        for (int i = 0; i < db.GetDataNum_(); i++) {
          CharacterData data = db.GetDataByIndex_( i );
          if (data.IsAttendance && !data.isApraxiaCondition) {
            m_tempExecutorCharaList.Add( data.id );
          }
        }

        DyConst.ItemType itemType = DyConst.GetItemType( _equipData.id );
        switch (itemType) {
        case DyConst.ItemType.Weapon:
        case DyConst.ItemType.Wing: {
            // 装備中か？.
            if (_equipData.IsEquip()) {
              return _equipData.equipUserID;
            }

            // 着用中か？.
            if (_equipData.IsWear()) {
              return _equipData.wearUserID;
            }

            // 装備可能キャラを探す.
            List<int> equipValueList = new List<int>();
            if (itemType == DyConst.ItemType.Weapon) {
              DbWeapon weapon = Database.Instance.weapon.GetDbData( _equipData.id );
              equipValueList.Add( weapon.equipValue1 );
              equipValueList.Add( weapon.equipValue2 );
            }
            else {
              // Wings use -1 for both masks; every bit is set, so the mask test passes for every
              // character and only executability filters them.
              equipValueList.Add( -1 );
              equipValueList.Add( -1 );
            }
            List<int> charaIDList = new List<int>();
            for (int i = 0; i < db.GetDataNum_(); i++) {
              CharacterData data = db.GetDataByIndex_( i );

              int equipValuesIndex = 0;
              // Character IDs 0–31 are checked against the first mask, 32 and up against the
              // second at ID-32. Example: ID 40 gives index 1 and bit 8, so the test is
              // equipValue2 & 256.
              int equipValueBits = data.id;
              if (equipValueBits < 32) {
                // １つ目のビットフラグでOK.
              } else {
                // ２つ目のビットフラグで確認する.
                equipValuesIndex = 1;
                equipValueBits -= 32;
              }
              if ((equipValueList[ equipValuesIndex ] & (1 << equipValueBits)) != 0) {
                // 装備可能なキャラが実行可能かチェック.
                if (m_tempExecutorCharaList.Contains( data.id )) {
                  charaIDList.Add( data.id );
                }
              }
            }
            // そして抽選！
            if (0 < charaIDList.Count) {
              // Range(0, Count) with integers excludes Count, so any listed ID can be picked.
              return charaIDList[ UnityEngine.Random.Range( 0, charaIDList.Count ) ];
            }
            _message = Singleton<MessageManager>.Instance.GetMessage( "day", "enhance_warning_not_exist_executor" );
          }
          break;
        case DyConst.ItemType.Dress: {
            // For dresses, the owner is the only candidate. The warning records why the owner
            // cannot act, but the owner is still returned if it is executable.
            DbCostume costume = Database.Instance.dress.GetDbData( _equipData.id );
            if (costume != null) {
              CharacterData ownerData = Database.Instance.chara.GetData_( costume.owner_id );
              if (ownerData != null) {
                if (!ownerData.IsAttendance) {
                  // 所有者がいない.
                  _message = Singleton<MessageManager>.Instance.GetMessage( "day", "enhance_warning_not_exist_executor" );
                } else if (ownerData.isApraxiaCondition) {
                  // 所有者がダウン.
                  _message = Singleton<MessageManager>.Instance.GetMessage( "day", "enhance_warning_down_executor" );
                }
              }
              if (m_tempExecutorCharaList.Contains( costume.owner_id )) {
                // 所有者が実行可能なのでOK.
                return costume.owner_id;
              }
            }
          }
          break;
        // Accessories follow the same owner-only rule as dresses.
        case DyConst.ItemType.Accessory: {
            DbAccessory accessory = Database.Instance.accessory.GetDbData( _equipData.id );
            if (accessory != null) {
              CharacterData ownerData = Database.Instance.chara.GetData_( accessory.owner_id );
              if (ownerData != null) {
                if (!ownerData.IsAttendance) {
                  // 所有者がいない.
                  _message = Singleton<MessageManager>.Instance.GetMessage( "day", "enhance_warning_not_exist_executor" );
                } else if (ownerData.isApraxiaCondition) {
                  // 所有者がダウン.
                  _message = Singleton<MessageManager>.Instance.GetMessage( "day", "enhance_warning_down_executor" );
                }
              }
              if (m_tempExecutorCharaList.Contains( accessory.owner_id )) {
                // 所有者が実行可能なのでOK.
                return accessory.owner_id;
              }
            }
          }
          break;
        } // switch (itemType).
      }
      return -1;
    }

  } // class EnhanceSelect.

} // namespace LandeLor.Game.Dy.
