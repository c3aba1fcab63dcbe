/*
 * Holds the working state for a training screen: server-supplied character and per-character
 * training lists, the player's current selections, and one stored preference. Most queries take a
 * character ID, and sometimes a training ID. They scan characterTrainingList for the matching
 * character, then scan that character's trainingList for the training. The "selected" variants
 * pass in trainingCharacterID and trainingID. When a list or entry is missing, a lookup returns a
 * fallback instead of failing, so the lists must be filled before these answers mean anything.
 * LoadPref and SavePref move IsValidSupportItemCostume to and from PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class TrnTempDatabase
    {
        public List<ItemOwnData> trainingItemList = null;
        public List<CharacterData> characterList = null;
        /// <summary>
        /// Filtered and sorted view of characterList, rebuilt by ApplyFilterSort; it must already
        /// be non-null, because that method clears it first.
        /// </summary>
        public List<CharacterData> fsCharacterList = null;
        public List<NetCharacterTrainingData> characterTrainingList;
        public NetTrainingResult trainingResult;
        public List<UIAssetManager.Type> addressList = null;

        /// <summary>
        /// Storage key for the support-costume flag; changing it makes previously saved values
        /// unreadable and brings back the default.
        /// </summary>
        private const string PREF_VALID_SUPPORT_ITEM_COSTUME = "Pref_ValidSupportItemCostume";


        /// <summary>
        /// 対象キャラクター
        /// </summary>
        public int trainingCharacterID { get; set; }
        /// <summary>
        /// 選択トレーニング
        /// </summary>
        public int trainingID { get; set; }
        /// <summary>
        /// 選択トレーニングのレベル値
        /// </summary>
        public int trainingLv {
            // Returns -1 when the selected character or training cannot be found, so -1 also
            // covers an unset selection.
            get {
                NetTrainingData data = GetSelectedTrainingData();
                if (data != null)
                {
                    return data.level;
                }
                return -1;
            }
        }

        /// <summary>
        /// 選択トレーニングのコスチューム情報
        /// </summary>
        public int trainingCostumeID {
            get
            {
                NetTrainingData data = GetSelectedTrainingData();
                if (data != null)
                {
                    return data.costumeID;
                }
                return -1;
            }
        }

        /// <summary>
        /// 選択トレーニングのコスチューム情報
        /// </summary>
        public int trainingCostumeVersion {
            // Unlike level and costume ID, the fallback here is 0, not -1.
            get
            {
                NetTrainingData data = GetSelectedTrainingData();
                if (data != null)
                {
                    return data.costumeVersion;
                }
                return 0;
            }
        }

        /// <summary>
        /// サポートキャラクター選択
        /// </summary>
        public int supportCharacterID { get; set; }
        /// <summary>
        /// アイテム選択
        /// </summary>
        public int supportItemID { get; set; }
        /// <summary>
        /// サポート項目をコスチュームに反映するか
        /// </summary>
        public bool IsValidSupportItemCostume { get; set; }


        #region DataList

        /// <summary>
        /// Linear scan by id; if ids repeat, the first match wins, and null is returned when the
        /// list is unset or has no match.
        /// </summary>
        public CharacterData GetCharacterData(int _charaID)
        {
            if (characterList != null)
            {
                for (int i = 0; i < characterList.Count; ++i)
                {
                    if (characterList[i].id == _charaID)
                    {
                        return characterList[i];
                    }
                }
            }
            return null;
        }

        public CharacterData GetSelectedCharacterData()
        {
            return GetCharacterData(trainingCharacterID);
        }

        public NetCharacterTrainingData GetSelectedCharacterTrainingData()
        {
            return GetCharaTrainingData(trainingCharacterID);
        }

        public NetTrainingData GetSelectedTrainingData()
        {
            return GetTrainingData(trainingCharacterID, trainingID);
        }

        /// <summary>
        /// 体力の最大数かどうか.
        /// </summary>
        public bool IsHaveCrystalMax()
        {
            return IsHaveCrystalMax(trainingCharacterID);
        }

        /// <summary>
        /// 体力の最大数かどうか.
        /// </summary>
        public bool IsHaveCrystalMax(int characterID)
        {
            // Reads the crystal counts from the per-character training entry, not from
            // CharacterData.
            NetCharacterTrainingData charaTrainingData = GetCharaTrainingData(characterID);
            if (charaTrainingData != null)
            {
                // Full once the held count reaches or passes the maximum, e.g. max 5 and held 5
                // gives true.
                return (charaTrainingData.haveCrystalMaxNum <= charaTrainingData.haveCrystalNum);
            }
            // A character with no training entry is reported as full.
            return true;
        }

        /// <summary>
        /// コストが足りていないかどうか.
        /// </summary>
        public bool IsNotEnoughCost()
        {
            return IsNotEnoughCost(trainingCharacterID, trainingID);
        }

        /// <summary>
        /// コストが足りていないかどうか.
        /// </summary>
        public bool IsNotEnoughCost(int _charaID, int _trainingID)
        {
            // Assumes a found character's trainingList is non-null; only the outer list is
            // null-checked.
            NetCharacterTrainingData charaData = GetCharaTrainingData(_charaID);
            if (charaData != null)
            {
                for (int i = 0; i < charaData.trainingList.Count; ++i)
                {
                    NetTrainingData trainingData = charaData.trainingList[i];
                    if (trainingData.id == _trainingID)
                    {
                        // Compares the user's global training points against this entry's cost,
                        // e.g. 30 points against a cost of 40 gives true.
                        return Database.Instance.user.trainingPoint < trainingData.trainingCost;
                    }
                }
            }
            // An unknown character or training is not treated as short on cost.
            return false;
        }

        /// <summary>
        /// コストを取得.
        /// </summary>
        public int GetTrainingCost(int _charaID, int _trainingID)
        {
            // Same two-level search as IsNotEnoughCost, but returns the cost itself.
            NetCharacterTrainingData charaData = GetCharaTrainingData(_charaID);
            if (charaData != null)
            {
                for (int i = 0; i < charaData.trainingList.Count; ++i)
                {
                    NetTrainingData trainingData = charaData.trainingList[i];
                    if (trainingData.id == _trainingID)
                    {
                        return trainingData.trainingCost;
                    }
                }
            }
            // 0 when not found, which cannot be told apart from a training that costs nothing.
            return 0;
        }

        /// <summary>
        /// 状態異常、出席.
        /// </summary>
        public bool IsConditionOK()
        {
            return IsConditionOK(trainingCharacterID);
        }

        /// <summary>
        /// 状態異常、出席.
        /// </summary>
        public bool IsConditionOK(int _charaID)
        {
            // Fixed expected value for the attendance check below; a character passes only when
            // its attendance equals this.
            bool attendance = true;
            CharacterData chara = GetCharacterData(_charaID);
            if (chara != null)
            {
                // Passing needs all three: the character is found, is attending, and is not in the
                // apraxia condition.
                bool apraxia = false;
                // 失行状態.
                if (chara.isApraxiaCondition)
                {
                    apraxia = true;
                }

                // 出席、非出席.
                if (chara.IsAttendance != attendance)
                {
                    return false;
                }

                if (apraxia)
                {
                    return false;
                }
                return true;
            }
            // An unknown character fails the condition check, unlike IsHaveCrystalMax, which
            // treats missing data as full.
            return false;
        }

        /// <summary>
        /// キャラクタートレーニングデータ取得.
        /// </summary>
        public NetCharacterTrainingData GetCharaTrainingData(int characterID){
            if (characterTrainingList != null)
            {
                for (int i = 0; i < characterTrainingList.Count; ++i)
                {
                    // Matches on the characerID field of the network data, which is a different
                    // field from CharacterData.id.
                    if (characterTrainingList[i].characerID == characterID)
                    {
                        return characterTrainingList[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// トレーニングデータ取得.
        /// </summary>
        public NetTrainingData GetTrainingData(int characterID, int trainingID)
        {
            NetCharacterTrainingData charaData = GetCharaTrainingData(characterID);
            if (charaData != null)
            {
                for (int i = 0; i < charaData.trainingList.Count; ++i)
                {
                    if (charaData.trainingList[i].id == trainingID)
                    {
                        return charaData.trainingList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Order matters: the view is cleared, then filled from characterList by the filter key,
        /// then sorted in place, so the sort only sees filtered entries.
        /// </summary>
        public void ApplyFilterSort(DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
        {
            fsCharacterList.Clear();

            // フィルター
            DataUtility.FilterDataList(_filterKey, characterList, fsCharacterList);

            // ソート
            DataUtility.SortDataList(_sortKey, _sortOrder, fsCharacterList);
        }
        #endregion

        #region Player pref

        /// <summary>
        /// 端末からデータ読み込み.
        /// </summary>
        public void LoadPref()
        {
            // Defaults to 1 when nothing is stored, so the flag starts true; any nonzero stored
            // value also reads as true.
            IsValidSupportItemCostume = (PlayerPrefs.GetInt(PREF_VALID_SUPPORT_ITEM_COSTUME, 1) != 0);
        }

        public void SavePref()
        {
            int pref_flag = IsValidSupportItemCostume ? 1 : 0;
            PlayerPrefs.SetInt(PREF_VALID_SUPPORT_ITEM_COSTUME, pref_flag);
            // Writes the preference out immediately rather than waiting for Unity to save it on
            // quit.
            PlayerPrefs.Save();
        }
        #endregion
    }
}
