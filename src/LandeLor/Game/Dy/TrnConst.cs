/*
 * Holds the constants and enums shared by the training screens: sound and voice IDs, the support
 * item IDs, and the ranks, parameters and display modes used by training items. Several enums end
 * with Num, which equals the number of values before it and serves as a loop bound or array size.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections.ObjectModel;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// トレーニング定数
    /// </summary>
    public class TrnConst
    {
        // BGM ID.
        public const int MENU_BGM_ID                = 1004;
        public const int TRAINING_NORMAL_BGM_ID     = 1005;
        public const int TRAINING_LEGEND_BGM_ID     = 1005;

        // SEID.
        public const int TRAINING_NORMAL_SUCCESS_JINGLE_ID = 1000;
        public const int TRAINING_BIG_SUCCESS_JINGLE_ID    = 1001;

        // ボイスID.
        public const int SELECT_TRAINING_CHARA_VOICE_ID        = 113;
        public const int SELECT_SUPPORT_CHARA_VOICE_ID         = 114;
        public const int SELECT_UNIFORM_VOICE_ID               = 115;
        public const int SELECT_LEGEND_UNIFORM_VOICE_ID        = 116;
        public const int START_TRAINING_VOICE_ID               = 117;
        public const int RESULT_TRAINING_BIG_SUCCESS_VOICE_ID  = 118;
        public const int RESULT_TRAINING_SUCCESS_VOICE_ID      = 119;
        public const int RESULT_TRAINING_FAILURE_VOICE_ID      = 120;
        public const int RESULT_ACHIEVED_NORM_VOICE_ID         = 121;

        /// <summary>
        /// サポートキャラクターのアイテム種別.
        /// </summary>
        public enum SupportItem
        {
            /// <summary>
            /// Enum values double as indexes into SupportItemIDList, so TrackSuit maps to 5000000
            /// and LegendTrackSuit to 5000001; both lists must stay in the same order.
            /// </summary>
            TrackSuit,          // 体操服
            LegendTrackSuit,    // 伝説体操服
            /// <summary>
            /// Num is 2 and bounds the loop in TrainingRoot.UpdateTrainingItem, so it must match
            /// SupportItemIDList's length.
            /// </summary>
            Num
        }

        /// <summary>
        /// サポートアイテムIDリスト
        /// </summary>
        public static readonly ReadOnlyCollection<int> SupportItemIDList = Array.AsReadOnly(new int[]
        {
            5000000,    //5000000 体操服
            5000001     //5000001 伝説の体操服
        });

        /// <summary>
        /// トレーニングパラメーターの上昇幅の評価
        /// </summary>
        public enum ParamRank
        {
            /// <summary>
            /// Ranks ascend from E = 0 to SSS = 7, with Num = 8.
            /// </summary>
            E,
            D,
            C,
            B,
            A,
            S,
            SS,
            SSS,
            Num
        }

        /// <summary>
        /// トレーニング結果の評価
        /// </summary>
        public enum ResultRank
        {
            Normal,
            High,
            VeryHigh,
            Num
        }

        /// <summary>
        /// トレーニングパラメータID
        /// </summary>
        public enum TrainingParam
        {
            HP,
            Defense,
            Attack,
            Evasion,
            Reload,
            Precision,
            FOV,
            Skill,

            Num
        }

        /// <summary>
        /// スキル表記モード(スキル表記⇔スキルでトレーニング)
        /// </summary>
        public enum TrainingDispMode
        {
            /// <summary>
            /// Start and End bound the cycle in TrnSelViewBtnParts.CountUpShowMode. TrainingName =
            /// 0 and SkillName = End = 1, so Num = 2 sizes that part's UV rect array. End must name
            /// the last mode, and Num follows from it.
            /// </summary>
            Start = 0,

            TrainingName = Start,
            SkillName = TrainingName + 1,

            End = SkillName,

            Num = End + 1
        }
    }
}
