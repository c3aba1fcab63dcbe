/*
 * Shows the friendship level between two characters. The caller sets characterData and
 * friendshipBaseCharacterData, then calls UpdateDisp. UpdateDisp computes the level through
 * friendlyLevel and pushes it into the serialized icon. Visibility is switched by activating or
 * deactivating the whole GameObject.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 絆アイテム.
    /// </summary>
    public class CmnCharaFriendshipItem : UIObject
    {
        #region serialize variables

        /// <summary>
        /// 絆アイコン.
        /// </summary>
        [SerializeField] private FriendshipIcon m_friendshipIcon;

        #endregion serialize variables

        /// <summary>
        /// 絆アイコン参照.
        /// </summary>
        public FriendshipIcon friendshipIcon { get { return m_friendshipIcon; } }

        /// <summary>
        /// 表示サイズ算出.
        /// </summary>
        protected override void CalcSize()
        {
            // 無し
        }

        #region properties

        /// <summary>
        /// キャラクター情報.
        /// </summary>
        public CharacterData characterData { get; set; }

        /// <summary>
        /// フレンドシップベースキャラクター.
        /// </summary>
        public CharacterData friendshipBaseCharacterData { get; set; }

        /// <summary>
        /// 絆レベル.
        /// </summary>
        public int friendlyLevel
        {
            get
            {
                // Both references are needed because the level is looked up on characterData,
                // keyed by the base character's id. If either is missing the level reads as 0 and
                // no lookup is made.
                if (characterData != null && friendshipBaseCharacterData != null)
                {
                    return characterData.GetFriendlyLevel(friendshipBaseCharacterData.id);
                }
                return 0;
            }
        }

        #endregion properties

        /// <summary>
        /// 有効状態取得処理.
        /// </summary>
        public bool GetEnable()
        {
            // activeSelf reflects only this object's own flag, so this can return true while a
            // deactivated parent keeps the item hidden.
            return gameObject.activeSelf;
        }

        /// <summary>
        /// 有効状態設定処理.
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            gameObject.SetActive(isEnable);
        }

        /// <summary>
        /// 表示更新処理.
        /// </summary>
        public void UpdateDisp()
        {
            if(m_friendshipIcon != null)
            {
                // The level is recomputed on each call, so assign both character references first.
                // Without an icon reference the call does nothing.
                m_friendshipIcon.SetFriendlyLevel(friendlyLevel);
            }
        }
    }
}
