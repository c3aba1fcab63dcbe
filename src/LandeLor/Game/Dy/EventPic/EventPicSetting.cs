/*
 * Asset that stores one event menu's configuration: event ID, activation-condition type, consumed
 * item, and name strings for the message sheet and UI assets.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventPic
{
    /// <summary>
    /// イベント生成物(絵)の設定クラス
    /// </summary>
    public class EventPicSetting : ScriptableObject
    {
        [Header("イベントID")]
        public int EventMainID = 0;
        
        /// <summary>
        /// An unset field defaults to None, because None is the enum's 0 value.
        /// </summary>
        [Header("アクティブイベント条件タイプ")]
        public EventPicCommon.eActiveEventCond  ActiveEventCond;

        [Header("アクティブイベントがアイテム消費形式の場合")]
        public int              ActiveEventItemID = 0;
        
        [Header("メッセージシート名")]
        public string           MessageSheetName;
        
        [Header("メニューUiAsset定義名")]
        public string           MainMenuAssetName;
        
        [Header("アクティブイベントのUiAsset定義名")]
        public string           ActiveEventAssetName;
    }
}
