/*
 * Holds the event menu's shared enums and two string extension methods. The extensions turn
 * configured names into enum values and fall back to a default when the name does not match.
 */
using System;

using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;


namespace LandeLor.Game.Dy.EventPic
{
    public static class EventPicCommon
    {
        /// <summary>
        /// Enum.IsDefined with a string matches only exact, case-sensitive member names, so a wrong
        /// name or a numeric string such as "5" returns UNDEFINED instead of throwing.
        /// </summary>
        public static UIAssetManager.Type ToUIAssetType(this string _name)
        {
            UIAssetManager.Type uType   = UIAssetManager.Type.UNDEFINED;
            if(Enum.IsDefined(typeof(UIAssetManager.Type), _name))
            {
                uType   = (UIAssetManager.Type)Enum.Parse(typeof(UIAssetManager.Type), _name);
            }
            
            return uType;
        }
        
        public static MessageLoader.eSheet ToMsgSheet(this string _name)
        {
            // Unmatched names fall back to the common sheet, not to an invalid value.
            MessageLoader.eSheet sheet   = MessageLoader.eSheet.common;
            if(Enum.IsDefined(typeof(MessageLoader.eSheet), _name))
            {
                sheet   = (MessageLoader.eSheet)Enum.Parse(typeof(MessageLoader.eSheet), _name);
            }
            
            return sheet;
        }


        /// <summary>
        /// Explicit values are Illegal -1, None 0, UseEventItem 1 and AchieveZeroCond 2;
        /// BaseRootMenuView acts only on None and AchieveZeroCond.
        /// </summary>
        public enum eActiveEventCond
        {
            /// 無効なタイプ
            Illegal = -1,
            None = 0,                   //!< 解放条件なし
            UseEventItem,               //!< アイテムを消費する場合
            AchieveZeroCond,
            
        }
        
        /// <summary>
        /// Illegal is 0, so an unset serialized field means no action; the others follow as
        /// HowToPlay 1, UseEventItem 2 and Exchange 3.
        /// </summary>
        public enum MenuPartsType
        {
            /// 無効なタイプ
            Illegal = 0,
            
            /// 遊び方
            HowToPlay,
            
            /// アイテムを使用
            UseEventItem,

            /// アイテム交換
            Exchange,
        }

    }
}
