/*
 * Asset that maps each result type to an event index and its stand characters. It offers lookups
 * by result type or by character id, plus tuning values for repeat taps, talk occurrence and the
 * seal item id.
 */
using System.Collections.Generic;
using UnityEngine;
using Net = LandeLor.Net;
using Common = LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121
{
    public class PatrolSetting : ScriptableObject
    {
        [System.Serializable]
        public class StandInfo
        {
            public Const.eResultType stand;
            public int eventIndex;
            // スタンドキャラクターのIDが入ります
            public List<Common.Character.Enum> charaList = new List<Common.Character.Enum>();
        }

        public List<StandInfo> standList;

        /// <summary>
        /// Returns the first entry whose stand matches, or null if none does. Later entries with
        /// the same stand are never returned.
        /// </summary>
        public StandInfo GetStandInfo(Const.eResultType _stand)
        {
            for (int i = 0; i < standList.Count; ++i)
            {
                StandInfo standInfo = standList[i];
                if (_stand == standInfo.stand) return standInfo;
            }

            return null;
        }

        /// <summary>
        /// Checks every entry's character list, comparing each enum's integer value with _charaID.
        /// The first match wins, and null means no list contains the id.
        /// </summary>
        public StandInfo GetStandInfo(int _charaID)
        {
            for (int i = 0; i < standList.Count; ++i)
            {
                StandInfo standInfo = standList[i];
                for (int j = 0; j < standInfo.charaList.Count; j++)
                {
                    if ((int)standInfo.charaList[j] == _charaID)
                    {
                        return standInfo;
                    }
                }
            }

            return null;
        }

        public int SealItemID = 2900012;
        public int RepeatTapAddValMin = 5;
        public int RepeatTapAddValMax = 30;
        public int RepeatTapDropMin = 4;
        public int RepeatTapDropMax = 6;
        public float RepeatTapDropRandScale = 0.2f;

        public bool isRandomOccurTalkNum = false;
        public int occurTalkNum = 2;
        public int occurStudentTalkRate = 50;
    }
}
