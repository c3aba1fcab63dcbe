/*
 * Holds asset data for the event's patrol: how many talks to start, the student talk rate, and a
 * list of stand entries. Each entry ties together a stand, its places, event indices, a seat index
 * and characters. The lookups scan standList in order and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1011
{
    public class SchoolFestPatrolSetting : ScriptableObject
    {
        /// <summary>
        /// Entries are serialized so they can be edited in the asset. charaList starts empty rather
        /// than null, so the character lookup can iterate it without a null check.
        /// </summary>
        [System.Serializable]
        public class StandInfo
        {
            public Const.StandType stand;                                   // 　スタンド.
            public Const.PlaceType standPlace;                              // 　スタンド出現場所.
            public Const.PlaceType escortPlace;                             // 　同行場所.
            public int standEventIndex;                                     // 　スタンド用イベント.
            public int escortEventIndex;                                    // 　同行用イベント.
            public int charaPosIndex;                                       // 　座る場所.
            public List<Character.Enum> charaList = new List<Character.Enum>(); // 該当キャラ.
        }

        public int occurTalkNum = 2;                                        // 会話の起動数.
        public int occurStudentTalkRate = 50;                               // 生徒の会話確率.

        public bool isRandomOccurTalkNum;                                   // 会話の起動数をランダムにするか.

        public List<StandInfo> standList;                                   // 生徒スタンド情報.

        /// <summary>
        /// スタンドの出現場所を指定して、スタンド情報リストを取得
        /// </summary>
        /// <param name="_place">出現場所指定.</param>
        /// <param name="_list">スタンド情報リスト.</param>
        public bool GetStandListByStandPlace(Const.PlaceType _place, List<StandInfo> _list)
        {
            // A null output list returns false and nothing is collected.
            if(_list != null)
            {
                // The caller's list is cleared first, so earlier contents never mix with the
                // result.
                _list.Clear();
                for(int i=0; i<standList.Count; ++i)
                {
                    StandInfo info = standList[i];
                    if(_place == info.standPlace)
                    {
                        _list.Add(info);
                    }
                }

                // True only when at least one entry has the requested stand place.
                return 0 < _list.Count;
            }

            return false;
        }

        public StandInfo GetStandInfo(Const.StandType _stand)
        {
            for (int i = 0; i < standList.Count; ++i)
            {
                StandInfo info = standList[i];
                // Returns the first entry for the stand type, or null when none matches.
                if (_stand == info.stand)
                {
                    return info;
                }
            }

            return null;
        }

        public StandInfo GetStandInfo(int _charaID)
        {
            for (int i = 0; i < standList.Count; ++i)
            {
                StandInfo info = standList[i];
                for (int j = 0; j < info.charaList.Count; ++j)
                {
                    // Enum values are cast to int to compare with the numeric id. A character
                    // listed under several stands resolves to the earliest such stand in
                    // standList.
                    int charaID = (int)info.charaList[j];
                    if (charaID == _charaID)
                    {
                        return info;
                    }
                }
            }

            return null;
        }
    }
}
