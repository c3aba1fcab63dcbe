namespace LandeLor.Game.Dy
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using LandeLor.Game.Common;
    using LanbeTix;

    /// <summary>
    ///     定数定義.
    /// </summary>
    public static class DyConst
    {
        #region Constants

        /// <summary>
        ///     タッチタップ時間の判定基準値 単位[sec].
        /// </summary>
        public const float TOUCH_TAP_TIME = 0.2f;

        /// <summary>
        ///     タッチロングタップの判定基準値 単位[sec].
        /// </summary>
        public const float TOUCH_LONG_TAP_TIME = 0.8f;

        /// <summary>
        ///     カメラの深度 メイン.
        /// </summary>
        public const int CAMERA_DEPTH_MAIN = -1;

        /// <summary>
        ///     カメラの深度 3D UI.
        /// </summary>
        public const int CAMERA_DEPTH_3DUI = 0;

        /// <summary>
        ///     カメラの深度 UI.
        /// </summary>
        public const int CAMERA_DEPTH_UI = 1;

        /// <summary>
        ///     カメラの深度 フロント.
        /// </summary>
        public const int CAMERA_DEPTH_FRONT = 2;

        /// <summary>
        ///     通常イベント.
        /// </summary>
        public const int EVENT_TYPE_ID_NORMAL = 0;

        /// <summary>
        ///     ビッグイベント.
        /// </summary>
        public const int EVENT_TYPE_ID_BIG = 1;

        /// <summary>
        ///     キャラクエスト.
        /// </summary>
        public const int EVENT_TYPE_ID_CHARA = 2;

        /// <summary>
        ///     ピックアップ.
        /// </summary>
        public const int EVENT_TYPE_ID_PICKUP = 3;

        /// <summary>
        ///     通常イベント 日常回.
        /// </summary>
        public const int NORMAL_EVENT_MAIN_ID_DAILY = 0;

        /// <summary>
        ///     通常イベント 特別編.
        /// </summary>
        public const int NORMAL_EVENT_MAIN_ID_NVS = 1;

        /// <summary>
        ///     BGMID：ガチャ.
        /// </summary>
        public const int BGM_ID_GACHA = 1106;

        /// <summary>
        ///     しきい値 秒数 日.
        /// </summary>
        public const long THRESHOLD_SECOND_DATA = 60 * 60 * 24;

        /// <summary>
        ///     しきい値 秒数 時.
        /// </summary>
        public const long THRESHOLD_SECOND_HOUR = 60 * 60;

        /// <summary>
        ///     しきい値 秒数 分.
        /// </summary>
        public const long THRESHOLD_SECOND_MINUTE = 60;

        /// <summary>
        ///     表示値上限値:プレイヤーレベル.
        /// </summary>
        public const long DISP_VALUE_CAP_PLAYER_LEVEL = 999L;

        /// <summary>
        ///     表示値上限値:育成度レベル.
        /// </summary>
        public const long DISP_VALUE_CAP_TRAINING_LEVEL = 99L;

        /// <summary>
        ///     表示値上限値:育成ポイント.
        /// </summary>
        public const long DISP_VALUE_CAP_TRAINING_POINT = 99999999L;

        /// <summary>
        ///     表示値上限値:アイテム数.
        /// </summary>
        public const long DISP_VALUE_CAP_ITEM_QUANTITY = 999L;

        /// <summary>
        ///     表示値上限値:キャラパラメータ.
        /// </summary>
        public const long DISP_VALUE_CAP_CHARACTER_PARAMETER = 999999L;

        /// <summary>
        ///     表示値上限値:クリスタルパラメータ.
        /// </summary>
        public const long DISP_VALUE_CAP_CRYSTAL_PARAMETER = 99999L;

        /// <summary>
        ///     表示値上限値:MC.
        /// </summary>
        public const long DISP_VALUE_CAP_MC = 999999L;

        /// <summary>
        ///     表示値上限値:ジュエル.
        /// </summary>
        public const long DISP_VALUE_CAP_JEWEL = 999999L;

        /// <summary>
        ///     表示値上限値:NEWバッジ.
        /// </summary>
        public const long DISP_VALUE_CAP_NEW_BADGE = 99L;

        /// <summary>
        ///     メニューシーンで使用するメインカメラオブジェクトの名前.
        /// </summary>
        public const string MENU_MAIN_CAMERA_NAME = "Main Camera";

        /// <summary>
        ///     メニューシーンで使用するUIカメラオブジェクトの名前.
        /// </summary>
        public const string MENU_UI_CAMERA_NAME = "UI Camera";

        /// <summary>
        ///     戦闘シーンで使用するメニューUIカメラオブジェクトの名前.
        /// </summary>
        public const string BATTLE_MENU_UI_CAMERA_NAME = "Camera-Menu";

        /// <summary>
        ///     WEB API通信メッセージタイプキー名 アクション.
        /// </summary>
        public const string WEB_VIEW_MSG_KEY_ACTION = "action";

        /// <summary>
        ///     WEB API通信メッセージタイプキー名 メニュー.
        /// </summary>
        public const string WEB_VIEW_MSG_KEY_MENU = "menu";

        /// <summary>
        ///     WEB API通信メッセージタイプアクション Close.
        /// </summary>
        public const string WEB_VIEW_MSG_ACTION_CLOSE = "close";

        /// <summary>
        ///     WEB API通信メッセージタイプアクション Move.
        /// </summary>
        public const string WEB_VIEW_MSG_ACTION_MOVE = "move";

        #endregion Constants

        #region Variables

        /// <summary>
        ///     場所総数.
        /// </summary>
        public static int PLACE_COUNT = (int)ePlace.COUNT;

        /// <summary>
        ///     SCHOOL群：時間総数.
        /// </summary>
        public static int TIME_COUNT = (int)eTime.COUNT;
        
        /// <summary>
        ///     クエストタイプID文字列.
        /// </summary>
        public static readonly ReadOnlyCollection<string> QUEST_TYPE_ID =
            Array.AsReadOnly(new string[] { 
                "N",    //  QuestType.Normal
                "D",    //  QuestType.Daily
                "VS",   //  QuestType.VS
                "T",    //  QuestType.Team
                "E",    //  QuestType.Event
                "P",    //  QuestType.PickUp
                "F",    //  QuestType.Friend
                "U",    //  QuestType.Tutorial
                "B",    //  QuestType.BigEvent
                "C"     //  QuestType.Chara
            });

        /// <summary>
        ///     難易度タイプID文字列.
        /// </summary>
        public static readonly ReadOnlyCollection<string> DIFFICULTY_TYPE_ID =
            Array.AsReadOnly(new string[] {
                "E",    //  DifficultyType.Easy
                "N",    //  DifficultyType.Normal
                "H"     //  DifficultyType.Hard
            });

        /// <summary>
        ///     WEB API通信メッセージタイプ：メニュー名/遷移先テーブル.
        /// </summary>
        public static Dictionary<string, UIAssetManager.Type> WEB_VIEW_MSG_MENU_TABLE =
            new Dictionary<string, UIAssetManager.Type>()
            {
                { "gacha", UIAssetManager.Type.GachaTop },
                { "battle", UIAssetManager.Type.QuestSelect },
                { "enhance", UIAssetManager.Type.Enhance },
                { "training", UIAssetManager.Type.TrainingRoot },
                { "shop", UIAssetManager.Type.Shop },
                { "mcshop", UIAssetManager.Type.ShopMC }
            };

        #endregion Variables

        #region Extension methods

        /// <summary>
        /// Both checks require the touch to have ended. A touch released between 0.2 and 0.8
        /// seconds is neither a tap nor a long tap.
        /// </summary>
        public static bool IsTap(this TouchInfo ti)
        {
            // Strictly less than 0.2 s, so a touch of exactly 0.2 s is not a tap.
            bool res = ti.isEnded && ti.touchedTime < TOUCH_TAP_TIME;
            return res;
        }

        public static bool IsLongTap(this TouchInfo ti)
        {
            // A touch of exactly 0.8 s already counts as a long tap.
            bool res = ti.isEnded && ti.touchedTime >= TOUCH_LONG_TAP_TIME;
            return res;
        }

        #endregion Extension methods

        #region Methods

        /// <summary>
        ///     場所名を表示するかどうか.
        /// </summary>
        public static bool IsDisplayName(ePlace place)
        {
            // Only these three places hide their name; every other value, including NONE and
            // COUNT, returns true.
            if (place == ePlace.CASTLE || place == ePlace.GACHA || place == ePlace.UPGRADE)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     時間の表示テキスト取得.
        /// </summary>
        public static string GetTimeText(eTime time)
        {
            // The key comes from the enum's numeric value, e.g. LUNCH (3) gives "SCHOOL_TIME_03".
            // Reordering eTime changes which message is shown.
            string key = string.Format("SCHOOL_TIME_{0:D2}", (int)time);
            string text = Singleton<MessageManager>.Instance.GetMessage("day", key);
            return text;
        }

        /// <summary>
        ///     場所の表示テキスト取得.
        /// </summary>
        public static string GetPlaceText(ePlace place)
        {
            // The key comes from the enum's numeric value, e.g. GYMNASIUM (3) gives
            // "SCHOOL_PLACE_03". Inserting a place shifts the keys of all places after it.
            string key = string.Format("SCHOOL_PLACE_{0:D2}", (int)place);
            string text = Singleton<MessageManager>.Instance.GetMessage("day", key);
            return text;
        }

        /// <summary>
        ///     アイテムID取得.
        /// </summary>
        public static int GetItemID(int type, int index)
        {
            // The type occupies the digits above 100000, e.g. Crystal (41) with index 7 gives
            // 4100007. The index must be 0 to 99999, or it spills into the type part and
            // GetItemIndex/GetItemType will not return the inputs.
            return type * 100000 + index;
        }

        /// <summary>
        ///     アイテムID取得.
        /// </summary>
        public static int GetItemID(ItemType type, int index)
        {
            return GetItemID((int)type, index);
        }

        /// <summary>
        ///     アイテム番号取得.
        /// </summary>
        public static int GetItemIndex(int id)
        {
            // Inverse of GetItemID: 4100007 gives 7.
            return id % 100000;
        }

        /// <summary>
        ///     アイテムタイプ取得.
        /// </summary>
        public static ItemType GetItemType(int id)
        {
            // 4100007 gives 41 (Crystal). Any id below 100000 gives 0, which is ItemType.Illegal.
            // The cast does not check that the value is a named member.
            return (ItemType)(id / 100000);
        }

        /// <summary>
        ///     必殺技スキルかどうか.
        /// </summary>
        public static bool IsFinisherSkill(int _skillID)
        {
            // True only for ids 2000 to 2099, since integer division drops the last two digits.
            return _skillID / 100 == 20;
        }

        /// <summary>
        ///     通常イベントかどうか.
        /// </summary>
        public static bool IsNormalEvent(int _eventID)
        {
            // True for ids -999 to 999. Chara quest event ids from GetCharaQuestEventID start at
            // 2000, so they are never normal events.
            return _eventID / 1000 == 0;
        }

        /// <summary>
        ///     イベントクエストのメインID取得.
        /// </summary>
        public static int GetEventQuestMainID(int _eventID)
        {
            // The last two digits are dropped: 1234 gives 12.
            return _eventID / 100;
        }

        /// <summary>
        ///     イベントクエストのサブID取得.
        /// </summary>
        public static int GetEventQuestSubID(int _eventID)
        {
            // The last two digits are kept: 1234 gives 34.
            return _eventID % 100;
        }

        /// <summary>
        ///     キャラクエストのイベントID取得.
        /// </summary>
        public static int GetCharaQuestEventID(int _charaID)
        {
            // Chara 5 gives 2005. The round trip through GetCharaIdFromCharaQuestEventID holds
            // only for chara ids 0 to 99.
            return 2000 + _charaID;
        }

        /// <summary>
        ///     キャラクエストのイベントIDからキャラID取得.
        /// </summary>
        public static int GetCharaIdFromCharaQuestEventID(int _eventID)
        {
            // 2005 gives 5. Only the last two digits are kept, so 2123 gives 23, not 123.
            return _eventID % 100;
        }

        #endregion Methods

        #region Enum define /////////////////////////////////////////////////////

        #region QuestType

        /// <summary>
        /// クエストタイプ.
        /// </summary>
        public enum QuestType
        {
            /// <summary>
            /// QUEST_TYPE_ID is indexed by these values, so this order (Normal = 0 to Chara = 9)
            /// must match that array entry for entry.
            /// </summary>
            Normal,     //  ノーマルストーリー
            Daily,      //  日常ストーリー
            VS,         //  VSフレンド
            Team,       //  チーム戦
            Event,      //  イベため
            PickUp,     //  ピックアップ
            Friend,     //  フレンドイベント
            Tutorial,   //  チュートリアル
            BigEvent,   //  ビッグイベント
            Chara,      //  キャラクエスト
            /// <summary>
            /// Num is 10, the count of real quest types. Illegal (11) lies past Num, so it falls
            /// outside any array sized by Num.
            /// </summary>
            Num,        //  最大数
            Illegal,    //  無効値
            /// <summary>
            /// These aliases share values with earlier members, so a switch cannot list both an
            /// alias and its original as case labels.
            /// </summary>
            PickUpEvent = PickUp,       //  ピックアップ(旧名)
            Character = Chara,          //  キャラクエスト(旧名)
            JoinOpenEvent = BigEvent,   //  参加中のビッグイベント(旧名)
        }

        /// <summary>
        /// クエストタイプ(旧定義).
        /// </summary>
        public enum eQuestType
        {
            /// <summary>
            /// Each member copies its QuestType value, so casting between the two enums keeps the
            /// meaning. EventBigQuest is BigEvent (8).
            /// </summary>
            Normal = QuestType.Normal,
            Daily = QuestType.Daily,
            VS = QuestType.VS,
            Team = QuestType.Team,
            Event = QuestType.Event,
            PickUp = QuestType.PickUp,
            Friend = QuestType.Friend,
            Tutorial = QuestType.Tutorial,
            EventBigQuest = QuestType.BigEvent,
            Chara = QuestType.Chara,
        }

        #region AreaIDOrder

        /// <summary>
        ///     AreaID構成要素順番　※上から順にAreaIDの構成順.
        /// </summary>
        public enum AreaIDOrder
        {
            /// <summary>
            /// The parts of an area ID are listed in their build order. Num (6) is the part count.
            /// </summary>
            QuestType = 0,      //  クエストタイプ
            WorldIndex,         //  ワールド番号
            StageIndex,         //  ステージ番号
            DifficultyType,     //  難易度タイプ
            EventID,            //  イベントID
            AreaIndex,          //  エリア番号
            Num                 //  サイズ
        }

        #endregion AreaIDOrder

        #endregion QuestType

        #region DifficultyType

        /// <summary>
        /// 難易度タイプ.
        /// </summary>
        public enum DifficultyType
        {
            /// <summary>
            /// DIFFICULTY_TYPE_ID is indexed by these values: Easy = 0 gives "E", Hard = 2 gives
            /// "H".
            /// </summary>
            Easy,       //  かんたん
            Normal,     //  ふつう
            Hard,       //  むずかしい
            /// <summary>
            /// Num is 3, the DIFFICULTY_TYPE_ID length. Illegal (4) lies past it.
            /// </summary>
            Num,        //  最大数
            Illegal     //  無効値
        }

        #endregion DifficultyType

        #region CharacterState

        /// <summary>
        /// キャラ状態.
        /// </summary>
        public enum CharacterState
        {
            Normal,         //  通常
            Depress,        //  意気消沈
            /// <summary>
            /// Work and NORMAL are aliases of Normal (0), not separate states.
            /// </summary>
            Work = Normal,      //  通常(旧名)
            NORMAL = Normal,    //  通常(旧名)
        }

        #endregion CharacterState

        #region CharacterRelation

        /// <summary>
        /// キャラ関連.
        /// </summary>
        public enum CharacterRelation
        {
            Normal,         //  通常
            Careless,       //  不注意
            Twins,          //  双子
            Rival,          //  ライバル
            Oppsition,      //  反発
            Friend,         //  友人
        }

        #endregion CharacterRelation

        #region CharacterAttr

        /// <summary>
        /// キャラ属性.
        /// </summary>
        public enum CharacterAttr
        {
            Pierce,         //  刺系
            Rapid,          //  連打系
            Explosion,      //  爆発系
            Sniping,        //  狙撃系
            Num,            //  最大数
        }

        #endregion CharacterAttr

        #region Condition

        /// <summary>
        /// 体調.
        /// </summary>
        public enum Condition
        {
            /// <summary>
            /// Numbering starts at 1, so default(Condition), which is 0, is not a named member.
            /// </summary>
            Normal = 1,          //  通常
            Tiredness = 2,       //  疲れ
            Exhaustion = 3,      //  疲労
            Down = 4,            //  ダウン
            HighTension = 5,     //  ハイテンション
        }

        #endregion Condition

        #region EventCondition

        /// <summary>
        ///     イベント状態.
        /// </summary>
        public enum EventCondition
        {
            None = 0,
            Spa = 1,
            /// <summary>
            /// Both aliases equal None (0).
            /// </summary>
            Normal = None,      //  通常(旧名)
            COND_NORMAL = None, //  通常(旧名)
        }

        #endregion EventCondition

        #region ItemType

        /// <summary>
        ///     アイテムタイプ.
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// These values form the type part of item IDs (see GetItemID). Changing a number
            /// changes every ID built from it.
            /// </summary>
            Illegal = 0,
            MC = 10,
            Coin = 20,
            TrainingPoint = 21,
            PvpItem = 28,
            EventPoint = 29,
            Ticket = 30,
            SpecialItem = 40,
            Crystal = 41,
            Title = 42,
            ExchangeItem = 50,
            Weapon = 60,
            Dress = 61,
            Accessory = 62,
            Wing = 63,
            Motion = 68,
            Wallpaper = 69,
            Material = 70,
            StoreItem = 99,
        }

        #endregion ItemType

        #region ePlace

        /// <summary>
        ///     場所.
        /// </summary>
        public enum ePlace
        {
            /// <summary>
            /// Numeric values feed the SCHOOL_PLACE_NN message keys and PLACE_COUNT. New places
            /// belong right before COUNT.
            /// </summary>
            CLASS_ROOM,
            INNER_COURT,
            GROUND,
            GYMNASIUM,
            CASTLE,
            CORRIDOR,
            GACHA,
            INFIRMARY,
            UPGRADE,
            POOL,
            BEACH,
            BATTLE_BG,
            INNER_COURT_SFES,
            CORRIDOR_SFES,
            MAID_CAFE,
            DMT_DINING,
            DMT_LOUNGE_HLWN,
            DMT_CORRIDOR_2F_HLWN,
            DMT_SEI_ROOM,
            DMT_LOUNGE,
            SPA_BATHTUB,
            SPA_WASHING_PLACE,
            INNER_COURT_XMAS,
            DMT_NORMAL_ROOM,
            DMT_LOUNGE_XMAS,
            DMT_CORRIDOR_2F_XMAS,
            DMT_KITCHEN,
            INNER_COURT_NWYR,
            PVP_ANTEROOM,
            PVP_BG_00,
            BATTLE_BG_SEA,
            INNER_COURT_VLTN,
            DMT_CORRIDOR_2F,
            BG_WONDERLAND,
            INNER_COURT_SAKURA,
            GROUND_SAKURA,
            INNER_COURT_RPG,
            RPG_DUNGEON,
            CLASS_ROOM_RPG,
            /// <summary>
            /// BEACH_WEDDING is 39, so COUNT is 40.
            /// </summary>
            BEACH_WEDDING,
            // 数
            COUNT,
            // 不正
            NONE = -1,
        }

        #endregion ePlace

        #region ePlaceTexture

        /// <summary>
        ///     場所テクスチャタイプ.
        /// </summary>
        public enum ePlaceTexture
        {
            NORMAL,
            NIGHT,
        }

        #endregion ePlaceTexture

        #region eTime

        /// <summary>
        ///     SCHOOL用：時間.
        /// </summary>
        public enum eTime
        {
            /// <summary>
            /// 朝.
            /// </summary>
            MORNING,

            /// <summary>
            /// 休み時間1.
            /// </summary>
            BREAK1,

            /// <summary>
            /// 休み時間2.
            /// </summary>
            BREAK2,

            /// <summary>
            /// 昼.
            /// </summary>
            LUNCH,

            /// <summary>
            /// 昼休み.
            /// </summary>
            LUNCH_BREAK,

            /// <summary>
            /// 放課後.
            /// </summary>
            AFTER_SCHOOL,

            /// <summary>
            /// 夕方.
            /// </summary>
            EVENING,

            /// <summary>
            /// 数.
            /// </summary>
            COUNT,

            // 不正
            NONE = -1,
            /// <summary>
            /// None is an alias of NONE (-1), not a separate value. COUNT is 7.
            /// </summary>
            None = NONE,
        }

        #endregion eTime

        #region AttendanceType

        /// <summary>
        ///     出席タイプ.
        /// </summary>
        public enum AttendanceType
        {
            /// <summary>
            /// 出席.
            /// </summary>
            Career = 1,

            /// <summary>
            /// 遅刻.
            /// </summary>
            Delay = 2,

            /// <summary>
            /// 早退.
            /// </summary>
            LeavingEarly = 3,

            /// <summary>
            /// 欠席.
            /// </summary>
            Absence = 4
        }

        #endregion AttendanceType

        #region MeetingType

        /// <summary>
        ///     出会いイベントのタイプ.
        /// </summary>
        public enum MeetingType
        {
            /// <summary>
            /// TYPE_IVENT is an alias of None (0).
            /// </summary>
            None,
            Good,
            Bad,
            TYPE_IVENT = None,  //  イベントによる出会い(メンバー無し)
        }

        #endregion MeetingType

        #region TrainingGoodType

        /// <summary>
        ///     トレーニングの良い悪い種別.
        /// </summary>
        public enum TrainingGoodType
        {
            /// <summary>
            /// Numbering starts at 1; 0 is not a named member.
            /// </summary>
            Good = 1,
            Nomal = 2,
            Bad = 3
        }

        #endregion TrainingGoodType

        #region BattleRankType

        // 戦闘リザルトのランク.
        public enum BattleRankType
        {
            /// <summary>
            /// Illegal is 0, so an unset BattleRankType reads as Illegal.
            /// </summary>
            Illegal, ///< 異常値
            S,       ///> S
            A,       ///> A
            B,       ///> B
            C,       ///> C
            F,       ///> F(結果無し)
        }

        #endregion BattleRankType

        #region Direction

        /// <summary>
        /// 方向.
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// 縦.
            /// </summary>
            Vertical,

            /// <summary>
            /// 横.
            /// </summary>
            Horizontal,
        }

        #endregion Direction

        #region FriendEventResultType

        /// <summary>
        ///     フレンドクエストの結果表示種類.
        /// </summary>
        public enum eFriendEventResultType
        {
            Normal,
            Opening,
            Ending,
        }

        #endregion FriendEventResultType

        #region eFormationPosition

        /// <summary>
        ///     陣形の位置.
        /// </summary>
        public enum eFormationPosition
        {
            LEFT_BACK,
            LEFT_FRONT,
            CENTER,
            RIGHT_FRONT,
            RIGHT_BACK,     // 右後衛

            /// <summary>
            /// Num is 5. Illegal is -1 so it never collides with a position index.
            /// </summary>
            Num,            // 陣形の最大数.

            Illegal = -1,   // 不正.
        }

        #endregion eFormationPosition

        #region ParamDispMode

        /// <summary>
        ///     レベル・ステータス詳細の表示モード.
        /// </summary>
        public enum ParamDispMode
        {
            /// <summary>
            /// Start refers to Level, declared below; C# allows this, so Start is 0.
            /// </summary>
            Start = Level,

            Level = 0,
            Attack,
            Defense,
            Evasion,
            WeaponCategory,         // 武器種類.
            Version,                // 図鑑イベントの追加バージョン.
            HP,
            Precision,
            Condition,

            /// <summary>
            /// End is Condition (8) and Num is 9. A loop from Start through End inclusive visits
            /// every mode.
            /// </summary>
            End = Condition,
            Num,                    // 要素数.
        }

        #endregion ParamDispMode

        #region Rarity

        /// <summary>
        /// レアリティ.
        /// </summary>
        public enum Rarity
        {
            D,      //  Ｄ
            C,      //  Ｃ
            B,      //  Ｂ
            A,      //  Ａ
            S,      //  Ｓ
            /// <summary>
            /// Num is 5, the count of rarities. Mid and Prime below reuse A (3) and S (4).
            /// </summary>
            Num,    //  Ｓ
            Mid = A,    //  中レア(演出区分)
            Prime = S,  //  最高レア(演出区分)
        }

        #endregion Rarity

        #region EquipRarity

        /// <summary>
        /// 装備用レアリティ.
        /// </summary>
        public enum EquipRarity
        {
            /// <summary>
            /// Each value is the matching Rarity plus 1, so D = 1 and S = 5. 0 is not a member.
            /// </summary>
            D = (int)Rarity.D + 1,      //  Ｄ
            C,                                 //  Ｃ
            B,                                 //  Ｂ
            A,                                 //  Ａ
            S,                                 //  Ｓ
        }

        #endregion EquipRarity

        #region Rank

        /// <summary>
        ///     ランク.
        /// </summary>
        public enum Rank
        {
            /// <summary>
            ///     SSS.
            /// </summary>
            SSS,

            /// <summary>
            ///     SS.
            /// </summary>
            SS,

            /// <summary>
            ///     S.
            /// </summary>
            S,

            /// <summary>
            ///     A.
            /// </summary>
            A,

            /// <summary>
            ///     B.
            /// </summary>
            B,

            /// <summary>
            ///     C.
            /// </summary>
            C,

            /// <summary>
            ///     D.
            /// </summary>
            D,

            /// <summary>
            ///     E.
            /// </summary>
            E,

            /// <summary>
            /// SSS is 0 and E is 7, so Num is 8.
            /// </summary>
            Num,
        }

        #endregion Rank

        #region WebViewMsgType

        /// <summary>
        ///     WEBビューからのメッセージタイプ.
        /// </summary>
        public enum WebViewMsgType
        {
            None,
            Close,      //  Closeアクション
            Move,       //  Moveアクション
            Browser     //  ブラウザメニュー遷移アクション
        }

        #endregion WebViewMsgType

        #region クライアント専用

        #region eMenuAssetBundleIndex

        /// <summary>
        ///     アセットバンドルのメニュー名.
        /// </summary>
        public enum eMenuAssetBundleIndex
        {
            closet,                 // 更衣室.
            event_custom,           // キャラクタークエスト成長.
            bg_school,              // 放課後
            gacha,                  // ガチャ.
            pvp_formation,          // 同盟戦フォーメーション.
            pvp_versus,             // 同盟戦VS.
            pvp_result,             // 同盟戦リザルト.
            home_fade_tex,          // ホームのトビラの中に表示されるテクスチャ.
            shop_pt,                // PTショップの各商品ポップアップの背景.
            pvp_battle,             // PvP.
            active_depress,         // アクティブイベント 意気消沈.
        }

        #endregion

        #region EquipmentType

        /// <summary>
        ///     装備種別.
        /// </summary>
        public enum EquipmentType
        {
            /// <summary>
            ///     武器.
            /// </summary>
            Weapon = 0,

            /// <summary>
            ///     服・ドレス・制服.
            /// </summary>
            Dress = 1,

            /// <summary>
            ///     装飾品.
            /// </summary>
            Accessory = 2,
            /// <summary>
            /// Accessary is an alias of Accessory (2), not a fifth type. Num stays 4.
            /// </summary>
            Accessary = Accessory,

            /// <summary>
            ///     翼.
            /// </summary>
            Wing = 3,


            /// <summary>
            ///     要素数.
            /// </summary>
            Num = 4,
        }

        #endregion

        #endregion クライアント専用

        #endregion Enum define //////////////////////////////////////////////////
    }
}
