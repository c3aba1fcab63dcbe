/*
 * Plays an entrance sequence for each character id passed as the first transition argument, one
 * character after another. ExecuteStart collects the ids, finds the CmnMovie child menu and hooks
 * the view's OK action. The entry transition then fetches the character list and starts
 * Co_ExecuteEntrance without waiting for it. For each character, that sequence loads its files and
 * sends NetSchoolUpdAdmissionPlayFlag while the view rebuilds the event; only if the request
 * succeeded does it play the event and wait for the OK signal before clearing the view. It ends by
 * resetting the movie UI and calling DyScene's MenuTransitionProgressTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 入店.
    /// </summary>
    public class Entrance : MenuBase
    {
        /// <summary>
        /// ビュー.
        /// </summary>
        private EntrncView m_myView;

        /// <summary>
        /// ムービーUI.
        /// </summary>
        private CmnMovie m_movieUI;

        /// <summary>
        /// OKクリックフラグ.
        /// </summary>
        private bool m_isClickedOK;

        /// <summary>
        /// 入店キャラ一覧.
        /// </summary>
        private List<int> m_entranceCharaList = new List<int>();

        /// <summary>
        /// ビュー.
        /// </summary>
        private EntrncView myView
        {
            get
            {
                if (m_myView == null)
                {
                    m_myView = m_menuView as EntrncView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// 開始処理.
        /// </summary>
        protected override IEnumerator ExecuteStart()
        {
            m_entranceCharaList.Clear();
            if (TransitionArgs != null && 0 < TransitionArgs.Length)
            {
                // TransitionArgs[0] must hold a List<int> of character ids; with no arguments the
                // list stays empty and the loop plays nothing.
                m_entranceCharaList.AddRange((List<int>)TransitionArgs[0]);
            }

            //ムービーUI初期化
            for (int i = 0; i < childMenus.Count; i++)
            {
                TransitionRoot childMenu = childMenus[i];
                if (childMenu.transitionName == UIAssetManager.Type.CmnMovie)
                {
                    m_movieUI = childMenu.GetComponent<CmnMovie>();
                    // Co_ExecuteEntrance dereferences m_movieUI, so a CmnMovie child menu is
                    // required; only the first match is used.
                    m_movieUI.IsManualMove = true;

                    break;
                }
            }

            // Reading myView here also caches m_myView, which Co_ExecuteEntrance later uses
            // directly.
            myView.onClickOK = new System.Action(OnClick_OK);

            return base.ExecuteStart();
        }

        /// <summary>
        /// 開始トランジション処理.
        /// </summary>
        protected override IEnumerator ExecuteEntryTransition()
        {
            //キャラクターリスト取得
            yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterList()));

            //入店開始
            StartCoroutine(Co_ExecuteEntrance());
        }

        /// <summary>
        /// 終了トランジション処理.
        /// </summary>
        protected override IEnumerator ExecuteExitTransition()
        {
            yield break;
        }

        /// <summary>
        /// 入店.
        /// </summary>
        private IEnumerator Co_ExecuteEntrance()
        {
            // The movie UI's skip button goes to the view, which passes the skip on to the running
            // short event.
            m_movieUI.onClickSkip = m_myView.OnClick_Skip;

            CharacterDatabase cdb = Database.Instance.chara;

            //真っ暗に
            GameManager.FadeOut(0.4f);
            while (GameManager.IsFading())
            {
                yield return null;
            }

            //タッチ無効化
            if (TutorialManager.IsValid)
            {
                TutorialManager.Instance.SetTouchEnable(true);
            }

            //カメラセット
            DyScene.Instance.CameraControl.SetEmptyCamera();
            DyScene.Instance.SchoolManager.CameraFilter.SetActive(false);

            GameManager.FadeIn(0.0f);

            // All character files are installed in one loading pass before any entrance plays;
            // inside the loop, the same call is repeated for each id in turn.
            FileUpdateManager.InstallType[] installList = new FileUpdateManager.InstallType[m_entranceCharaList.Count];
            for (int n = 0; n < m_entranceCharaList.Count; n++)
            {
                int id = m_entranceCharaList[n];
                installList[n] = FileUpdateManager.GetInstallCharacter(id);
            }
            yield return StartCoroutine(DisplayLoading.Coroutine(installList));//全部取得してから帰る

            //カメラフィルタ表示
            GameManager.FadeOut(0);
            DyScene.Instance.SchoolManager.CameraFilter.SetActive(true);

            for (int n = 0; n < m_entranceCharaList.Count; n++)
            {
                int id = m_entranceCharaList[n];
                CharacterData charaData = cdb.GetData_(id);

                //カメラ戻す
                DyScene.Instance.CameraControl.SetEmptyCamera();
                DyScene.Instance.SchoolManager.CameraFilter.SetActive(false);

                GameManager.FadeIn(0.0f);

                yield return StartCoroutine(DisplayLoading.Coroutine(FileUpdateManager.GetInstallCharacter(id)));

                GameManager.FadeOut(0);
                DyScene.Instance.SchoolManager.CameraFilter.SetActive(true);

                //入店
                NetSchoolUpdAdmissionPlayFlag net = new NetSchoolUpdAdmissionPlayFlag(id);
                net.reqCharacterID = id;
                // The request is started but not awaited here, so it runs while the view restarts
                // and rebuilds; yield return coServ below waits for it.
                UnityEngine.Coroutine coServ = StartCoroutine(Co_RequestNet(net));

                myView.Restart();
                while (myView.doRefreshing)
                {
                    yield return null;
                }

                myView.Rebuild(charaData);
                while (myView.isRefreshing)
                {
                    yield return null;
                }
                yield return coServ;

                // A failed request skips this character's event and its clear, and the loop moves
                // on to the next id.
                if (isLatestRequestNetSuccess)
                {
                    GameManager.FadeIn(0.4f);

                    StartCoroutine(m_movieUI.Entry());

                    //入店イベント開始
                    myView.StartEvent();

                    // Reset before the event starts; EntrncView raises onClickOK when the short
                    // event ends, and that sets this flag.
                    m_isClickedOK = false;
                    while (!m_isClickedOK)
                    {
                        yield return null;
                    }

                    GameManager.FadeOut(0.4f);

                    StartCoroutine(m_movieUI.Exit());
                    while (GameManager.IsFading())
                    {
                        yield return null;
                    }

                    // Clearing finishes the short event, and waiting on doRefreshing keeps the
                    // next character from starting before the clear is done.
                    myView.Clear();
                    while (myView.doRefreshing)
                    {
                        yield return null;
                    }
                }
            }

            m_movieUI.ResetSetting();

            //タッチ有効化
            if (TutorialManager.IsValid)
            {
                TutorialManager.Instance.SetTouchEnable(false);
            }

            //戻る
            DyScene.Instance.MenuTransitionProgressTime(false, false);
        }

        /// <summary>
        /// OKクリック.
        /// </summary>
        private void OnClick_OK()
        {
            // Wired as the view's onClickOK, so it ends the wait after each event.
            m_isClickedOK = true;
        }
    }
}
