/*
 * Drives entry into the training menus. On a forward entry it fetches user, item, character and
 * training data from the server, in that order, into a TrnTempDatabase it owns. It then switches
 * to the menu chosen by the transition arguments. Child screens reach that shared database through
 * tempDatabase, and ApplyTrainingResult folds a finished training's result back into it. The three
 * request coroutines share one m_isRequesting flag, so they must run one after another; a call
 * made while another is running logs an error and returns without loading anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public class TrainingRoot : TransitionRoot
    {
        /// <summary>
        /// 状態.
        /// </summary>
        private bool m_isRequesting = false;

        /// <summary>
        /// Working data for the whole training flow; one instance lives as long as this root and is
        /// handed out through tempDatabase.
        /// </summary>
        private TrnTempDatabase m_tempDatabase = new TrnTempDatabase();

        #region Base methods

        protected override IEnumerator ExecuteEntryTransition()
        {
            // Returning from a later menu skips all loading: it steps back a transition and
            // unloads the training animator, keeping the data already in m_tempDatabase.
            if (IsBackTrans)
            {
                DyScene.Instance.PrevTransition();
                DyScene.Instance.PlayerManager.UnloadAnimator(PlayerManager.AnimatorType.TrainingNormal_Man);
                yield break;
            }

            m_tempDatabase.LoadPref();
            // After LoadPref, the character, support and item selections are cleared to -1 and the
            // address list is replaced, before any request runs.
            m_tempDatabase.trainingCharacterID = -1;
            m_tempDatabase.supportCharacterID = -1;
            m_tempDatabase.supportItemID = -1;
            m_tempDatabase.addressList = new List<UIAssetManager.Type>();

            // Each request is awaited before the next starts, because they share the
            // m_isRequesting guard and an overlapping call would bail out.
            yield return StartCoroutine(Co_RequestGetUser());
            yield return StartCoroutine(Co_RequestGetCharacter());
            yield return StartCoroutine(Co_RequestGetTraining());

            UIAssetManager.Type menu = UIAssetManager.Type.TrainingCharacterSelect;
            m_tempDatabase.trainingCharacterID = -1;
            // Arguments are optional and positional: a menu type first, then a character ID. For
            // {TrainingSupportSelect, 12} the menu becomes TrainingSupportSelect and the ID 12.
            // For {12} index stays 0, so the menu stays TrainingCharacterSelect and the ID is 12.
            // With no arguments the ID remains -1.
            if (TransitionArgs != null)
            {
                int index = 0;
                if (index < TransitionArgs.Length && TransitionArgs[index] is UIAssetManager.Type)
                {
                    menu = (UIAssetManager.Type) TransitionArgs[index];
                    index++;
                }

                if (index < TransitionArgs.Length && TransitionArgs[index] is int)
                {
                    m_tempDatabase.trainingCharacterID = (int)TransitionArgs[index];
                }
            }

            DyScene.Instance.MenuTransition(menu);
            yield break;
        }

        protected override IEnumerator ExecuteExitTransition()
        {
            yield break;
        }

        #endregion

        #region Accessor

        public bool isRequesting
        {
            get { return m_isRequesting; }
        }

        public TrnTempDatabase tempDatabase {
            get{ return m_tempDatabase; }
        }


        /// <summary>
        /// Consumes tempDatabase.trainingResult once. It refreshes owned item counts and marks the
        /// trained entry as no longer new. A goal training then resets the character's history and
        /// adds one crystal; any other training appends one history row with the gained values.
        /// trainingResult is set to null on every path, so a second call does nothing until a new
        /// result is stored.
        /// </summary>
        public void ApplyTrainingResult ()
        {
            if (tempDatabase.trainingResult != null)
            {
                // 所持アイテム情報の取得と反映
                UpdateTrainingItem();

                // キャラクタートレーニング情報の反映
                NetCharacterTrainingData charaTrainingData = tempDatabase.GetSelectedCharacterTrainingData();
                // Without the character's training data nothing else can be applied, so the result
                // is dropped here; the item counts refreshed above stay updated.
                if (charaTrainingData == null)
                {
                    Debug.LogError("not exist character training data. ID = " + tempDatabase.trainingResult.reqCharacterID);
                    tempDatabase.trainingResult = null;
                    return;
                }

                // トレーニング情報の反映
                NetTrainingData trainingData = tempDatabase.GetSelectedTrainingData();
                // A missing training entry is only logged; the history and crystal updates below
                // still run.
                if (trainingData == null)
                {
                    Debug.LogError("not exist training data. ID = " + tempDatabase.trainingResult.reqCharacterID);
                }
                else
                {
                    trainingData.isNew = false;
                }
                
                // ゴールトレーニングかどうか
                if (tempDatabase.trainingResult.retIsGoalTraining)
                {
                    charaTrainingData.historyList.Clear();

                    // 結晶の所持数を更新.
                    charaTrainingData.haveCrystalNum++;
                }
                else
                {
                    NetTrainingResult result = tempDatabase.trainingResult;

                    // 履歴情報
                    NetTrainingHistoryData historyData = new NetTrainingHistoryData();
                    historyData.trainingID = result.reqTrainingID;
                    historyData.gainedPoser = result.retGainedPower;
                    historyData.gainedPhysical = result.retGainedPhysical;
                    historyData.gainedMental = result.retGainedMental;
                    historyData.gainedGirlPower = result.retGainedGirlPower;
                    charaTrainingData.historyList.Add(historyData);
                }
            }
            tempDatabase.trainingResult = null;
        }

        /// <summary>
        /// トレーニングアイテムを所持数で更新．
        /// </summary>
        private void UpdateTrainingItem()
        {
            // Rebuilds the list from scratch with one entry per support item, in
            // TrnConst.SupportItem order. With Num = 2 this reads the owned quantities for IDs
            // 5000000 and 5000001 from the user database.
            tempDatabase.trainingItemList = new List<ItemOwnData>();
            for (int i = 0; i < (int)TrnConst.SupportItem.Num; ++i)
            {
                int id = TrnConst.SupportItemIDList[i];
                int num = Database.Instance.user.GetOwnDataQuantity(id);
                ItemOwnData ownData = new ItemOwnData(id, num);
                tempDatabase.trainingItemList.Add(ownData);
            }
        }

        #endregion

        #region Network methods

        /// <summary>
        /// ユーザー情報取得.
        /// </summary>
        public IEnumerator Co_RequestGetUser()
        {
            if (m_isRequesting)
            {
                Debug.LogError("already requested to server.");
                yield break;
            }

            m_isRequesting = true;

            // ユーザー情報取得
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserStatus()));

            // アイテム情報取得
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetUserGetItemList()));


            // Runs only after both requests have completed.
            UpdateTrainingItem();

            m_isRequesting = false;
        }

        /// <summary>
        /// キャラクター取得.
        /// </summary>
        public IEnumerator Co_RequestGetCharacter()
        {
            if (m_isRequesting)
            {
                Debug.LogError("already requested to server.");
                yield break;
            }

            m_isRequesting = true;

            // クローゼットデータ
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetClosetGetCharacterList()));

            CharacterDatabase cdb = Database.Instance.chara;
            SchoolDatabase sdb = Database.Instance.school;

            // characterList gets every character from the character database in index order.
            // fsCharacterList starts empty, and ApplyFilterSort is then called with the school
            // database's filter and sort settings.
            m_tempDatabase.characterList = new List<CharacterData>();
            m_tempDatabase.fsCharacterList = new List<CharacterData>();
            for (int i = 0; i < cdb.GetDataNum_(); i++)
            {
                m_tempDatabase.characterList.Add(cdb.GetDataByIndex_(i));
            }
            m_tempDatabase.ApplyFilterSort(sdb.charaFilterKey, sdb.charaSortKey, sdb.charaSortOrder);

            m_isRequesting = false;
        }

        /// <summary>
        /// トレーニング取得.
        /// </summary>
        public IEnumerator Co_RequestGetTraining()
        {
            if (m_isRequesting)
            {
                Debug.LogError("already requested to server.");
                yield break;
            }

            m_isRequesting = true;

            // トレーニングデータ取得
            NetTrainingGetTraining netGetTraining = new NetTrainingGetTraining();
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(netGetTraining));

            // A new list is filled from the response, so tempDatabase does not hold the response's
            // list object; the NetCharacterTrainingData elements themselves are shared.
            m_tempDatabase.characterTrainingList = new List<NetCharacterTrainingData>();
            m_tempDatabase.characterTrainingList.AddRange(netGetTraining.retCharaTrainingList);

            m_isRequesting = false;
        }

        #endregion
    }
}
