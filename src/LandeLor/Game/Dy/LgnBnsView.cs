/*
 * Runs a login bonus screen made of four loaded UI parts and a next button, and plays a
 * rock-paper-scissors exchange against a character inside a short talk event. Co_Restart loads the
 * parts in a fixed order and Co_Clear frees them. Rebuild loads the talk event and fills the list
 * and today parts. StartIntroduction, StartGreeting, StartSelect and StartResult then each start
 * one stage; callers poll isRefreshing and isExecuting before starting the next stage.
 * d_dummySkipFlag is set by a finished touch or by the next button, and the greeting waits on it.
 * m_jankenCount decides whether first-round or later-round talk sections are used.
 */
namespace LandeLor.Game.Dy
{
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using LandeLor.Game.Common;
  using LandeLor.Net;
  using LanbeTix;

  public class LgnBnsView : UIObject
  {
    public LgnBnsView()
    {
    }

    public System.Action onCallbackSelectAppear { get; set; }
    public System.Action onCallbackSelectAppeared { get; set; }
    public System.Action onCallbackSelectLeave { get; set; }
    public System.Action onCallbackSelectLeaved { get; set; }

    /// <summary>
    /// Each frame, sets the skip flag as soon as any touch has ended. It does nothing once the flag
    /// is already set, or while Utility.IsPointerOverGameObject reports true, so a touch there is
    /// not counted as a skip.
    /// </summary>
    protected override void Update()
    {
      // Once set, the flag stays set until Co_StartGreeting clears it for its next wait.
      if (d_dummySkipFlag == true)
      {
        return;
      }

      if (Utility.IsPointerOverGameObject() == true)
      {
        return;
      }

      if (0 < InputManager.Instance.TouchCount)
      {
        for (int i = 0; i < InputManager.Instance.TouchCount; i++)
        {
          TouchInfo touch = InputManager.Instance.GetTouchInfo(i);

          if (touch.isEnded == true)
          {
            d_dummySkipFlag = true;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Wired to the next button's onClick in Co_SetupNextButton, so a press ends the same wait as a
    /// finished touch.
    /// </summary>
    private void OnClickNextButton()
    {
      d_dummySkipFlag = true;
    }

    private LoginBonusList m_listItem;
    private LoginBonusToday m_todayItem;
    private LoginBonusSelect m_selectItem;
    private LoginBonusResult m_resultItem;

    /// <summary>
    /// Each setup runs to completion before the next starts, so every part field is non-null when
    /// Co_Restart ends. Rebuild and the Start methods use those fields directly.
    /// </summary>
    public override IEnumerator Co_Restart()
    {
      AddRefreshCount();
      {
        // リストセットアップ
        yield return (StartCoroutine(Co_SetupList()));

        // 今日アイテムセットアップ
        yield return (StartCoroutine(Co_SetupToday()));

        // じゃんけんセットアップ
        yield return (StartCoroutine(Co_SetupSelect()));

        // 結果セットアップ
        yield return (StartCoroutine(Co_SetupResult()));

        // 次へボタン
        yield return (StartCoroutine(Co_SetupNextButton()));
      }
      SubRefreshCount();
    }

    /// <summary>
    /// Frees only the parts that exist and nulls each field, so a later Co_Restart loads fresh
    /// instances. The next button is released directly through the asset manager because
    /// Co_SetupNextButton loaded it without Co_LoadUIObjectPref.
    /// </summary>
    public override IEnumerator Co_Clear()
    {
      AddRefreshCount();
      {
        // リスト
        if (m_listItem != null)
        {
          yield return (StartCoroutine(Co_FreePrefab(UIAssetManager.Type.LoginBonusList, m_listItem.gameObject)));
          m_listItem = null;
        }

        // 今日
        if (m_todayItem != null)
        {
          yield return (StartCoroutine(Co_FreePrefab(UIAssetManager.Type.LoginBonusToday, m_todayItem.gameObject)));
          m_todayItem = null;
        }

        // じゃんけん
        if (m_selectItem != null)
        {
          yield return (StartCoroutine(Co_FreePrefab(UIAssetManager.Type.LoginBonusSelect, m_selectItem.gameObject)));
          m_selectItem = null;
        }

        // 結果
        if (m_resultItem != null)
        {
          yield return (StartCoroutine(Co_FreePrefab(UIAssetManager.Type.LoginBonusResult, m_resultItem.gameObject)));
          m_resultItem = null;
        }

        // 次へ
        if (m_nextButton != null)
        {
          GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.LoginBonusNextButton, m_nextButton.gameObject);
          m_nextButton = null;
        }
      }
      SubRefreshCount();
    }

    /// <summary>
    /// リスト作成：リセットが入ることの想定されたコルーチン
    /// </summary>
    private IEnumerator Co_SetupList()
    {
      // The callback only stores the component. The loop below keeps the coroutine alive until the
      // callback has run, in case the load completes after Co_LoadUIObjectPref returns.
      yield return (StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.LoginBonusList, (loadObj) =>
      {
        m_listItem = loadObj.GetComponent<LoginBonusList>();
      }, false)));

      while (m_listItem == null)
      {
        yield return null;
      }
    }

    /// <summary>
    /// 今日アイテム作成
    /// </summary>
    private IEnumerator Co_SetupToday()
    {
      yield return (StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.LoginBonusToday, (loadObj) =>
      {
        m_todayItem = loadObj.GetComponent<LoginBonusToday>();
      }, false)));

