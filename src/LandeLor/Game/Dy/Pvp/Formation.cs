/*
 * Runs the PvP formation menu. It loads the formation and sound settings, fetches the saved
 * formation from the server, and hands the player's and enemy's members to the UI; on Decide it
 * submits the formation and computed statuses, then switches to the battle menu. The base menu
 * drives the lifecycle: ExecuteSetup wires UI callbacks, ExecuteStart loads and builds, the entry
 * transition enables formation input, the exit transition disables it, and ExecuteEnd releases
 * assets and restores the UI camera. The player's formation in the pvp database is copied from the
 * UI whenever a grab ends and before battle starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.Pvp {
  public class Formation : BaseMenu {

    /// <summary>
    /// Handle returned by the asset load and passed back to Unload in ExecuteEnd.
    /// </summary>
    int m_loadassetHash = 0;
    /// <summary>
    /// Assets keyed by name, filled by Co_AssetloadCallback; null while a load is pending.
    /// </summary>
    Dictionary<string, UnityEngine.Object> m_loadedAssets = null;

    /// <summary>
    /// フォーメーション設定ファイル
    /// </summary>
    FormationSetting m_formationSetting = null;
    
    /// <summary>
    /// サウンド設定ファイル
    /// </summary>
    OpenEventSoundSetting m_soundSetting = null;
    // メニューに入る時のカメラ設定
    UnityEngine.CameraClearFlags m_uiCamOriginClearFlag = CameraClearFlags.Nothing;

    protected FormationUI ui { get { return m_menuView as FormationUI; } }
    protected Int32 joinedEventID
    {
      get
      {
        // 0 when no pvp database exists yet.
        return (SingletonBehaviour<Database>.Instance.pvp != null) ? SingletonBehaviour<Database>.Instance.pvp.joinedEventID : 0;
      }
    }

    /// <summary>
    /// Setup処理
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator ExecuteSetup() {
      yield return StartCoroutine(base.ExecuteSetup());
      
      // The UI forwards character grab, release and selection to this menu, and the Decide button
      // starts the battle flow.
      ui.onCallbackBeginTouchChara = OnCallback_BeginTouchChara;
      ui.onCallbackEndTouchChara = OnCallback_EndTouchChara;
      ui.onCallbackSelectChara = OnCallback_SelectChara;

      ui.onClickDecide = OnClick_Decide;
    }

    /// <summary>
    /// Start処理
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator ExecuteStart() {
      
      // The loading indicator shown here is hidden again at the end of ExecuteStart.
      Singleton<IndicatorController>.Instance.Show();
      
      if(DyScene.Instance.MenuBG != null){
        DyScene.Instance.MenuBG.isShow = false;
      }
      
      // The UI camera switches to depth-only clearing while this menu is open, and its previous
      // flags are saved for ExecuteEnd to restore.
      UnityEngine.Camera uiCam = DyUtility.FindUICamera();
      if(uiCam != null){
        m_uiCamOriginClearFlag = uiCam.clearFlags;
        uiCam.clearFlags = CameraClearFlags.Depth;
      }

      yield return StartCoroutine(base.ExecuteStart());
      
      if (DyScene.Instance != null && DyScene.Instance.CameraControl != null)
      {
        DyScene.Instance.CameraControl.SetEmptyCamera();
      }

      // Settings are loaded first so the UI has formationSetting and soundSetting before Rebuild.
      yield return StartCoroutine(Co_LoadSettingAsset());

      var netFormList = new NetPvpGetFormationList( joinedEventID );
      yield return StartCoroutine( Co_RequestNet( netFormList ) );

      // If the request fails, the rest of the start-up is skipped.
      if ( !isLatestRequestNetSuccess )
        yield break;

      PvpPlayData playData = SingletonBehaviour<Database>.Instance.pvp.playData;

      for( int i = 0 ; i < netFormList.retFormationList.Count ; i++ )
      {
        // デバッグ用のリーダーＩＤを挿入
        netFormList.retFormationList[0].leaderCharaID = playData.playerFormation.leaderCharaID;
      }

      // The first returned formation replaces the player's formation in the database, and the
      // returned member conditions replace the stored list.
      netFormList.retFormationList[0].CopyTo( playData.playerFormation );

      playData.playerMemberCndList.Clear();
      foreach( var kvp in netFormList.retConditionList ){
        playData.playerMemberCndList.Add( kvp.Key, kvp.Value );
      }

      ui.SetPlayerMgr( DyScene.Instance.PlayerManager );
      ui.SetUserFormationData( playData.playerFormation );
      ui.SetUserCharacterList( playData.playerMemberList );
      ui.SetEnemyCharacterList( playData.enemyMemberList );
      ui.Rebuild();

      // Waits until the UI stops refreshing after Rebuild before touching characters.
      while (ui.isRefreshing_)
      {
        yield return null;
      }

      // キャラクターのステータステキストをひとまず描いておく
      int leaderID = playData.playerFormation.leaderCharaID;
      // A begin and end touch on the leader fills the status window without any user input.
      ui.OnCallback_BeginTouch( leaderID );
      ui.OnCallback_EndTouch( leaderID );

      Singleton<IndicatorController>.Instance.Hide();
    }

    /// <summary>
    /// End処理
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator ExecuteEnd() {
      yield return StartCoroutine(base.ExecuteEnd());
      
      // The UI is deleted and waited on before the settings it uses are cleared.
      ui.Delete();
      while (ui.isRefreshing_) {
        yield return null;
      }
      
      // 設定ファイルを nullptr
      ui.formationSetting = null;
      ui.soundSetting = null;
      
      // Undoes the extra sound registration made in Co_LoadSettingAsset.
      if( m_soundSetting != null ) OpenEventSoundSetting.UnRegisterExtraSe( m_soundSetting );
      m_soundSetting = null;      

      m_formationSetting = null;

      // Unload runs only when the load callback produced a dictionary.
      if( m_loadedAssets != null ) {
        m_loadedAssets.Clear();
        // アセットの登録解除
        SingletonBehaviour<GameAssetManager>.Instance.Unload( m_loadassetHash, true );
      }

      // DyMenuBG を表示
      if(DyScene.Instance.MenuBG != null){
        DyScene.Instance.MenuBG.isShow = true;
      }
      // カメラ設定を戻す
      UnityEngine.Camera uiCam = DyUtility.FindUICamera();
      if( uiCam != null ){
        // Restores the clear flags saved in ExecuteStart, then resets the saved value.
        uiCam.clearFlags = m_uiCamOriginClearFlag;
      }
      // カメラ設定を戻す
      m_uiCamOriginClearFlag = CameraClearFlags.Nothing;
    }

    /// <summary>
    /// 通常移行の登場前演出
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator ExecuteEntryTransition() {
      // 登場演出
      ui.AppearMain();
      // The main and sub parts appear in turn, each awaited, and only then is formation input
      // enabled.
      while (ui.isPlayTransition) {
        yield return null;
      }

      ui.AppearSub();
      while( ui.isPlayTransition ){
        yield return null;
      }

      // フォーメーションの入力制御を有効にしておく
      ui.isEnableExecCtrl = true;
    }

    /// <summary>
    /// 次メニューに行く前の終了前トランジション
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator ExecuteExitTransition() {
      // フォーメーションの入力用アフォーダンスを無効化
      ui.isEnableExecCtrl = false;

      // 一度でも表示した事があるなら
      if( IsVisible ){
        ui.LeaveSub();
        while (ui.isPlayTransition)
        {
          yield return null;
        }
        ui.LeaveMain();
        while (ui.isPlayTransition)
        {
          yield return null;
        }
      }
    }

    /// <summary>
    /// 戦闘画面に移行する前に、必要な処理をして戦闘画面に行く
    /// </summary>
    /// <returns></returns>
    private IEnumerator Co_GoToBattle() {
      // Input is turned off first so the formation cannot change while the requests are in flight.
      ui.isEnableExecCtrl = false;
      // 指定したチップス番号のチップスを表示する
      if ( null != ui.formationSetting )
      {
        int list_num = ui.formationSetting.tipsList.Count;
        if ( 0 < list_num )
        {
          // Range with int arguments excludes the maximum, so three tips give an index of 0, 1 or
          // 2.
          int rnd = UnityEngine.Random.Range( 0, list_num );
          int tips_id = ui.formationSetting.tipsList[rnd];
          Singleton<IndicatorController>.Instance.ShowTips( tips_id );
        }
      }
      Singleton<IndicatorController>.Instance.ShowTips( -1 );

      // タッチ入力拒否を開始（ダメージ数値などのため）
      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

      // キャラクターの所持状態を完全に取得しておくリクエスト
      yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(new NetClosetGetCharacterList()));

      PvpDatabase pdb = SingletonBehaviour<Database>.Instance.pvp;
      PvpPlayData playData = pdb.playData;

      // イベントを設定送信
      var netSetForm = new NetPvpSetFormation( pdb.joinedEventID );
      // Each formation entry is added as its slot value plus the value stored for that slot.
      foreach( var kvp in playData.playerFormation.members ){
        netSetForm.AddMember( kvp.Key.value, kvp.Value );
      }
      
      yield return StartCoroutine( Co_RequestNet( netSetForm ) );

      // Each request below runs only if the previous one succeeded; a failure stops the flow
      // before the battle menu opens.
      if ( !isLatestRequestNetSuccess )
        yield break;

      // ステータスの算出
      var statusMaking = new PvpCharacterStatusMaking();
      // Statuses are computed locally and sent with the start request, one for each member in
      // playerMemberList.
      statusMaking.Create( false );

      // 戦闘の開始リクエスト
      int eventID = pdb.joinedEventID;
      // The NPC flag is sent as 1 or 0.
      int isNPCEnemy = pdb.playData.enemyIsNPC ? 1 : 0;
      int enemyUserID = pdb.playData.enemyUserID;
      int formationDataID = pdb.playData.enemyFormationDataID;
      var netStart = new NetPvpStart( eventID, isNPCEnemy, enemyUserID, formationDataID );
      for( int i = 0 ; i < playData.playerMemberList.Count ; i++ )
      {
        // 算出したステータスを格納する
        int charaID = playData.playerMemberList[i].id;
        PvpCharacterData data = statusMaking.GetCharacterData( charaID );
        NetPvpCharacterStatusData netData = GenerateNetStatusData( data );
        netStart.AddCharacter( netData );
      }
      
      yield return StartCoroutine( Co_RequestNet( netStart ) );

      if ( !isLatestRequestNetSuccess )
        yield break;

      // 戦闘画面にバトンタッチ
      DyScene.Instance.MenuTransition(UIAssetManager.Type.PvpBattle, true, null);
    }

    /// <summary>
    /// キャラクターステータス情報から、通信用データを作成する
    /// </summary>
    /// <param name="_pvpData"></param>
    /// <returns></returns>
    private NetPvpCharacterStatusData GenerateNetStatusData( PvpCharacterData _pvpData ){
      var pvp = SingletonBehaviour<Database>.Instance.pvp;
      var playData = pvp.playData;

      // The slot value comes from the player's formation, and leaderFlag is 1 only for the leader;
      // every other field is copied as is from the computed status.
      return new NetPvpCharacterStatusData(){
        characterId = _pvpData.characterId,
        formation = playData.playerFormation.GetPosData( _pvpData.characterId ).value,
        leaderFlag = (playData.playerFormation.leaderCharaID == _pvpData.characterId) ? 1: 0,
        Lv = _pvpData.Lv,
        Hp = _pvpData.Hp,
        equipmentWeaponType = _pvpData.equipmentWeaponType,
        equipmentWeaponId = _pvpData.equipmentWeaponId,
        equipmentWeaponReality = _pvpData.equipmentWeaponReality,
        equipmentWeaponLv = _pvpData.equipmentWeaponLv,
        equipmentDressId = _pvpData.equipmentDressId,
        equipmentDressReality = _pvpData.equipmentDressReality,
        equipmentDressLv = _pvpData.equipmentDressLv,
        attack = _pvpData.attack,
        attackWeapon = _pvpData.attackWeapon,
        attackCharacterSkill = _pvpData.attackCharacterSkill,
        attackBoost = _pvpData.attackBoost,
        defense = _pvpData.defense,
        defenseEquipment = _pvpData.defenseEquipment,
        defenseCharacterSkill = _pvpData.defenseCharacterSkill,
        defenseBoost = _pvpData.defenseBoost,
        precision = _pvpData.precision,
        precisionCharacterSkill = _pvpData.precisionCharacterSkill,
        precisionBoost = _pvpData.precisionBoost,
        evasion = _pvpData.evasion,
        evasionEquipment = _pvpData.evasionEquipment,
        evasionCharacterSkill = _pvpData.evasionCharacterSkill,
        evasionBoost = _pvpData.evasionBoost,
        finisher = _pvpData.finisher,
        finisherCharacterSkill = _pvpData.finisherCharacterSkill,
        finisherBoost = _pvpData.finisherBoost,
        totalStatus = _pvpData.totalStatus,
        criticalDamageSkill = _pvpData.criticalDamageSkill,
        criticalRateSkill = _pvpData.criticalRateSkill
      };
    }

    /// <summary>
    /// 設定ファイルの読み込み
    /// </summary>
    /// <returns></returns>
	  IEnumerator Co_LoadSettingAsset() {
      // Waits for any load already in progress before setting this menu's callback on the shared
      // asset manager.
      while( SingletonBehaviour<GameAssetManager>.Instance.isLoading ){
        yield return null;
      }
      
      m_loadedAssets = null;
      SingletonBehaviour<GameAssetManager>.Instance.loadedCallback = Co_AssetloadCallback;
      // m_loadedAssets is nulled before the load and set by the callback, so the loop below waits
      // until the callback has run.
      m_loadassetHash = SingletonBehaviour<GameAssetManager>.Instance.Load( GameAssetManager.FileType.MenuSetting, 4 );
      while( m_loadedAssets == null)
        yield return null;
      
      if( m_loadedAssets != null ){
        // Assets are matched by object name; a missing one leaves its setting null.
        if( m_loadedAssets.ContainsKey( "FormationSetting" ) )
          m_formationSetting = m_loadedAssets["FormationSetting"] as FormationSetting;
        if( m_loadedAssets.ContainsKey( "SoundSetting" ) )
          m_soundSetting = m_loadedAssets["SoundSetting"] as OpenEventSoundSetting;
      }
      if( m_soundSetting != null ) OpenEventSoundSetting.RegisterExtraSe( m_soundSetting );
      
      // 設定ファイルを登録
      ui.formationSetting = m_formationSetting;
      ui.soundSetting = m_soundSetting;
	  }
	  
    /// <summary>
    /// 読み込み後のコールバック
    /// </summary>
    /// <param name="_loaded"></param>
    /// <returns></returns>
    IEnumerator Co_AssetloadCallback( UnityEngine.Object[] _loaded ){
      // Dictionary.Add throws if two loaded assets share a name.
      m_loadedAssets = new Dictionary<string, UnityEngine.Object>();
      for( int i=0; i<_loaded.Length; ++i ){
        m_loadedAssets.Add( _loaded[i].name, _loaded[i] );
      }
      yield break;
    }
	  
    /// <summary>
    /// 通信失敗
    /// </summary>
    /// <param name="_returnCode"></param>
    /// <param name="_net"></param>
    /// <returns></returns>
    protected override IEnumerator Co_CatchNetExceptionError( NetConst.ReturnCode _returnCode, NetBase _net ){
      // Only defers to the base handler.
      yield return StartCoroutine( base.Co_CatchNetExceptionError( _returnCode, _net ) );
    }

    /// <summary>
    /// キャラを掴み始めた時のコールバック
    /// _charaID：キャラクターID
    /// </summary>
    public void OnCallback_BeginTouchChara(int _charaID)
    {
      ui.UpdateCharacterStatusWindow(_charaID);
    }

    /// <summary>
    /// キャラを掴み終わった時のコールバック
    /// </summary>
    public void OnCallback_EndTouchChara( int _charaID )
    {
      PvpPlayData playData = SingletonBehaviour<Database>.Instance.pvp.playData;
      // Copies the UI's formation into the database copy after every grab ends, then refreshes the
      // status window.
      ui.CopyToFormationData( playData.playerFormation );
      ui.UpdateCharacterStatusWindow( _charaID );
    }

    /// <summary>
    /// キャラを選択してステータスが切り替わったタイミングのコールバック
    /// </summary>
    public void OnCallback_SelectChara( int _charaID )
    {
    }

    /// <summary>
    /// 決定ボタンを押した時のコールバック
    /// </summary>
    public void OnClick_Decide(){
      PvpPlayData playData = SingletonBehaviour<Database>.Instance.pvp.playData;
      // The UI formation is copied first so the request in Co_GoToBattle sends the layout shown on
      // screen.
      ui.CopyToFormationData( playData.playerFormation );
      StartCoroutine( Co_GoToBattle() );
    }
  }
}
