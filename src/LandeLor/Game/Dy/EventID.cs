/*
 * Packs and unpacks integer event IDs laid out as group × 1,000,000 + index × 100 + variation, and
 * classifies events by group. The group constants fill the top digits and choose motion and
 * asset-bundle handling. Single-character events in group 40 also pack an active-event type and a
 * character ID into the index. Nothing checks ranges, so a field that overflows its digits spills
 * into the next one.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// イベントIDに使う定数.
    /// </summary>
    public class EventID
    {
        public const int GROUP_NORMAL_TALK  = 10;
        public const int GROUP_SPECIAL_EVENT    = 20;
        public const int GROUP_PRINCESS_EVENT   = 21;
        public const int GROUP_QUEST_EVENT      = 22;
        public const int GROUP_MEETING  = 30;
        public const int GROUP_COMMU_SINGLE = 40;
        public const int GROUP_COMMU_MULTI  = 50;
        public const int GROUP_TRAINING     = 60;
        public const int GROUP_VERSIONUP    = 61;
        public const int GROUP_GACHA        = 62;
        public const int GROUP_ENTRANCE     = 63;
        public const int GROUP_LOGIN_BONUS  = 64;
        public const int GROUP_OPENING      = 65;
        public const int GROUP_EVENT_SP     = 66;
        public const int GROUP_PVP          = 67;
        public const int GROUP_360_MOVIE    = 69;

        /// <summary>
        /// イベントグループの種別 (GetGroup の値).
        /// </summary>
        public enum Type
        {
            FRIEND = 68,    // フレンドミッションのイベント (アルバムのフレンド).
        }

        //-----------------------------------------------------------
        public enum Folder
        {
            NormalTalk = 1,
            SpecialEvent = 2,
            Meeting = 3,
            CommuSingle = 4,
            CommuMulti = 5,
            ShortEvent = 6,
        }
        /// <summary>
        /// Example: GetID(40, 1205, 3) = 40,000,000 + 120,500 + 3 = 40,120,503. index must stay
        /// below 10,000 and variation below 100 to decode back unchanged.
        /// </summary>
        public static int GetID(int group, int index, int variation = 0)
        {
            int ID = group * 1000000 + index * 100 + variation;
            return ID;
        }
        public static int GetGroup(int ID)
        {
            int group = ID / 1000000;
            return group;
        }
        public static int GetIndex(int ID)
        {
            // 40,120,503 % 1,000,000 = 120,503, and dividing by 100 gives index 1205.
            int index = (ID % 1000000) / 100;
            return index;
        }
        public static int GetVariation(int ID)
        {
            int variation = ID % 100;
            return variation;
        }
        public static Folder GetFolderType(int ID)
        {
            // Dividing by ten million gives the group's tens digit: group 40 gives 4
            // (CommuSingle), and groups 60 to 69 all give 6 (ShortEvent). A group below 10 gives
            // 0, which has no named member.
            int type = ID / 10000000;
            return (Folder)type;
        }
        public static bool IsSpecialEventGroup(int group)
        {
            bool ret = (group == GROUP_SPECIAL_EVENT) ||
                       (group == GROUP_PRINCESS_EVENT) ||
                       (group == GROUP_QUEST_EVENT);
            return ret;
        }

        public static bool IsTutorial(int eventID)
        {
            // This range covers group 65 (GROUP_OPENING) with index 10 to 19 and any variation.
            bool ret = (65001000 <= eventID) && (eventID < 65002000);
            return ret;
        }

        //-----------------------------------------------------------

        /// <summary>
        /// メインモーション種別.
        /// </summary>
        public enum MotionType
        {
            Event,      // カメラ設定に従う.
            Chara,      // キャラの emo_pose,
            All,        // 全て.
        };
        /// <summary>
        /// メインモーション種別を返す.
        /// </summary>
        public static MotionType GetMotionType(int group)
        {
            // The listed groups return All; every other group, including special events, meetings
            // and the commu groups, returns Event.
            if (group == GROUP_NORMAL_TALK ||
                group == GROUP_TRAINING ||
                group == GROUP_VERSIONUP ||
                group == GROUP_GACHA ||
                group == GROUP_ENTRANCE ||
                group == GROUP_360_MOVIE ||
                group == GROUP_OPENING ||
                group == GROUP_EVENT_SP ||
                group == GROUP_PVP)
                return MotionType.All;

            return MotionType.Event;
        }

        public static MotionType GetMotionTypeFromID(int id)
        {
            int group = EventID.GetGroup(id);
            return GetMotionType(group);
        }

        //-----------------------------------------------------------

        /// <summary>
        /// AssetBundle種別.
        /// </summary>
        public enum AssetBundleType
        {
            Full,           // 出会いなどの全キャラを読み込む.
            AddChara,       // キャラを追加で読み込む系のイベント.
        };
        /// <summary>
        /// AssetBundle種別を返す.
        /// </summary>
        public static AssetBundleType GetAssetBundleType(int group)
        {
            // Only the login-bonus and meeting groups load extra characters; all other groups use
            // Full.
            if (group == GROUP_LOGIN_BONUS ||  /* ダイヤ配布時の出会いイベント */
                group == GROUP_MEETING)        /* 出会いイベント */
                return AssetBundleType.AddChara;

            return AssetBundleType.Full;
        }

        //-----------------------------------------------------------

        /// <summary>
        /// アクティブイベント・タイプ.
        /// </summary>
        public enum ActiveEvent
        {
            Depress = 0,       // 意気消沈.
            Suika,             // スイカ割り.
            MaidCafe,          // メイドカフェ.
            TrickOrTreat,      // ご褒美好感度クエスト.
            Wakeup,            // 寝坊.
            Spa,               // 入浴.
            HeroDrink,         // 水分補給.
            Christmas,         // クリスマス.
            Cleaning,          // 大掃除.
            Cooking,           // 料理.
            SengokuNabe,       // 戦国鍋.
            Valentine,         // バレンタイン.
            PvP,               // 同盟戦
            OldMaid,           // 婆抜き.
            Hanami,            // 花見.
            Slime,             // スライム.
            Wedding,           // 婚礼.

            Invalid = -1,      // 未定義.
        };
        public static int GetActiveEventID(ActiveEvent ae, int characterID) {
            // The type fills the index's hundreds and the character its last two digits: Spa (5)
            // with character 12 gives index 512 and ID 40,051,200. characterID must stay below
            // 100.
            int eventID = GetID(GROUP_COMMU_SINGLE, characterID + (int)ae * 100, 0);
            return eventID;
        }

        public static int GetActiveCharacterID(int eventID) {
            int characterID = GetIndex(eventID) % 100;  // 下 2 桁. 
            return characterID;
        }

        public static ActiveEvent GetActiveEventType(int eventID)
        {
            int group = GetGroup(eventID);
            // IDs outside the single-character commu group have no active type.
            if (group != GROUP_COMMU_SINGLE) {
                return ActiveEvent.Invalid;
            }

            // Index 512 / 100 gives 5, which is Spa; an index of 1700 or more gives a value with
            // no named member.
            ActiveEvent ae = (ActiveEvent)(GetIndex(eventID) / 100);    // 上 2 桁.
            return ae;
        }
        /// <summary>
        ///     リッスンコードの効果音変更使用有無.
        /// </summary>
        public static bool IsUseCommuSingleExtraSE(int eventID)
        {
            bool isCommuSingleExtraSE = false;

            ActiveEvent eventType = EventID.GetActiveEventType(eventID);
            // True for every named type except Suika; false for Invalid and for unnamed values.
            isCommuSingleExtraSE =
                eventType == EventID.ActiveEvent.Depress ||
                eventType == EventID.ActiveEvent.MaidCafe ||
                eventType == EventID.ActiveEvent.TrickOrTreat ||
                eventType == EventID.ActiveEvent.Wakeup ||
                eventType == EventID.ActiveEvent.Spa ||
                eventType == EventID.ActiveEvent.HeroDrink ||
                eventType == EventID.ActiveEvent.Christmas ||
                eventType == EventID.ActiveEvent.Cleaning ||
                eventType == EventID.ActiveEvent.Cooking ||
                eventType == EventID.ActiveEvent.SengokuNabe ||
                eventType == EventID.ActiveEvent.Valentine ||
                eventType == EventID.ActiveEvent.PvP ||
                eventType == EventID.ActiveEvent.OldMaid ||
                eventType == EventID.ActiveEvent.Hanami ||
                eventType == EventID.ActiveEvent.Slime ||
                eventType == EventID.ActiveEvent.Wedding;

            return isCommuSingleExtraSE;
        }
    }
}