      while (m_todayItem == null)
      {
        yield return null;
      }
    }

    /// <summary>
    /// じゃんけん作成：リセットづけで再呼び出しされることは想定されていないコルーチン
    /// </summary>
    private IEnumerator Co_SetupSelect()
    {
      // Loaded with the final argument true, unlike the list and today parts, which pass false.
      yield return (StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.LoginBonusSelect, (loadObj) =>
      {
        m_selectItem = loadObj.GetComponent<LoginBonusSelect>();
      }, true)));

      while (m_selectItem == null)
      {
        yield return null;
      }

      // じゃんけんのボタンはここで設定
      m_selectItem.onClickJanken = OnClick_Janken;
      m_selectItem.onClickSkip = OnClick_Skip;
    }

    /// <summary>
    /// 結果作成：リセットづけで再呼び出しされることは想定されていないコルーチン
    /// </summary>
    private IEnumerator Co_SetupResult()
    {
      yield return (StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.LoginBonusResult, (loadObj) =>
      {
        m_resultItem = loadObj.GetComponent<LoginBonusResult>();
      }, true)));

      while (m_resultItem == null)
      {
        yield return null;
      }
    }

    private LoginBonusNextButton m_nextButton;
    private bool d_dummySkipFlag = false;

    /// <summary>
    /// 次へ作成：リセットづけで再呼び出しされることは想定されていないコルーチン
    /// </summary>
    private IEnumerator Co_SetupNextButton()
    {
      // Polls the local variable until LoadPrefab's callback fills it. The button is then parented
      // under this view with worldPositionStays false and hidden until Co_StartGreeting shows it.
      GameObject go = null;
      GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.LoginBonusNextButton, (loadGO) =>
      {
        go = loadGO;
      });

      while (go == null)
      {
        yield return null;
      }

      m_nextButton = go.GetComponent<LoginBonusNextButton>();
      m_nextButton.onClick = OnClickNextButton;

      m_nextButton.transform.SetParent(transform, false);

      m_nextButton.gameObject.SetActive(false);
    }


    /// <summary>
    /// ショートイベントセットアップ
    /// </summary>
    /// <remarks>
    /// ここではまだshortイベントの再生は始めない。
    /// 再生開始はタイミングをみて、DyScene.Instance.TalkManager.StartShortEvent()を呼び出す必要がある
    /// </remarks>
    private IEnumerator Co_SetupShortEvent()
    {
      // Resets the round counter so a rebuilt screen starts again with the first-round talk
      // sections.
      m_jankenCount = 0;

      List<int> charaList = new List<int>(1);
      charaList.Add(SelectCharacter());

      // リソース読み込み開始
      DyScene.Instance.TalkManager.LoadShortEvent(DyTalkManager.eShortEvent.LoginBonus, charaList, 0, 0);

      // Only loading is awaited here. Playback starts later in Co_Introduction through
      // StartShortEvent.
      while (DyScene.Instance.TalkManager.IsLoadingShortEvent)
      {
        yield return null;
      }
    }

    /// <summary>
    /// Returns a random character id not found in the school's entry list, drawn from the first
    /// non-empty tier. The tiers are, in order: normal state; any other state; not yet attended or
    /// in the apraxia condition. Example: if unentered ids 3 and 5 are normal, Random.Range(0, 2)
    /// gives index 0 or 1, so the result is 3 or 5 and the other tiers are never consulted.
    /// </summary>
    private int SelectCharacter()
    {
      // データベースの取得
      CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
      SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

      // Each tier is pre-sized to the total character count, which bounds how many ids it can
      // receive.
      List<int> starNormalList = new List<int>(cdb.GetDataNum_());
      List<int> starSadList = new List<int>(cdb.GetDataNum_());
      List<int> starApraxiaList = new List<int>(cdb.GetDataNum_());

      for (int characterIndex = 0; characterIndex < cdb.GetDataNum_(); characterIndex++)
      {
        CharacterData characterData = cdb.GetDataByIndex_(characterIndex);
        bool isEntered = false;

        // エントリー済みチェック
        for (int entryIndex = 0; entryIndex < sdb.entryCharaList.Count; entryIndex++)
        {
          // A linear scan of entryCharaList; a match excludes the character from every tier.
          if (sdb.entryCharaList[entryIndex] == characterData.id)
          {
            isEntered = true;
            break;
          }
        }

        // The attendance and apraxia test comes first, so an unattended character lands in the
        // last tier whatever its state.
        if (isEntered == false)
        {
          // 使用していない
          if (characterData.IsAttendance == false || characterData.isApraxiaCondition == true)
          {
            // まだ入手してないか失語症だった
            starApraxiaList.Add(characterData.id);
          }
          else
          {
            if (characterData.state == DyConst.CharacterState.Normal)
            {
              // 正常
              starNormalList.Add(characterData.id);
            }
            else
            {
              // 特定状態異常
              starSadList.Add(characterData.id);
            }
          }
        }
      }

      int selectCharacterId;
      // The int overload of Random.Range excludes its upper bound, so the index always stays
      // inside the chosen list.
      if (0 < starNormalList.Count)
      {
        selectCharacterId = starNormalList[UnityEngine.Random.Range(0, starNormalList.Count)];
      }
      else if (0 < starSadList.Count)
      {
        selectCharacterId = starSadList[UnityEngine.Random.Range(0, starSadList.Count)];
      }
      else
      {
        selectCharacterId = starApraxiaList[UnityEngine.Random.Range(0, starApraxiaList.Count)];
      }

      return (selectCharacterId);
    }

    public bool isFinishing
    {
      get { return (m_isFinishing); }
    }

    public JankenType selectedJanken
    {
      get { return (m_selectedJanken); }
    }

    public bool isRefreshing
    {
      get { return (m_isRefreshing); }
    }

    private int m_loginCount;
    private List<NetLoginBonusData> m_loginBonusList;
    private bool m_isFinishing;
    private bool m_isSelectedJanken;
    private JankenType m_selectedJanken = JankenType.Rock;
    protected bool m_isRefreshing;
    private int m_jankenCount;

    /// <summary>
    /// Returns at once. isRefreshing stays true until Co_Rebuild has finished updating the list and
    /// today parts.
    /// </summary>
    public void Rebuild(int _loginCount, List<NetLoginBonusData> _loginBonusList)
    {
      StartCoroutine(Co_Rebuild(_loginCount, _loginBonusList));
    }

    /// <summary>
    /// リビルド
    /// </summary>
    /// <param name="_loginCount"></param>
    /// <param name="_loginBonusList"></param>
    /// <returns></returns>
    private IEnumerator Co_Rebuild(int _loginCount, List<NetLoginBonusData> _loginBonusList)
    {
      m_isRefreshing = true;

      // 画面を暗くする
      GameManager.Instance.fullscreenFader.Fade(0.0f, Color.black);

      // shortイベントロード
      Coroutine workSetupShortEvent = StartCoroutine(Co_SetupShortEvent());

      // ロード待ち
      yield return (workSetupShortEvent);

      // The bonus list is copied into a list this view keeps and reuses, cleared first. A null
      // argument leaves it empty rather than null.
      m_loginCount = _loginCount;
      if (m_loginBonusList == null)
      {
        m_loginBonusList = new List<NetLoginBonusData>();
      }
      m_loginBonusList.Clear();
      if (_loginBonusList != null)
      {
        m_loginBonusList.AddRange(_loginBonusList);
      }

      // リストリビルド
      m_listItem.Rebuild(m_loginCount, m_loginBonusList);
      while (m_listItem.isRefreshing)
      {
        yield return null;
      }

      // Today's entry is the first one whose loginCount equals the current login count. If none
      // matches, null is passed to m_todayItem.Rebuild.
      NetLoginBonusData todayData = null;
      for (int index = 0; index < m_loginBonusList.Count; ++index)
      {
        if (m_loginBonusList[index].loginCount == m_loginCount)
        {
          todayData = m_loginBonusList[index];
          break;
        }
      }

      // 今日アイテムリビルド
      m_todayItem.Rebuild(todayData);
      while (m_todayItem.isRefreshing)
      {
        yield return null;
      }

      m_isRefreshing = false;
    }

    public bool isExecuting
    {
      get { return (m_isExecuting); }
    }

    private bool m_isExecuting;

    public void StartIntroduction()
    {
      StartCoroutine(Co_Introduction());
    }

    /// <summary>
    /// The jingle runs as a separate coroutine. The stage ends only when both the short event and
    /// the jingle have finished, whichever comes last.
    /// </summary>
    private IEnumerator Co_Introduction()
    {
      m_isExecuting = true;

      // 導入ジングル
      bool isFinishJingle = false;
      StartCoroutine(Co_JingleBGM(() =>
      {
        isFinishJingle = true;
      }));

      // フェードイン
      GameManager.Instance.fullscreenFader.Fade(0.1f, 0.0f);

      // ショートイベント開始
      DyScene.Instance.TalkManager.StartShortEvent();

      // 新登場キャラ用
      DyScene.Instance.SetActiveCanvas3D(true);
      // The list and today parts are moved under the 3D canvas for the talk scene. Co_Result turns
      // that canvas off after a win or loss.
      DyScene.Instance.SetCanvas3DCamera(Camera.main, LayerMask.NameToLayer("Default"));
      m_listItem.SetParent(DyScene.Instance.GetCanvas3D.transform);
      m_todayItem.SetParent(DyScene.Instance.GetCanvas3D.transform);

      while (DyScene.Instance.TalkManager.IsInShortEvent)
      {
        yield return null;
      }

      while (!isFinishJingle)
      {
        yield return null;
      }

      m_isExecuting = false;
    }

    /// <summary>
    /// Stops the BGM with zero fade and plays the jingle. Once the jingle stops, it restarts BGM
    /// and then calls the optional callback.
    /// </summary>
    private IEnumerator Co_JingleBGM(System.Action _callback)
    {
      // BGM停止時の音がしないようにフェードアウトなしで即消し
      DyScene.Instance.StopBGM(0.0f);

      GameSound.PlayJingle(1007);
      while (GameSound.IsPlayingJingle())
      {
        yield return null;
      }

      // BGM再生開始
      DyScene.Instance.PlayBGM(300, false);

      if (_callback != null)
      {
        _callback();
      }
    }

    public void StartGreeting()
    {
      StartCoroutine(Co_StartGreeting());
    }

    /// <summary>
    /// 挨拶
    /// </summary>
    private IEnumerator Co_StartGreeting()
    {
      m_isExecuting = true;

      // 挨拶セクションに合わせて次ボタンも用意する
      MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchType.WindowRoot, true);
      // The flag is cleared before the button is shown, because an earlier touch or click may have
      // left it set and would end the wait at once.
      d_dummySkipFlag = false;
      m_nextButton.gameObject.SetActive(true);
      m_nextButton.ForceOffIdle(); // 出した直後のステートを強制的に変える

      // 次のセリフを待つ
      while (!d_dummySkipFlag)
      {
        yield return null;
      }
      m_nextButton.gameObject.SetActive(false);

      // 挨拶
      DyScene.Instance.TalkManager.SetShortEventSection("SECTION_ENTER");

      // セリフの終わりを待つ
      while (DyScene.Instance.TalkManager.IsInShortEvent)
      {
        yield return null;
      }

      // 挨拶セクションに合わせて次ボタンも用意する
      d_dummySkipFlag = false;
      m_nextButton.gameObject.SetActive(true);
      m_nextButton.ForceOffIdle(); // 出した直後のステートを強制的に変える

      // 次のセリフを待つ
      while (!d_dummySkipFlag)
      {
        yield return null;
      }
      m_nextButton.gameObject.SetActive(false);

      MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchType.WindowRoot, false);

      m_isExecuting = false;
    }

    public void StartSelect()
    {
      StartCoroutine(Co_Select());
    }

    /// <summary>
    /// The opening line is SECTION_JANKEN on the first round and SECTION_AIKO once Co_Result has
    /// counted a round. The four select callbacks fire in order around the appear and leave
    /// transitions. Between them, the stage waits for both a hand choice and the end of the talk.
    /// </summary>
    private IEnumerator Co_Select()
    {
      m_isExecuting = true;

      // じゃんけん
      if (m_jankenCount == 0)
      {
        DyScene.Instance.TalkManager.SetShortEventSection("SECTION_JANKEN");
      }
      else
      {
        DyScene.Instance.TalkManager.SetShortEventSection("SECTION_AIKO");
      }

      // リビルド
      m_selectItem.Rebuild();
      while (m_selectItem.isRefreshing)
      {
        yield return null;
      }

      m_selectItem.transform.SetParent(this.transform, false);

      if (onCallbackSelectAppear != null)
      {
        onCallbackSelectAppear();
      }

      // The previous round's choice is reset before the part appears, so a leftover true cannot
      // end the wait early.
      m_isSelectedJanken = false;
      m_selectedJanken = JankenType.Rock;
      m_selectItem.AppearMain();
      while (m_selectItem.isPlayTransition)
      {
        yield return null;
      }

      if (onCallbackSelectAppeared != null)
      {
        onCallbackSelectAppeared();
      }

      // 待つ
      while (!m_isSelectedJanken)
      {
        yield return null;
      }

      while (DyScene.Instance.TalkManager.IsInShortEvent)
      {
        yield return null;
      }


      if (onCallbackSelectLeave != null)
      {
        onCallbackSelectLeave();
      }

      m_selectItem.LeaveMain();
      while (m_selectItem.isPlayTransition)
      {
        yield return null;
      }

      if (onCallbackSelectLeaved != null)
      {
        onCallbackSelectLeaved();
      }

      // The select part is detached from this view after leaving, and the next call reattaches it.
      m_selectItem.transform.SetParent(null, false);

      m_isExecuting = false;
    }

    public void StartResult(JankenResultType _resultType, JankenType _jankenType)
    {
      StartCoroutine(Co_Result(_resultType, _jankenType));
    }

    /// <summary>
    /// 終了
    /// </summary>
    private IEnumerator Co_Result(JankenResultType _resultType, JankenType _jankenType)
    {
      m_isExecuting = true;

      // リビルド
      m_resultItem.Rebuild(_resultType, _jankenType);
      while (m_resultItem.isRefreshing)
      {
        yield return null;
      }

      m_resultItem.transform.SetParent(this.transform, false);

      // 相手の手に反応させる
      JankenType hand = Janken.GetEnemyHand(_resultType, _jankenType);
      if (m_jankenCount == 0)
      {
        if (hand == JankenType.Rock)
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_GU");
        }
        else if (hand == JankenType.Scissors)
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_CHOKI");
        }
        else
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_PA");
        }
      }
      else
      {
        if (hand == JankenType.Rock)
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_GU2");
        }
        else if (hand == JankenType.Scissors)
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_CHOKI2");
        }
        else
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_PA2");
        }
      }

      // Example: the first result moves the count from 0 to 1, so after a draw the next
      // StartSelect uses SECTION_AIKO and the next result uses the sections ending in 2. Counts
      // above 1 behave the same as 1.
      m_jankenCount += 1;

      // 最後の選択を見せる時間
      yield return (new WaitForSeconds(0.8f));

      // 結果アニメ再生
      m_resultItem.PlayResult();

      DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.LoginBonus, "SE_0230");

      // ここから勝ち負けの判定
      if (_resultType != JankenResultType.Draw)
      {

        // 勝ち負け演出開始待ち時間
        yield return (new WaitForSeconds(0.5f));

        // Only reached after the extra 0.5 second wait, so the win or lose sound starts after the
        // common result sound.
        if (_resultType == JankenResultType.Win)
        {
          DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.LoginBonus, "SE_0231");
        }
        else if (_resultType == JankenResultType.Lose)
        {
          DyScene.Instance.SoundManager.PlayExtraSE(DySoundManager.Bank.LoginBonus, "SE_0232");
        }
      }

      // 演出終了待ち
      while (m_resultItem.isPlayingResult)
      {
        yield return null;
      }

      // セリフ終了待ち
      while (DyScene.Instance.TalkManager.IsInShortEvent)
      {
        yield return null;
      }

      m_resultItem.transform.SetParent(null, false);

      // A draw skips this whole ending block and leaves the 3D canvas and the short event active.
      if (_resultType != JankenResultType.Draw)
      {
        // 勝ち負けセリフ送り
        if (_resultType == JankenResultType.Win)
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_WIN");
        }
        else
        {
          DyScene.Instance.TalkManager.SetShortEventSection("SECTION_LOSE");
        }
        while (DyScene.Instance.TalkManager.IsInShortEvent)
        {
          yield return null;
        }

        // 獲得アニメ
        m_todayItem.PlayGet(_resultType);
        while (m_todayItem.isPlayingGet)
        {
          yield return null;
        }

        // 挨拶セクション
        DyScene.Instance.TalkManager.SetShortEventSection("SECTION_END");
        while (DyScene.Instance.TalkManager.IsInShortEvent)
        {
          yield return null;
        }

        // フェード中に
        GameManager.Instance.fullscreenFader.Fade(0.1f, 1.0f);
        // FinishShortEvent is called only after this fade has completed.
        while (GameManager.Instance.fullscreenFader.isFading)
        {
          yield return null;
        }

        // ここでクリア処理
        DyScene.Instance.TalkManager.FinishShortEvent();
        while (DyScene.Instance.TalkManager.IsInFinishShortEvent)
        {
          yield return null;
        }

        // 3D表示終了
        DyScene.Instance.SetActiveCanvas3D(false);
        // The 3D canvas is pointed back at the scene's 3D UI camera before that camera is
        // deactivated.
        DyScene.Instance.SetCanvas3DCamera(DyScene.Instance.Get3DUICamera, 26);
        DyScene.Instance.SetActive3DUICamera(false);
      }
      
      m_isExecuting = false;
    }

    /// <summary>
    /// Ends the wait in Co_Select. Further clicks before the wait is checked overwrite the stored
    /// hand.
    /// </summary>
    public void OnClick_Janken(JankenType _type)
    {
      m_isSelectedJanken = true;
      m_selectedJanken = _type;
    }

    public void OnClick_Skip()
    {
      // じゃんけんのスキップ機能は無効
    }
  }

}
