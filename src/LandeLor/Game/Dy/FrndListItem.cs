/*
 * A friend list row that loads the common friend-item prefab under an attach point and relays that
 * item's seven button events to whoever owns the row. Co_Restart loads the item and wires its
 * callbacks to the row's OnClick_ methods. Those methods forward the user ID and nickname to the
 * matching public Action property when one is set. Co_Clear frees the prefab again. The useType,
 * viewType and userData properties and UpdateDisplay pass through to the loaded item. Before the
 * item is loaded they return defaults or do nothing, so an owner sets them after Co_Restart
 * completes and then calls UpdateDisplay.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    //-----------------------------------------------------------
    /// @brief	フレンドリストアイテムパーツ
    //-----------------------------------------------------------
	public class FrndListItem : UIObject
	{
        #region EditorParams
        
        // フレンドアイテムを取り付ける
        [SerializeField] private RectTransform m_attachFriendItem;

        #endregion
        

        #region MemberVariables
        
        // フレンドアイテム
        private ComFriendItem m_friendItem;

        #endregion

        
        #region Delegate
        
        // ボタン押下
        public Action< int, string > onClickApply{ get; set; }

        // ボタン押下
        public Action< int, string > onClickApprove{ get; set; }

        // ボタン押下
        public Action< int, string > onClickRefuse{ get; set; }

        // ボタン押下
        public Action< int, string > onClickDrop{ get; set; }

        // ボタン押下
        public Action< int, string > onClickDelete{ get; set; }

        // ボタン押下
        public Action< int, string > onClickCheer{ get; set; }

        // ボタン押下
        public Action< int, string > onClickTeam{ get; set; }

        #endregion


        #region Implement_UIObject

        /// <summary>
        /// レイアウト構造から情報を構築する
        /// </summary>
        /// <param name="layout">レイアウト情報</param>
        /// <param name="uvMan">UVリストマネージャー</param> 
        public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			// The base return value is discarded, and this override reports true whatever the base
			// returned.
			base.InitializeFromLayout( layout, uvMan );

            // アニメーション用アブソリュートの検索
            m_animInOutAbs = layout.FindViewById( "common_friend_sel" ) as AbsoluteLayout;

            return true;
		}

        /// <summary>
        /// 再起動
        /// </summary>
        /// <returns>コルーチン</returns>
        public override IEnumerator Co_Restart()
        {
            // The refresh counter is raised for the whole load and lowered only once
            // Co_SeupFriendItem has finished.
            AddRefreshCount();
            yield return StartCoroutine( Co_SeupFriendItem() );
            SubRefreshCount();
        }

        /// <summary>
        /// 表示物を扱う処理などの後始末が必要な場合に実行
        /// </summary>
        /// <returns>コルーチン</returns>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            // Only a loaded item is freed. Clearing the field afterwards makes the pass-through
            // properties return their defaults again, and a later Co_Restart loads a fresh item.
            if ( m_friendItem != null )
            {
                yield return StartCoroutine( Co_FreePrefab( Common.UIAssetManager.Type.CmnFriendItem, m_friendItem.gameObject ) );
                m_friendItem = null;
            }
            SubRefreshCount();
        }

        #endregion

        
        #region Private_Function

        /// <summary>
        /// フレンドアイテムの作成
        /// </summary>
        private System.Collections.IEnumerator Co_SeupFriendItem()
        {
            // Without an attach point nothing is loaded, m_friendItem stays null, and every
            // pass-through member falls back to its default.
            if ( m_attachFriendItem != null )
            {
                // フレンドアイテムを取得
        		yield return StartCoroutine( Co_LoadUIObjectPref( Common.UIAssetManager.Type.CmnFriendItem, 
                    ( GameObject loadObj ) => 
                    {
                        // m_friendItem is assigned inside the load callback. The wiring below
                        // relies on that callback having run by the time Co_LoadUIObjectPref
                        // finishes.
                        m_friendItem = loadObj.GetComponent< ComFriendItem >();
                    }, true ) );

                // ボタン押下処理を追加
                m_friendItem.onClickApply = new Action< int, string >( OnClick_Apply );
                // The item's callbacks go through this row's OnClick_ methods rather than straight
                // to the row's Action properties. Owners can therefore assign or replace those
                // properties at any time, even after loading.
                m_friendItem.onClickApprove = new Action< int, string >( OnClick_Approve );
                m_friendItem.onClickRefuse = new Action< int, string >( OnClick_Refuse );
                m_friendItem.onClickDrop = new Action< int, string >( OnClick_Drop );
                m_friendItem.onClickCheer = new Action< int, string >( OnClick_Cheer );
                m_friendItem.onClickDelete = new Action< int, string >( OnClick_Delete );
                m_friendItem.onClickTeam = new Action< int, string >( OnClick_Team );

                // フレンドアイテムを子にする
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachFriendItem ) as AbsoluteLayout;
                // The attach point's runtime layout view is looked up first and passed along with
                // both transforms, so the item becomes a child of the attach point.
                DyUtility.SetParent( m_attachFriendItem.transform, attachAbs, m_friendItem.transform, false );
            }
        }

        #endregion


        #region PublicFunction

        /// <summary>
        /// 出現状態を設定
        /// </summary>
        /// <param name="isAppeared">出現していたらtrue、非出現状態ならfalse</param>
        public void SetAppeared( bool isAppeared )
        {
            // Does nothing when InitializeFromLayout found no "common_friend_sel" view.
            if ( m_animInOutAbs != null )
            {
                if ( isAppeared )
                {
                    m_animInOutAbs.StartSiblingAnimGoStop( "st_in", "st_in" );
                }
                else
                {
                    m_animInOutAbs.StartSiblingAnimGoStop( "st_wait", "st_wait" );
                }
            }
        }

        /// <summary>
        /// プロパティ
        /// </summary>
        public ComFriendItem.UseType useType
        {
            // Before the item is loaded the getter reports FriendList and the setter drops the
            // value, so a value assigned too early is lost.
            get                                  { return ( m_friendItem != null ) ? m_friendItem.useType : ComFriendItem.UseType.FriendList; }
            set { if ( m_friendItem != null ) {  m_friendItem.useType = value; } }
        }

        /// <summary>
        /// プロパティ
        /// </summary>
        public ComFriendItem.ViewType viewType
        {
            // Falls back to Comment while no item is loaded, and a value set before loading is
            // discarded.
            get                                  { return ( m_friendItem != null ) ? m_friendItem.viewType : ComFriendItem.ViewType.Comment; }
            set { if ( m_friendItem != null ) {  m_friendItem.viewType = value; } }
        }

        /// <summary>
        /// プロパティ
        /// </summary>
        public OtherUserData userData
        {
            // Returns null until the item exists.
            get                                  { return ( m_friendItem != null ) ? m_friendItem.userData : null; }
            set { if ( m_friendItem != null ) {  m_friendItem.userData = value; } }
        }

        /// <summary>
        /// 表示更新
        /// </summary>
        public void UpdateDisplay()
        {
            if ( m_friendItem != null )
            {
                // Only a loaded item redraws. Calling this earlier has no effect.
                m_friendItem.UpdateDisplay();
            }
        }

        #endregion

        #region CallBackFunctions

        // ボタン押下
        public void OnClick_Apply( int userID, string nickname )
        {
            // Each OnClick_ method forwards only when the owner has assigned the matching Action.
            // A button with no handler does nothing.
            if( onClickApply != null )
            {
                onClickApply( userID, nickname );
            }
        }

        // ボタン押下
        public void OnClick_Approve( int userID, string nickname ) 
        {
            if( onClickApprove != null )
            {
                onClickApprove( userID, nickname );
            }
        }

        // ボタン押下
        public void OnClick_Refuse( int userID, string nickname )
        {
            if( onClickRefuse != null )
            {
                onClickRefuse( userID, nickname );
            }
        }

        // ボタン押下
        public void OnClick_Drop( int userID, string nickname )
        {
            if( onClickDrop != null )
            {
                onClickDrop( userID, nickname );
            }
        }

        // ボタン押下
        public void OnClick_Delete( int userID, string nickname )
        {
            if( onClickDelete != null )
            {
                onClickDelete( userID, nickname );
            }
        }

        // ボタン押下
        public void OnClick_Cheer(int userID, string nickname)
        {
            if (onClickCheer != null)
            {
                onClickCheer(userID, nickname);
            }
        }

	    // ボタン押下
        public void OnClick_Team(int userID, string nickname)
        {
            if (onClickTeam != null)
            {
                onClickTeam(userID, nickname);
            }
        }

        #endregion
	}
}
