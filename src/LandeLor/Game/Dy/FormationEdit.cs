/*
 * Runs the menu screen that edits one team's formation, with the team chosen by the number passed
 * as the first transition argument. On entry it copies the database team twice: once into a
 * working copy that the view edits, and once into a backup snapshot. It then animates in the main
 * menu and the sub menu, one after the other. Close writes the working copy's motion IDs, name and
 * background back into the database team, while cancel writes the backup's values instead, so
 * edits are undone; both then switch to the Formation2 menu. Shutdown waits for the view to finish
 * refreshing and for any model loads before it unloads animators.
 */
namespace LandeLor.Game.Dy
{
    using LanbeTix;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using LandeLor.Game.Common;

    public class FormationEdit : QuestMenuBase
    {
        // コンストラクタ引数
        public class ModelLoadInfo : DyPlayerManager.CharaLoadInfo
        {
            /// <summary>
            /// Formation slot this model is loaded for; defaults to 0 when not set.
            /// </summary>
            public int positionNo = 0; // フォーメーションでの位置No
            public ModelLoadInfo() : base() { }
        };

        /// <summary>
        /// Team index read from the first transition argument; it stays 0 when no arguments are
        /// passed, so team index 0 is edited.
        /// </summary>
        private int m_teamNo;

        private TeamData m_teamData;

        protected DyPlayerManager m_overridePlayerManager;

        /// <summary>
        /// Snapshot taken on entry that cancel writes back to the database, so it has to stay a
        /// separate object from m_teamData, which the view edits.
        /// </summary>
        private TeamData m_backupTeamData = new TeamData();
        public DyPlayerManager playerManager
        {
            // Prefers an explicitly assigned manager, falls back to the running scene's manager,
            // and returns null when neither exists, so callers null-check it.
            get
            {
                if (m_overridePlayerManager != null)
                    return m_overridePlayerManager;

                if (DyScene.Instance != null)
                    return DyScene.Instance.PlayerManager;

                return null;
            }
            set
            {
                m_overridePlayerManager = value;
            }
        }
        private FormationEditView m_myView;

        //================================================================================
        /*!
        *  自身のメニュークラスを設定する
        */
        FormationEditView myView
        {
            // Caches the cast on first access; if m_menuView is not a FormationEditView the result
            // is null, and the cast is tried again on every access.
            get
            {
                if ( null == m_myView )
                {
                    m_myView = m_menuView as FormationEditView;
                }

                return ( m_myView );
            }
        }

        //================================================================================
        /*!
        *  セットアップ処理
        */
        protected override IEnumerator ExecuteSetup()
        {
            // Base setup runs first so the view is in place before the close and cancel callbacks
            // are attached to it.
            yield return StartCoroutine(base.ExecuteSetup());

            // ビューに各コールバック関数を登録
            myView.cbClickClose = OnClickClose;
            myView.cbClickCancel = OnClickCancel;
        }


        //================================================================================
        /*!
        *  開始時処理実行中
        */
        protected override IEnumerator ExecuteStart()
        {
            yield return StartCoroutine(base.ExecuteStart());

            // TransitionArgs[0] must be a boxed int; the cast throws if any other type is passed.
            if ( TransitionArgs != null && 0<TransitionArgs.Length )
            {
                m_teamNo = (int)TransitionArgs[0];
            }

            // Requests the "day" message sheet only when its bank is missing, and polls each frame
            // until the loader finishes so later text lookups succeed.
            if (!Singleton<MessageManager>.Instance.IsExistBank("day"))
            {
                SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.day);
                while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
                {
                    yield return null;
                }
            }

            // プレイヤーのマネージャを記憶
            myView.SetPlayerManager( playerManager );
        }

        //================================================================================
        /*!
        *  開始時処理（トランジション中）
        */
        protected override IEnumerator ExecuteEntryTransition()
        {
            // Started without being awaited, so the entry transition completes at once while the
            // menus animate in the background.
            StartCoroutine(Co_Execute());
            yield break;
        }

        //================================================================================
        /*!
        *  終了時処理（トランジション中）
        */
        protected override IEnumerator ExecuteExitTransition()
        {
            yield return StartCoroutine(base.ExecuteExitTransition());
        }

        //================================================================================
        /*!
        *  終了時処理
        */
        protected override IEnumerator ExecuteEnd()
        {
            // Clearing the view and waiting for doRefreshing to drop means no view coroutine still
            // uses the models when they are released below.
            myView.Clear();

            while (myView.doRefreshing)
            {
                yield return null;
            }

            //モデルの読み込みが終わっていない場合は、読み込みが終わるまで、インジケータを出しておいて待機
            if (playerManager != null && playerManager.IsLoading)
            {
                // The indicator stays up only while a model load is still running, and is hidden
                // once the load ends.
                Singleton<IndicatorController>.Instance.Show();
                while (playerManager.IsLoading)
                {
                    yield return null;
                }
                Singleton<IndicatorController>.Instance.Hide();
            }

            // アニメータのアンロード.
            if (playerManager != null)
                playerManager.UnloadAnimator(12);

            yield return StartCoroutine(base.ExecuteEnd());
        }


        // 実行中
        IEnumerator Co_Execute()
        {
            // チームデータの作成
            CreateTeamData(m_teamNo);

            // モデル情報を設定
            myView.SetTeamData(m_teamData, true);

            // メインメニューの出現
            myView.AppearMain();
            // AppearSub starts only after the main menu's transition ends; the second wait keeps
            // this coroutine alive until the sub menu is fully in.
            while (myView.isPlayTransition)
            {
                yield return null;
            }

            // サブメニューの出現
            myView.AppearSub();

            while (myView.isPlayTransition)
            {
                yield return null;
            }

        }

        // チームデータの作成
        private void CreateTeamData(int _teamNo)
        {
            // Both copies are created only when missing and are then overwritten from the database
            // team, so re-entering reuses the objects but refreshes their contents.
            if ( m_teamData == null )
            {
                m_teamData = new TeamData();
            }

            if ( m_backupTeamData == null )
            {
                m_backupTeamData = new TeamData();
            }

            // チームデータ作成
            CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;
            charaDB.GetTeamDataByIndex_(_teamNo).CopyTo(m_teamData);
            charaDB.GetTeamDataByIndex_(_teamNo).CopyTo(m_backupTeamData);
        }

        // チームデータの記憶
        private void Save( TeamData _teamData )
        {
            CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;

            // モーションIDの記憶
            TeamData tdata = charaDB.GetTeamDataByIndex_(m_teamNo);
            // Only the per-position motion IDs, the team name and the background are written into
            // the database team; no other field of the passed team is copied.
            for (int i = 0; i < _teamData.GetPositionNum(); ++i)
            {
                int motionID = _teamData.GetMotionID(i);
                tdata.SetMotionID(i, motionID);
            }

            // フォーメーション名記憶
            tdata.teamName = _teamData.teamName;

            // 背景設定を記憶
            tdata.backgroundID = _teamData.backgroundID;
        }

        //======================================
        /*!
        *  閉じるボタン
        */
        public void OnClickCancel()
        {
            // もとに戻す
            Save(m_backupTeamData);

            // 戻る
            Exit();
        }

        //======================================
        /*!
        *  閉じるボタン
        */
        public void OnClickClose()
        {
            // 記憶
            Save(m_teamData);

            // 戻る
            Exit();
        }

        // 戻る
        private void Exit()
        {
            // Close and cancel both end here, switching to the Formation2 menu with a single true
            // argument.
            DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation2, false, new object[] { true });
        }

    }
}
