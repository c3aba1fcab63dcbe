/*
 * Base UI component that wraps a layout runtime and runs each operation as a coroutine, exposing
 * two counters as busy flags: a refresh count read through doRefreshing and a transition count
 * read through isPlayTransition. Setup starts a one-time setup coroutine that waits for the layout
 * runtime, and isReady turns true only after that coroutine ends. Show, Hide and the main appear
 * and leave routines raise the transition count, play a sibling animation on m_animInOutAbs when
 * one exists, and lower the count once playback stops, so callers poll the flags rather than
 * receive callbacks. The two prefab helpers wrap the asset manager: loading does setup and
 * restart, and freeing does clear, each step waiting on these flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
  /// <summary>
  /// @brief UI オブジェクトの基底実装
  /// </summary>
  public class UIObject : LayoutUGUIScriptBase, IUIObject {

    //! 出現アニメ名
    protected const string ANIM_GO_HIDE_LABEL = "go_in_01";
    protected const string ANIM_ST_HIDE_LABEL = "st_in_01";
    //! 退出アニメ名
    protected const string ANIM_GO_SHOW_LABEL = "go_out_01";
    protected const string ANIM_ST_SHOW_LABEL = "st_out_01";
    //! 既定アニメ名 (ViewBase と同じ)
    protected const string ANIMLABEL_DEFAULT = ViewBase.ANIMLABEL_DEFAULT;

    /// <summary>
    /// レイアウトランタイム
    /// </summary>
    [SerializeField][HideInInspector] protected LayoutUGUIRuntime m_layoutRuntime = null;

    /// <summary>
    /// レイアウトランタイム
    /// </summary>
    public LayoutUGUIRuntime layoutRuntime {
      get { return m_layoutRuntime; }
    }

    /// <summary>
    /// レクトトランスフォーム
    /// </summary>
    [SerializeField]protected RectTransform m_rectTransform = null;

    /// <summary>
    /// レクトトランスフォーム
    /// </summary>
    public RectTransform rectTransform {
      // Lazily caches the component on first access, so a serialized reference left empty is
      // filled from the same GameObject; a non-null serialized value is returned as is.
      get {
        if (null == m_rectTransform) {
          m_rectTransform = GetComponent<RectTransform>();
        }

        return m_rectTransform;
      }
    }

    /// <summary>
    /// 表示更新中
    /// </summary>
    public bool isRefreshing_ { get; protected set; }

    /// <summary>
    /// 演出中
    /// </summary>
    public virtual bool doRefreshing {
      get { return (0 < m_refreshCount); }
    }

    /// <summary>
    /// 遷移中
    /// </summary>
    public virtual bool isPlayTransition {
      get { return (0 < m_transitionCount); }
    }

    /// <summary>
    /// 表示の出入りアニメーション
    /// </summary>
    protected AbsoluteLayout m_animInOutAbs = null;

    /// <summary>
    /// 準備が完了しているかのフラグ
    /// </summary>
    public virtual bool isReady {
      get {
        // A missing layout runtime does not block readiness, but a present runtime that is not yet
        // ready does; finished setup is required in both cases.
        if (m_layoutRuntime != null && m_layoutRuntime.IsReady == false) {
          return false;
        }

        if (m_isSetuped == false) {
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// セットアップが完了しているかのフラグ
    /// </summary>
    protected bool m_isSetuped = false;

    //! サイズ
    protected Vector2 m_size = Vector2.zero;

    /// <summary>
    /// セットアップ処理
    /// </summary>
    /// <param name="src">Source.</param>
    public void Setup(GameObject src = null) {
      // The two checks make repeated calls harmless: nothing starts once setup has finished, or
      // while a setup coroutine is still stored in m_workSetup.
      if (m_isSetuped == false && m_workSetup == null) {
        // The enumerator is kept in m_workSetup so that OnEnable can start it again, because Unity
        // stops running coroutines when the GameObject is deactivated.
        m_workSetup = Co_SetupImp(src);
        StartCoroutine(m_workSetup);
      }
    }

    /// <summary>
    /// Co_SetupImp
    /// </summary>
    /// <returns>The co setup.</returns>
    /// <param name="src">Source.</param>
    protected IEnumerator Co_SetupImp(GameObject src) {
      var subWork = this.Co_Setup(src);
      yield return StartCoroutine(subWork);

      while (subWork.MoveNext()) {
        yield return StartCoroutine(subWork);
      }

      // Setting the flag and clearing m_workSetup only after Co_Setup has run is what lets isReady
      // report true and lets later Setup calls be ignored.
      m_isSetuped = true;
      m_workSetup = null;
    }

    /// <summary>
    /// セットアップ処理
    /// </summary>
    /// <returns>The co setup.</returns>
    /// <param name="src">Source.</param>
    protected virtual IEnumerator Co_Setup(GameObject src) {
      // Without a layout runtime the base setup ends without waiting; with one, it polls each
      // frame until IsReady.
      if (m_layoutRuntime != null) {
        while (false == m_layoutRuntime.IsReady) {
          yield return null;
        }
      }
    }

    /// <summary>
    /// プレファブの読み込み
    /// </summary>
    /// <returns>The co load UIO bject pref.</returns>
    /// <param name="assetID">Asset I.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="isLanguageWithString">言語ごとの文字列を含むプレハブか (単一言語のビルドなので同じプレハブを読む)</param>
    protected IEnumerator Co_LoadUIObjectPref(
      UIAssetManager.Type assetID,
      Action<GameObject> callback,
      bool doReset = true,
      bool isLanguageWithString = false
    ) {
      // The loaded object arrives through the callback and is polled for each frame, so this
      // coroutine keeps waiting until LoadPrefab calls back with a non-null object.
      GameObject go = null;
      GameManager.Instance.uiAssetManager.LoadPrefab(
        assetID,
        (GameObject loadGo) => {
          go = loadGo;
        });

      while (go == null) {
        yield return null;
      }

      // Activation comes before setup because Setup and Restart start coroutines, which Unity
      // cannot run on an inactive GameObject.
      go.SetActive(true);
      // With doReset, the anchored position is zeroed, whatever position the prefab currently
      // carries.
      if (doReset) {
        var rt = go.GetComponent<RectTransform>();
        if (rt != null) {
          rt.anchoredPosition = Vector2.zero;
        }
      }

      UIObject uio = go.GetComponent<UIObject>();

      // An object without a UIObject goes to the callback right after activation; otherwise the
      // callback waits for setup to finish and then for the refresh started by Restart to end.
      if (uio != null) {
        uio.Setup(null);
        while (uio.isReady == false) {
          yield return null;
        }

        uio.Restart();

        while (uio.doRefreshing) {
          yield return null;
        }
      }

      callback.Invoke(go);
    }

    /// <summary>
    /// プレファブの開放
    /// </summary>
    /// <returns>The co free prefab.</returns>
    /// <param name="type">Type.</param>
    /// <param name="go">Go.</param>
    protected IEnumerator Co_FreePrefab(UIAssetManager.Type type, GameObject go) {
      if (go != null) {
        // Detaching with worldPositionStays false keeps the local transform values. The object is
        // activated because Clear starts a coroutine, and Unity refuses that on an inactive
        // GameObject.
        go.transform.SetParent(null, false);
        go.SetActive(true);
        var obj = go.GetComponent<UIObject>();
        if (obj != null) {
          obj.Clear();
          // FreePrefab runs only after the object's refresh count is back to zero, so its clear
          // work finishes before the asset manager takes it.
          while (obj.doRefreshing) {
            yield return null;
          }
        }

        GameManager.Instance.uiAssetManager.FreePrefab(type, go);
      }
    }

    /// <summary>
    /// サイズ
    /// </summary>
    public Vector2 size {
      get { return m_size; }
    }

    /// <summary>
    /// リスタートする
    /// </summary>
    public virtual void Restart() {
      // Restart, Clear, AppearSub and LeaveSub run empty coroutines in this class, so any wait on
      // doRefreshing or isPlayTransition after them depends on an override that raises the
      // counters.
      base.StartCoroutine(this.Co_Restart());
    }

    /// <summary>
    /// リスタートのコルーチン
    /// </summary>
    /// <returns>The co restart.</returns>
    public virtual IEnumerator Co_Restart() {
      yield break;
    }

    /// <summary>
    /// クリアする
    /// </summary>
    public virtual void Clear() {
      base.StartCoroutine(this.Co_Clear());
    }

    /// <summary>
    /// クリアのコルーチン
    /// </summary>
    /// <returns>The co clear.</returns>
    public virtual IEnumerator Co_Clear() {
      yield break;
    }

    /// <summary>
    /// メインの出現
    /// </summary>
    public virtual void AppearMain() {
      base.StartCoroutine(this.Co_AppearMain());
    }

    /// <summary>
    /// メインの出現演出
    /// </summary>
    protected virtual IEnumerator Co_AppearMain() {
      // The count goes up before the animation starts and down after it stops, so isPlayTransition
      // stays true for the whole animation; with no m_animInOutAbs it rises and falls in the same
      // frame. Nothing in this class assigns m_animInOutAbs; FindAppearLeaveAnimAbsolute, called
      // from InitializeFromLayout, is the overridable place for that lookup.
      this.AddTransitionCount();

      if (m_animInOutAbs != null) {
        m_animInOutAbs.StartSiblingAnimIn();

        while (m_animInOutAbs.IsPlaying()) {
          yield return null;
        }
      }

      this.SubTransitionCount();
    }

    /// <summary>
    /// メインの退出
    /// </summary>
    public virtual void LeaveMain() {
      base.StartCoroutine(this.Co_LeaveMain());
    }

    /// <summary>
    /// メインの退出演出
    /// </summary>
    protected virtual IEnumerator Co_LeaveMain() {
      this.AddTransitionCount();

      if (m_animInOutAbs != null) {
        m_animInOutAbs.StartSiblingAnimOut();

        while (m_animInOutAbs.IsPlaying()) {
          yield return null;
        }
      }

      this.SubTransitionCount();
    }

    /// <summary>
    /// サブの出現
    /// </summary>
    public void AppearSub() {
      base.StartCoroutine(this.Co_AppearSub());
    }

    /// <summary>
    /// サブの出現演出
    /// </summary>
    protected virtual IEnumerator Co_AppearSub() {
      yield break;
    }

    /// <summary>
    /// サブの退出
    /// </summary>
    public void LeaveSub() {
      base.StartCoroutine(this.Co_LeaveSub());
    }

    /// <summary>
    /// サブの退出演出
    /// </summary>
    protected virtual IEnumerator Co_LeaveSub() {
      yield break;
    }

    /// <summary>
    /// 表示する
    /// </summary>
    public virtual void Show() {
      base.StartCoroutine(this.Co_Show());
    }

    /// <summary>
    /// 表示の演出
    /// </summary>
    /// <returns>The co show.</returns>
    protected virtual IEnumerator Co_Show() {
      this.AddTransitionCount();

      if (m_animInOutAbs != null) {
        // Plays the go-then-stop pair named by the SHOW label constants and waits until IsPlaying
        // is false; Co_Hide does the same with the HIDE pair.
        m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
        while (m_animInOutAbs.IsPlaying()) {
          yield return null;
        }
      }

      this.SubTransitionCount();
    }

    /// <summary>
    /// 非表示にする
    /// </summary>
    public virtual void Hide() {
      base.StartCoroutine(this.Co_Hide());
    }

    /// <summary>
    /// 非表示の演出
    /// </summary>
    /// <returns>The co hide.</returns>
    protected virtual IEnumerator Co_Hide() {
      this.AddTransitionCount();

      if (m_animInOutAbs != null) {
        m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

        while (m_animInOutAbs.IsPlaying()) {
          yield return null;
        }
      }

      this.SubTransitionCount();
    }

    /// <summary>
    /// 遷移中の演出数カウントを増やす
    /// </summary>
    protected void AddTransitionCount() {
      ++m_transitionCount;
    }

    /// <summary>
    /// 遷移中の演出数カウントを減らす
    /// </summary>
    protected void SubTransitionCount() {
      // Clamping at zero keeps an extra decrement from hiding a later transition: from 0, an
      // unclamped Sub would give -1 and the next Add only 0, so isPlayTransition would stay false
      // while that animation played.
      --m_transitionCount;
      if (m_transitionCount < 0) {
        m_transitionCount = 0;
      }
    }

    /// <summary>
    /// 表示情報の更新をするカウントを増やす
    /// </summary>
    protected void AddRefreshCount() {
      ++m_refreshCount;
    }

    /// <summary>
    /// 表示情報の更新をするカウントを減らす
    /// </summary>
    protected void SubRefreshCount() {
      // Same clamp for the refresh count that doRefreshing reads.
      --m_refreshCount;
      if (m_refreshCount < 0) {
        m_refreshCount = 0;
      }
    }

    /// <summary>
    /// 表示時、退出時の演出アニメーションを探す
    /// </summary>
    protected virtual void FindAppearLeaveAnimAbsolute() {
    }

    /// <summary>
    /// サイズを計算する
    /// </summary>
    protected virtual void CalcSize() {
      if (m_layoutRuntime != null) {
        var root = m_layoutRuntime.Layout.Root;
        // When both root dimensions fall in (-1, 0], for example 0 by 0, the size comes from
        // DyUtility.CalcBoundingSize on the root. Otherwise it is the scaled root size, so width
        // 200 at ScaleX 0.5 gives 100. Without a layout runtime m_size is left unchanged.
        if (-1f < root.Width && root.Width <= 0f
          && -1f < root.Height && root.Height <= 0f
        ) {
          m_size = DyUtility.CalcBoundingSize(root);
        } else {
          m_size = new Vector2(root.Width * root.ScaleX, root.Height * root.ScaleY);
        }
      }
    }

    /// <summary>
    /// セットアップのコルーチン
    /// </summary>
    private IEnumerator m_workSetup = null;


    /// <summary>
    /// 表示更新中のカウント
    /// </summary>
    private int m_refreshCount = 0;

    /// <summary>
    /// 遷移中の演出数
    /// </summary>
    private int m_transitionCount = 0;



    protected virtual void Update() {
    }

    protected virtual void OnEnable() {
      // Restarts a stored setup coroutine that has not finished, so a setup interrupted by
      // deactivation resumes from where its enumerator stopped.
      if (m_workSetup != null) {
        StartCoroutine(m_workSetup);
      }
    }
    protected virtual void OnDisable() {
    }

    protected virtual void OnDestroy() {
    }

    /// <summary>
    /// レイアウトの完了通知
    /// </summary>
    /// <returns>The from layout.</returns>
    /// <param name="layout">Layout.</param>
    /// <param name="uvMan">Uv man.</param>
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
      // Size is computed first, so an override of FindAppearLeaveAnimAbsolute already sees m_size
      // set.
      this.CalcSize();
      FindAppearLeaveAnimAbsolute();

      return true;
    }
  }
}
