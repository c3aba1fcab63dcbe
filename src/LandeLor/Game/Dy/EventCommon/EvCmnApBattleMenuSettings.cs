/*
 * Inspector-editable asset holding the AP battle menu's per-event message bank name, short event
 * name and AP recovery item ID; the menu loads it from the event's setting assets.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
    public class EvCmnApBattleMenuSettings : ScriptableObject
    {
        #region Header_Message
        [Header("メッセージバンク")]
        public string MessageBank;
        #endregion Header_Message

        #region Header_ShortEvent
        [Header("ShortEvent定義名")]
        public string ShortEventName;
        #endregion Header_ShortEvent

        #region Header_ApRecover
        [Header("AP回復薬アイテムID")]
        public int ApRecoverItemID;
        #endregion Header_ApRecover

    }
}
