/*
 * Runs the post-battle result menus as a singleton. RequestStart saves m_battleSSCamera's culling
 * mask and the layers of two objects. It then starts Co_ExecuteResult, which shows the menu
 * display, loads any missing message banks and opens the Result menu. Each transition waits for
 * TransitionRoot to switch and finish, then wires the new Result or Formation dialog's callbacks
 * back here. Those callbacks either move to another whitelisted menu or end the run.
 * Co_FinishResultMenu closes the last menu, sets doContinue and isRunning for the caller to poll,
 * releases resources and restores the saved display state.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LanbeTix;


namespace LandeLor.Game.Sh
{
    /// <summary>
    /// リザルトメニュー
    /// </summary>
    public class ShResultMenuController : SingletonBehaviour<ShResultMenuController>
    {
        /// <summary>
        /// Whitelist for Callback_TransitionMenu; PREV goes back through
        /// TransitionRoot.PrevTransition, and Home ends the result menu instead of opening a menu.
        /// </summary>
        public static readonly ReadOnlyCollection<UIAssetManager.Type> VALID_MENU_TABLE = Array.AsReadOnly(new []
        {
            UIAssetManager.Type.PREV,
            UIAssetManager.Type.Home,
            UIAssetManager.Type.Result,
            UIAssetManager.Type.Formation,
            UIAssetManager.Type.FriendSelect,
        });

        /// <summary>
        /// メニュー遷移してもバンク解放したくないしテーブル
        /// </summary>
        public static readonly ReadOnlyCollection<MessageLoader.eSheet> USE_MESSAGE_BANKS = Array.AsReadOnly(new[]
        {
            MessageLoader.eSheet.skill,
            MessageLoader.eSheet.quest,
            MessageLoader.eSheet.quest_chara,
        });

        /// <summary>
        /// Starts true, so isRunning reads true even before RequestStart; it turns false only at
        /// the end of Co_FinishResultMenu.
        /// </summary>
        private bool m_isRunning = true;
        private bool m_doContinue;

        public bool isRunning
        {
            private set { m_isRunning = value; }
            get { return m_isRunning; }
        }
        public bool doContinue
        {
            private set { m_doContinue = value; }
            get { return m_doContinue; }
        }

        /// <summary>
        /// インスペクタ設定項目
        /// </summary>
        [SerializeField]
        private Camera m_shCharaCamera;

        [SerializeField]
        private LandeLor.Game.Dy.DyPlayerManager m_playerManager;

        /// <summary>
        /// インスペクタ設定項目
        /// </summary>
        [SerializeField]
        private Canvas m_menuCanvas;
        [SerializeField]
        private Camera m_menuCanvasCamera;

        /// <summary>
        /// インスペクタ設定項目
        /// </summary>
        [SerializeField]
        private Camera m_battleSSCamera;
        /// <summary>
        /// インスペクタ設定項目
        /// </summary>
        [SerializeField]
        private GameObject m_battleSSBack;
        /// <summary>
        /// インスペクタ設定項目
        /// </summary>
        [SerializeField]
        private GameObject m_battleSSChara;

        /// <summary>
        /// Saved by RequestStart and written back by SetEnableMenuDisplay(false); each stays 0 when
        /// its reference is left unset.
        /// </summary>
        private int m_battleSSCameraCullingMask = 0;
        private int m_battleSSBackLayer = 0;
        private int m_battleSSCharaLayer = 0;

        //------------------------------------------------------------
        /// <summary>
        /// バトル後のリザルトと呼ばれるメニュー処理を動かす
        /// </summary>
        public void RequestStart()
        {
            // Reset here so a repeated run starts as running and not continuing.
            isRunning = true;
            doContinue = false;

            if (null != m_battleSSCamera)
            {
                // Captured before Co_ExecuteResult switches these to the Default layer, so that
                // the restore writes back the values from before the menu.
                m_battleSSCameraCullingMask = m_battleSSCamera.cullingMask;
            }

            if (null != m_battleSSBack)
            {
                m_battleSSBackLayer = m_battleSSBack.gameObject.layer;
            }

            if (null != m_battleSSChara)
            {
                m_battleSSCharaLayer = m_battleSSChara.gameObject.layer;
            }

            StartCoroutine(Co_ExecuteResult());
        }

        //------------------------------------------------------------
        /// <summary>
        /// 明示的にメニュー遷移したい場合
        /// </summary>
        public void MenuTransition(UIAssetManager.Type dest, bool isDestroy)
        {
            StartCoroutine(Co_TransitionMenu(dest, true));
        }
        private IEnumerator Co_TransitionMenu(UIAssetManager.Type dest, bool isDestroy)
        {
            // The current menu is noted so that the first wait loop can tell when TransitionRoot
            // has actually switched.
            TransitionRoot pre = TransitionRoot.crnt;
            if (dest == UIAssetManager.Type.PREV)
            {
                TransitionRoot.PrevTransition(isDestroy);
            }
            else
            {
                object[] args = null;
                if (dest == UIAssetManager.Type.Formation)
                {
                    // Formation gets an args array sized by Formation.Args.MAX, marked as not in
                    // battle and given the battle player manager.
                    args = new object[(int)Formation.Args.MAX];
                    args[(int)Formation.Args.IS_BATTLE] = false;
                    args[(int)Formation.Args.BATTLE_PLAYER_MANAGER] = m_playerManager;

                    if (m_shCharaCamera != null)
                    {
                        // Hidden while Formation is up; Co_FinishResultMenu turns it back on.
                        m_shCharaCamera.gameObject.SetActive(false);
                    }
                }
                TransitionRoot.ChangeTransition(dest, true, args);
            }

            // 開始を待つ
            while (pre == TransitionRoot.crnt)
            {
                yield return null;
            }

            // 完了を待つ
            while (!TransitionRoot.IsFinishChangeTransition())
            {
                yield return null;
            }
            // One more frame passes after the transition reports finished, before the new menu is
            // wired up.
            yield return null;

            // 遷移先メニューの特殊処理を実行する
            if (TransitionRoot.crnt != null)
            {
                // Only Result and Formation get callbacks; any other menu reached here reports
                // nothing back to this controller.
                OverrideMenuProcess(TransitionRoot.crnt.transitionName);
            }
        }

        //------------------------------------------------------------
        /// <summary>
        /// 遷移先メニューの特殊処理を実行する
        /// </summary>
        private void OverrideMenuProcess(UIAssetManager.Type menu)
        {
            switch (menu)
            {
            case UIAssetManager.Type.Result:
                {
                    Result dlg = TransitionRoot.crnt.GetComponent<Result>();
                    // Requires a Result component on the current transition root.
                    dlg.callbackTransition = Callback_TransitionMenu;
                    break;
                }
            case UIAssetManager.Type.Formation:
                {
                    Formation dlg = TransitionRoot.crnt.GetComponent<Formation>();
                    dlg.callbackTransition = Callback_TransitionMenu;
                    dlg.callbackStartShooter = Callback_StartShooter;
                    break;
                }
            }
        }

        //------------------------------------------------------------
        /// <summary>
        /// ダイアログから呼ばれるメニュー遷移コールバック
        /// </summary>
        private void Callback_TransitionMenu(UIAssetManager.Type menu)
        {
            // Menus not in VALID_MENU_TABLE are ignored, and no transition happens.
            if (CheckValidMenu(menu))
            {
                if (menu == UIAssetManager.Type.Home)
                {
                    FinishResultMenu(false);
                }
                else
                {
                    MenuTransition(menu, true);
                }
            }
        }

        //------------------------------------------------------------
        /// <summary>
        /// ダイアログから呼ばれる戦闘再開指示コールバック
        /// </summary>
        private void Callback_StartShooter()
        {
            // Only Formation sets this callback, so continuing the battle is chosen from there.
            FinishResultMenu(true);
        }

        //------------------------------------------------------------
        /// <summary>
        /// 有効遷移先リストに登録されているメニューか確認する
        /// </summary>
        private bool CheckValidMenu(UIAssetManager.Type menu)
        {
            for (int i = 0; i < VALID_MENU_TABLE.Count; i++)
            {
                if (VALID_MENU_TABLE[i] == menu)
                {
                    return true;
                }
            }

            return false;
        }

        //------------------------------------------------------------
        /// <summary>
        /// リザルトメニュー終了命令
        /// </summary>
        private void FinishResultMenu(bool doContinueBattle)
        {
            StartCoroutine(Co_FinishResultMenu(doContinueBattle));
        }

        //------------------------------------------------------------
        /// <summary>
        /// リザルトメニュー終了コルーチン
        /// </summary>
        private IEnumerator Co_FinishResultMenu(bool doContinueBattle)
        {
            // 最後のメニューが終了するまで待つ
            if (TransitionRoot.crnt != null)
            {
                // Asks the current menu to exit, then waits while it is still transitioning, or
                // until no menu remains.
                TransitionRoot.crnt.ExitTransition(true);
                while (TransitionRoot.crnt != null && TransitionRoot.crnt.IsExecTransition)
                {
                    yield return null;
                }
            }
            // Both flags are set, and the rest of the cleanup runs in the same frame, after the
            // last menu has exited.
            doContinue = doContinueBattle;
            isRunning = false;

            // BGMは戦闘が終わったらフェードさせて止める
            GameSound.StopBGM(0.5f);

            // Undoes the hiding done when Formation was opened.
            if (m_shCharaCamera != null)
            {
                m_shCharaCamera.gameObject.SetActive(true);
            }

            // Releases the battle player manager on both the continue path and the finish path.
            m_playerManager.Release();

            // Continuing skips releasing USE_MESSAGE_BANKS; only the path that does not continue
            // releases them.
            if (doContinue)
            {
                // 戦闘を継続するなら使用バンクは解放しない
                // 続行時に次エリアがある場合→エリアを移動した上で、戦闘再開(エリア移動はどの戦闘データ使うかと次の戦闘データで使うbreakを決めるだけ)
                var sdb = Database.Instance.school;
                // When the played area differs from the latest cleared one, the next event IDs
                // become current and the next fields are zeroed; for example, next IDs 5 and 6
                // become begin 5 and end 6, and both next fields become 0.
                if (sdb.sortieData.playAreaID.areaID != sdb.sortieData.latestClearAreaID.areaID)
                {
                    sdb.sortieData.beginEventID = sdb.sortieData.nextBeginEventID;
                    sdb.sortieData.endEventID = sdb.sortieData.nextEndEventID;
                    sdb.sortieData.nextBeginEventID = 0;
                    sdb.sortieData.nextEndEventID = 0;
                }
            }
            else
            {
                for (int i = 0; i < USE_MESSAGE_BANKS.Count; i++)
                {
                    MessageLoader.Instance.Release(USE_MESSAGE_BANKS[i]);
                }
            }

            // Puts m_battleSSCamera's mask and the two object layers back to the values saved in
            // RequestStart.
            SetEnableMenuDisplay(false);
        }

        //------------------------------------------------------------
        /// <summary>
        /// リザルトメニュー実行コルーチン
        /// </summary>
        private IEnumerator Co_ExecuteResult()
        {
            // メニュー類は定義どおりの優先度で表示する
            SetEnableMenuDisplay(true);

            // 未読み込みのメッセージバンクを読み込んでからリザルトメニューを起動する
            for (int i = 0; i < USE_MESSAGE_BANKS.Count; i++)
            {
                // Banks are looked up by their enum name, and each missing one is requested and
                // fully loaded before the next is checked.
                if (!Singleton<MessageManager>.Instance.IsExistBank(USE_MESSAGE_BANKS[i].ToString()))
                {
                    MessageLoader.Instance.Request(USE_MESSAGE_BANKS[i]);
                    while (MessageLoader.Instance.IsLoading)
                    {
                        yield return null;
                    }
                }
            }
            // The Result menu opens only once every bank is present.
            MenuTransition(UIAssetManager.Type.Result, true);
        }

        /// <summary>
        /// true shows the menu canvas and its camera, limits m_battleSSCamera to the Default layer
        /// (mask 1 &lt;&lt; index, which is 1 when Default is layer 0) and moves m_battleSSBack and
        /// m_battleSSChara onto that layer; false hides the menu and restores the saved mask and
        /// layers.
        /// </summary>
        private void SetEnableMenuDisplay(bool _isEnable) {
            if(null != m_menuCanvas)
                m_menuCanvas.gameObject.SetActive(_isEnable);
            if(null != m_menuCanvasCamera)
                m_menuCanvasCamera.gameObject.SetActive(_isEnable);
            if(null != m_battleSSCamera)
                m_battleSSCamera.cullingMask = _isEnable ? 1<<LayerMask.NameToLayer("Default") : m_battleSSCameraCullingMask;
            if (null != m_battleSSBack)
                m_battleSSBack.gameObject.layer = _isEnable ? LayerMask.NameToLayer("Default") : m_battleSSBackLayer;
            if (null != m_battleSSChara)
                m_battleSSChara.gameObject.layer = _isEnable ? LayerMask.NameToLayer("Default") : m_battleSSCharaLayer;
        }
    }
}
