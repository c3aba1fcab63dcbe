/*
 * Holds static state shared by the event member formation screen: banner and condition info per
 * character keyed by int, and team effect values keyed by effect type. Each effect class sets its
 * type in its constructor and carries an int count. Because both dictionaries are static, their
 * entries persist across uses until something removes them.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
    /// <summary>
    /// イベントメンバー編成画面の拡張ステータス情報.
    /// </summary>
    public static class EvCmnActivityMemSelectExt
    {
        /// <summary>
        /// キャラ単位のステータス情報.
        /// </summary>
        public class MemSpInfo
        {
            /// <summary>
            /// バナー1
            /// </summary>
            public string TaskTexName1 = null;

            /// <summary>
            /// バナー2.
            /// </summary>
            public string TaskTexName2 = null;

            /// <summary>
            /// 付随条件テクスチャ
            /// </summary>
            public UIAssetManager.Type ConditionAttach = UIAssetManager.Type.UNDEFINED;

            /// <summary>
            /// 初期化.
            /// </summary>
            public void Clear()
            {
                // Resets to the same defaults as the field initializers, so a reused instance
                // looks like a new one.
                this.TaskTexName1 = null;
                this.TaskTexName2 = null;
                this.ConditionAttach = UIAssetManager.Type.UNDEFINED;
            }
        }

        /// <summary>
        /// 効果のタイプ.
        /// </summary>
        public enum eTeamEffect
        {
            /// <summary>
            /// These implicitly take 0 and 1.
            /// </summary>
            FixedRareBoxNum,    // 固定宝箱数増加.
            WonderChanceNum,    // ふしぎな宝箱のチャレンジ可能回数増加.

            /// <summary>
            /// Set explicitly to -1, outside the 0-based run, as the "no effect" marker that the
            /// base class starts with.
            /// </summary>
            None = -1,
        }

        /// <summary>
        /// キャラのバナー情報.
        /// </summary>
        public static Dictionary<int, MemSpInfo> MemSpInfos = new Dictionary<int, MemSpInfo>();

        /// <summary>
        /// チーム編成の効果情報.
        /// </summary>
        public static Dictionary<eTeamEffect, absValueTeamEffect> TeamEffects = new Dictionary<eTeamEffect, absValueTeamEffect>();

        /// <summary>
        /// バリュー値定義用.
        /// </summary>
        public abstract class absValueTeamEffect
        {
            /// <summary>
            /// タイプ.
            /// </summary>
            protected eTeamEffect m_effect_type = eTeamEffect.None;

            /// <summary>
            /// タイプ.
            /// </summary>
            public eTeamEffect EffectType
            {
                get
                {
                    // The value comes only from a subclass constructor. A subclass that never
                    // assigns it reports None.
                    return m_effect_type;
                }
            }
        }

        /// <summary>
        /// 宝箱追加(固定数).
        /// </summary>
        public class ValueFixedRareBoxNum : absValueTeamEffect
        {
            /// <summary>
            /// 構築.
            /// </summary>
            public ValueFixedRareBoxNum(int _fixed_num)
            {
                // The type is fixed at construction, so EffectType can be read without a cast.
                // BoxNum stays settable afterwards.
                this.m_effect_type = eTeamEffect.FixedRareBoxNum;
                this.BoxNum = _fixed_num;
            }

            /// <summary>
            /// 追加個数.
            /// </summary>
            public int BoxNum
            {
                get;
                set;
            }
        }

        /// <summary>
        /// ふしぎな宝箱の回数追加.
        /// </summary>
        public class ValueWonderChanceNum : absValueTeamEffect
        {
            /// <summary>
            /// 構築.
            /// </summary>
            public ValueWonderChanceNum(int _fixed_num)
            {
                // Has the same shape as ValueFixedRareBoxNum but is tagged WonderChanceNum. Its
                // count is stored in a property that is also named BoxNum.
                this.m_effect_type = eTeamEffect.WonderChanceNum;
                this.BoxNum = _fixed_num;
            }

            /// <summary>
            /// 追加個数.
            /// </summary>
            public int BoxNum
            {
                get;
                set;
            }
        }
    }  
}
