/*
 * Holds the working state for a screen that changes one target character's equipment slots and
 * wear slots, and pages through a server-fetched list of owned items. SetupTargetCharacter resets
 * everything and seeds the "pre" snapshots, the "next" working copies and three status objects
 * from the local Database. The RequestUpdateDatabase coroutine then fetches network pages through
 * AddRecieveNetEquipData into a page-keyed cache and a dataID-keyed cache. ChangeEquipWear and its
 * provisional variant edit cached records, pending-change dictionaries and nextStatus or
 * provStatus. ResetChanges and ClearChanges revert, ApplyNextEquipWear commits locally and
 * ApplyToDatabase writes nextStatus into the database, while the page readers map display pages of
 * numPerPage onto network pages of netNumPerPage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.StudentData
{
    /// <summary>
    /// 装備変更シーンランタイム
    /// </summary>
    public class EquipChangeRuntime
    {
        // ネットコンテンツデータ
        private bool m_doneFirstRequest = false;
        /// <summary>
        /// Copied into reqIsChangeWear on every NetClosetGetCharacterEquip request that
        /// RequestUpdateDatabase builds.
        /// </summary>
        private bool m_isChangerWear = false;
        /// <summary>
        /// Sent as reqEventID with every page request, so changing it only affects pages fetched
        /// afterwards.
        /// </summary>
        private int m_eventID = 0;
        /// <summary>
        /// Defaults to true and is sent as reqIsContainWearOnly; pages already cached are not
        /// refetched when it changes, so ClearData must run first.
        /// </summary>
        private bool m_isContainWearOnly = true;

        // キャラクターステータスデータ
        private CharacterStatusData pushData = null;

        /// <summary>
        /// 変更がある装備と、変更する先の装備データの辞書
        /// </summary>
        private Dictionary<DyConst.ItemType, long> m_changeEquipDic = new Dictionary<DyConst.ItemType, long>();

        /// <summary>
        /// 変更がある装備と、変更する先の装備データの辞書
        /// </summary>
        private Dictionary<DyConst.ItemType, long> m_changeWearDic = new Dictionary<DyConst.ItemType, long>();

        /// <summary>
        /// 装備変更時、着用キャラから外される装備と、その装備データの辞書
        /// </summary>
        private Dictionary<DyConst.ItemType, NetOwnEquipData> m_preEquipDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();

        /// <summary>
        /// 着替え時、着用キャラから外される装備と、その装備データの辞書
        /// </summary>
        private Dictionary<DyConst.ItemType, NetOwnEquipData> m_preWearDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();

		/// <summary>
		/// 装備変更時、着用キャラに付けられる装備と、その装備データの辞書
		/// </summary>
		private Dictionary<DyConst.ItemType, NetOwnEquipData> m_nextEquipDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();

		/// <summary>
		/// 着替え時、着用キャラに付けられる着替えと、その装備データの辞書
		/// </summary>
		private Dictionary<DyConst.ItemType, NetOwnEquipData> m_nextWearDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();

        /// <summary>
        /// キャラクターネットワークから返されたデータのページ番号と、datasの辞書
        /// </summary>
        private Dictionary<int, List<NetOwnEquipData>> m_dataList = new Dictionary<int, List<NetOwnEquipData>>();

        /// <summary>
        /// キャラクターネットワークから返されたdatasを、dataIDをkeyにして纏めた辞書
        /// </summary>
        private Dictionary<long, NetOwnEquipData> m_dataDic = new Dictionary<long, NetOwnEquipData>();

        /// <summary>
        /// 装備一覧取得の際、装備していないデータを含まないかどうかを示す
        /// </summary>
        public bool isContainWearOnly { get { return m_isContainWearOnly; } set { m_isContainWearOnly = value; } }
        /// <summary>
        /// 着替えネットワークを呼ぶか否か
        /// </summary>
        public bool isChangerWear { get { return m_isChangerWear; } set { m_isChangerWear = value; } }
        /// <summary>
        /// 活動報告のイベントID
        /// </summary>
        public int eventID { get { return m_eventID; } set { m_eventID = value; } }
        /// <summary>
        /// 現在表示中のページ
        /// </summary>
        public int page { get; set; }
        /// <summary>
        /// 表示パネル数
        /// </summary>
        public int numPerPage { get; set; }
        /// <summary>
        /// 最大ページ
        /// </summary>
        public int maxPage { get; private set; }
        /// <summary>
        /// 友人キャラ数を含めた最大ページ
        /// </summary>
        public int maxPageEx
        {
            // Counts display pages including the extra non-equipment panels that
            // GetEquipMenuDataListByPage adds; numPerPage must be non-zero before this is read.
            get
            {
                // When the target and the closet character differ, exactly one closet panel heads
                // page 1, so one slot is added to the item count.
                if (targetCharacterID != closetCharacterID)
                {
                    // Integer ceiling of (items + 1) / numPerPage, e.g. netNumTotal 10 and
                    // numPerPage 4 give (10 + 1 + 3) / 4 = 3 pages.
                    return (netNumTotal + 1 + numPerPage - 1) / numPerPage;
                }
                else
                {
                    // Friend characters are listed after all items, e.g. 10 items, 3 friends and
                    // numPerPage 4 give (13 + 3) / 4 = 4 pages; friends are counted here even for
                    // Weapon or Wing, where GetEquipMenuDataListByPage does not list them.
                    return (netNumTotal + friendCharaList.Count + numPerPage - 1) / numPerPage;
                }
            }
        }
        /// <summary>
        /// 介してる/着てるキャラのID
        /// </summary>
        public int targetCharacterID { get; private set; }
        /// <summary>
        /// 武器の種類
        /// </summary>
        public WeaponType weaponType { get; set; }
        /// <summary>
        /// 装備所持キャラのID
        /// </summary>
        public int closetCharacterID { get; set; }
        /// <summary>
        /// 装備の種類
        /// </summary>
        public DyConst.ItemType equipType { get; set; }
        /// <summary>
        /// ネットワークから取得したデータの１ページあたりの最大数
        /// </summary>
        public int netNumPerPage { get; set; }
        /// <summary>
        /// ネットワークから取得したデータ数
        /// </summary>
        public int netNumTotal { get; private set; }
        /// <summary>
        /// ネットワークから取得したデータの最大ページ
        /// </summary>
        public int netMaxPage { get; private set; }
        /// <summary>
        /// 装備一覧にかけるフィルター
        /// </summary>
        public DataConst.FilterKey filterKey { get; set; }
        /// <summary>
        /// 装備一覧のレアリティフィルター
        /// </summary>
        public NetClosetData.RarityFilter netRarityFilter { get { return DataConst.GetNetFilterKey(filterKey); } }

        /// <summary>
        /// 装備一覧にかけるソートキー
        /// </summary>
        public DataConst.SortKey sortKey { get; set; }
        /// <summary>
        /// 装備一覧にかけるソートキー
        /// </summary>
        public NetClosetData.SortKey netSortKey { get { return DataConst.GetNetSortKey(sortKey); } }
        /// <summary>
        /// ソートキーの
        /// </summary>
        public DataConst.SortOrder sortOrder { get; set; }
        public NetClosetData.SortOrder netSortOrder { get { return DataConst.GetNetSortOrder(sortOrder); } }
        /// <summary>
        /// 友達キャラのIDリスト
        /// </summary>
        public List<int> friendCharaList { get; private set; }
        /// <summary>
        /// 現在のキャラクターステータス
        /// </summary>
        public CharacterStatusData preStatus { get; private set; }
        /// <summary>
        /// 次へ変えるキャラクターステータス
        /// </summary>
        public CharacterStatusData nextStatus { get; private set; }
        /// <summary>
        /// 仮保存のキャラクターステータス
        /// </summary>
        public CharacterStatusData provStatus { get; private set; }
        /// <summary>
        /// 変更がある装備と、変更する先の装備データの辞書
        /// </summary>
        public Dictionary<DyConst.ItemType, long> changeEquipDic { get { return m_changeEquipDic; } }
        /// <summary>
        /// 変更がある装備と、変更する先の装備データの辞書
        /// </summary>
        public Dictionary<DyConst.ItemType, long> changeWearDic { get { return m_changeWearDic; } }

        /// <summary>
        /// 前のページが存在するか
        /// </summary>
        public bool isExistPrevPage { get { return 1 < page; } }

        /// <summary>
        /// 次のページが存在するか
        /// </summary>
        public bool isExistNextPage { get { return page < maxPage; } }

        /// <summary>
        /// Re-creates the collections already created by the field initializers and sets the
        /// defaults; numPerPage and netNumPerPage stay 0 until assigned or until the first network
        /// reply.
        /// </summary>
        public EquipChangeRuntime()
        {
            m_changeEquipDic = new Dictionary<DyConst.ItemType, long>();
            m_changeWearDic = new Dictionary<DyConst.ItemType, long>();
            m_preEquipDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();
            m_preWearDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();
            m_nextEquipDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();
            m_nextWearDic = new Dictionary<DyConst.ItemType, NetOwnEquipData>();
            m_dataList = new Dictionary<int, List<NetOwnEquipData>>();
            // -1 means no target yet: ChangeEquipWear rejects negative user IDs and
            // AddRecieveNetEquipData skips seeding pre and next entries while it is -1.
            targetCharacterID = -1;
            equipType = DyConst.ItemType.Illegal;
            // Pages are 1-based throughout; isExistPrevPage is true only above 1 and every page
            // formula subtracts one page of numPerPage.
            page = 1;
            weaponType = WeaponType.Off;
            closetCharacterID = -1;
            filterKey = DataConst.FilterKey.None;
            sortKey = DataConst.SortKey.Get;
            sortOrder = DataConst.SortOrder.Desc;
            friendCharaList = new List<int>();
            preStatus = new CharacterStatusData();
            nextStatus = new CharacterStatusData();
            provStatus = new CharacterStatusData();
        }

        /// <summary>
        /// 装備を変更するキャラのID情報を取得して、必要な情報を初期化する
        /// </summary>
        /// <param name="_targetCharacterID"></param>
        public void SetupTargetCharacter( int _targetCharacterID )
        {
            // Must run before RequestUpdateDatabase and before any change call, because it clears
            // both caches and rebuilds every snapshot for the new character.
            targetCharacterID = _targetCharacterID;
            // Forces the next RequestUpdateDatabase to repeat the page-1 request, which is also
            // what reloads netNumTotal, netNumPerPage and the friend list.
            m_doneFirstRequest = false;
            m_dataList.Clear();
            m_dataDic.Clear();
            m_changeEquipDic.Clear();
            m_changeWearDic.Clear();
            m_preEquipDic.Clear();
            m_preWearDic.Clear();
            m_nextEquipDic.Clear();
            m_nextWearDic.Clear();
            // Fresh objects are assigned instead of resetting the old ones, so status objects
            // handed out earlier keep their old values.
            preStatus = new CharacterStatusData();
            nextStatus = new CharacterStatusData();
            provStatus = new CharacterStatusData();

            // If the character is unknown, the pre and next dictionaries stay empty and the three
            // statuses keep default values.
            CharacterData charaData = Database.Instance.chara.GetData_( _targetCharacterID );
            if ( charaData != null )
            {
                if ( charaData.status.equipWeaponID != -1 )
                {
                    // A placeholder built from the local status; AddRecieveNetEquipData replaces a
                    // pre or next entry only while that entry's ownerID is -1, so whether a server
                    // record later supersedes this seed depends on what this constructor stores in
                    // ownerID.
                    NetOwnEquipData data = new NetOwnEquipData( -1, -1, charaData.status.equipWeaponID );
                    // The level is stored as the record's version, which is what ChangeEquipWear
                    // later copies back into the *Lv fields of the status.
                    data.UpdateVersion( charaData.status.equipWeaponLv );

                    // An ID of -1 means the slot is empty, so no key is added; only Weapon, Dress,
                    // Accessory and Wing are seeded for equipment.
                    m_preEquipDic.Add( DyConst.ItemType.Weapon, data );
                }
                if ( charaData.status.equipDressID != -1 )
                {
                    NetOwnEquipData data = new NetOwnEquipData( -1, -1, charaData.status.equipDressID );
                    data.UpdateVersion( charaData.status.equipDressLv );

                    m_preEquipDic.Add( DyConst.ItemType.Dress, data );
                }
                if ( charaData.status.equipAccessoryID != -1 )
                {
                    NetOwnEquipData data = new NetOwnEquipData( -1, -1, charaData.status.equipAccessoryID );
                    data.UpdateVersion( charaData.status.equipAccessoryLv );

                    m_preEquipDic.Add( DyConst.ItemType.Accessory, data );
                }
                if ( charaData.status.equipWingID != -1 )
                {
                    NetOwnEquipData data = new NetOwnEquipData( -1, -1, charaData.status.equipWingID );
                    data.UpdateVersion( charaData.status.equipWingLv );

                    m_preEquipDic.Add( DyConst.ItemType.Wing, data );
                }
            }
            // Next entries are separate copies made with the copy constructor, so edits to a
            // working copy leave the pre snapshot intact; ClearChanges rebuilds them the same way.
            foreach ( KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_preEquipDic )
            {
                m_nextEquipDic.Add( pair.Key, new NetOwnEquipData( pair.Value ) );
            }

            if ( charaData != null )
            {
                // Only Dress and Accessory have wear slots, and no version is set for them, so
                // they keep the constructor's default version.
                if ( charaData.status.wearDressID != -1 )
                {
                    NetOwnEquipData data = new NetOwnEquipData( -1, -1, charaData.status.wearDressID );

                    m_preWearDic.Add( DyConst.ItemType.Dress, data );
                }
                if ( charaData.status.wearAccessoryID != -1 )
                {
                    NetOwnEquipData data = new NetOwnEquipData( -1, -1, charaData.status.wearAccessoryID );

                    m_preWearDic.Add( DyConst.ItemType.Accessory, data );
                }
            }
            // Same copy step as for equipment: the wear working copies start identical to the wear
            // snapshot.
            foreach(  KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_preWearDic )
            {
                m_nextWearDic.Add( pair.Key, new NetOwnEquipData( pair.Value ) );
            }

            if ( charaData != null )
            {
                // Three separate copies: preStatus keeps the starting state, nextStatus follows
                // confirmed changes and provStatus follows provisional ones.
                charaData.status.CopyTo( preStatus );
                charaData.status.CopyTo( nextStatus );
                charaData.status.CopyTo( provStatus );
            }
        }

        /// <summary>
        /// ランタイムに全てのキャラクターデータをクリアする。
        /// </summary>
        public void ClearData()
        {
            // Cached pages are keyed only by page number, so after filter, sort, closet character
            // or flag changes this must run or stale pages are reused; both caches must be cleared
            // together because AddRecieveNetEquipData adds with Dictionary.Add, which throws on a
            // dataID or page already present.
            m_doneFirstRequest = false;
            m_dataList.Clear();
            m_dataDic.Clear();
        }

        /// <summary>
        /// ランタイムに、ネットワークから取得したデータに存在する装備データをコピーする
        /// </summary>
        /// <param name="_netData"></param>
        public void SetData( NetClosetGetCharacterEquip _netData )
        {
        }

        /// <summary>
        /// 装備変更モード用、現在のステータスをプッシュする
        /// </summary>
        public void ChangeEquipPush()
        {
            // Takes a copy, so later edits to nextStatus do not change the pushed snapshot.
            pushData = new CharacterStatusData();
            nextStatus.CopyTo( pushData );
        }

        /// <summary>
        /// 装備変更モード用、現在のステータスをポップする
        /// </summary>
        public void ChangeEquipPop()
        {
            // Restores by assigning the pushed object itself, so Pop needs a preceding Push
            // (pushData starts null) and each Pop needs its own Push, since nextStatus and
            // pushData are the same object afterwards; only nextStatus is restored, not the
            // dictionaries or cached records.
            nextStatus = pushData;
        }

        /// <summary>
        /// 装備を変更した場合に
        /// </summary>
        /// <param name="_equipType"></param>
        /// <param name="_dataID"></param>
        public void ChangeEquip( DyConst.ItemType _equipType, long _dataID )
        {
            // ユーザーIDが変更
            ChangeEquipWear( _equipType, targetCharacterID,_dataID, NetOwnEquipData.EquipState.Equip );
        }

		/// <summary>
		/// 仮装備変更
		/// </summary>
		/// <param name="_equipType"></param>
		/// <param name="_dataID"></param>
		public void ChangeEquipProvisional( DyConst.ItemType _equipType, long _dataID )
        {
            // ユーザーIDが変更
            ChangeEquipWearProvisional( _equipType, targetCharacterID, _dataID, NetOwnEquipData.EquipState.Equip );
        }

        /// <summary>
        /// 他キャラからに装備した場合
        /// </summary>
        /// <param name="_equipType"></param>
        /// <param name="_dataID"></param>
        /// <param name="_userID"></param>
        public void ChangeEquipFromUserID( DyConst.ItemType _equipType, long _dataID, int _userID )
        {
            // ユーザーIDが変更
            ChangeEquipWear( _equipType, _userID ,_dataID, NetOwnEquipData.EquipState.Equip );
        }

        /// <summary>
        /// 着替えへ変更した場合
        /// </summary>
        /// <param name="_equipType"></param>
        /// <param name="_dataID"></param>
        public void ChangeWear( DyConst.ItemType _equipType, long _dataID )
        {
            // ユーザーIDが変更
            ChangeEquipWear( _equipType, targetCharacterID, _dataID, NetOwnEquipData.EquipState.Wear );
        }

        // 装備変更
        private void ChangeEquipWear( DyConst.ItemType _equipType, int _userID, long _dataID, NetOwnEquipData.EquipState _state)
        {
            // Shared by ChangeEquip, ChangeEquipFromUserID and ChangeWear; a negative user ID,
            // e.g. targetCharacterID still -1 before setup, logs a warning and changes nothing.
            if( _userID < 0 )
            {
                Debug.LogWarning( "unknown character id. id = " + _userID );
                return ;
            }
            // Only the Equip and Wear states are handled; any other state is logged and ignored
            // before any data is touched.
            if ( (_state != NetOwnEquipData.EquipState.Equip) && (_state != NetOwnEquipData.EquipState.Wear) )
            {
                Debug.LogWarning( "unknown operation." );
                return ;
            }


            // 変更前の装備データを取得する
            long preDataID = -1;
            // The item being replaced is read from the next working copy, not from pre, so
            // consecutive choices chain: choosing B then C releases B, not the originally equipped
            // item.
            if ( _state == NetOwnEquipData.EquipState.Equip )
            {
                NetOwnEquipData preData = null;
                if ( m_nextEquipDic.TryGetValue( _equipType, out preData ) )
                {
                    preDataID = preData.dataID;
                }
            }
            else if( _state == NetOwnEquipData.EquipState.Wear )
            {
                NetOwnEquipData preData = null;
                if( m_nextWearDic.TryGetValue( _equipType, out preData ) )
                {
                    preDataID = preData.dataID;
                }
            }

            // 変更前の会話パネルを取得する
            NetOwnEquipData oldPanelData = GetDataByDataID( preDataID );

            // 変更後の会話パネルを取得する
            NetOwnEquipData newPanelData = null;
            // A _dataID of -1 means unequip: newPanelData stays null, so the status receives ID -1
            // and version 1 further down.
            if ( _dataID != -1 )
            {
                newPanelData = GetDataByDataID( _dataID );
            }

            // When the outgoing item is not in the fetched pages, the slot's pre snapshot object
            // is used, so the user-ID writes below land on that snapshot object itself.
            if( oldPanelData == null )
            {
                oldPanelData = GetPreDataByDataID( _equipType, _state );
            }
            // When the chosen item is not cached, the slot's pre snapshot is taken in its place,
            // so the ID and version written to nextStatus then come from that snapshot rather than
            // from _dataID.
            if( newPanelData == null && _dataID != -1 )
            {
                newPanelData = GetPreDataByDataID( _equipType, _state );
            }

            // Clearing the user ID on the outgoing record is what lets list panels show it as free
            // once the page is redrawn.
            if ( oldPanelData != null )
            {
                // 変更前のデータから、ユーザーIDを外す
                if ( _state == NetOwnEquipData.EquipState.Equip )
                {
                    oldPanelData.equipUserID = -1;
                }
                else if( _state == NetOwnEquipData.EquipState.Wear )
                {
                    oldPanelData.wearUserID = -1;
                }

                // Trace for a Weapon in Equip state: equipUserID becomes -1 and then wearUserID is
                // copied from it, so both end as -1.
                if ( _equipType == DyConst.ItemType.Weapon
                    || _equipType == DyConst.ItemType.Wing )
                {
                    // 武器と翼だけは着用と装備を同時に持ってしまっているので、そっちも
                    // リセットしないといけない
                    if ( _state == NetOwnEquipData.EquipState.Equip )
                    {
                        oldPanelData.wearUserID = oldPanelData.equipUserID;
                    }
                    else if ( _state == NetOwnEquipData.EquipState.Wear )
                    {
                        oldPanelData.equipUserID = oldPanelData.wearUserID;
                    }
                }
            }

            // 変更後の会話パネルデータにユーザーIDを付与する
            int equipID = -1;
            // Defaults used when unequipping: ID -1, version 1 and owner -1 are written to the
            // status fields.
            int equipVersion = 1;
            int equipOwnerID = -1;
            // Marks the chosen cached record with the user, which for ChangeEquipFromUserID is the
            // given user rather than the target.
            if ( newPanelData != null )
            {
                if ( _state == NetOwnEquipData.EquipState.Equip )
                {
                    newPanelData.equipUserID = _userID;
                }
                else if( _state == NetOwnEquipData.EquipState.Wear )
                {
                    newPanelData.wearUserID = _userID;
                }

                if ( _equipType == DyConst.ItemType.Weapon
                    || _equipType == DyConst.ItemType.Wing )
                {
                    // 武器と翼だけは着用と装備を同時に持ってしまっているので、そっちも
                    // リセットしないといけない
                    if ( _state == NetOwnEquipData.EquipState.Equip )
                    {
                        newPanelData.wearUserID = newPanelData.equipUserID;
                    }
                    else if ( _state == NetOwnEquipData.EquipState.Wear )
                    {
                        newPanelData.equipUserID = newPanelData.wearUserID;
                    }

                }

                // Captured after the user IDs are set; these three values are all that reaches the
                // status object.
                equipID = newPanelData.id;
                equipVersion = newPanelData.version;
                equipOwnerID = newPanelData.ownerID;
            }

            // NetOwnEquipDataの情報は変更したので、表示用ステータスを変更する
            if (_state == NetOwnEquipData.EquipState.Equip )
            {
                // Remove followed by Add replaces any earlier pending choice for the slot; -1 is
                // stored as well, so an unequip still counts in IsChange and ResetChanges.
                m_changeEquipDic.Remove( _equipType );
                m_changeEquipDic.Add( _equipType, _dataID );

                // The next entry becomes a copy of the chosen record, or disappears on unequip, so
                // GetNextEquipData then returns null for the slot.
                m_nextEquipDic.Remove( _equipType );
                if ( newPanelData != null )
                {
                    m_nextEquipDic.Add( _equipType, new NetOwnEquipData( newPanelData ) );
                }

                // Only these four slot types reach the status; Dress and Accessory also record the
                // owner ID while Weapon and Wing do not, and any other type only updates the
                // dictionaries.
                switch ( _equipType )
                {
                case DyConst.ItemType.Weapon:
                    {
                        nextStatus.equipWeaponID = equipID;
                        nextStatus.equipWeaponLv = equipVersion;
                    }
                    break;

                case DyConst.ItemType.Dress:
                    {
                        nextStatus.equipDressID = equipID;
                        nextStatus.equipDressLv = equipVersion;
                        nextStatus.equipDressOwnerID = equipOwnerID;
                    }
                    break;

                case DyConst.ItemType.Accessory:
                    {
                        nextStatus.equipAccessoryID = equipID;
                        nextStatus.equipAccessoryLv = equipVersion;
                        nextStatus.equipAccessoryOwnerID = equipOwnerID;
                    }
                    break;

                case DyConst.ItemType.Wing:
                    {
                        nextStatus.equipWingID = equipID;
                        nextStatus.equipWingLv = equipVersion;
                    }
                    break;

                default:
                    break;
                }
            }
            else if( _state == NetOwnEquipData.EquipState.Wear )
            {
                // Same pending and working-copy bookkeeping as for equipment, using the wear
                // dictionaries.
                m_changeWearDic.Remove( _equipType );
                m_changeWearDic.Add( _equipType, _dataID );

                m_nextWearDic.Remove( _equipType );
                if( newPanelData != null )
                {
                    m_nextWearDic.Add( _equipType, new NetOwnEquipData( newPanelData ) );
                }

                // Wear status exists only for Dress and Accessory and carries no owner ID.
                switch( _equipType )
                {
                case DyConst.ItemType.Dress:
                    {
                        nextStatus.wearDressID = equipID;
                        nextStatus.wearDressLv = equipVersion;
                    }
                    break;

                case DyConst.ItemType.Accessory:
                    {
                        nextStatus.wearAccessoryID = equipID;
                        nextStatus.wearAccessoryLv = equipVersion;
                    }
                    break;

                default:
                    break;
                }
            }	
        }

        /// <summary>
        /// Updates the same pending and next dictionaries as ChangeEquipWear but writes only
        /// provStatus and leaves cached records' user IDs untouched; an uncached dataID has no pre
        /// fallback here, so the slot receives ID -1 and version 1.
        /// </summary>
        private void ChangeEquipWearProvisional( DyConst.ItemType _equipType, int _userID, long _dataID, NetOwnEquipData.EquipState _state)
        {
            if( _userID < 0 )
            {
                Debug.LogWarning( "unknown character id. id = " + _userID );
                return ;
            }
            if ( (_state != NetOwnEquipData.EquipState.Equip) && (_state != NetOwnEquipData.EquipState.Wear) )
            {
                Debug.LogWarning( "unknown operation." );
                return ;
            }

            // 変更後の会話パネルを取得する
            NetOwnEquipData newPanelData = null;
            // -1 again means unequip, leaving newPanelData null.
            if ( _dataID != -1 )
            {
                newPanelData = GetDataByDataID( _dataID );
            }

            // 変更後の会話パネルデータの情報を取得する
            int equipID = -1;
            int equipVersion = 1;
            int equipOwnerID = -1;
            // Only ID, version and owner are read; the record's user IDs are not changed in
            // provisional mode.
            if ( newPanelData != null )
            {
                equipID = newPanelData.id;
                equipVersion = newPanelData.version;
                equipOwnerID = newPanelData.ownerID;
            }

            // 仮保存用ステータスを変更する
            if (_state == NetOwnEquipData.EquipState.Equip )
            {
                // The pending entry is shared with the confirmed path, so IsChange and
                // ResetChanges see provisional choices too.
                m_changeEquipDic.Remove( _equipType );
                m_changeEquipDic.Add( _equipType, _dataID );

                m_nextEquipDic.Remove( _equipType );
                if ( newPanelData != null )
                {
                    m_nextEquipDic.Add( _equipType, new NetOwnEquipData( newPanelData ) );
                }

                // Same slot mapping as the confirmed path, but the target object is provStatus, so
                // nextStatus and preStatus stay as they were.
                switch ( _equipType )
                {
                case DyConst.ItemType.Weapon:
                    {
                        provStatus.equipWeaponID = equipID;
                        provStatus.equipWeaponLv = equipVersion;
                    }
                    break;

                case DyConst.ItemType.Dress:
                    {
                        provStatus.equipDressID = equipID;
                        provStatus.equipDressLv = equipVersion;
                        provStatus.equipDressOwnerID = equipOwnerID;
                    }
                    break;

                case DyConst.ItemType.Accessory:
                    {
                        provStatus.equipAccessoryID = equipID;
                        provStatus.equipAccessoryLv = equipVersion;
                        provStatus.equipAccessoryOwnerID = equipOwnerID;
                    }
                    break;

                case DyConst.ItemType.Wing:
                    {
                        provStatus.equipWingID = equipID;
                        provStatus.equipWingLv = equipVersion;
                    }
                    break;

                default:
                    break;
                }
            }
            else if( _state == NetOwnEquipData.EquipState.Wear )
            {
                // Wear-side counterpart: the pending choice and working copy are replaced even
                // though only provStatus is written.
                m_changeWearDic.Remove( _equipType );
                m_changeWearDic.Add( _equipType, _dataID );

                m_nextWearDic.Remove( _equipType );
                if( newPanelData != null )
                {
                    m_nextWearDic.Add( _equipType, new NetOwnEquipData( newPanelData ) );
                }

                // Only Dress and Accessory have provisional wear fields.
                switch( _equipType )
                {
                case DyConst.ItemType.Dress:
                    {
                        provStatus.wearDressID = equipID;
                        provStatus.wearDressLv = equipVersion;
                    }
                    break;

                case DyConst.ItemType.Accessory:
                    {
                        provStatus.wearAccessoryID = equipID;
                        provStatus.wearAccessoryLv = equipVersion;
                    }
                    break;

                default:
                    break;
                }
            }	
        }

        /// <summary>
        /// 取得しているデータ数を返す
        /// </summary>
        public int GetDataCount()
        {
            // Counts fetched network pages, not items; e.g. two cached pages of 20 items return 2.
            return m_dataList.Count;
        }

        public NetOwnEquipData GetDataByIndex( int _index )
        {
            return null;
        }

        /// <summary>
        /// データIDからユーザーデータを取得する。
        /// データIDが不正な場合はnullを返す
        /// </summary>
        public NetOwnEquipData GetDataByDataID( long _dataID )
        {
            // Looks only in the dataID cache, so -1 or an item on a page not yet fetched yields
            // null.
            NetOwnEquipData data = null;
            m_dataDic.TryGetValue( _dataID, out data );

            return data;
        }

        /// <summary>
        /// 変更前のデータを取得する
        /// </summary>
        public NetOwnEquipData GetPreDataByDataID( DyConst.ItemType _equipType, NetOwnEquipData.EquipState _state )
        {
            NetOwnEquipData data = null;

            // Any state other than Wear, including Equip, reads the equipment snapshot.
            if (_state == NetOwnEquipData.EquipState.Wear)
            {
                m_preWearDic.TryGetValue(_equipType, out data);
            }
            else
            {
                m_preEquipDic.TryGetValue(_equipType, out data);
            }

            return data;
        }

		/// <summary>
		/// 変更後のデータを取得する
		/// </summary>
		public NetOwnEquipData GetNextDataByDataID( DyConst.ItemType _equipType, NetOwnEquipData.EquipState _state )
		{
			NetOwnEquipData data = null;

			// Same selection as GetPreDataByDataID but on the working copies, which reflect
			// pending changes.
			if (_state == NetOwnEquipData.EquipState.Wear)
			{
				m_nextWearDic.TryGetValue(_equipType, out data);
			}
			else
			{
				m_nextEquipDic.TryGetValue(_equipType, out data);
			}

			return data;
		}

        /// <summary>
        /// 特定のページからデータを取得する
        /// _pageで指定したページから、一覧表示分のデータを_retに格納。
        /// ページがまだ取得できていなかった場合、先にページ情報取得を呼んでからこちらを呼ぶこと
        /// データ数がページ最大まで取得ちできてた場合、データ内に存在しない部分のデータはnullになる
        /// データがなかった場合はfalseを返す
        /// </summary>
        public bool GetDataListByPage( int _page, List<NetOwnEquipData> _ret, int _offset = 0 )
        {
            // Worked case with numPerPage 4, netNumPerPage 10, _page 3 and _offset 0: endIndex 12,
            // start position 8, so items 8 and 9 of network page 1 are taken, then items 0 and 1
            // of page 2.
            _ret.Clear();

            // 今回取得したいデータの一覧番号の最大
            int endIndex = (_page * numPerPage) + _offset;

            // 取得開始がネットデータのどのページに存在しているか
            int beginNetPage = ((endIndex - numPerPage) / netNumPerPage) + 1;
            // Integer division truncates toward zero, so a start position of -1 gives (-1 / 10) +
            // 1 = 1 and the clamp only guards further negatives.
            if ( beginNetPage < 1 )
            {
                beginNetPage = 1;
            }

            // 取得開始ページのデータのどの当たりか
            int netIndex = (endIndex - numPerPage) % netNumPerPage;

            // Stops when a full page is collected or at the first network page not in the cache,
            // so a gap in the fetched pages ends the list early even if later pages are cached.
            while ( true )
            {
                // 取得数が1ページ分になったら終了
                if ( _ret.Count >= numPerPage )
                {
                    break;
                }

                // URLからデータを取得
                List<NetOwnEquipData> dataList = null;
                if ( m_dataList.TryGetValue( beginNetPage, out dataList ) 
                     == false )
                {
                    // 取得したデータが存在しない場合はループ終了
                    break;
                }


                // With a negative offset the C# remainder is negative, e.g. -1 % 10 = -1; the
                // guard inside skips that index and reading continues from 0.
                for ( int index = netIndex; index < dataList.Count && _ret.Count < numPerPage; index++ )
                {
                    // データが該当しない番号の場合はnullが入る
                    if ( 0 <= index && index < dataList.Count )
                    {
                        _ret.Add( dataList[index] );
                    }
                }
                // Every following network page is read from its first item.
                netIndex = 0;

                // データ次ページへ
                beginNetPage++;
            }

            // Returns true on every path, so callers have to look at _ret.Count to detect a short
            // or empty result.
            return true;
        }

        /// <summary>
        /// ページから装備メニューのデータを取得する
        /// </summary>
        public bool GetEquipMenuDataListByPage( int _page, EquipMenuData[] _list )
        {
            // listデータの初期化
            for ( int index = 0; index < _list.Length; index++ )
            {
                // Every entry of _list must already exist, because each one is cleared and then
                // filled in place.
                _list[index].Clear();
            }

            // When the target is the closet character, items are followed by friend panels;
            // otherwise one closet panel opens page 1 and every later page is shifted back by one
            // item.
            bool isExistCloseEquipData = targetCharacterID == closetCharacterID;
            // Worked case with numPerPage 5, netNumPerPage 20, page 2 and offset -1: endIndex 9,
            // start position 4, so page 2 begins at item 4 because page 1 showed the closet panel
            // plus items 0 to 3.
            int headOffset = isExistCloseEquipData ? 0 : -1;

            // 今回取得したいデータの一覧番号の最大
            int endIndex = (_page * numPerPage) + headOffset;

            // 取得開始がネットデータのどのページに存在しているか
            int beginNetPage = ((endIndex - numPerPage) / netNumPerPage) + 1;
            if ( beginNetPage < 1 )
            {
                beginNetPage = 1;
            }

            // 取得開始ページのデータのどの当たりか
            int netIndex = (endIndex - numPerPage) % netNumPerPage;

            int listIndex = 0;

            // 外すボタンがページが0のときかならず表示される
            if ( !isExistCloseEquipData )
            {
                // On page 1 with offset -1 the start position is (5 - 1 - 5) % 20 = -1; after the
                // closet panel takes slot 0, netIndex is reset to 0 so reading starts at the first
                // item.
                if ( _page == 1 )
                {
                    if ( listIndex < _list.Length )
                    {
                        EquipMenuData panelData = _list[listIndex];
                        panelData.type = EquipMenuData.Type.Closet;
                        panelData.isClose = true;
                        panelData.closetCharaID = closetCharacterID;
                        listIndex++;
                        netIndex = 0;
                    }
                }
            }
            
            // Fills until _list is full or a network page is missing from the cache, in the same
            // way as GetDataListByPage.
            while ( true )
            {
                // 取得数がListの最大になったら終了
                if ( _list.Length <= listIndex )
                {
                    break;
                }

                // URLからデータを取得
                List<NetOwnEquipData> dataList = null;
                if ( m_dataList.TryGetValue( beginNetPage, out dataList )
                     == false )
                {
                    // 取得したデータが存在しない場合はループ終了
                    break;
                }


                // There is no negative-index guard here; the only negative start (page 1 with
                // offset -1) has already been reset to 0 whenever _list has room.
                for ( int loop = netIndex; loop < dataList.Count && listIndex < _list.Length; loop++ )
                {
                    EquipMenuData panelData = _list[listIndex];
                    // Item panels get type Equip and the cached record itself, so later user-ID
                    // edits on that record show through the panel.
                    panelData.type = EquipMenuData.Type.Equip;
                    panelData.equipData = dataList[loop];

                    listIndex++;
                }

                // Later network pages are read from their first item.
                netIndex = 0;

                // データ次ページへ
                beginNetPage++;
            }

            // 友達キャラ
            bool doProcFriend =      isExistCloseEquipData
                                  && ( equipType != DyConst.ItemType.Weapon )
                                  && ( equipType != DyConst.ItemType.Wing );
            // Friends are listed only when the target is the closet character and the slot is
            // neither Weapon nor Wing, and only if item panels left room.
            if ( doProcFriend && listIndex < _list.Length )
            {
                // ネットワークから取得しているデータが最大まで取得できているなら
                // 友達キャラの一覧も取得する
                int startIndex = endIndex - numPerPage - netNumTotal;
                if ( startIndex < 0 )
                {
                    startIndex = 0;
                }

                for ( int indexCount = startIndex; indexCount < friendCharaList.Count && listIndex < _list.Length; indexCount++ )
                {
                    EquipMenuData panelData = _list[listIndex];
                    panelData.type = EquipMenuData.Type.Closet;
                    panelData.isClose = false;
                    panelData.closetCharaID = friendCharaList[indexCount];

                    listIndex++;
                }
            }

            // Always true; how many entries were filled is visible only through each entry's type.
            return true;
        }

        /// <summary>
        /// 特定のページからデータを取得する
        /// _pageで指定したページから、一覧表示分のデータを_retに格納。
        /// ページがまだ取得できていなかった場合、先にページ情報取得を呼んでからこちらを呼ぶこと
        /// データ数がページ最大まで取得ちできてた場合、データ内に存在しない部分のデータはnullになる
        /// データがなかった場合はfalseを返す
        /// </summary>
        public NetOwnEquipData GetDataByPage( int _page, int _index, int _offset = 0 )
        {
            // 今回取得したいデータの一覧番号の最大
            int index = (_page * numPerPage) + _index + _offset;

            // index番目がネットデータのどのページに存在しているか
            int beginNetPage = ((index - numPerPage) / netNumPerPage) + 1;
            // Worked case with numPerPage 4, netNumPerPage 10, _page 2 and _index 3: overall
            // position 11 - 4 = 7, which lies in network page 1 at index 7.
            if ( beginNetPage < 1 )
            {
                beginNetPage = 1;
            }

            // 取得開始ページのデータのどの当たりか
            int netIndex = (index - numPerPage) % netNumPerPage;

            // URLからデータを取得
            List<NetOwnEquipData> dataList = null;
            if ( m_dataList.TryGetValue( beginNetPage, out dataList ) 
                 && 0 <= netIndex && netIndex < dataList.Count )
            {
                return dataList[netIndex];
            }

            // Null when that network page is not cached or when the computed index is negative or
            // past the page's end.
            return null;
		}

		/// <summary>
		/// 変更前のデータを取得する
		/// </summary>
		public NetOwnEquipData GetPreEquipData( DyConst.ItemType _equipType )
		{
			// Returns the cached server record for the pre snapshot's dataID, not the snapshot
			// itself, so it is null until the page holding that item has been fetched.
			NetOwnEquipData preData = null;

			m_preEquipDic.TryGetValue(_equipType, out preData);

			if (preData != null)
			{
				NetOwnEquipData data = null;

				m_dataDic.TryGetValue(preData.dataID, out data);
			
				return data;
			}

			return null;
		}

		/// <summary>
		/// 変更前のデータを取得する
		/// </summary>
		public NetOwnEquipData GetPreEquipDataForce( DyConst.ItemType _equipType)
		{
			// Returns the snapshot object itself, even when its item is not in any fetched page.
			NetOwnEquipData preData = null;
			m_preEquipDic.TryGetValue(_equipType, out preData);

			if ( preData != null )
			{
				return preData;
			}

			return null;
		}

		
		/// <summary>
		/// 変更前のデータを取得する
		/// </summary>
		public NetOwnEquipData GetPreWearData( DyConst.ItemType _equipType )
		{
			// Wear counterpart of GetPreEquipData; null until the worn item's page is cached.
			NetOwnEquipData preData = null;

			m_preWearDic.TryGetValue(_equipType, out preData);

			if (preData != null)
			{
				NetOwnEquipData data = null;

				m_dataDic.TryGetValue(preData.dataID, out data);

				return data;
			}

			return null;
		}

		/// <summary>
		/// 変更後のデータを取得する
		/// </summary>
		public NetOwnEquipData GetNextEquipData( DyConst.ItemType _equipType )
		{
			// Returns the cached record for the working copy's dataID, the object whose user IDs
			// ChangeEquipWear edits, rather than the copy kept in the dictionary.
			NetOwnEquipData preData = null;

			m_nextEquipDic.TryGetValue(_equipType, out preData);

			if (preData != null)
			{
				NetOwnEquipData data = null;

				m_dataDic.TryGetValue(preData.dataID, out data);

				return data;
			}

			return null;
		}

		/// <summary>
		/// 変更後のデータを取得する
		/// </summary>
		public NetOwnEquipData GetNextWearData( DyConst.ItemType _equipType )
		{
			// Wear counterpart of GetNextEquipData; null when the slot is empty or its item is not
			// cached.
			NetOwnEquipData preData = null;

			m_nextWearDic.TryGetValue(_equipType, out preData);

			if (preData != null)
			{
				NetOwnEquipData data = null;

				m_dataDic.TryGetValue(preData.dataID, out data);

				return data;
			}

			return null;
		}

        /// <summary>
        /// 指定したデータIDのデータをメモリから削除する
        /// </summary>
        public bool RemoveData( long _dataID )
        {
            // Only an item that is in the dataID cache is removed, and only then are the counts
            // changed, so unknown IDs return false with nothing touched.
            NetOwnEquipData data = GetDataByDataID( _dataID );
            if( 
                data != null
                && m_dataDic.Remove( data.dataID ) )
            {
                netNumTotal--;
                // Page counts are recomputed from the decremented total, e.g. 10 items becoming 9
                // with numPerPage 4 gives ceil(2.25) = 3 display pages.
                netMaxPage = Mathf.CeilToInt( netNumTotal / (float)netNumPerPage );
                maxPage = Mathf.CeilToInt( netNumTotal / (float)numPerPage );
                foreach( KeyValuePair<int, List<NetOwnEquipData>> pair in m_dataList )
                {
                    for( int index  = 0; index < pair.Value.Count; index++ )
                    {
                        // Only the first match in each page is removed before moving to the next
                        // page.
                        if( pair.Value[index].dataID == _dataID )
                        {
                            pair.Value.RemoveAt( index );
                            break;
                        }
                    }
                }

                // データをずらす処理
                int orderStartCount = 0;
                
                // Worked case with netNumPerPage 3 and pages 1:[a,b,c], 2:[d,e,f], 3:[g]: removing
                // b leaves page 1 short by one, so d moves to page 1 and g moves to page 2, giving
                // [a,c,d], [e,f,g], [].
                foreach( KeyValuePair<int, List<NetOwnEquipData>> pair in m_dataList )
                {
                    if( 0 < orderStartCount )
                    {
                        List<NetOwnEquipData>  prevDataList = null;
                        // Items move only into page Key - 1 when that page is cached, and pages
                        // are visited in the dictionary's enumeration order.
                        if( m_dataList.TryGetValue( pair.Key - 1, out prevDataList ) )
                        {
                            List<NetOwnEquipData> tempList = new List<NetOwnEquipData>( orderStartCount );
                            for( int index = 0; index < orderStartCount && index < pair.Value.Count; index++ )
                            {
                                tempList.Add( pair.Value[index] );
                            }
                            
                            for( int index = 0; index < tempList.Count; index++ )
                            {
                                pair.Value.Remove( tempList[index] );
                                prevDataList.Add( tempList[index] );
                            }
                        }
                    }
                    else
                    {
                        // The shift count is fixed by the first short page found and is then used
                        // for every later page.
                        if( pair.Value.Count < netNumPerPage )
                        {
                            orderStartCount = netNumPerPage - pair.Value.Count;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 装備を変更した部分があるか
        /// </summary>
        public bool IsChange()
        {
            // True for any pending entry, including one that unequips or picks the item already in
            // place.
            if ( 0 < m_changeEquipDic.Count )
            {
                return true;
            }
            if ( 0 < m_changeWearDic.Count )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 装備変更情報をリセットしてくれるもの
        /// </summary>
        public void ResetChanges()
        {
            // Only the slot equal to equipType has its cached records restored, but ClearChanges
            // at the end drops the pending entries of every slot.
            foreach ( KeyValuePair<DyConst.ItemType, long> pair in m_changeEquipDic )
            {
                if ( pair.Key != equipType )
                {
                    continue;
                }

                NetOwnEquipData panelData = null;
                // A pending choice's cached record gets equipUserID -1 rather than its earlier
                // value.
                if ( m_dataDic.TryGetValue( pair.Value, out panelData ) )
                {
                    panelData.equipUserID = -1;
                }
                
            }
            foreach ( KeyValuePair<DyConst.ItemType, long> pair in m_changeWearDic )
            {
                if ( pair.Key != equipType )
                {
                    continue;
                }

                NetOwnEquipData panelData = null;
                if ( m_dataDic.TryGetValue( pair.Value, out panelData ) )
                {
                    panelData.wearUserID = -1;
                }
            }

            // Runs after the pending records are cleared, so when the pending and original items
            // are the same record, the original user ID wins.
            foreach ( KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_preEquipDic )
            {
                if ( pair.Key != equipType )
                {
                    continue;
                }

                
                NetOwnEquipData panelData = null;
                if ( m_dataDic.TryGetValue( pair.Value.dataID, out panelData ) )
                {
                    panelData.equipUserID = pair.Value.equipUserID;
                }
            }
            foreach ( KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_preWearDic )
            {
                if ( pair.Key != equipType )
                {
                    continue;
                }

                
                NetOwnEquipData panelData = null;
                if ( m_dataDic.TryGetValue( pair.Value.dataID, out panelData ) )
                {
                    panelData.wearUserID = pair.Value.wearUserID;
                }
            }

            // Rebuilds the working copies and statuses from the pre data once the cached records
            // have been restored.
            ClearChanges();
        }

        /// <summary>
        /// 装備変更情報をクリアしてくれるエイド
        /// </summary>
        public void ClearChanges()
        {
            // Working copies become fresh copies of pre, so later edits cannot reach the
            // snapshots.
            m_nextEquipDic.Clear();
            foreach ( KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_preEquipDic )
            {
                m_nextEquipDic.Add( pair.Key , new NetOwnEquipData(pair.Value) );
            }
            m_nextWearDic.Clear();
            foreach ( KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_preWearDic )
            {
                m_nextWearDic.Add( pair.Key, new NetOwnEquipData( pair.Value ) );
            }
            m_changeEquipDic.Clear();
            m_changeWearDic.Clear();

            // Copies into the existing objects, so references to nextStatus and provStatus stay
            // valid.
            preStatus.CopyTo( nextStatus );
            preStatus.CopyTo( provStatus );
        }

        /// <summary>
        /// 現在変更情報を、変更前データに上書きする
        /// ネットへの送信はしない
        /// </summary>
        public void ApplyNextEquipWear()
        {
            // Pre becomes copies of the working state and pending entries are cleared, so a later
            // ResetChanges returns to this point; provStatus is not touched and nothing is sent.
            m_preEquipDic.Clear();
            foreach ( KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_nextEquipDic )
            {
                m_preEquipDic.Add( pair.Key, new NetOwnEquipData( pair.Value ) );
            }
            m_preWearDic.Clear();
            foreach ( KeyValuePair<DyConst.ItemType, NetOwnEquipData> pair in m_nextWearDic )
            {
                m_preWearDic.Add( pair.Key, new NetOwnEquipData( pair.Value ) );
            }
            m_changeEquipDic.Clear();
            m_changeWearDic.Clear();

            // Makes the committed status the new base for ClearChanges.
            nextStatus.CopyTo( preStatus );
        }

        /// <summary>
        /// 装備変更の情報をステータスデータに反映させる
        /// </summary>
        public void ApplyToDatabase()
        {
            // Writes nextStatus only, so provisional changes never reach the database; nothing
            // happens if the character is not found.
            CharacterData charaData = Database.Instance.chara.GetData_( targetCharacterID );
            if ( charaData != null )
            {
                nextStatus.CopyTo( charaData.status );
            }
        }

        /// <summary>
        /// 着替えネットワーク
        /// </summary>
        public IEnumerator RequestUpdateDatabase()
        {
            // 必要なデータを取得していくが、ランタイム起動時にまずは
            // 常に必要なデータとして、まずページ情報を取得して一覧の最大ページを出して
            // 各ページごとのデータを取得する

            if ( !m_doneFirstRequest )
            {
                // The first request always asks for page 1 because its reply also carries the
                // totals, page size and friend list that the page maths below needs.
                NetClosetGetCharacterEquip net = new NetClosetGetCharacterEquip();
                net.reqCharacterID = targetCharacterID;
                net.reqEquipID = equipType;
                net.reqPage = 1;
                net.reqWeaponType = weaponType;
                net.reqClosetCharacterID = closetCharacterID;
                net.reqRarityFilter = netRarityFilter;
                net.reqSortKey = netSortKey;
                net.reqSortOrder = netSortOrder;
                net.reqIsContainWearOnly = isContainWearOnly;
                net.reqIsChangeWear = isChangerWear;
                net.reqEventID = eventID;

                // Waits by polling the controller's completion flag each frame rather than
                // anything on the request object, so requests run one at a time.
                NetController.Instance.Request( net );

                while ( !NetController.Instance.isCompleted )
                {
                    yield return null;
                }

                // Page 1 is cached before the counts are read from the same reply.
                AddRecieveNetEquipData( net );

                friendCharaList.Clear();
                friendCharaList.AddRange( net.retFriendCharacterList );
                // The server's page size replaces any value set earlier, and every later division
                // depends on it being non-zero.
                netNumPerPage = net.retNumPerPage;
                netNumTotal = net.retHaveNum;
                // E.g. 45 items with netNumPerPage 20 and numPerPage 8 give netMaxPage 3 and
                // maxPage ceil(5.625) = 6; maxPage leaves out the closet and friend panels that
                // maxPageEx counts.
                netMaxPage = Mathf.CeilToInt( netNumTotal / (float)netNumPerPage );
                maxPage = Mathf.CeilToInt( netNumTotal / (float)numPerPage );


                m_doneFirstRequest = true;
            }

            // 取得したページ情報から、現在のランタイム情報を見て取得すべきページを出す
            // 表示中ページの全体での位置を出(index)
            List<int> requestPageList = new List<int>();
            // totalCount is the overall position just after the last item on the displayed page.
            int totalCount = ( page * numPerPage );

            // 取得開始ページを出す
            int beginRequestNetPage = Mathf.CeilToInt( (float)(totalCount - numPerPage) / (float)netNumPerPage );
            // Worked case with page 3, numPerPage 8 and netNumPerPage 20: totalCount 24, start
            // ceil(16 / 20) = 1 and end ceil(24 / 20) = 2; page 1 gives ceil(0) = 0, clamped to 1.
            if ( beginRequestNetPage < 1 )
            {
                beginRequestNetPage = 1;
            }

            // 取得終了ページを出す
            int endRequestNetPage = Mathf.CeilToInt( (float)(totalCount) / (float)netNumPerPage );
            // Capped at netMaxPage; with no items netMaxPage is 0, so no page is requested.
            if ( netMaxPage < endRequestNetPage )
            {
                endRequestNetPage = netMaxPage;
            }

            // 「取得開始ページ<= X <= 終了ページ」を取得リクエストに格納しておく
            for ( int pageCount = beginRequestNetPage; pageCount <= endRequestNetPage; pageCount++ )
            {
                requestPageList.Add( pageCount );
            }

            for ( int forRequestCount = 0; forRequestCount < requestPageList.Count; forRequestCount++ )
            {
                int requestPage = requestPageList[forRequestCount];
                // Already cached pages are skipped, which also keeps m_dataList.Add from receiving
                // a duplicate page key.
                if ( !m_dataList.ContainsKey( requestPage ) )
                {

                    NetClosetGetCharacterEquip net = new NetClosetGetCharacterEquip();
                    net.reqCharacterID = targetCharacterID;
                    net.reqEquipID = equipType;
                    net.reqPage = requestPage;
                    net.reqWeaponType = weaponType;
                    net.reqClosetCharacterID = closetCharacterID;
                    net.reqRarityFilter = netRarityFilter;
                    net.reqSortKey = netSortKey;
                    net.reqSortOrder = netSortOrder;
                    net.reqIsContainWearOnly = isContainWearOnly;
                    net.reqIsChangeWear = isChangerWear;
                    net.reqEventID = eventID;

                    NetController.Instance.Request( net );

                    while ( !NetController.Instance.isCompleted )
                    {
                        yield return null;
                    }

                    AddRecieveNetEquipData( net );
                }
            }
        }

        // 取得した装備データをランタイムに格納するショートカット処理
        private void AddRecieveNetEquipData( NetClosetGetCharacterEquip _net )
        {
            // 現在変更処理を行っている装備データのdataIDを取得する
            long nextDataID;
            // The pending equipment choice for the slot type sent in the request, or -1 when there
            // is none.
            if ( !m_changeEquipDic.TryGetValue( _net.reqEquipID, out nextDataID ) )
            {
                nextDataID = -1;
            }

            // 現在変更処理を行っている着替えデータのdataIDを取得する
            long changeWearDataID;
            if ( !m_changeWearDic.TryGetValue( _net.reqEquipID, out changeWearDataID ) )
            {
                changeWearDataID = -1;
            }

            // ネットワークから取得したデータをenumを含めずに、一つの追加処理で処理できるように
            // リストに直して、ランタイムに追加しておく
            List<NetOwnEquipData> dataList = new List<NetOwnEquipData>();
            foreach ( var data in _net.retEquipList )
            {
                dataList.Add( data );
                // Dictionary.Add throws if a dataID is already cached, for example when the same
                // item comes back on two pages without ClearData in between.
                m_dataDic.Add( data.dataID, data );

                // Snapshot seeding needs a real target, so with targetCharacterID -1 records are
                // only cached.
                if ( targetCharacterID != -1 )
                {
                    // 装備には独自の番号を付与している。
                    // ユーザーIDが-1のアイテムは、変更前の装備なので、その中身を記録する
                    // Equipに記録するのは、装備を外した可能性もあるので
                    // 別に中身を作る必要がないが、外した場合新しい内容がnullになるので、
                    // 表示アイテムから撤去するのに特別な処理が必要になる為、その為
                    // 独自に持たせている
                    if ( (data.equipUserID == targetCharacterID) && data.IsEquip() )
                    {
                        // The pre entry is replaced only when missing or when the existing one has
                        // ownerID -1, so the first server record that qualifies replaces a
                        // placeholder and then stays.
                        bool isCreatePre = true;
                        NetOwnEquipData oldEquipData = null;
                        if ( m_preEquipDic.TryGetValue( _net.reqEquipID, out oldEquipData ) )
                        {
                            isCreatePre = oldEquipData.ownerID == -1;
                        }
                        if ( isCreatePre )
                        {
                            m_preEquipDic.Remove( _net.reqEquipID );
                            m_preEquipDic.Add( _net.reqEquipID, new NetOwnEquipData( data ) );
                        }

                        // The working copy follows the same rule, so it stays untouched once it
                        // holds a record with an owner, for example one chosen through
                        // ChangeEquipWear.
                        bool isCreateNext = true;
                        NetOwnEquipData newEquipData = null;
                        if ( m_nextEquipDic.TryGetValue( _net.reqEquipID, out newEquipData ) )
                        {
                            isCreateNext = newEquipData.ownerID == -1;
                        }
                        if ( isCreateNext )
                        {
                            m_nextEquipDic.Remove( _net.reqEquipID );
                            m_nextEquipDic.Add( _net.reqEquipID, new NetOwnEquipData( data ) );
                        }

                    }
                    // Wear side of the same seeding, using the worn user ID and IsWear.
                    if ( (data.wearUserID == targetCharacterID) && data.IsWear() )
                    {
                        bool isCreatePre = true;
                        NetOwnEquipData oldWearData = null;
                        if ( m_preWearDic.TryGetValue( _net.reqEquipID, out oldWearData ) )
                        {
                            isCreatePre = oldWearData.ownerID == -1;
                        }
                        if ( isCreatePre )
                        {
                            m_preWearDic.Remove( _net.reqEquipID );
                            m_preWearDic.Add( _net.reqEquipID, new NetOwnEquipData( data ) );
                        }

                        bool isCreateNext = true;
                        NetOwnEquipData newWearData = null;
                        if ( m_nextWearDic.TryGetValue( _net.reqEquipID, out newWearData ) )
                        {
                            isCreateNext = newWearData.ownerID == -1;
                        }
                        if ( isCreateNext )
                        {
                            m_nextWearDic.Remove( _net.reqEquipID );
                            m_nextWearDic.Add( _net.reqEquipID, new NetOwnEquipData( data ) );
                        }
                    }
                }

                // データの状態を更新した後、装備変更処理を行っている部分を更新する
                if ( targetCharacterID == data.equipUserID || targetCharacterID == data.wearUserID )
                {
                    if ( ( nextDataID != -1 && nextDataID != data.dataID )||
                        ( changeWearDataID != -1 && changeWearDataID != data.dataID ) )
                    {
                        // ◇装備変更画面での処理
                        // ５人前のパーティーだったり、装備していない子を、装備していない状態で装備
                        // 変更画面に入った場合。
                        // ネットから取得した場合、他キャラから外したようにデータがネットワークから返されるので
                        // ここでキャラから外すのはこれを表示用データに反映させない。という処理になる

                        // 今変更している装備データと異なるなら、そのデータをいじらない(他キャラから装備を外さない)
                        if ( nextDataID == data.dataID )
                        {
                            data.equipUserID = -1;
                        }
                        else
                        {
                            data.wearUserID = -1;
                        }
                    }
                }
                // Re-applies pending choices to records arriving after the choice was made, e.g.
                // choosing item 42 and then fetching the page with 42 sets its equipUserID to the
                // target.
                if ( ( nextDataID == data.dataID || changeWearDataID == data.dataID ))
                {
                    // 装備変更なのか着替え変更なのかで設定するIDを変える
                    if ( nextDataID == data.dataID )
                    {
                        data.equipUserID = targetCharacterID;
                    }
                    else
                    {
                        data.wearUserID = targetCharacterID;
                    }
                }
            }

            // Stored under the requested page number; Add throws if that page is already present,
            // which the ContainsKey check and the first-request flag keep from happening.
            m_dataList.Add( _net.reqPage, dataList );
        }
    }

}
