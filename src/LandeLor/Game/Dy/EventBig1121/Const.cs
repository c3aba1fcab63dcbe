/*
 * Constants for this event: a sector count, the team member limit, a request number, the normal
 * quest event and stage ids, and the message bank name and sheet that menus use to load and look
 * up popup texts. It also defines the place and result enums, plus an extension that converts the
 * network event type into the result enum.
 */
using Net = LandeLor.Net;
using Common = LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121
{
    /// <summary>
    /// The class is static so that ToMenuEnum can serve as an extension method on the network event
    /// type.
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// 「さつまお　みはり」イベント保有パトロールエリア数.
        /// </summary>
        public const int PATROL_EVENT_SECTOR_COUNT = 4;

        /// <summary>チーム最大参加人数(自コスト+アクティビティキャラ)</summary>
        public const int ActivityMemberMax = 5;

        /// <summary>ナベグぶつ戦で選択するマスのリクエスト番号</summary>
        public const int NabeguRemSelectReqNo = 6;

        //----------------------------------
        // 通常クエスト関連

        /// <summary>通常クエスト用のイベントID</summary>
        public const int NormalQuestEventID = 1121;

        /// <summary>
        /// 通常クエスト用のステージID
        /// </summary>
        public const string NormalQuestStageID = "B_01_001_N_1121";

        /// <summary>
        /// メッセージバンク名
        /// </summary>
        public const string MSG_BANK_NAME = "big_event_1121";

        /// <summary>
        /// メッセージシート
        /// </summary>
        public const Common.MessageLoader.eSheet MSG_BANK_SHEET = Common.MessageLoader.eSheet.big_event_1121;
        
        public enum ePlaceType
        {
            /// <summary>校内</summary>
            InnerCourt,

            /// <summary>校外</summary>
            Ground,
        }

        public enum eResultType
        {
            /// <summary>桜</summary>
            CherryBlossom,

            /// <summary>りんごあめ</summary>
            CandyApples,

            /// <summary>飲み会</summary>
            InParty,

            /// <summary>封印</summary>
            Seal,
        }

        /// <summary>Net → Enum変換</summary>
        public static eResultType ToMenuEnum(this Net.NetCampusExecute.EventType _netEvent)
        {
            // Each network event type maps to the result of the same name. Any other value falls
            // back to CherryBlossom, so unknown types are treated as that result.
            switch (_netEvent)
            {
                case Net.NetCampusExecute.EventType.CherryBlossom:
                    return eResultType.CherryBlossom;
                case Net.NetCampusExecute.EventType.CandyApples:
                    return eResultType.CandyApples;
                case Net.NetCampusExecute.EventType.InParty:
                    return eResultType.InParty;
                case Net.NetCampusExecute.EventType.Seal:
                    return eResultType.Seal;
                default:
                    return eResultType.CherryBlossom;
            }
        }
    }
}
