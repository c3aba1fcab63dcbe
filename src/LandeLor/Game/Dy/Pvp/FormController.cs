/*
 * Lets the player drag a character in the formation view and drop it on the nearest slot, swapping
 * it with whoever stood there. Per-frame work runs through m_updater, which moves Idle →
 * WaitSelect → Move → Adsorb → WaitTouchEnd → Idle, each state reading touch 0. The camera, player
 * manager, formationSetting and formation data must be set before input is enabled. m_formData is
 * a private copy that SetFormationData fills and CopyToFormationData reads out, and the callbacks
 * report grab, drag, drop and the end of the snap animation.
 */
using UnityEngine;
using System;
using LandeLor.Game.Dy.Pvp;

namespace LandeLor.Game.Dy.Pvp
{
  public class FormController : MonoBehaviour
  {
    // カメラ
    private FormCamera m_camera;
    // プレイヤーマネージャー
    private DyPlayerManager m_playerMgr;

    // 掴んだキャラ
    private DyPlayer m_fromPlayer;

    // 入れ替え先のキャラ
    private DyPlayer m_toPlayer;
    /// <summary>
    /// Seconds elapsed in the snap animation; Update_Adsorb clamps it to 0.15.
    /// </summary>
    private float m_deltaTime;

    // フォーメーションデータ
    private LandeLor.Game.Common.PvpFormationData m_formData = new LandeLor.Game.Common.PvpFormationData();

    /// <summary>
    /// 更新処理
    /// </summary>
    private Action m_updater;

    /// <summary>
    /// 触っている座標
    /// </summary>
    private Vector3 m_dragStartPos = Vector3.zero;
    /// <summary>
    /// Latest world point under the finger; its offset from m_dragStartPos is added to
    /// m_dragStartCharaPost, the character's local position at the grab.
    /// </summary>
    private Vector3 m_dragLatestPos = Vector3.zero;
    private Vector3 m_dragStartCharaPost = Vector3.zero;
    /// <summary>
    /// Start and end points of the snap tween for the dragged character and for the one it
    /// displaces; ClearWatchData resets all four to zero.
    /// </summary>
    private Vector3 m_fromBasePos = Vector3.zero;
    private Vector3 m_toBasePos = Vector3.zero;
    private Vector3 m_fromTargetPos = Vector3.zero;
    private Vector3 m_toTargetPos = Vector3.zero;
    private Vector2 m_startScreenPos = Vector2.zero;
    /// <summary>
    /// Scratch slot that GetNearPostion writes when the character is dropped.
    /// </summary>
    private LandeLor.Game.Common.PvpPosition m_tempPos = new LandeLor.Game.Common.PvpPosition();

    /// <summary>
    /// 入力制御をアクティブにします。
    /// </summary>
    private bool m_isEnableExec = false;

    /// <summary>
    /// 触り始めのコールバック
    /// _charaID：キャラクターID
    /// </summary>
    public Action<int> onCallbackBeginTouch { get; set; }

    /// <summary>
    /// 触り終わりのコールバック
    /// </summary>
    public Action<int> onCallbackEndTouch { get; set; }

    /// <summary>
    /// キャラを選択したコールバック
    /// </summary>
    public Action<int> onCallbackSelect { get; set; }

    /// <summary>
    /// ドラッグしているコールバック
    /// </summary>
    public Action onCallbackMove { get; set; }

    /// <summary>
    /// 吸着開始タイミング
    /// </summary>
    public Action onCallbackBeginAdsorb { get; set; }

    /// <summary>
    /// 吸着終了タイミング
    /// </summary>
    public Action onCallbackEndAdsorb { get; set; }

    /// <summary>
    /// 入力制御のON/OFF。
    /// </summary>
    public bool isEnableExec 
    { 
      get { return m_isEnableExec; }
      set 
      {
        m_isEnableExec = value;
      }
    }

    /// <summary>
    /// セッティングファイルの実態情報
    /// </summary>
    public FormationSetting formationSetting { get; set; }

    /// <summary>
    /// カメラを設定
    /// </summary>
    /// <param name="_cam"></param>
    public void SetCamera( FormCamera _cam )
    {
      m_camera = _cam;
    }

    /// <summary>
    /// プレイヤーマネージャを設定
    /// </summary>
    /// <param name="_mgr"></param>
    public void SetPlayerMgr( DyPlayerManager _mgr )
    {
      m_playerMgr = _mgr;
    }

    /// <summary>
    /// フォーメーションのデータを設定
    /// </summary>
    public void SetFormationData( LandeLor.Game.Common.PvpFormationData _data )
    {
      // Cleared first so a null argument leaves an empty formation instead of the previous one.
      m_formData.Clear();
      if ( _data != null ){
        _data.CopyTo( m_formData );
      }
    }
    public void CopyToFormationData( LandeLor.Game.Common.PvpFormationData _data ){
      m_formData.CopyTo( _data );
    }

