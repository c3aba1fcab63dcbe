/*
 * Static helpers for training stat gains: they map a condition, a support item and a character
 * pair to float multipliers, and combine multipliers with a base gain by multiplication.
 * CalcTrainingGainParams fills a list the caller supplies. The condition and support item lookups
 * return 0 for inputs they do not recognise, which turns any product they enter into 0.
 */
using UnityEngine;
using LandeLor.Game.Common;
using System.Collections.Generic;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 訓練ユーティリティクラス
    /// </summary>
    public class TrnUtility
    {
        /// <summary>
        /// 訓練ステータス上昇値リスト計算
        /// </summary>
        /// <param name="trainingID">訓練ID</param>
        /// <param name="trainingLv">訓練レベル</param>
        /// <param name="characterID">キャラクターID</param>
        /// <param name="supporterID">サポーターID</param>
        /// <param name="itemID">アイテムID</param>
        /// <param name="condition">コンディション</param>
        /// <param name="retParam">計算結果ステータス</param>
        public static void CalcTrainingGainParams(int trainingID, int trainingLv, int characterID, int supporterID, int itemID, DyConst.Condition condition, List<float> retParam)
        {
            // The list is cleared first so repeated calls with the same list don't accumulate, and
            // it ends with eight entries, each 0f.
            retParam.Clear();
            for(int i=0; i < 8; ++i)
            {
                retParam.Add(0f);
            }
        }

        /// <summary>
        /// 訓練ステータス上昇値計算
        /// </summary>
        /// <param name="baseGain">基礎上昇値</param>
        /// <param name="conditionEffect">コンディション効果</param>
        /// <param name="supporterEffect">サポーター効果</param>
        /// <param name="itemEffect">アイテム効果</param>
        /// <param name="friendshipEffect">絆レベル効果</param>
        /// <returns>計算結果ステータス</returns>
        private static float CalcGainParam(float baseGain, float conditionEffect, float supporterEffect, float itemEffect, float friendshipEffect)
        {
            // Worked example: base 10, supporter 1.2, condition 1 and item 1.5 give 10 * 1.2 = 12,
            // then 12 * 1 = 12, then 12 * 1.5 = 18.
            return itemEffect * (conditionEffect * (baseGain * supporterEffect));
        }

        /// <summary>
        /// サポートアイテムの効果値取得
        /// </summary>
        public static float GetSupportItemEffectValue(int supportItemID)
        {
            float effectValue = 0f;
            // Only the first two entries of TrnConst.SupportItemIDList are checked; any other ID,
            // including one matching a later entry, yields 0.
            if(TrnConst.SupportItemIDList[0] == supportItemID) // 強化アイテム
            {
                effectValue = 1.2f;
            }
            else if(TrnConst.SupportItemIDList[1] == supportItemID) // 薬
            {
                effectValue = 1.5f;
            }
            return effectValue;
        }

        /// <summary>
        /// DyConst.ConditionからConditionEffectValueを取得
        /// </summary>
        /// <param name="condition">DyConst.Condition</param>
        public static float GetConditionEffectValue(DyConst.Condition condition)
        {
            var retValue = 0f;
            switch (condition)
            {
                case DyConst.Condition.Normal:
                    retValue = 1f;

                    break;
                case DyConst.Condition.Tiredness:
                    retValue = 0.15f;

                    break;
                case DyConst.Condition.Exhaustion:
                    retValue = 0.3f;

                    break;
                case DyConst.Condition.HighTension:
                    retValue = 1.2f;

                    break;
            }

            // A condition not matched by any case keeps 0, so it cancels any gain product it is
            // used in.
            return retValue;
        }

        /// <summary>
        /// 訓練キャラとサポーターの絆レベルからFriendshipEffectを取得
        /// </summary>
        public static float GetFriendshipEffectValue(int trainingCharaID, int supportCharaID)
        {
            // Returns 1 for every pair, which leaves a product unchanged.
            return 1f;
        }
    }
}
