/*
 * Shows a horizontally paged list whose values are either character IDs or weapon category
 * numbers, plus a header label for the chosen entry. Co_Setup prepares the UnlimitedScroll, then
 * loads a friendship item and attaches it under m_attachLove. Refresh or Co_Refresh copies the
 * values, picks the selected index from the default value, waits one frame, widens the scroll
 * content to fit every item, and updates the header through RefreshInfo. OnUpdateItem fills a cell
 * GameObject from m_dataList and wires its clicks back to OnClick_Chara and OnClick_Weapon. Those
 * handlers update the header and pass the clicked value, not its index, to the public callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.Scene;


namespace LandeLor.Game.Dy
{
    public class CmnPageItem : UIObject
    {
        /// <summary>
        /// Decides how list values are read: as character IDs, or as numbers cast to WeaponType in
        /// OnUpdateItem and formatted into weapon_category_NN in RefreshInfo.
        /// </summary>
        public enum UseType
        {
            Character = 0,
            Weapon = 1,
        }

        /// <summary>
        /// Anchor for the friendship item. When it is null, nothing is loaded, m_loveItem stays
        /// null, and RefreshInfo never shows friendship.
        /// </summary>
        [SerializeField]
        private RectTransform m_attachLove = null;
        [SerializeField]
        private UnityEngine.UI.Text m_uiName = null;

        /// <summary>
        /// Co_Setup initializes it and Co_Refresh resizes its content to the item count.
        /// </summary>
        [SerializeField]
        private UnlimitedScroll m_scroll = null;
        [SerializeField]
        private SnapScrollRect m_scrollSnap = null;
        [SerializeField]
        private PageLight m_pageLight = null;
        // 親密度アイテムのキャッシュ
        private CmnCharaFriendshipItem m_loveItem = null;

        /// <summary>
        /// Written by Co_Refresh. It selects the branch taken in RefreshInfo and in OnUpdateItem.
        /// </summary>
        private UseType m_useType = UseType.Character;
        // 現在選択中のインデックス
        private int m_selectedIndex = 0;
        /// <summary>
        /// Created on the first refresh and reused afterwards. Each refresh clears it and copies
        /// the caller's values into it, so later changes to the caller's list do not reach it.
        /// While it is null, OnUpdateItem deactivates every cell.
        /// </summary>
        private List<int> m_dataList = null;

        // リフレッシュ中フラグ
        private bool m_isRefreshing = false;

        /// <summary>
        /// 親密度と比較する対象
        /// これが指定されていると親密度が表示される
        /// </summary>
        private int m_targetData = -1;



        public Action<int> onClickChara { get; set; }
        public Action<int> onClickWeapon { get; set; }

        /// <summary>
        /// レイアウトから初期化.
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
        {
            // The return value of the base call is ignored, and initialization always reports
            // success.
            base.InitializeFromLayout( layout, uvMan );
            return true;
        }


        /// <summary>
        /// レイアウトリソースの取得
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Co_Setup( GameObject src )
        {
            // スクロールの準備
            yield return StartCoroutine( m_scroll.Co_Initialize() );

            // 親密度アイテムを準備
            yield return StartCoroutine( Co_SetupLoveIcon() );
        }


        /// <summary>
        /// 親密度アイテムのセットアップ
        /// </summary>
        /// <returns></returns>
        private IEnumerator Co_SetupLoveIcon()
        {
            if(m_attachLove != null) 
            {
                // The load callback stores the CmnCharaFriendshipItem component, which the
                // following lines parent under the anchor once the load coroutine has finished.
                yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnFriendshipItem, ( loadObj ) =>
                {
                    m_loveItem = loadObj.GetComponent<CmnCharaFriendshipItem>();
                }, true ) );

                // Finds the AbsoluteLayout view wrapping the anchor so that DyUtility.SetParent
                // receives both the anchor transform and its layout view.
                var attachAbs = layoutRuntime.FindViewBase( m_attachLove ) as AbsoluteLayout;
                DyUtility.SetParent( m_attachLove.transform, attachAbs, m_loveItem.transform, false );
            }
        }


        /// <summary>
        /// データリストリフレッシュ中
        /// </summary>
        public bool isRefreshing
        {
            // True from the start of Co_Refresh until after RefreshInfo has run, which includes
            // the one-frame wait. Callers of Refresh can poll it to know when the list is ready.
            get
            {
                return m_isRefreshing;
            }
        }
        /// <summary>
        /// データリストを登録して更新する
        /// </summary>
        /// <param name="_dataList"></param>
        public void Refresh( UseType _useType, int _targetData, int _defaultData, List<int> _dataList )
        {
            // Does not wait for completion. Use Co_Refresh, or poll isRefreshing, when later steps
            // depend on the new list.
            StartCoroutine( Co_Refresh( _useType, _targetData, _defaultData, _dataList ) );
        }
        /// <summary>
        /// データリストを登録して更新する
        /// </summary>
        /// <param name="_dataList"></param>
        public IEnumerator Co_Refresh( UseType _useType, int _targetData, int _defaultData, List<int> _dataList )
        {
            // 更新開始
            m_isRefreshing = true;

            m_useType = _useType;
            // A value of -1 turns off the friendship display in RefreshInfo.
            m_targetData = _targetData;

            if ( m_dataList == null )
            {
                m_dataList = new List<int>();
            }
            m_dataList.Clear();
            m_dataList.AddRange( _dataList );
            // Selects the first position holding _defaultData. For example, with values [5, 8, 12]
            // and default 8 the index is 1; if the default is not in the list, the index stays 0.
            m_selectedIndex = 0;
            for( int i=0;i<m_dataList.Count;i++ )
            {
                if( m_dataList[i] == _defaultData )
                {
                    m_selectedIndex = i;
                    break;
                }
            }

            // リスト更新は次のフレームに変える必要がある
            yield return null;

            // スクロールアイテムリストの再作成
            var size = m_scroll.GetItemSize();
            // Only the width is multiplied, so the content grows horizontally. For example, an
            // item 200 wide with 3 values gives a content width of 600, and the height is
            // unchanged.
            size.x = size.x * m_dataList.Count;
            m_scroll.UpdateContentSize( size );

            // 情報の表示更新
            RefreshInfo( m_selectedIndex );

            // 更新終了
            m_isRefreshing = false;

        }


        /// <summary>
        /// Rebuilds the header text and friendship item for one entry. _index must be a valid
        /// position in m_dataList.
        /// </summary>
        private void RefreshInfo( int _index )
        {
            // Hides the friendship item first, so it stays visible only when the character branch
            // below turns it back on.
            if ( m_loveItem != null ) m_loveItem.SetEnable( false );

            string name = string.Empty; 
            // キャラデータのリフレッシュ
            if ( m_useType == UseType.Character )
            {
                var charaId = m_dataList[_index];
                // The CLOSET_TITLE message is used as a format string, and the character's full
                // name fills its {0}.
                name = MessageManager.Instance.GetMessage( "day", "CLOSET_TITLE" );
                name = string.Format( name, SingletonBehaviour<Database>.Instance.chara.GetFullName(charaId) );

                // Friendship is shown only when a comparison target is set, the target differs
                // from the displayed character, and the friendship item was loaded.
                if( m_targetData != -1 && m_targetData != charaId && m_loveItem != null )
                {
                    var chara = SingletonBehaviour<Database>.Instance.chara;
                    m_loveItem.SetEnable( true );
                    m_loveItem.friendshipBaseCharacterData = chara.GetData_( m_targetData );
                    m_loveItem.characterData = chara.GetData_( charaId );
                }
            }
            // 武器データのリフレッシュ
            else if ( m_useType == UseType.Weapon )
            {
                // The value is written with two digits, so category 3 becomes the key
                // weapon_category_03 in the item message group.
                name = MessageManager.Instance.GetMessage( "item", string.Format( "weapon_category_{0:D2}", m_dataList[_index]));
            }

            m_uiName.text = name;
        }


        /// <summary>
        /// The id argument is not used. A cell whose dataIndex lies outside the current list, or
        /// any cell before the first refresh, is deactivated and left unfilled.
        /// </summary>
        public void OnUpdateItem( int id, int dataIndex, GameObject go )
        {
            var isActive = m_dataList != null && ( 0 <= dataIndex && dataIndex < m_dataList.Count );
            go.SetActive( isActive );
            // activeSelf reflects the flag set just above, so this branch runs exactly when
            // isActive is true.
            if ( go.activeSelf )
            {
                var data = m_dataList[ dataIndex ];

                // 表示の更新
                var item = go.GetComponent<CmnPageListItem>();
                item.useType = m_useType;
                item.index = dataIndex;
                switch ( m_useType ) {
                    case UseType.Character:
                        item.characterID = data;
                        break;

                    case UseType.Weapon:
                        // The data value is cast directly to WeaponType, so list values must be
                        // valid WeaponType numbers.
                        item.weaponType = ( WeaponType )data;
                        break;
                }
                item.UpdateDisplay();
                // The selected cell is highlighted and cannot be touched; every other cell can be
                // touched and is not highlighted.
                item.SetEnableTouch( m_selectedIndex != dataIndex );
                item.SetSelect( m_selectedIndex == dataIndex );

                // イベントハンドラーの登録
                item.onClickChara = OnClick_Chara;
                item.onClickWeapon = OnClick_Weapon;
            }
        }

        /// <summary>
        /// Call Back:キャラアイテムを選んだ
        /// </summary>
        /// <param name="_index"></param>
        public void OnClick_Chara( int _index )
        {
            // 情報の表示更新
            RefreshInfo( _index );

            // _index is a position in m_dataList. The callback receives the character ID stored
            // there.
            if( onClickChara != null )
            {
                // 呼び出し
                onClickChara( m_dataList[_index] );
            }
        }
        /// <summary>
        /// Call Back:ぶき
        /// </summary>
        /// <param name="_index"></param>
        public void OnClick_Weapon( int _index )
        {
            // 情報の表示更新
            RefreshInfo( _index );

            // The callback receives the weapon category value stored at _index, not the index
            // itself.
            if( onClickWeapon != null )
            {
                // 呼び出し
                onClickWeapon( m_dataList[_index] );
            }
        }
    }
}