    void Awake()
    {
      // Input handling starts in the idle state; Update then runs whichever state method m_updater
      // holds each frame.
      m_updater = Update_Idle;
    }

    void Update()
    {
      if( m_updater != null ){
        m_updater();
      }
    }
    /// <summary>
    /// 掴んでいるプレイヤー情報
    /// </summary>
    public DyPlayer crntPlayer
    {
      get
      {
        // Null whenever no drag is in progress, since ClearWatchData resets it.
        return m_fromPlayer;
      }
    }

    /// <summary>
    /// タッチを離すまで待機
    /// </summary>
    void Update_WaitTouchEnd()
    {
      var t = LanbeTix.InputManager.Instance.GetTouchInfo(0);
      // Stays in this state until touch 0 is gone or ended, then clears the drag state and returns
      // to idle.
      if (t == null || (t != null && t.state == LanbeTix.TouchState.ENDED))
      {
        ClearWatchData();
        m_updater = Update_Idle;
      }
    }

    void Update_Idle()
    {
      if (!isEnableExec)
      {
        return;
      }
      if (m_camera == null)
      {
        return;
      }

      var t = LanbeTix.InputManager.Instance.GetTouchInfo(0);
      if (t != null && t.isBegan)
      {
        // Only colliders on the Player layer are tested, up to 10000 units along the ray from the
        // touch point.
        var layerMask = 1 << UnityEngine.LayerMask.NameToLayer("Player");
        UnityEngine.Ray ray = m_camera.myCamera.ScreenPointToRay(t.nativePosition);
        UnityEngine.RaycastHit hit;
        bool result = UnityEngine.Physics.Raycast(ray, out hit, 10000f, layerMask);
        if(result)
        {
          m_fromPlayer = hit.collider.gameObject.GetComponent<DyPlayer>();
          // 自身が NULL なら親を探す.
          if ( m_fromPlayer == null ){
            // The collider may sit on a child object, so the DyPlayer is looked up among its
            // parents.
            m_fromPlayer = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<DyPlayer>( hit.collider.transform );
          }

          if (m_fromPlayer != null)
          {
            // Both the finger's world point and the character's local position are recorded so
            // Update_Move can move the character by the finger's offset rather than snapping it
            // under the finger.
            m_dragStartPos = m_camera.CalcWorldPos( t );
            m_dragLatestPos = m_dragStartPos;
            m_dragStartCharaPost = m_fromPlayer.transform.localPosition;
            if (onCallbackBeginTouch != null)
            {
              onCallbackBeginTouch(m_fromPlayer.CharacterID);
            }
            m_updater = Update_WaitSelect;
          }
        }
      }
    }

    /// <summary>
    /// フォーカスキャラ変更や、カードスワップ、カードスワイプなどをする為の待機処理。
    /// </summary>
    void Update_WaitSelect()
    {
      var t = LanbeTix.InputManager.Instance.GetTouchInfo(0);
      // If the touch has already ended, the grab counts as a tap: the end-touch callback fires and
      // no swap happens. Otherwise the next frame goes to Update_Move.
      if (t == null || (t != null && t.state == LanbeTix.TouchState.ENDED))
      {
        // EndTouchのコールバック処理
        if (onCallbackEndTouch != null)
        {
          onCallbackEndTouch(m_fromPlayer.CharacterID);
        }
        
        ClearWatchData();
        m_updater = Update_WaitTouchEnd;
        return;
      }

      // 移動の処理へ
      m_updater = Update_Move;
    }

    /// <summary>
    /// 移動の処理
    /// </summary>
    void Update_Move()
    {
      var t = LanbeTix.InputManager.Instance.GetTouchInfo(0);
      // Only a MOVED touch keeps the drag going; any other state, including a stationary finger or
      // no touch, falls through to the drop logic below.
      if (m_camera != null && t != null && t.state == LanbeTix.TouchState.MOVED)
      {
        m_dragLatestPos = m_camera.CalcWorldPos( t );
        var diff = m_dragLatestPos - m_dragStartPos;
        // Example with the default drag area: grabbed at world (0,0,0) with the character at
        // (0.5,0,-1), and the finger now at (1,0,0.5), gives (1.5,0,-0.5), which ClampWorldPos
        // cuts to x = 1.27.
        var to = m_dragStartCharaPost + diff;
        m_fromPlayer.transform.localPosition = ClampWorldPos(to);

        // ドラッグ中のコールバック
        if (onCallbackMove != null)
        {
          onCallbackMove();
        }
        return;
      }

      // IndicatorePositionの取得
      GetNearPostion( m_fromPlayer.transform.localPosition, m_tempPos );
      // 元キャラのID
      int f_chid = m_fromPlayer.CharacterID;
      // 元キャラの配置情報
      LandeLor.Game.Common.PvpPosition f_posD = m_formData.GetPosData( f_chid );

      // The nearest slot and the dragged character's current slot are read before SwapMemberByPos
      // changes m_formData. The character tweens from where it was released to that nearest slot.
      m_fromBasePos = m_fromPlayer.transform.localPosition;
      m_fromTargetPos = formationSetting.GetPositionVec( m_tempPos );
      
      // 向かうスロットにあるキャラクターID
      int t_chid = m_formData.GetCharaID( m_tempPos.value );
      // -1 means the target slot is empty, so only the dragged character moves and m_toPlayer
      // stays null.
      if ( t_chid != -1 )
      {
        // 向かうスロットのキャラ情報を取得
        m_toPlayer = m_playerMgr.GetPlayerScript( t_chid );
        if ( m_toPlayer != null )
        {
          // The displaced character is sent to the dragged character's old slot, which is read
          // here before the swap.
          LandeLor.Game.Common.PvpPosition t_posD = m_formData.GetPosData( m_fromPlayer.CharacterID );
          m_toBasePos = m_toPlayer.transform.localPosition;
          m_toTargetPos = formationSetting.GetPositionVec( t_posD );
        }
      }

      // Swaps the two slots in the private formation copy; the move and end-touch callbacks below
      // fire after the swap.
      m_formData.SwapMemberByPos( f_posD.value, m_tempPos.value );
      if ( onCallbackMove != null )
      {
        onCallbackMove();
      }

      // 終了時の開始演出のコールバック
      if( onCallbackEndTouch != null ){
        onCallbackEndTouch( m_fromPlayer.CharacterID );
      }
      // 吸着開始のコールバック
      if( onCallbackBeginAdsorb != null ){
        onCallbackBeginAdsorb();
      }

      // 吸着の処理へ移る
      m_deltaTime = 0;
      m_updater = Update_Adsorb;
    }

    /// <summary>
    /// 決定した後の吸着演出処理
    /// </summary>
    void Update_Adsorb()
    {
      m_deltaTime += LanbeTix.TimeWrapper.deltaTime;
      // The animation lasts 0.15 seconds, and the clamp makes time reach exactly 1 on the last
      // frame. Example: after 0.075 seconds, time is 0.5 and f is the eased value for 0.5.
      if ( 0.15f < m_deltaTime ){ m_deltaTime = 0.15f; }

      float time = ( m_deltaTime / 0.15f );
      float f = LanbeTix.Math.Tween.EasingInOutCirc( 0.0f, 1.0f, time );

      // 元キャラの位置
      if ( m_fromPlayer != null )
      {
        var local = m_fromBasePos;
        local += ( m_fromTargetPos - m_fromBasePos ) * f;
        m_fromPlayer.transform.localPosition = local;
      }
      // 向かう先キャラの位置
      if ( m_toPlayer != null )
      {
        var local = m_toBasePos;
        local += ( m_toTargetPos - m_toBasePos ) * f;
        m_toPlayer.transform.localPosition = local;
      }

      // ドラッグ中のコールバック
      if ( onCallbackMove != null )
      {
        onCallbackMove();
      }
      
      // 終了
      if ( 0.15f <= m_deltaTime ){
      // 終了時のコールバック
      if ( onCallbackEndAdsorb != null )
      {
        onCallbackEndAdsorb();
      }

        // The drag state is cleared, and the controller waits for the finger to lift before it
        // accepts a new grab.
        ClearWatchData();
        m_updater = Update_WaitTouchEnd;
      }
    }

    /// <summary>
    /// 移動範囲内でクランプされたワールド座標を返します
    /// </summary>
    /// <param name="_pos"></param>
    /// <returns></returns>
    Vector3 ClampWorldPos( Vector3 _pos )
    {
      // Each axis is clamped separately to the box in formationSetting; with the default box, y is
      // pinned to 0.
      Vector3 min_bound = formationSetting.dragAreaMin;
      Vector3 max_bound = formationSetting.dragAreaMax;
      Vector3 ret_pos = _pos;
      ret_pos.x = Mathf.Clamp( ret_pos.x, min_bound.x, max_bound.x );
      ret_pos.y = Mathf.Clamp( ret_pos.y, min_bound.y, max_bound.y );
      ret_pos.z = Mathf.Clamp( ret_pos.z, min_bound.z, max_bound.z );
      return ret_pos;
    }

    /// <summary>
    /// 監視情報をクリアします。
    /// </summary>
    void ClearWatchData(){
      // Resets the drag and tween state but not m_updater; callers set the next state themselves.
      m_fromPlayer = null;
      m_toPlayer = null;
      m_fromBasePos = Vector3.zero;
      m_toBasePos = Vector3.zero;
      m_fromTargetPos = Vector3.zero;
      m_toTargetPos = Vector3.zero;
      m_deltaTime = 0.0f;
    }

    /// <summary>
    /// 一番近いキャラのポジションを取得
    /// </summary>
    /// <param name="_posVec"></param>
    /// <param name="_pos"></param>
    public void GetNearPostion( Vector3 _posVec, LandeLor.Game.Common.PvpPosition _pos )
    {
      formationSetting.GetNearPostion( _posVec, _pos );
    }
  }
}
