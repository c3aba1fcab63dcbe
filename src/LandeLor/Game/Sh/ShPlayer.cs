/*
 * Runs one player character in the shooting stage. It loads the character's data, creates its
 * weapon, timers, dodge helper, status, condition and a list of effect tasks, then drives them
 * each update through the mUpdate delegate: Update_Idle before play, Update_Game during play.
 * Behaviour is a table of actions indexed by PlayerActionId, each with begin, continue and update
 * callbacks, switched by ChangeAction and ContinueAction and gated by allowChangeAction. Movement,
 * formation moves, dodges and firing each run their own small delegate state machine, and the game
 * update advances them in a fixed order. SetupID must run before Initialize, which must run before
 * Standby and ChangeInGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using LandeLor.Game.Menu;

//---------------------------------
namespace LandeLor.Game.Sh
{
  /// <summary>
  /// PausableUpdate runs mUpdate, while PausableInPause advances only mFormUpdate. A formation move
  /// started by FormChange therefore progresses only during the pause phases that call
  /// PausableInPause.
  /// </summary>
  public class ShPlayer : ShObject
  {
    //--------------------------------
    private const float AVOID_NORMAL_SPEED = 0.7f;
    private const float AVOID_EMERGENCY_SPEED = 2.0f;

    /// <summary>
    /// Either Form_Idle or Form_Run. IsFormChanging compares it with Form_Idle, and only
    /// PausableInPause invokes it.
    /// </summary>
    private System.Action mFormUpdate;
    private ShTimer mFormTimer;
    private Vector3 mFormStartPosition;
    private Vector3 mFormTargetPosition;
    /// <summary>
    /// Either Move_Idle or Move_Execute. The Move, Marshal and Combination action updates compare
    /// it with Move_Execute to detect that a move has finished.
    /// </summary>
    private System.Action mMoveUpdate;
    private ShDemoTimer mMoveTimer;
    private Vector3 mMoveStartPosition;
    private Vector3 mMoveTargetPosition;
    private float mMoveSpeed;
    private LanbeTix.Math.Tween.EasingFunc mMoveFunc;
    private float mMoveTime;
    /// <summary>
    /// SetInvincible only ever lengthens this timer, and UpdateInvincible clears isInvincible once
    /// it has elapsed.
    /// </summary>
    private ShDemoTimer mInvincibleTimer;
    /// <summary>
    /// Update_Idle before ChangeInGame and during the special shot, appear demo and game clear;
    /// Update_Game during normal play.
    /// </summary>
    private System.Action mUpdate;
    /// <summary>
    /// Shared by the Damage, Dead, Paralyze and Freeze actions, so only the current one of them may
    /// rely on it. BeginFreeze starts it before the Freeze action begins.
    /// </summary>
    private ShDemoTimer mActionTimer;
    private ShPlayerWeapon mWeapon;
    private ShPlayerAvoid mAvoid;
    private float mPrePauseAnimationSpeed;
    private PlayerMotionId mCurrentMotionId;
    private BlinkComponent mBlinker;
    private ShUICharaGauge mGauge;
    /// <summary>
    /// Active tasks. Each task's node field holds its entry here, and a null node means the task is
    /// not in the list, which is what AddTask checks.
    /// </summary>
    private LinkedList<ShPlayerTask> mTaskList;
    /// <summary>
    /// Finished task nodes are gathered here during iteration and removed afterwards, because a
    /// LinkedList cannot be modified inside its own foreach.
    /// </summary>
    private List<LinkedListNode<ShPlayerTask>> mTaskRemoveList;
    /// <summary>
    /// One reusable instance per task kind. The Begin methods restart them, and AddTask inserts
    /// them only when they are not already listed.
    /// </summary>
    private ShPlayerTask_SnowMan mTask_SnowMan;
    private ShPlayerTask_SpSkillFx mTask_SpSkillFx;
    private ShPlayerTask_Paralyze mTask_FxParalyze;
    private ShPlayerTask_Fx mTask_Fx;
    /// <summary>
    /// Set by InitializePostPosition; Continue restores the player to it.
    /// </summary>
    private Vector3 mInitialPostPosition;
    /// <summary>
    /// Called once by MoveEnd, then cleared. Only MoveRequestBySpeed sets it.
    /// </summary>
    private Action<ShPlayer> mOnMoved;
    /// <summary>
    /// Snapshot taken by GameToFormation. FormationToGame reads it only while mInForm is set, and
    /// it clears the flag so that a second call does nothing.
    /// </summary>
    private PlayerFormId mPreGamePostId;
    private Vector3 mPreGamePostPosition;
    private bool mInForm;
    private int mAvoidType;
    /// <summary>
    /// Indexed by (int)PlayerActionId in ChangeAction and ContinueAction. The order of Add calls in
    /// InitializeAction must therefore match the enum values.
    /// </summary>
    private List<ActionInfo> mActionList;
    private ActionInfo mCurrentAction;
    /// <summary>
    /// OnReloadEnd inspects this to tell whether the reload ran inside a dodge.
    /// </summary>
    private ActionInfo mPrevAction;
    private Vector3 mActionStartPosition;
    private Vector3 mAvoidStartPosition;
    private Vector3 mAvoidTargetPosition;
    private System.Action mAvoidUpdate;
    private float mAvoidMultiDir;
    private PlayerMotionId mAvoidMultiMotId;
    /// <summary>
    /// Phase of the paralysis shake in radians, plus the fraction of the paralysis timer already
    /// elapsed. ActionParalyze_Cont uses that fraction to resume with only the remaining time.
    /// </summary>
    private float mParalyzeCycle;
    private float mParalyzeElapsed;
    /// <summary>
    /// One completion flag per player index, with five entries created by InitializeCombination.
    /// </summary>
    private List<bool> mCombCompletedList;
    private System.Action mFireUpdate;
    /// <summary>
    /// State for the automatic fire of players that are not under direct control: the chosen enemy,
    /// the delay before firing at a new target, and the time accumulated between lock-on shots.
    /// </summary>
    private ShEnemyObject mCPUShotTarget;
    private ShDemoTimer mCPUResoponseTimer;
    private float mCPULockOnRepeat;
    /// <summary>
    /// Checked first by CanFire. Dead and GameClear set it to false, while ResetState and
    /// EnableFire restore it.
    /// </summary>
    public bool enableFire = true;
    /// <summary>
    /// Applied last in UpdateBodyRotation. EscapeEnd and GameToFormation reset it to identity.
    /// </summary>
    private Quaternion mEscapeRotation = Quaternion.identity;
    private ShDemoTimerWithoutScale mEscapeTimer = new ShDemoTimerWithoutScale();
    /// <summary>
    /// Re-check interval for a normal dodge. StartAvoidForNormal arms it with 0.3, and
    /// AvoidUpdate_Normal re-arms it with its own target time.
    /// </summary>
    private ShDemoTimer mPredictTimer = new ShDemoTimer();

    /// <summary>
    /// Animator state names indexed by (int)PlayerMotionId. The entry order must follow the enum,
    /// and the PlayAnim methods skip any name the animator lacks.
    /// </summary>
    private static string[] mMotionNameTable = new string[] {
      "standby", "attack", "attack_loop", "reload", "reload_loop", "avoid", "down", "avoid_back", "avoid_left", "avoid_right"
    };

    //--------------------------------
    public GameObject modelRoot { get {	return m_modelController.gameObject; } }
    public LandeLor.Game.Common.PlayerModelController modelController { get { return m_modelController; } }
    [SerializeField] private LandeLor.Game.Common.PlayerModelController m_modelController = null;
    public int characterId { get; private set; }
    public int index { get; private set; }
    public int sortieIndex { get; set; }
    public bool isSupporter { get; private set; }
    public LandeLor.Game.Common.CharacterData charaData { get; private set; }
    /// <summary>
    /// Supporters have no charaData (SetupID sets it to null), so their status comes from the
    /// sortie's supporter data instead.
    /// </summary>
    public LandeLor.Game.Common.CharacterStatusData charaStatus {
      get {
        if( isSupporter ) { return ShScene.sortieData.supporterData.characterStatus; }
        return charaData.status;
      }
    }
    public LandeLor.Game.Common.DbCharacter dbChara { get; private set; }
    public ShPlayerController controller { get; private set; }
    public ShPlayerConfig config;
    public Action<ShPlayer> onDeadBegin { get; set; }
    public Action<ShPlayer> onDeadEnd { get; set; }
    public Vector3 postPosition { get; set; }
    public Vector3 bulletTimePosition { get; private set; }
    public Vector3 fireDirection { get; set; }
    public Vector3 fireTarget { get; set; }
    public Collider damageCollider { get; private set; }
    public float animSpeed { get; set; }
    public bool isClampPosition { get; private set; }
    public ShSoundPlayerVoice voice { get; private set; }
    public ShPlayerStatus status { get; private set; }
    public ShPlayerRecord record { get; private set; }
    public ShPlayerCondition condition { get; private set; }
    public LandeLor.Game.Common.PlayerModel model { get { return m_modelController.model; } }
    public PlayerFormId currentFormId { get; private set; }
    public PlayerFormId postFormId { get; set; }
    public int formLineId { get { return GetFormLineID( postFormId ); } }
    public static int GetFormLineID( PlayerFormId postId ) { return (int)postId % 5; }
    public bool isCenterFormLine { get { return (formLineId == 2 ) ? true : false; } }
    public bool isLeftFormLine { get { return (2 > formLineId ) ? true : false; } }
    /// <summary>
    /// Ids 0 to 4 are the forward row.
    /// </summary>
    public bool isForwardForm { get { return (5 > (int)postFormId ) ? true : false; } }
    public ShPlayerWeapon weapon { get { return mWeapon; } }
    public Vector3 currentPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }
    /// <summary>
    /// Only the two centre slots count as directly controlled. Every other slot takes the CPU fire
    /// branches in RequestFireStart, RequestFireEnd and ResetFireAction.
    /// </summary>
    public bool controlable {
      get {
        switch( postFormId ) {
          case PlayerFormId.Front_Center:
          case PlayerFormId.Back_Center:
            return true;
        }
        return false;
      }
    }

    public float avoidSearchDistance { get { return mAvoid.searchDistance; } }
    public bool isInvincible { get; private set; }     // 無敵
    public float invincibleRemain { get { return mInvincibleTimer.GetRemainingTime(); } }
    public ShUICharaGauge gauge { get { return mGauge; } }
    public Quaternion fireBodyRotation { get; private set; }
    //--------------------------------
    // init
    protected override void DoObjectAwake()
    {
    }
    /// <summary>
    /// Toggles both the GameObject and this component, so updates stop as well as rendering.
    /// </summary>
    public void SetActive( bool actived )
    {
      gameObject.SetActive( actived );
      enabled = actived;
    }
    /// <summary>
    /// Must run before Initialize, because InitializeWeapon reads charaStatus, which needs either
    /// charaData or the supporter flag. dbChara is loaded for supporters too, since ResetCPUShot
    /// reads it.
    /// </summary>
    public void SetupID( int index_, int charaId_, bool isSupport )
    {
      index = index_;
      isSupporter = isSupport;
      characterId = charaId_;
      if( isSupport ) {
        charaData = null;
      } else {
        charaData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetData_( charaId_ );
      }
      dbChara = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetDbData( charaId_ );
    }

    /// <summary>
    /// Timers, the dodge helper and the tasks are created before the InitializeX calls that use
    /// them. InitializeComponent deactivates the object, and Standby activates it again later.
    /// </summary>
    public void Initialize( ShPlayerController cont )
    {
      controller = cont;
      animSpeed = 1.0f;

      mGauge = LanbeTix.SingletonBehaviour<ShUIController>.Instance.AttachCharaGauge( this );
      record = ShScene.Instance.record.GetPlayerRecord( index );

      mCPUResoponseTimer = new ShDemoTimer();
      mMoveTimer = new ShDemoTimer();
      mFormTimer = new ShTimer();
      mActionTimer = new ShDemoTimer();
      mInvincibleTimer = new ShDemoTimer();
      mAvoid = new ShPlayerAvoid( this );

      // Tasks must exist before ResetState, which calls ClearTask.
      InitializeTask();

      voice = new ShSoundPlayerVoice( this );

      InitializeComponent();
      InitializeWeapon();
      // Sets mCurrentAction to None, so actionId is valid from here on.
      InitializeAction();
      InitializeUpdate();
      InitializeCombination();

      InitializeStatus();

      isClampPosition = true;
      fireBodyRotation = Quaternion.identity;
      // With an invalid motion id, the next PlayAnim plays instantly instead of cross-fading.
      mCurrentMotionId = PlayerMotionId.Invalid;

      // Reparent before InitializeMove, which snaps localPosition to zero relative to the new
      // parent.
      transform.SetParent( controller.modelRootTform );
      InitializeMove();
      UpdateCurrentFormModelScale();

      // The gauge stays hidden until ChangeInGame, Continue or the game otherwise shows it.
      SetDisplayGauge( false );
    }

    /// <summary>
    /// The removal list starts with room for 16 entries so that a frame in which several tasks
    /// finish does not grow it.
    /// </summary>
    private void InitializeTask()
    {
      mTaskList = new LinkedList<ShPlayerTask>();
      mTaskRemoveList = new List<LinkedListNode<ShPlayerTask>>( 16 );

      mTask_SnowMan = new ShPlayerTask_SnowMan( this );
      mTask_SpSkillFx = new ShPlayerTask_SpSkillFx( this );
      mTask_FxParalyze = new ShPlayerTask_Paralyze( this );
      mTask_Fx = new ShPlayerTask_Fx( this );
    }

    private void InitializeStatus()
    {
      status = new ShPlayerStatus( this );
      condition = new ShPlayerCondition( this );
    }

    //---------------------------------
    // update
    void InitializeUpdate()
    {
      // Idle until ChangeInGame switches to Update_Game.
      mUpdate = Update_Idle;
      mMoveUpdate = Move_Idle;
      mFormUpdate = Form_Idle;
      mFireUpdate = FireUpdate_Idle;
    }

    private void InitializeComponent()
    {
      gameObject.SetActive( false );
      damageCollider = GetComponent<Collider>();
      mBlinker = GetComponent<BlinkComponent>();
    }

    /// <summary>
    /// Routes the weapon's reload and fire events into the action and animation handlers below.
    /// onEndToFireUser is cleared so no outside handler stays attached.
    /// </summary>
    private void InitializeWeapon()
    {
      int equipId = charaStatus.equipWeaponID;
      mWeapon = controller.CreateWeapon( equipId );
      mWeapon.Standby( this, equipId );
      mWeapon.onBeginToReload = OnReloadBegin;
      mWeapon.onEndToReload = OnReloadEnd;
      mWeapon.onBeginToFire = OnBeginToFire;
      mWeapon.onEndToFire = OnEndToFire;
      mWeapon.onEndToFireUser = null;
      mWeapon.onOneFired = OnOneFired;
    }

    //---------------------------------
    protected override void PausableUpdate()
    {
      // The base class work runs before this player's own update.
      base.PausableUpdate();

      mUpdate.Invoke();
    }

    //--------------------------------
    // animation
    public void SetupAnimation( RuntimeAnimatorController rac )
    {
      m_modelController.SetupAnimationController( rac );
    }
    public void PushAnimationController( RuntimeAnimatorController rac )
    {
      m_modelController.PushAnimationController( rac );
    }
    public void PopAnimationController()
    {
      m_modelController.PopAnimationController();
    }

    //---------------------------------
    public void SetLayer( UserLayer layer )
    {
      m_modelController.SetLayer( (int)layer );
    }

    //---------------------------------
    public void ChangeInGame()
    {
      // Shows the gauge and enables actions, dodges, firing and clamping from the next update.
      SetDisplayGauge( true );
      mUpdate = Update_Game;
    }

    //---------------------------------
    private void Update_Idle()
    {
      // Only movement, body rotation and idle task updates run here. Actions, dodges, firing,
      // invincibility expiry and position clamping are all suspended.
      mMoveUpdate.Invoke();
      UpdateBodyRotation();
      UpdateIdleTask();
    }

    //---------------------------------
    private void Update_Game()
    {
      // Order matters: the action update issues move requests, the dodge helper and invincibility
      // expiry run next, and then the move delegate applies the position. The nearest formation
      // slot and scale are then taken from that new position, before rotation, fire, tasks and
      // condition. The clamp comes last so it overrides every move made this frame.
      UpdateAction();
      mAvoid.Update();
      UpdateInvincible();
      mMoveUpdate.Invoke();
      UpdateCurrentFormPosition();
      UpdateCurrentFormModelScale();
      UpdateBodyRotation();
      mFireUpdate.Invoke();
      UpdateTask();
      condition.Update();

      var isClamp = isClampPosition;
      // While a combination runs, positions may leave the clamped formation area.
      if( isRunningCombination ) { isClamp = false; }
      if( isClamp ) {
        currentPosition = controller.ClampWorldFormPosition( currentPosition );
      }
    }

    //---------------------------------
    void UpdateTask()
    {
      // Each task's Update returns true when it has finished. Its node is queued, and it is nulled
      // so that AddTask can insert the same instance again later.
      foreach( var task in mTaskList ) {
        var isEnd = task.Update();
        if( isEnd ) {
          mTaskRemoveList.Add( task.node );
          task.node = null;
        }
      }
      RemoveTask();
    }

    //---------------------------------
    void UpdateIdleTask()
    {
      // Same as UpdateTask, but each task advances through its idle variant while the player is in
      // Update_Idle.
      foreach( var task in mTaskList ) {
        var isEnd = task.UpdateIdle();
        if( isEnd ) {
          mTaskRemoveList.Add( task.node );
          task.node = null;
        }
      }
      RemoveTask();
    }

    //---------------------------------
    void RemoveTask()
    {
      // Removes the queued nodes after iteration, then empties the queue for the next frame.
      for( int i = 0; i < mTaskRemoveList.Count; ++i ) {
        var node = mTaskRemoveList[ i ];
        mTaskList.Remove( node );
      }
      mTaskRemoveList.Clear();
    }

    //---------------------------------
    void AddTask( ShPlayerTask task )
    {
      // Inserting a task that is already listed does nothing, so a task restarted while active
      // keeps a single entry.
      if( null == task.node ) {
        task.node = mTaskList.AddLast( task );
      }
    }

    //---------------------------------
    public void ClearTask()
    {
      // Clears every task and nulls its node before emptying the list, so each instance can be
      // added again.
      foreach( var task in mTaskList ) {
        task.Clear();
        task.node = null;
      }
      mTaskList.Clear();
    }

    //---------------------------------
    public void ExecuteTask_UseSpSkill( ShPlayer usePlayer )
    {
      // Notifies each active task in list order. No task is removed by any of these broadcast
      // methods; removal only happens in UpdateTask and UpdateIdleTask.
      foreach( var task in mTaskList ) {
        task.UseSpSkill( usePlayer );
      }
    }

    //---------------------------------
    void ExecuteTask_BeginSpSkill()
    {
      foreach( var task in mTaskList ) {
        task.BeginSpSkill();
      }
    }

    //---------------------------------
    void ExecuteTask_EndSpSkill()
    {
      foreach( var task in mTaskList ) {
        task.EndSpSkill();
      }
    }

    //---------------------------------
    public void ExecuteTask_BeginFormChange()
    {
      foreach( var task in mTaskList ) {
        task.BeginFormChange();
      }
    }

    //---------------------------------
    public void ExecuteTask_UpdateFormChange()
    {
      foreach( var task in mTaskList ) {
        task.UpdateFormChange();
      }
    }

    //---------------------------------
    public void ExecuteTask_EndFormChange()
    {
      foreach( var task in mTaskList ) {
        task.EndFormChange();
      }
    }

    //---------------------------------
    public void ExecuteTask_ExitCutScene()
    {
      foreach( var task in mTaskList ) {
        task.ExitCutScene();
      }
    }

    //---------------------------------
    private void ExecuteTask_Dead()
    {
      foreach( var task in mTaskList ) {
        task.Dead();
      }
    }

    //---------------------------------
    void UpdateCurrentFormModelScale()
    {
      // The front scale is used whatever the current slot is, and currentFormId is not read here.
      var scale = Vector3.one * config.modelScale_Front;
      modelRoot.transform.localScale = scale;
    }

    //---------------------------------
    private class PointInfo
    {
      /// <summary>
      /// Horizontal distance from a position to a formation slot (y is ignored). The copy
      /// constructor carries only the id and distance and resets wait to zero.
      /// </summary>
      public int id;
      public float magnitude;
      public float wait;
      public PointInfo( int id_, Vector3 currentPosi, Vector3 formPosi )
      {
        var direction = currentPosi - formPosi;
        direction.y = 0.0f;
        magnitude = direction.magnitude;
        id = id_;
        wait = 0.0f;
      }
      public PointInfo( PointInfo pi_ )
      {
        id = pi_.id;
        magnitude = pi_.magnitude;
        wait = 0.0f;
      }
    }

    /// <summary>
    /// Measures the distance to slots start through end-1, sorts them nearest first, and appends
    /// copies of the two nearest. The range therefore needs at least two slots. For example,
    /// distances 3, 1, 4, 2, 5 for slots 0 to 4 append slots 1 and 3.
    /// </summary>
    private void MakeNearList( List<PointInfo> list, int start, int end )
    {
      var workList = new List<PointInfo>( 5 );
      for( int i = start; i < end; ++i ) {
        var set = controller.GetFormationTransform( (PlayerFormId)i );
        var info = new PointInfo( i, currentPosition, set.position );
        workList.Add( info );
      }
      workList.Sort( ( PointInfo a, PointInfo b ) => {
        if( a.magnitude < b.magnitude ) { return -1; }
        return 1;
      } );
      list.Add( new PointInfo( workList[ 0 ] ) );
      list.Add( new PointInfo( workList[ 1 ] ) );
      workList = null;
    }

    //---------------------------------
    void UpdateCurrentFormPosition()
    {
      // Recomputed every game update from the live position, independent of postFormId.
      currentFormId = controller.SearchNearFormPositionId( currentPosition );
    }

    //--------------------------------
    // move
    public void MoveRequestBySpeed( float speed, LanbeTix.Math.Tween.EasingFunc func, Vector3 target, Action<ShPlayer> onMoved_ = null )
    {
      mMoveStartPosition = currentPosition;
      mMoveTargetPosition = target;
      mOnMoved = onMoved_;
      if( 0.0f >= speed ) { return; }
      var v = target - currentPosition;
      var magnitude2 = v.sqrMagnitude;
      const float Fail = 0.0001f;
      if( Fail > magnitude2 ) { currentPosition = target; MoveEnd(); return; }
      var magnitude = v.magnitude;
      var time = magnitude / speed;

      mMoveTimer.Begin( time );
      mMoveFunc = func;
      mMoveUpdate = Move_Execute;
    }

    /// <summary>
    /// Moves over a fixed duration instead of at a speed. A non-positive time snaps to the target
    /// without calling MoveEnd, so mMoveUpdate and mOnMoved stay as they were. The onMoved_
    /// argument is not stored by this method.
    /// </summary>
    public void MoveRequestByTime( float time, LanbeTix.Math.Tween.EasingFunc func, Vector3 target, Action<ShPlayer> onMoved_ = null )
    {

      mMoveStartPosition = currentPosition;
      mMoveTargetPosition = target;

      if( 0.0f >= time ) { currentPosition = target; return; }
      var magnitude2 = ( target - currentPosition ).sqrMagnitude;
      const float Fail = 0.0001f;
      if( Fail > magnitude2 ) { currentPosition = target; MoveEnd(); return; }

      mMoveTimer.Begin( time );
      mMoveFunc = func;
      mMoveUpdate = Move_Execute;
    }

    //---------------------------------
    void MoveStop()
    {
      // Halts movement where it is, without snapping to the target or firing mOnMoved, which stays
      // set.
      mMoveUpdate = Move_Idle;
    }

    //---------------------------------
    void Move_Idle()
    {
    }

    //---------------------------------
    void Move_Execute()
    {
      // Eases from the stored start to the target by the timer's 0 to 1 progress. When the timer
      // has elapsed, MoveEnd snaps exactly onto the target.
      var t = mMoveTimer.ElapsedRate01();
      Vector3 progress = LanbeTix.Math.Tween.Evaluate( mMoveFunc, mMoveStartPosition, mMoveTargetPosition, t );
      currentPosition = progress;
      
      bool end = mMoveTimer.IsElapsed();
      if( !end ) { return; }
      MoveEnd();
    }

    //---------------------------------
    void InitializeMove()
    {
      // Zeroing both ends makes MoveEnd place the player at local origin with no move pending.
      mMoveStartPosition = Vector3.zero;
      mMoveTargetPosition = Vector3.zero;
      mOnMoved = null;
      MoveEnd();
    }

    //---------------------------------
    void MoveEnd()
    {
      // The callback runs before the final snap and the switch to Move_Idle. It is cleared
      // afterwards so it fires only once per request.
      if( null != mOnMoved ) { mOnMoved( this ); }
      currentPosition = mMoveTargetPosition;
      mMoveUpdate = Move_Idle;
      mOnMoved = null;
    }

    //--------------------------------
    // form move
    //---------------------------------
    void Form_Idle()
    {
    }

    //---------------------------------
    void Form_Run()
    {
      // Ease-out progress over the timer. On completion, both postPosition and the position are
      // set to the target and the state returns to idle.
      float rate = LanbeTix.Math.Tween.EasingOutQuad( 0.0f, 1.0f, mFormTimer.ElapsedRate01() );
      Vector3 p = Vector3.Lerp( mFormStartPosition, mFormTargetPosition, rate );
      currentPosition = p;

      bool end = mFormTimer.IsElapsed();
      if( !end ) { return; }
      postPosition = mFormTargetPosition;
      currentPosition = mFormTargetPosition;
      mFormUpdate = Form_Idle;
    }

    //---------------------------------
    public void FormChange( Vector3 target, bool immediately = false )
    {
      // Duration is the horizontal distance divided by 15, so a 30-unit change takes a timer of 2.
      // A zero distance is handled like an immediate change. Both snap paths also stop any regular
      // move.
      if( immediately ) {
        MoveStop();
        postPosition = target;
        currentPosition = target;
        mFormUpdate = Form_Idle;
      } else {
        var distance = target - currentPosition;
        distance.y = 0.0f;
        var speed = distance.magnitude / 15.0f;
        if( 0.0f >= speed ) {
          MoveStop();
          postPosition = target;
          currentPosition = target;
          mFormUpdate = Form_Idle;
        } else {
          mFormStartPosition = currentPosition;
          mFormTargetPosition = target;
          mFormUpdate = Form_Run;
          mFormTimer.Begin( speed );
        }
      }
    }

    public bool IsFormChanging()
    {
      if( Form_Idle == mFormUpdate ) { return false; }
      return true;
    }
    //--------------------------------
    // rotation
    private void UpdateBodyRotation()
    {
      // The model's local rotation is the config tilt about X, then the fire aim, then a 180
      // degree turn about Y, then the dodge rotation, composed in that order.
      var rotX = Quaternion.AngleAxis( config.modelLocalRotationX, Vector3.right );
      var rotY = Quaternion.AngleAxis( 180.0f, Vector3.up );
      modelRoot.transform.localRotation = rotX * fireBodyRotation * rotY * mEscapeRotation;
    }

    //--------------------------------
    void UpdateInvincible()
    {
      // Ends invincibility once the timer runs out. A timer begun with zero time ends it on the
      // next game update.
      if( !isInvincible ) { return; }
      if( mInvincibleTimer.IsElapsed() ) {
        SetInvincible( false );
      }
    }
    //--------------------------------
    // status
    public void Standby()
    {
      // ResetState runs after the Idle change and switches the action to None. The move back to
      // postPosition started by ActionIdle_Begin keeps running.
      SetActive( true );
      SetInvincible( false );
      ChangeAction( PlayerActionId.Idle );
      ResetState();
      ResetFireAction();

      // モデルにアタッチされているふわふわスクリプトを再生する
      ShPlayerFloating floating = GetComponent<ShPlayerFloating>();
      if( null != floating ) { floating.Play(); }
      // ここでふわふわ終了
    }

    //--------------------------------
    // 必殺技ゲージを増やす
    public void AddSpSkill( float delta )
    {
      // status.AddSpSkill returns true when the gauge becomes usable, which turns on the UI
      // special mode. The gauge display is refreshed either way.
      if( status.AddSpSkill( delta ) ) {
        LanbeTix.SingletonBehaviour<ShUIController>.Instance.SetSpMode( true );
      }
      mGauge.ChangeSpRate( status.spSkillRate );
    }

    //--------------------------------
    // 耐久力を増やす
    public void AddLife( float delta )
    {
      // The gauge display follows the status rate after the change.
      status.AddLife( delta );
      mGauge.ChangeLifeRate( status.lifeRate );
    }

    //--------------------------------
    // 死亡処理
    public void Dead()
    {
      // Life is emptied first, so IsDead is already true for everything below. For example, the
      // reload handlers return early, and the living-player scan skips this player.
      status.EmptyLife();
      condition.Reset();
      // 射撃無効
      enableFire = false;
      // 射撃停止
      RequestFireEnd();
      SetDisplayGauge( false );
      mWeapon.StopReload();
      // 他に必殺が可能なプレイヤーがいる？
      bool spMode = false;
      // The UI special mode stays on only if some other living player has a full special gauge.
      ShPlayerController.Instance.ForEachLivingPlayer( ( ShPlayer p ) => {
        if( p.IsDead() ) { return; }
        if( p.status.isSpSkillMax ) { spMode = true; }
      } );
      LanbeTix.SingletonBehaviour<ShUIFormationController>.Instance.formButton.SetSpMode( spMode );

      ExecuteTask_Dead();

      // When the friend logic takes over the down, the dead action is not started here.
      if( !controller.friend.BeginFriendDown( this ) ) {
        StartDeadAction();
      }
    }

    //--------------------------------
    public void StartDeadAction()
    {
      // Forced because Damage and other actions lock changes. onDeadBegin is invoked without a
      // null check, so it must be assigned.
      ChangeAction( PlayerActionId.Dead, true );
      onDeadBegin( this );
    }

    //--------------------------------
    // blink
    void BlinkDamage()
    {
      // Skipped while protected, since EmitDamageFx then shows the protect effect instead of the
      // damage effect.
      if( hasProtect ) { return; }
      mBlinker.Begin( config.damageBlinkSpan, config.damageBlinkTime, OnBlinkTop, OnBlinkDamage );
    }

    /// <summary>
    /// Same blink timing as damage, but the blink colour comes from the paralysis config.
    /// </summary>
    void BlinkParalyze()
    {
      mBlinker.Begin( config.damageBlinkSpan, config.damageBlinkTime, OnBlinkTop, OnBlinkParalyze );
    }

    public void BlinkEnd()
    {
      mBlinker.End();
    }

    /// <summary>
    /// The blink alternates between these tint callbacks and the white reset in OnBlinkTop. All of
    /// them tint the low model.
    /// </summary>
    void OnBlinkDamage()
    {
      modelController.low.SetMainColor( config.damageBlinkColor );
    }

    void OnBlinkParalyze()
    {
      modelController.low.SetMainColor( config.paralyzeBlinkColor );
    }

    void OnBlinkTop()
    {
      modelController.low.SetMainColor( Color.white );
    }

    //--------------------------------
    // ダメージを受ける
    public bool Damage( float delta, bool isShield, bool canUseBarrier, bool isVoice )
    {
      // hasProtect is recomputed on every call. The method returns false when no damage was
      // applied, and true otherwise even if the player died. status.Damage returning true means
      // life ran out. Protection comes from an active Defence time skill, or from being the
      // supporter of a running combination.
      hasProtect = false;
      if( !CanDamage() ) { return false; }
      if( status.timeBonus.invincible ) {
        return false;
      }
      if( status.Damage( delta, isShield, canUseBarrier, isVoice ) ) {
        Dead();
      } else {
        // Defence持ちのTaskがいるかを調べる
        if( ShPlayerController.Instance.skill.HasTimeSkill( this, LandeLor.Game.Common.SkillEffect.Defence ) ) {
          hasProtect = true;
        }
        if( ShPlayerController.Instance.friend.isRunningCombination ) {
          var main = ShPlayerController.Instance.friend.combinationSupporter;
          if( main == this ) {
            hasProtect = true;
          }
        }
      }
      // Without a gauge the method reports false even though the damage was applied.
      if( null == mGauge ) { return false; }
      if( status.hasDamage ) {
        mGauge.ChangeLifeRate( status.lifeRate );
      }
      return true;
    }

    //--------------------------------
    // 攻撃を受けた場合のエフェクト
    void EmitBulletDamageFx( ShBulletObjectEnemy enemyBullet )
    {
      // Off shows nothing, User uses the bullet's own prefab, and every other kind maps to a
      // prefab from the effect controller.
      switch( enemyBullet.bulletEffect ) {
        case EnemyBulletEffect.Off: return;
        case EnemyBulletEffect.User:
          EmitDamageFx( enemyBullet.damageFxPrefab );
          break;
        default:
          var prefab = SingletonBehaviour<ShFxController>.Instance.GetPlayerDamagedFxPrefab( enemyBullet.bulletEffect );
          EmitDamageFx( prefab );
          break;
      }
    }

    //---------------------------------
    public void EmitDamageFx( ShFxObject prefab )
    {
      // While protected, the protect effect replaces whatever prefab was passed. The effect is
      // placed at the hit offset, moved one unit against the camera's character-forward, so it
      // appears between the model and the camera.
      if( null == prefab ) { return; }
      if( hasProtect ) {
        prefab = SingletonBehaviour<ShFxController>.Instance.GetPrefab( FxID.Skill_Protect );
      }
      var pos = currentPosition;
      pos += config.damageHitFxOffset;
      var forward = SingletonBehaviour<ShCameraManager>.Instance.GetCharacterForward();
      forward *= -1.0f;
      pos += forward;
      SingletonBehaviour<ShFxController>.Instance.Emit( prefab, pos, 0.0f, false, true );
    }

    /// <summary>
    /// Restarts the shared effect task and lists it if it is not already active.
    /// </summary>
    public void EmitFxTask( ShFxObject prefab, float time )
    {
      if( null == prefab ) { return; }
      mTask_Fx.Begin( prefab, time );
      AddTask( mTask_Fx );
    }

    public Vector3 GetDamageFxPosition()
    {
      var pos = currentPosition + config.damageHitFxOffset;
      return pos;
    }

    //---------------------------------
    // ダメージを受けることができる状態か？
    public bool CanDamage()
    {
      // Any one of these conditions blocks damage: dead, invincible, all enemies out of life, or
      // the friend logic making this player invincible.
      if( IsDead() ) { return false; }
      if( isInvincible ) { return false; }
      if( ShEnemyController.Instance.isAllLifeEmpty ) { return false; }
      if( controller.friend.IsInvincible( this ) ) { return false; }
      return true;
    }

    // 保護中？
    public bool hasProtect { get; private set; }

    //--------------------------------
    // 攻撃と飛んでくる方向によるノックバック
    public bool BulletDamageWithHitback( ShBulletObjectEnemy enemyBullet )
    {
      // While the time bonus invincibility is active, the bullet is absorbed: a barrier sound and
      // effect play and the method reports a hit without applying damage.
      if( !CanDamage() ) { return false; }

      if( status.timeBonus.invincible ) {
        // 投げ返し = バリア
        var pos = GetMuzzlePositionXZ() + Vector3.up;
        ShSound.PlaySE( "3470", -1 );
        SingletonBehaviour<ShFxController>.Instance.Emit( FxID.Skill_Barrier, pos, false );
        return true;
      }
      // Damage is applied with shield and barrier allowed. If nothing was applied, no effect or
      // action follows.
      if( !Damage( enemyBullet.power, true, true, true ) ) { return false; }
      var isHit = true;
      if( !IsDead() ) {
        EmitBulletDamageFx( enemyBullet );
        // Bullets with a condition effect hand it to the condition logic. Plain bullets start the
        // Damage action, which is unforced and so ignored while changes are locked.
        var effect = (ConditionEffect)enemyBullet.bulletDb.effectProc;
        switch( effect ) {
          case ConditionEffect.None:
            // A laser bullet still applies damage and the Damage action, but the method returns
            // false for it.
            if( enemyBullet.bulletEffect == EnemyBulletEffect.Laser ) {
              ChangeAction( PlayerActionId.Damage );
              isHit = false;
            } else {
              ChangeAction( PlayerActionId.Damage );
            }
            break;

          default:
            condition.ChangeFromEnemyBullet( enemyBullet );
            break;
        }
      }

      return isHit;
    }

    //--------------------------------
    // ダメージとノックバック
    public bool DamageWithHitback( float delta, ShEnemyObject enemy )
    {
      if( !CanDamage() ) { return false; }
      var isShield = true;
      // A positive rateDamage replaces the damage with a percentage of initial life that ignores
      // the shield. For example, an initial life of 2000 with a rate of 25 gives 500.
      if( 0 < enemy.enemyDB.rateDamage ) {
        isShield = false;
        delta = status.initialLife * enemy.enemyDB.rateDamage / 100.0f;
      }
      if( !Damage( delta, isShield, true, true ) ) { return false; }
      if( !IsDead() ) {
        if( EnemyFlags1.HasFlag( enemy.enemyDB.flags1, EnemyFlags1.HitParalyze ) ) {
          EmitDamageFx( SingletonBehaviour<ShFxController>.Instance.GetPlayerDamagedFxPrefab( EnemyBulletEffect.Paralyze ) );
          // Forced so that paralysis interrupts actions that lock changes, such as Damage.
          ChangeAction( PlayerActionId.Paralyze, true );
        } else {
          EmitDamageFx( SingletonBehaviour<ShFxController>.Instance.GetPlayerDamagedFxPrefab( EnemyBulletEffect.Default ) );
          ChangeAction( PlayerActionId.Damage );
        }
      }
      return true;
    }

    //--------------------------------
    public bool IsDead()
    {
      if( status.isLifeEmpty ) { return true; }
      return false;
    }

    //--------------------------------
    public bool IsDeadEnd()
    {
      // True only once the Dead action has handed over to DeadEnd.
      if( !IsDead() ) { return false; }
      if( PlayerActionId.DeadEnd != actionId ) { return false; }
      return true;
    }
    //--------------------------------
    // action

    //--------------------------------
    // 復活
    public void Continue()
    {
      // Restores the player at its initial post with full state, then forces Idle and gives 3
      // units of invincibility.
      ResetState();
      SetDisplayGauge( true );
      InitializePostPosition( mInitialPostPosition );
      ResetFireBodyRotation();
      ResetFireAction();
      MoveStop();
      ChangeAction( PlayerActionId.Idle, true );
      SetInvincible( true, 3.0f );
    }

    public void ResetState()
    {
      mCurrentMotionId = PlayerMotionId.Invalid;
      // Not forced: if the current action locks changes, such as after Dead, this change is
      // skipped, and callers like Continue force Idle afterwards.
      ChangeAction( PlayerActionId.None );
      enableFire = true;
      if( null != mWeapon ) { mWeapon.ResetState(); }
      condition.Reset();
      status.Reset();
      record.Reset();
      mAvoid.ResetState();
      // Requires mGauge and the weapon to exist, so ResetState must not run before Initialize.
      mGauge.SetGauge( status.lifeRate, status.spSkillRate, weapon.bulletsRate );
      mFireUpdate = FireUpdate_Idle;
      ClearTask();
      gameObject.SetActive( true );     // 別で消しているのがあり、消えたままになるので
    }

    //--------------------------------
    public void SetInvincible( bool invincibled, float time = 0.0f )
    {
      // While becoming invincible, the timer restarts only when the requested time exceeds the
      // remaining time. With 2 remaining, a request of 1 leaves it alone and a request of 3
      // restarts it at 3. Turning invincibility off zeroes the timer. The damage collider is
      // disabled for the whole invincible period.
      isInvincible = invincibled;
      if( invincibled ) {
        if( time > mInvincibleTimer.GetRemainingTime() ) {
          mInvincibleTimer.Begin( time );
        }
      } else {
        mInvincibleTimer.Begin( 0.0f );
      }
      damageCollider.enabled = !invincibled;
    }

    //--------------------------------
    // 弾の大きさ
    public float MakeBulletScale()
    {
      // The bullet data scale is in percent, multiplied by the main or sub scale from config. For
      // example, a scale of 150 with a main scale of 1.2 gives 1.8.
      float scale = 1.0f;
      if( null != mWeapon.bulletDB ) {
        scale *= mWeapon.bulletDB.scale / 100.0f;
      }
      if( controlable ) {
        scale *= config.bulletScaleMain;
      } else {
        scale *= config.bulletScaleSub;
      }
      return scale;
    }

    public float GetModelScale()
    {
      var scale = modelRoot.transform.localScale.x;
      return scale;
    }

    //--------------------------------
    // モーション
    public void StopAnim()
    {
      modelController.animator.Stop();
    }

    /// <summary>
    /// The motion id is recorded before the state check, so a missing state still counts as
    /// current. The first motion after a reset plays instantly, later ones cross-fade over 0.15.
    /// Update(0) applies the change within this frame.
    /// </summary>
    public void PlayAnim( PlayerMotionId motId, bool force = false, float normalizeTime = 0.0f )
    {
      if( !CheckChangeAnim( motId, force ) ) { return; }
      var prevMotionId = mCurrentMotionId;
      mCurrentMotionId = motId;
      var name = mMotionNameTable[ (int)motId ];
      var animator = modelController.animator;
      if( !LanbeTix.AnimatorExtension.HasState( animator, 0, name ) ) { return; }
      animator.speed = animSpeed;
      if( PlayerMotionId.Invalid == prevMotionId ) {
        animator.Play( name, -1, normalizeTime );
      } else {
        animator.CrossFade( name, 0.15f, -1, normalizeTime );
      }
      animator.Update( 0.0f );
    }

    /// <summary>
    /// Bypasses CheckChangeAnim and the motion table, starting the named state at an elapsed time
    /// in seconds.
    /// </summary>
    public void PlayAnimInFixedTime( string stateName, float elapsedTime = 0.0f )
    {
      var animator = modelController.animator;
      if( !LanbeTix.AnimatorExtension.HasState( animator, 0, stateName ) ) { return; }
      animator.speed = animSpeed;
      animator.PlayInFixedTime( stateName, -1, elapsedTime );
    }

    /// <summary>
    /// After starting the cross-fade, the clips reported for layer 0 are set to play once instead
    /// of looping.
    /// </summary>
    public void CrossFadeAnimInFixedTime( string stateName, float crossTime, float elapsedTime = 0.0f )
    {
      var animator = modelController.animator;
      if( !LanbeTix.AnimatorExtension.HasState( animator, 0, stateName ) ) { return; }
      animator.speed = animSpeed;
      animator.CrossFadeInFixedTime( stateName, crossTime, -1, elapsedTime );
      var clipInfos = animator.GetCurrentAnimatorClipInfo( 0 );
      for( int i = 0; i < clipInfos.Length; ++i ) {
        clipInfos[ i ].clip.wrapMode = WrapMode.Once;
      }
    }

    /// <summary>
    /// Falls back to PlayAnim when nothing has played since the last reset, because there is no
    /// state to fade from.
    /// </summary>
    private void CrossFadeAnim( PlayerMotionId motId, float crossFadeTime, bool force = false )
    {
      if( !CheckChangeAnim( motId, force ) ) { return; }
      if( PlayerMotionId.Invalid == mCurrentMotionId ) {
        PlayAnim( motId, force );
        return;
      }
      mCurrentMotionId = motId;
      var name = mMotionNameTable[ (int)motId ];
      var animator = modelController.animator;
      if( !LanbeTix.AnimatorExtension.HasState( animator, 0, name ) ) { return; }
      animator.speed = animSpeed;
      animator.CrossFade( name, crossFadeTime, 0, 0.0f );
    }

    /// <summary>
    /// Unless forced, the method refuses the current motion again and refuses Standby while the
    /// weapon is firing. A dead player in the Down motion refuses every change, even a forced one.
    /// </summary>
    private bool CheckChangeAnim( PlayerMotionId motId, bool force )
    {
      if( !force ) {
        if( motId == mCurrentMotionId ) { return false; }
        if( PlayerMotionId.Standby == motId && mWeapon.isFiring ) { return false; }
      }
      if( PlayerMotionId.Down == mCurrentMotionId && IsDead() ) { return false; }
      return true;
    }

    /// <summary>
    /// Returns 1.0 when the animator reports no clip, so callers never divide by a zero length from
    /// a missing clip.
    /// </summary>
    private float GetCurrentAnimLength()
    {
      var clipInfos = modelController.animator.GetCurrentAnimatorClipInfo( 0 );
      if( 0 >= clipInfos.Length ) { return 1.0f; }
      return clipInfos[ 0 ].clip.length;
    }

    //--------------------------------
    // 武器
    public LandeLor.Game.Common.DbBulletChara GetBulletDataInWeapon()
    {
      return mWeapon.bulletDB;
    }

    public int GetWeaponAttr()
    {
      return weapon.weaponDB.attack_attr;
    }

    public int GetWeaponType()
    {
      return mWeapon.weaponDB.weapon_type;
    }

    public Quaternion GetMuzzleRotation()
    {
      return modelController.model.muzzleTform.rotation;
    }

    /// <summary>
    /// Falls back to the player's local position when the model has no muzzle transform. The muzzle
    /// case returns a world position instead.
    /// </summary>
    public Vector3 GetMuzzlePosition()
    {
      if( null == modelController.model.muzzleTform ) { return currentPosition; }
      return modelController.model.muzzleTform.position;
    }

    /// <summary>
    /// Flattens y to zero for horizontal aiming and effect placement.
    /// </summary>
    public Vector3 GetMuzzlePositionXZ()
    {
      var pos = GetMuzzlePosition();
      pos.y = 0.0f;
      return pos;
    }

    //--------------------------------
    // 配置
    public void InitializePostPosition( Vector3 posi )
    {
      // Also remembered as the spot that Continue returns to.
      mInitialPostPosition = posi;
      currentPosition = posi;
      postPosition = posi;
    }

    /// <summary>
    /// Changes only the target slot and post. The player does not move until an action such as Idle
    /// or Marshal moves it.
    /// </summary>
    public void SetPostPosition( PlayerFormId newFormId )
    {
      var set = controller.GetFormationTransform( newFormId );
      postPosition = set.position;
      postFormId = newFormId;
    }

    //--------------------------------
    // 表示
    public void SetMainColor( Color color )
    {
      // Tints the high model, while the blink callbacks tint the low model.
      modelController.high.SetMainColor( color );
    }

    public void SetDisplayMesh( bool displayed )
    {
      if( null == modelController ) { return; }
      modelController.SetDisplayMesh( displayed );
    }

    public void SetDisplayFlyUnit( bool displayed )
    {
      if( null == modelController ) { return; }
      modelController.SetDisplayFlyUnit( displayed );
    }

    public void SetDisplayWeapon( bool displayed )
    {
      if( null == modelController ) { return; }
      modelController.SetDisplayWeapon( displayed );
    }

    public void SetDisplayOutline( bool displayed )
    {
      if( null == modelController ) { return; }
      modelController.SetDisplayOutline( displayed );
    }

    /// <summary>
    /// Repositions the gauge whenever its visibility changes.
    /// </summary>
    public void SetDisplayGauge( bool displayed )
    {
      if( null == mGauge ) { return; }
      mGauge.gameObject.SetActive( displayed );
      mGauge.UpdatePosition();
    }

    //--------------------------------
    // ポーズ
    protected override void PausableBegin()
    {
      base.PausableBegin();
      BeginPause();
    }

    protected override void PausableInPause()
    {
      mFormUpdate.Invoke();
    }

    protected override void PausableEnd()
    {
      base.PausableEnd();
      // Restores the animation speed that BeginPause captured, both in animSpeed for future plays
      // and on the animator.
      SetAnimationSpeed( mPrePauseAnimationSpeed );
      modelController.animator.speed = mPrePauseAnimationSpeed;
    }

    public void SetAnimationSpeed( float speed )
    {
      animSpeed = speed;
    }

    //--------------------------------
    // 必殺技使用
    public void UseSpSkill()
    {
      // Empties the special gauge and stops any blink in progress.
      status.ClearSpSkill();
      mGauge.SetSpRate( status.spSkillRate );
      mBlinker.End();
    }

    //--------------------------------
    // 攻撃倍率の取得
    public float GetAttackRatio()
    {
      // The formation's attack ratio is passed through the friend logic. Only a directly
      // controlled player gets the extra factor that depends on how many players are alive.
      var form = GetPostFormData();
      float ratio = controller.friend.GetAttackRatio( this, form.attackRatio );
      // メインプレイヤー
      if( controlable ) {
        // プレイヤー人数によるボーナス
        var liveCount = controller.livingCount;
        var par = SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.battle.GetMemberAttackRatio( liveCount );
        ratio *= par;
      }
      return ratio;
    }

    //--------------------------------
    // 回避倍率の取得
    public float GetFormAvoidRatio()
    {
      var form = GetPostFormData();
      return form.avoidRatio;
    }

    //--------------------------------
    // 防御倍率の取得
    public float GetFormDefenceRatio()
    {
      var form = GetPostFormData();
      return form.defenceRatio;
    }

    //--------------------------------
    // 射撃精度の特徴を取得
    public int GetFormShotResponse()
    {
      var form = GetPostFormData();
      return form.shotResponse;
    }

    //--------------------------------
    public void CutSceneToBattle()
    {
      UpdateCurrentFormModelScale();
      UpdateBodyRotation();
    }

    // 通常から陣形へ切り替える
    public void GameToFormation()
    {
      // Firing ends and the pose returns to standby before the player glides back to its formation
      // post. The pre-formation position is saved for FormationToGame.
      RequestFireEnd();

      ChangeAction( PlayerActionId.Idle );
      PlayAnim( PlayerMotionId.Standby, true );

      //クリア時、プレイヤー無敵処理終了
      SetInvincible( false, 0f );

      fireBodyRotation = Quaternion.identity;
      mEscapeRotation = Quaternion.identity;
      UpdateBodyRotation();
      MoveStop();

      mPreGamePostId = postFormId;
      mPreGamePostPosition = currentPosition;
      mInForm = true;
      FormChange( postPosition );
      mBlinker.Clear();
    }

    // 陣形から通常に切り替える
    public void FormationToGame()
    {
      // Only when no player remains for the special shot does the player jump back to its saved
      // position and fly to its post. The speed eases from 6 to 15 with the cube of living players
      // over 5. For example, 5 living gives 15, and 3 living gives 0.216, so 6 + 9 × 0.216 ≈ 7.94.
      if( mInForm ) {
        mInForm = false;
        if( controller.isEmptySpShotPlayers ) {
          currentPosition = mPreGamePostPosition;
          var rate = controller.livingCount / 5.0f;
          rate = LanbeTix.Math.Tween.EasingInCubic( 0.0f, 1.0f, rate );
          const float Slow = 6.0f;
          const float Fast = 15.0f;
          var speed = Mathf.Lerp( Slow, Fast, rate );
          MoveRequestBySpeed( speed, LanbeTix.Math.Tween.EasingFunc.OutQuad, postPosition );
        }
      }
    }

    // 陣形からポーズへ切り替える
    public void FormationToPause()
    {
      BeginPause();
    }

    void BeginPause()
    {
      // The speed is always captured, but the animation is frozen only when the UI is in Pause
      // mode. PausableEnd restores the captured value either way.
      mPrePauseAnimationSpeed = modelController.animator.speed;
      if( LanbeTix.SingletonBehaviour<ShUIController>.Instance.mode == ShUIController.Mode.Pause ) {
        SetAnimationSpeed( 0.0f );
        modelController.animator.speed = 0.0f;
      }
    }

    // 仲良し取得
    public int GetFriendlyLevel( ShPlayer target )
    {
      // The level is clamped to 0 to 5. charaData is null for supporters, so this needs a
      // non-supporter player.
      var friendly = charaData.GetFriendlyLevel( target.characterId );
      friendly = Mathf.Clamp( friendly, 0, 5 );
      return friendly;
    }

    // 双子だぜ
    public bool IsTwins( ShPlayer target )
    {
      // True for any pairing of FUA and FUI, including a character paired with itself.
      var my = (LandeLor.Game.Common.Character.Enum)characterId;
      var tr = (LandeLor.Game.Common.Character.Enum)target.characterId;
      switch( my ) {
        case LandeLor.Game.Common.Character.Enum.FUA:
        case LandeLor.Game.Common.Character.Enum.FUI:
          switch( tr ) {
            case LandeLor.Game.Common.Character.Enum.FUA:
            case LandeLor.Game.Common.Character.Enum.FUI:
              return true;
          }
          break;
      }
      return false;
    }

    // 基礎値にスコアにチームスコアボーナスを参加させる
    public int MakeScoreWithBonus( int baseScore )
    {
      // The bonus coefficient is in ten-thousandths. For example, a base of 1200 with a
      // coefficient of 500 gives 1200 × 10500 / 10000 = 1260.
      var nextScore = (long)( baseScore * ( 10000 + controller.sortieData.GetTeamScoreUpCoef() ) );
      var bonusScore = (int)( nextScore/10000 );
      return bonusScore;
    }

    //--------------------------------
    public void BeginSnowMan( ShBulletObjectEnemy_SnowBall bulletSnowBall )
    {
      // The snowman task is restarted for the new snowball and listed if it is not already active.
      mTask_SnowMan.Begin( bulletSnowBall );
      if( null == mTask_SnowMan.node ) {
        AddTask( mTask_SnowMan );
      }
    }

    //--------------------------------
    public void BeginReloadFx()
    {
      // All four Begin and End effect pairs drive the same task instance, so beginning one effect
      // uses the task that another may be running.
      mTask_SpSkillFx.Begin( FxID.Skill_Reload );
      AddTask( mTask_SpSkillFx );
    }

    public void EndReloadFx()
    {
      mTask_SpSkillFx.End();
    }

    public void BeginRecoverLife()
    {
      mTask_SpSkillFx.Begin( FxID.Skill_RecoverLife );
      AddTask( mTask_SpSkillFx );
    }

    public void EndRecoverLife()
    {
      mTask_SpSkillFx.End();
    }

    public void BeginBerserk()
    {
      mTask_SpSkillFx.Begin( FxID.Skill_Berserk );
      AddTask( mTask_SpSkillFx );
    }

    public void EndBerserk()
    {
      mTask_SpSkillFx.End();
    }

    public void BeginInvincibleFx()
    {
      mTask_SpSkillFx.Begin( FxID.Skill_Invincible );
      AddTask( mTask_SpSkillFx );
    }

    public void EndInvincibleFx()
    {
      mTask_SpSkillFx.End();
    }
    //--------------------------------
    // アクション
    private class ActionInfo
    {
      /// <summary>
      /// begin returns false to refuse the change. cont, which may be null, lets ContinueAction
      /// resume the action without running begin. update runs every game frame while the action is
      /// current.
      /// </summary>
      public ActionInfo( PlayerActionId id_, System.Func<bool> begin_, System.Action cont_, System.Action update_ )
      {
        id = id_;
        begin = begin_;
        cont = cont_;
        update = update_;
      }
      public PlayerActionId id { get; private set; }
      public System.Func<bool> begin { get; private set; }
      public System.Action update { get; private set; }
      public System.Action cont { get; private set; }
    }

    /// <summary>
    /// The action that OnReloadEnd resumes. Every ChangeAction and ContinueAction resets it to
    /// Idle, and only the Paralyze and Freeze begins set it otherwise.
    /// </summary>
    public PlayerActionId reloadEndActionId { get; private set; }

    /// <summary>
    /// Each action's begin sets these. allowChangeAction false means only forced changes get
    /// through, and CanFire reads allowActionFire.
    /// </summary>
    private bool allowChangeAction { get; set; }
    private bool allowActionFire { get; set; }
    private bool allowActionAvoid { get; set; }

    public PlayerActionId actionId { get { return mCurrentAction.id; } }

    private void InitializeAction()
    {
      mActionList = new List<ActionInfo>();
      mActionList.Add( new ActionInfo( PlayerActionId.None, ActionNone_Begin, null, ActionNone_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Idle, ActionIdle_Begin, null, ActionIdle_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Move, ActionMove_Begin, null, ActionMove_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Reload, ActionReload_Begin, ActionReload_Cont, ActionReload_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Guard, ActionGuard_Begin, null, ActionGuard_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Avoid, ActionAvoid_Begin, ActionAvoid_Cont, ActionAvoid_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Damage, ActionDamage_Begin, null, ActionDamage_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Dead, ActionDead_Begin, null, ActionDead_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.DeadEnd, ActionDeadEnd_Begin, null, ActionDeadEnd_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Marshal, ActionMarshal_Begin, null, ActionMarshal_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Paralyze, ActionParalyze_Begin, ActionParalyze_Cont, ActionParalyze_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Wait, ActionWait_Begin, null, ActionWait_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Combination, ActionComb_Begin, null, ActionComb_Update ) );
      mActionList.Add( new ActionInfo( PlayerActionId.Freeze, ActionFreeze_Begin, ActionFreeze_Cont, ActionFreeze_Update ) );
      allowChangeAction = true;
      reloadEndActionId = PlayerActionId.Idle;
      // Starts in None, which allows changes but neither firing nor dodging.
      ChangeAction( PlayerActionId.None );
    }

    private void UpdateAction()
    {
      mCurrentAction.update();
    }

    /// <summary>
    /// reloadEndActionId is reset before begin so that begin may override it. If begin refuses, as
    /// Avoid does without dodge power, the current action stays. Changing to the current action
    /// again reruns its begin.
    /// </summary>
    public void ChangeAction( PlayerActionId nextActionId, bool forceChange = false )
    {
      if( !forceChange ) {
        if( !allowChangeAction ) { return; }
      }
      var next = mActionList[ (int)nextActionId ];
      reloadEndActionId = PlayerActionId.Idle;
      if( next.begin() ) {
        mPrevAction = mCurrentAction;
        mCurrentAction = next;
      }
    }

    /// <summary>
    /// Switches without running begin, so the allow flags keep whatever the previous action set.
    /// The switch happens even when the action has no cont callback.
    /// </summary>
    private void ContinueAction( PlayerActionId nextActionId, bool forceChange = false )
    {
      if( !forceChange ) {
        if( !allowChangeAction ) { return; }
      }
      var next = mActionList[ (int)nextActionId ];
      reloadEndActionId = PlayerActionId.Idle;
      if( null != next.cont ) {
        next.cont();
      }
      mPrevAction = mCurrentAction;
      mCurrentAction = next;
    }

    private bool CheckActionId( PlayerActionId checkId )
    {
      if( actionId == checkId ) { return true; }
      return false;
    }

    //--------------------------------
    private bool ActionNone_Begin()
    {
      allowChangeAction = true;
      allowActionFire = false;
      allowActionAvoid = false;
      return true;
    }

    private void ActionNone_Update()
    {
    }

    //--------------------------------
    private bool ActionWait_Begin()
    {
      // Stands by with firing and dodging allowed while a hazard is still predicted at the post.
      allowChangeAction = true;
      allowActionFire = true;
      allowActionAvoid = true;
      PlayAnim( PlayerMotionId.Standby );
      return true;
    }

    private void ActionWait_Update()
    {
      // The search list is cleared before predicting at the post, so the prediction starts from a
      // fresh search.
      mAvoid.ClearSearchList();
      if( !mAvoid.Predict( postPosition ) ) {
        ChangeAction( PlayerActionId.Idle );
      }
    }

    //--------------------------------
    private bool ActionIdle_Begin()
    {
      // Returns to the post, or to the combination post while a combination runs, at speed 2 with
      // an in-out ease.
      allowChangeAction = true;
      allowActionFire = true;
      allowActionAvoid = true;
      CrossFadeAnim( PlayerMotionId.Standby, 0.2f );
      Vector3 target;
      if( isRunningCombination ) {
        target = controller.friend.GetPostPositionInCombination( this );
      } else {
        target = postPosition;
      }
      MoveRequestBySpeed( 2.0f, LanbeTix.Math.Tween.EasingFunc.InOutQuad, target );
      return true;
    }

    private void ActionIdle_Update()
    {
      // Checks every game update whether a hazard is predicted at the current spot, and dodges if
      // so.
      if( mAvoid.Predict( currentPosition ) ) {
        ChangeAction( PlayerActionId.Avoid );
      }
    }

    //--------------------------------
    private bool ActionMove_Begin()
    {
      allowChangeAction = true;
      allowActionFire = true;
      allowActionAvoid = true;
      return true;
    }

    private void ActionMove_Update()
    {
      // Stays in Move until the move delegate returns to idle, then falls back to Idle.
      if( Move_Execute == mMoveUpdate ) { return; }
      ChangeAction( PlayerActionId.Idle );
    }

    //--------------------------------
    private bool ActionReload_Begin()
    {
      // Compares the reload clip with the weapon's reload time. If the ratio exceeds 0.9, the
      // one-shot clip is sped up: a 1.2 clip with a reload time of 1.0 plays at 1.2 times speed.
      // Otherwise the loop clip is used, as for a 0.6 clip with a reload time of 2.0, or the
      // one-shot clip if the loop clip's length is negative.
      allowChangeAction = true;
      allowActionFire = false;
      allowActionAvoid = true;
      var name = mMotionNameTable[ (int)PlayerMotionId.Reload ];
      var time = modelController.GetAnimationLength( name );
      const float LoopLimit = 0.9f;
      var speedRate = time / mWeapon.reloadTime;
      if( LoopLimit < speedRate ) {
        PlayAnim( PlayerMotionId.Reload, false );
        modelController.animator.speed = animSpeed*speedRate;  // スイング間隔 / 入れ替えにかかる時間
      } else {
        var loopName = mMotionNameTable[ (int)PlayerMotionId.Reload_Loop ];
        var loopTime = modelController.GetAnimationLength( loopName );
        if( 0.0f > loopTime ) {
          PlayAnim( PlayerMotionId.Reload, false );
        } else {
          PlayAnim( PlayerMotionId.Reload_Loop, false );
        }
      }
      return true;
    }
    private void ActionReload_Cont()
    {
      // Forced so that the reload clip restarts at the weapon's current progress as normalized
      // time, even if it is already the current motion.
      PlayAnim( PlayerMotionId.Reload, true, mWeapon.reloadRate );
    }

    private void ActionReload_Update()
    {
      if( mAvoid.Predict( currentPosition ) ) {
        ChangeAction( PlayerActionId.Avoid );
      }
    }

    /// <summary>
    /// Unforced, so while Paralyze or Freeze lock changes the reload action is not entered and
    /// reloadEndActionId keeps their id.
    /// </summary>
    private void OnReloadBegin()
    {
      if( IsDead() ) { return; }
      ChangeAction( PlayerActionId.Reload );
    }

    /// <summary>
    /// A reload resumed from a dodge (mPrevAction is Avoid) goes back through EscapeEnd to choose
    /// the next action. Otherwise the player returns to Idle, or continues the locked action saved
    /// in reloadEndActionId. For Paralyze, continuing restarts its timer with only the remaining
    /// time.
    /// </summary>
    private void OnReloadEnd()
    {
      if( IsDead() ) { return; }
      if( PlayerActionId.Avoid == mPrevAction.id ) {
        EscapeEnd();
      } else if( PlayerActionId.Idle == reloadEndActionId ) {
        ChangeAction( PlayerActionId.Idle, true );
      } else {
        ContinueAction( reloadEndActionId, true );
      }
    }
    //--------------------------------
    // ガード
    private bool ActionGuard_Begin()
    {
      return true;
    }

    private void ActionGuard_Update()
    {

    }

    //--------------------------------
    // 回避
    private bool ActionAvoid_Begin()
    {
      // Refuses when dodge power is empty or the friend logic forbids dodging, leaving the current
      // action in place.
      if( mAvoid.IsPowerEmpty() ) { return false; }
      if( !ShPlayerController.Instance.friend.CanAvoid( this ) ) { return false; }

      MoveStop();
      mAvoidStartPosition = currentPosition;

      // The player stays invincible for up to 3 units. EscapeEnd turns it off when the dodge ends.
      SetInvincible( true, 3.0f );
      mAvoid.UsePower();
      mAvoid.MakeAvoidTargetPosition( currentPosition );

      var type = mAvoid.avoidType;
      AvoidBonus( type );
      switch( type ) {
        case ShPlayerAvoid.AvoidType.Normal:
          StartAvoidForNormal();
          break;
        case ShPlayerAvoid.AvoidType.SingleEmergency:
        case ShPlayerAvoid.AvoidType.SingleEmergency_Enemy:
          StartAvoidForSingleEmergency();
          break;
        case ShPlayerAvoid.AvoidType.MultiEmergency:
          StartAvoidForMultiEmergency();
          break;
      }
      return true;
    }

    // ボーナス
    void AvoidBonus( ShPlayerAvoid.AvoidType atype )
    {
      // Applies only when ShScene.isNVS is set. An enemy-triggered single dodge scores only if the
      // helper reports a positive enemy count. The bonus table index is the avoid type's value
      // minus one, clamped to 0 to 3, so a type value of 3 reads entry 2. A non-positive table
      // score adds nothing.
      if( !ShScene.Instance.isNVS ) { return; }
      if( ShPlayerAvoid.AvoidType.SingleEmergency_Enemy == atype ) {
        var count = mAvoid.GetAvoidBonusEnemyCount();
        if( 0 >= count ) { return; }
      }
      var tableIndex = (int)atype - 1;
      tableIndex = Mathf.Clamp( tableIndex, 0, 3 );
      int score = ShScene.battleDb.config.GetAvoidBonusTable( tableIndex );
      if( 0 >= score ) { return; }

      var showBonus = LanbeTix.SingletonBehaviour<ShUIController>.Instance.AllocScoreBonus();
      if( null != showBonus ) { showBonus.Show( this, score ); }
      ShScene.Instance.record.AddScore( this, score );
      ShScene.Instance.record.AddAvoidBonus( this, score );
    }

    /// <summary>
    /// A normal dodge keeps firing allowed and re-checks for hazards every 0.3.
    /// </summary>
    private void StartAvoidForNormal()
    {
      allowChangeAction = true;
      allowActionFire = true;
      allowActionAvoid = true;

      mAvoidTargetPosition = mAvoid.targetPosition;

      var vector = ( mAvoidTargetPosition - mAvoidStartPosition );
      float escapeSpeed = AVOID_NORMAL_SPEED;
      var escapeTime = vector.magnitude / escapeSpeed;

      mEscapeTimer.Begin( escapeTime );
      mPredictTimer.Begin( 0.3f );
      mAvoidUpdate = AvoidUpdate_Normal;
    }

    /// <summary>
    /// Stops fire, shows the dodge effect and moves at the faster emergency speed. Further dodges
    /// are disallowed for its duration.
    /// </summary>
    private void StartAvoidForSingleEmergency()
    {
      RequestFireEnd();
      allowChangeAction = true;
      allowActionFire = true;
      allowActionAvoid = false;

      mAvoidTargetPosition = mAvoid.targetPosition;

      var vector = ( mAvoidTargetPosition - mAvoidStartPosition );
      var escapeSpeed = AVOID_EMERGENCY_SPEED;
      var escapeTime = vector.magnitude / escapeSpeed;

      mEscapeTimer.Begin( escapeTime );
      LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( FxID.Player_Avoid, currentPosition + config.avoidFxOffset, false );
      mAvoidUpdate = AvoidUpdate_Single;
    }

    /// <summary>
    /// Forces the next dodge to be an emergency one, then requests Avoid. The change is unforced,
    /// so locked actions ignore it.
    /// </summary>
    public void ChangeEmergency()
    {
      mAvoid.ForceEmergency();
      ChangeAction( PlayerActionId.Avoid );
    }

    /// <summary>
    /// Dodges in place with the avoid animation. The target equals the start, so EscapeEnd leaves
    /// the player where it is.
    /// </summary>
    private void StartAvoidForMultiEmergency()
    {
      RequestFireEnd();
      allowChangeAction = true;
      allowActionFire = false;
      allowActionAvoid = false;
      mEscapeTimer.Begin( 1.0f );
      PlayAnim( PlayerMotionId.Avoid, true );
      MoveStop();
      mAvoidTargetPosition = mAvoidStartPosition;
      mAvoidUpdate = AvoidUpdate_MultiAnim;
    }

    private void ActionAvoid_Update()
    {
      mAvoidUpdate();
    }

    private void ActionAvoid_Cont()
    {

    }

    /// <summary>
    /// Ends only after both the 1.0 timer has elapsed and the current animation has played through
    /// at least once.
    /// </summary>
    private void AvoidUpdate_MultiAnim()
    {
      if( !mEscapeTimer.IsElapsed() ) { return; }
      var ani = modelController.animator.GetCurrentAnimatorStateInfo( 0 );
      if( 1.0f > ani.normalizedTime ) { return; }
      EscapeEnd();
    }

    private void AvoidUpdate_Normal()
    {
      // On each re-check, a newly predicted hazard restarts the Avoid action from the current
      // position, because a normal dodge leaves changes allowed.
      if( mPredictTimer.IsElapsed() ) {
        mPredictTimer.Begin( mPredictTimer.targetTime );
        if( mAvoid.Predict( currentPosition ) ) {
          ChangeAction( PlayerActionId.Avoid );
        }
      }
      AvoidUpdatePosition( mEscapeTimer.ElapsedRate01() );
      if( !mEscapeTimer.IsElapsed() ) { return; }
      EscapeEnd();
    }

    private void AvoidUpdate_Single()
    {
      AvoidUpdatePosition( mEscapeTimer.ElapsedRate01() );
      if( !mEscapeTimer.IsElapsed() ) { return; }
      EscapeEnd();
    }

    private void AvoidUpdatePosition( float rate )
    {
      // Ease-out quint, so most of the distance is covered early in the dodge.
      float p = LanbeTix.Math.Tween.EasingOutQuint( 0.0f, 1.0f, rate );
      currentPosition = Vector3.Lerp( mAvoidStartPosition, mAvoidTargetPosition, p );
    }

    /// <summary>
    /// Snaps to the dodge target and ends invincibility, then picks the next action in priority
    /// order. Another hazard here starts a new dodge, an unfinished reload is resumed, and a hazard
    /// at the post leads to waiting. Otherwise the player goes to Idle.
    /// </summary>
    private void EscapeEnd()
    {
      ResetFireAction();
      mEscapeRotation = Quaternion.identity;

      currentPosition = mAvoidTargetPosition;
      SetInvincible( false );

      if( mAvoid.Predict( currentPosition ) ) { ChangeAction( PlayerActionId.Avoid ); return; }
      if( mWeapon.isReloading ) { ContinueAction( PlayerActionId.Reload, true ); return; }
      mAvoid.ClearSearchList();
      if( mAvoid.Predict( postPosition ) ) { ChangeAction( PlayerActionId.Wait ); return; }

      ChangeAction( PlayerActionId.Idle );
    }

    private bool ActionDamage_Begin()
    {
      // Locks changes, firing and dodging, starts the damage blink and invincibility, and sets up
      // a knockback along +Z by hitbackDistance.
      allowChangeAction = false;
      allowActionFire = false;
      allowActionAvoid = false;
      MoveStop();
      BlinkDamage();
      SetInvincible( true, config.damageInvincibleTime );
      mActionTimer.Begin( config.hitbackTime );
      mMoveStartPosition = currentPosition;
      mMoveTargetPosition = mMoveStartPosition + Vector3.forward * config.hitbackDistance;
      return true;
    }

    private void ActionDamage_Update()
    {
      // The knockback reuses the move start and target fields, but moves through the action timer
      // rather than the move delegate.
      currentPosition = LanbeTix.Math.Tween.Evaluate(
        LanbeTix.Math.Tween.EasingFunc.OutQuad,
        mMoveStartPosition,
        mMoveTargetPosition,
        mActionTimer.ElapsedRate01()
      );
      // Forced because Damage locked changes. An unfinished reload is resumed instead of returning
      // to Idle.
      if( mActionTimer.IsElapsed() ) {
        if( mWeapon.isReloading ) {
          ContinueAction( PlayerActionId.Reload, true );
        } else {
          ChangeAction( PlayerActionId.Idle, true );
        }
      }
    }

    private bool ActionDead_Begin()
    {
      allowChangeAction = false;
      allowActionFire = false;
      allowActionAvoid = false;

      // The player falls 20 forward in z and 10 down over 1 unit of time. The clamp is disabled so
      // the fall can leave the formation area.
      mActionTimer.Begin( 1.0f );
      var deadPosi = currentPosition;
      deadPosi.z += 20.0f;
      deadPosi.y -= 10.0f;
      MoveRequestByTime( 1.0f, LanbeTix.Math.Tween.EasingFunc.InCubic, deadPosi );
      isClampPosition = false;
      PlayAnim( PlayerMotionId.Down );
      return true;
    }

    private void ActionDead_Update()
    {
      if( !mActionTimer.IsElapsed() ) { return; }
      // onDeadEnd is invoked without a null check before the switch to DeadEnd.
      onDeadEnd( this );
      ChangeAction( PlayerActionId.DeadEnd, true );
    }

    private bool ActionDeadEnd_Begin()
    {
      // Hides the player. ResetState activates it again on Continue.
      gameObject.SetActive( false );
      return true;
    }

    private void ActionDeadEnd_Update()
    {
    }
    //--------------------------------
    // 整列
    private bool ActionMarshal_Begin()
    {
      allowChangeAction = true;
      allowActionFire = false;
      allowActionAvoid = false;
      // Targets the post through the move delegate, reusing the current move start and move timer.
      mMoveTargetPosition = postPosition;
      mMoveUpdate = Move_Execute;
      return true;
    }

    private void ActionMarshal_Update()
    {
      if( Move_Execute == mMoveUpdate ) { return; }
      ChangeAction( PlayerActionId.Idle );
    }

    //--------------------------------
    // 麻痺
    private bool ActionParalyze_Begin()
    {
      // Locks changes, stops firing and movement, and runs the paralysis blink, invincibility,
      // timer and effect task all for paralyzeTime. reloadEndActionId makes a reload finishing
      // meanwhile continue the paralysis.
      allowChangeAction = false;
      allowActionFire = false;
      allowActionAvoid = false;
      reloadEndActionId = PlayerActionId.Paralyze;
      RequestFireEnd();
      MoveStop();
      BlinkParalyze();
      mActionStartPosition = currentPosition;
      mParalyzeCycle = 0.0f;
      mParalyzeElapsed = 0.0f;
      SetInvincible( true, config.paralyzeTime );
      mActionTimer.Begin( config.paralyzeTime );
      mTask_FxParalyze.Begin( config.paralyzeTime );
      AddTask( mTask_FxParalyze );

      return true;
    }

    private void ActionParalyze_Update()
    {
      // A sine at 15 cycles per time unit, with amplitude 0.08 along x around the starting spot,
      // so the player shakes without drifting.
      const float spin = Mathf.PI*2.0f * 15.0f;
      mParalyzeCycle += spin*ShTimeBehaviour.deltaTime_PauseScale;
      var p = Mathf.Sin( mParalyzeCycle );

      var notSlide = Vector3.right*p*0.08f;
      currentPosition = mActionStartPosition + notSlide;

      // The fraction is stored so that ActionParalyze_Cont can resume after a reload interrupts.
      mParalyzeElapsed = mActionTimer.ElapsedRate01();

      if( !mActionTimer.IsElapsed() ) { return; }
      mTask_FxParalyze.End();

      ResetFireAction();

      ChangeAction( PlayerActionId.Idle, true );
    }

    private void ActionParalyze_Cont()
    {
      // Restarts the timer with the time left. For example, a paralyzeTime of 2 at 0.25 elapsed
      // gives 1.5, clamped to 0 through paralyzeTime.
      var elapsedTime = config.paralyzeTime * mParalyzeElapsed;
      var time = config.paralyzeTime - elapsedTime;
      time = Mathf.Clamp( time, 0.0f, config.paralyzeTime );
      mActionTimer.Begin( time );
    }

    //--------------------------------
    // コンビネーション
    private bool ActionComb_Begin()
    {
      // The combination main moves slowly at speed 3. Every other participant moves at speed 10
      // and is invincible for 999 until it arrives.
      allowChangeAction = false;
      allowActionFire = true;
      allowActionAvoid = false;
      var targetPosit = controller.GetCombinationPositPosition( this );

      if( this == controller.friend.combinationMain ) {
        MoveRequestBySpeed( 3.0f, LanbeTix.Math.Tween.EasingFunc.OutCubic, targetPosit );
      } else {
        SetInvincible( true, 999.0f );
        MoveRequestBySpeed( 10.0f, LanbeTix.Math.Tween.EasingFunc.OutCubic, targetPosit );
      }

      return true;
    }

    private void ActionComb_Update()
    {
      // Waits until the move has finished. The main player's invincibility is left alone here,
      // while the others lose theirs. Changes are then unlocked for the switch to Idle.
      if( Move_Execute == mMoveUpdate ) { return; }
      if( this == controller.friend.combinationMain ) {
        // ガードはエフェクトを終了してから
      } else {
        SetInvincible( false );
      }

      allowChangeAction = true;
      ChangeAction( PlayerActionId.Idle );
    }

    //--------------------------------
    // 冻结
    public bool isFreezing { get; set; }
    public float freezingTime { get;private set; }

    /// <summary>
    /// Sets the freeze duration and starts the action timer. The Freeze action's begin does not
    /// start a timer, so this supplies it.
    /// </summary>
    public void BeginFreeze( float _time )
    {
      freezingTime = _time;
      mActionTimer.Begin( _time );
    }

    private bool ActionFreeze_Begin()
    {
      allowChangeAction = false;
      allowActionFire = false;
      allowActionAvoid = false;

      isFreezing = true;
      reloadEndActionId = PlayerActionId.Freeze;
      RequestFireEnd();
      return true;
    }

    private void ActionFreeze_Update()
    {
      // With a positive freezingTime, the freeze ends when the timer elapses. With zero, it lasts
      // until isFreezing is cleared through its public setter.
      if( 0 < freezingTime ) { 
        if( mActionTimer.IsElapsed() ) {
          freezingTime = 0;
          isFreezing = false;
        }
      }
      if( isFreezing ) { return; }

      ResetFireAction();
      ChangeAction( PlayerActionId.Idle, true );
    }

    private void ActionFreeze_Cont()
    {
    }
    //--------------------------------
    // コンビネーション
    public bool isRunningCombination { get { return controller.friend.isRunningCombination; } }

    public bool isCombinationShot {
      get {
        var comb = controller.friend.combinationData;
        if( null == comb ) { return false; }
        return comb.supportEnableTargetShot;
      }
    }

    private void InitializeCombination()
    {
      // Five slots, one per player index, all starting incomplete.
      mCombCompletedList = new List<bool>( 5 );
      for( int i = 0; i < 5; ++i ) {
        mCombCompletedList.Add( false );
      }
    }
    public bool IsCompletedCombination( ShPlayer centerPlayer )
    {
      // A null centre player counts as completed.
      if( null == centerPlayer ) { return true; }
      var result = mCombCompletedList[ centerPlayer.index ];
      return result;
    }
    public void NotifyCompletedCombination( ShPlayer target )
    {
      if( null == target ) { return; }
      mCombCompletedList[ target.index ] = true;
    }
    public void BeginCombination( int combNum, ShPlayer supporter )
    {
      // Only the supporter stops firing. The change to Combination is unforced, so locked actions
      // ignore it.
      if( this == supporter ) {
        RequestFireEnd();
      }
      ChangeAction( PlayerActionId.Combination );
    }
    public void EndCombination()
    {
      // Ignored for dead players. Otherwise firing stops and Idle is forced regardless of locks.
      if( IsDead() ) { return; }
      RequestFireEnd();
      ChangeAction( PlayerActionId.Idle, true );
    }

    /// <summary>
    /// All four checks must pass: fire enabled, the current action allowing fire, alive, and the
    /// friend logic allowing attack.
    /// </summary>
    bool CanFire()
    {
      if( !enableFire ) { return false; }
      if( !allowActionFire ) { return false; }
      if( IsDead() ) { return false; }
      if( !controller.friend.CanAttack( this ) ) { return false; }
      return true;
    }
    //--------------------------------
    // 射撃
    private void FireUpdate_Idle()
    {
    }

    /// <summary>
    /// The first frame fires, turns the body toward the target, then hands over to FireUpdate_Main.
    /// </summary>
    private void FireUpdate_Start()
    {
      mWeapon.Fire( fireTarget, 1.0f );
      UpdateFireBodyRotation( fireTarget );
      mFireUpdate = FireUpdate_Main;
    }

    /// <summary>
    /// Fires every frame toward fireTarget. The body follows the target only if the weapon allows
    /// turning while firing, or while it reloads.
    /// </summary>
    private void FireUpdate_Main()
    {
      mWeapon.Fire( fireTarget, 1.0f );
      if( mWeapon.enableTurnInFiring ) {
        UpdateFireBodyRotation( fireTarget );
      } else if( mWeapon.isReloading ) {
        UpdateFireBodyRotation( fireTarget );
      }
    }

    /// <summary>
    /// Straightens the body, stops the weapon and returns to idle fire.
    /// </summary>
    private void FireUpdate_End()
    {
      fireBodyRotation = Quaternion.identity;
      mWeapon.Stop();
      mFireUpdate = FireUpdate_Idle;
    }
    /// <summary>
    /// Players not under direct control land here through ResetCPUShot. Each frame they pick a
    /// lock-on or free-aim routine according to the weapon.
    /// </summary>
    private void FireUpdate_CPU()
    {
      if( !CanFire() ) { return; }
      if( weapon.isLockOnWeapon ) {
        FireUpdate_CPU_LockOn();
      } else {
        FireUpdate_CPU_NoLockOn();
      }
    }
    private void FireUpdate_CPU_LockOn()
    {
      // Needs ammo, a target and an elapsed response delay.
      if( mWeapon.isBulletEmpty ) { return; }
      if( !CPUSearchEnemy( false ) ) { return; }

      if( !mCPUResoponseTimer.IsElapsed() ) { return; }
      if( null != mCPUShotTarget ) {
        // Fires once per rapidTime and keeps the remainder. For example, with a rapidTime of 0.2
        // and 0.25 accumulated, the weapon fires and 0.05 carries over.
        mCPULockOnRepeat += ShTimeBehaviour.deltaTime;
        if( mCPULockOnRepeat < weapon.rapidTime ) {
          return;
        } else {
          mCPULockOnRepeat -= weapon.rapidTime;
        }
        mWeapon.AddLockTarget( mCPUShotTarget );
        FireUpdate_Main();
      }
    }

    private void FireUpdate_CPU_NoLockOn()
    {
      // With no target, a berserk shot fires at a fixed point 10 units along -Z.
      if( !CPUSearchEnemy( true ) ) {
        if( controller.friend.IsBerserkShot( this ) ) {
          CPUShotTargetPosition( Vector3.back * 10.0f );
        }
        return;
      }
      if( !mCPUResoponseTimer.IsElapsed() ) { return; }
      // Holds aim during a burst unless the weapon allows turning while firing.
      if( mWeapon.isFiring && !mWeapon.enableTurnInFiring ) { return; }
      CPUShotTargetPosition( mCPUShotTarget.position );
    }

    /// <summary>
    /// The target is flattened to the muzzle height so the aim stays horizontal. One shot step is
    /// fired, then the body turns toward the target.
    /// </summary>
    void CPUShotTargetPosition( Vector3 target )
    {
      var pos = GetMuzzlePositionXZ();
      target.y = pos.y;
      var dir = ( target - pos ).normalized;
      fireDirection = dir;
      fireTarget = target;
      FireUpdate_Main();
      UpdateFireBodyRotation( fireTarget );
    }

    private bool CPUSearchEnemy( bool isNear )
    {
      // No target picks one at once. A dead target is replaced only once at least one shot was
      // fired. A target outside the damage area is replaced at once. A target inside it may be
      // swapped for a nearer or farther enemy, again only after a shot. Each swap restarts the
      // response delay.
      if( null == mCPUShotTarget ) {
        NextCPUTarget( isNear, true );
      } else {
        if( mCPUShotTarget.isDead ) {
          NextCPUTarget( isNear, false );
        } else {
          if( ShEnemyController.Instance.ContainsDamageArea( mCPUShotTarget ) ) {
            if( CheckNextTarget() ) {
              ShEnemyObject next;
              if( isNear ) {
                next = ShEnemyController.Instance.SearchNearEnemyXZ( this, currentPosition, -1.5f );
              } else {
                next = ShEnemyController.Instance.SearchFarEnemyXZ( this, currentPosition, -1.5f );
              }
              if( next != mCPUShotTarget ) {
                ResetCPUShot();
                mCPUShotTarget = next;
              }
            }
          } else {
            NextCPUTarget( isNear, true );
          }
        }
      }
      if( null == mCPUShotTarget ) { return false; }
      return true;
    }

    private bool CheckNextTarget()
    {
      // Retargeting is allowed only with no target, or after the weapon has fired at least once.
      if( null == mCPUShotTarget ) { return true; }
      if( 0 < mWeapon.fireCount ) { return true; }
      return false;
    }

    private void NextCPUTarget( bool near, bool force )
    {
      if( !force ) { if( !CheckNextTarget() ) { return; } }
      // The response delay restarts before the new search, so the new target is not fired at until
      // the delay passes.
      ResetCPUShot();
      if( near ) {
        mCPUShotTarget = ShEnemyController.Instance.SearchNearEnemyXZ( this, currentPosition, -1.5f );
      } else {
        mCPUShotTarget = ShEnemyController.Instance.SearchFarEnemyXZ( this, currentPosition, -1.5f );
      }
    }

    private void ResetCPUShot()
    {
      mCPUShotTarget = null;
      // The delay is the character's and the formation slot's shot response summed, divided by
      // 100. For example, 30 + 20 gives 0.5.
      var addRespoinse = dbChara.shotResponse + GetFormShotResponse();
      float r = addRespoinse / 100.0f;
      mCPUResoponseTimer.Begin( r );
      mCPULockOnRepeat = 0.0f;
      // A berserk shot keeps the weapon running through the retarget.
      if( !controller.friend.IsBerserkShot( this ) ) {
        mWeapon.Stop();
      }
      mFireUpdate = FireUpdate_CPU;
    }

    public void ResetFireBodyRotation()
    {
      fireBodyRotation = Quaternion.identity;
    }

    private void UpdateFireBodyRotation( Vector3 target )
    {
      // Turns from facing -Z toward the target on the horizontal plane. The turn is then pulled
      // toward no rotation by the tilt over 90, so a tilt of 30 removes a third of it.
      var from = target - currentPosition;
      from.y = 0.0f;
      var to = Quaternion.FromToRotation( Vector3.back, from.normalized );

      var to_i = config.modelLocalRotationX / 90.0f;
      to = Quaternion.Slerp( to, Quaternion.identity, to_i );
      fireBodyRotation = to;
    }

    public void ResetFireAction()
    {
      // Players not under direct control always return to CPU fire. A controlled player does so
      // only during a berserk shot, otherwise its fire goes idle.
      bool berserk = true;
      if( controlable ) {
        if( controller.friend.IsBerserkShot( this ) ) {
          berserk = true;
        } else {
          berserk = false;
        }
      }
      if( berserk ) {
        ResetCPUShot();
      } else {
        mFireUpdate = FireUpdate_Idle;
      }
    }

    public void RequestFireStart()
    {
      if( !CanFire() ) { return; }
      // A controlled player starts only from idle, so repeated requests do not restart the shot.
      if( controlable ) {
        if( FireUpdate_Idle == mFireUpdate ) {
          mFireUpdate = FireUpdate_Start;
        }
      } else {
        // Other players fire directly only during a combination target shot. Otherwise they
        // restart CPU targeting.
        if( isCombinationShot ) {
          mFireUpdate = FireUpdate_Start;
        } else {
          ResetCPUShot();
        }
      }
    }

    public void RequestFireEnd()
    {
      // Lock-on is cleared first. Controlled players and combination shots stop outright, while
      // other players drop back to CPU targeting.
      weapon.ClearLockOn();
      if( controlable ) {
        controller.ResetLockOn();
        FireUpdate_End();
      } else {
        if( isCombinationShot ) {
          FireUpdate_End();
        } else {
          ResetCPUShot();
        }
      }
    }

    //--------------------------------
    // SpShot

    public void StandbySpShot()
    {
      // Stops movement and switches to the idle update with 100 units of invincibility while the
      // special shot plays, then notifies the tasks.
      MoveStop();
      SetInvincible( true, 100.0f );
      mUpdate = Update_Idle;
      ExecuteTask_BeginSpSkill();
    }

    public void ExitSpShot()
    {
      // Activates the skill, then restores fire, vulnerability, Idle and the game update before
      // notifying the tasks.
      ShPlayerController.Instance.skill.ActivateSpSkill( this );
      ResetFireAction();
      SetInvincible( false );
      ChangeAction( PlayerActionId.Idle );
      mUpdate = Update_Game;
      ExecuteTask_EndSpSkill();
    }

    //----------------------------
    // WeaponEvent

    private void OnBeginToFire()
    {
      // Weapons of the Shot kind play their attack motion on each shot in OnOneFired. Every other
      // kind loops the attack motion for the whole burst.
      var motType = (PlayerAttackMotionRequest)weapon.weaponDB.attackMotRequest;
      switch( motType ) {
        case PlayerAttackMotionRequest.Shot: break;
        default: PlayAnim( PlayerMotionId.Attack_Loop ); break;
      }
    }

    private void OnEndToFire()
    {
      // CheckChangeAnim refuses Standby while the weapon still reports firing. Forcing it when an
      // attack motion is current ensures the attack pose always ends.
      bool crossAnim = false;
      switch( mCurrentMotionId ) {
        case PlayerMotionId.Attack:
        case PlayerMotionId.Attack_Loop:
          crossAnim = true;
          break;
      }
      CrossFadeAnim( PlayerMotionId.Standby, 0.2f, crossAnim );
    }

    //---------------------------------
    private void OnOneFired()
    {
      // Forced so that each shot restarts the attack motion even when it is already playing.
      var motType = (PlayerAttackMotionRequest)weapon.weaponDB.attackMotRequest;
      switch( motType ) {
        case PlayerAttackMotionRequest.Shot:
          CrossFadeAnim( PlayerMotionId.Attack, 0.1f, true );
          break;
      }
    }

    //--------------------------------
    private FormationData GetPostFormData()
    {
      // config.formData is indexed by (int)postFormId and needs an entry for every slot.
      return config.formData[ (int)postFormId ];
    }
    //--------------------------------
    // アニメーション

    void PlayFlyerTrailFx()
    {
    }

    void UpdateFlyerTrailFx( Vector3 posi )
    {
    }

    void KillFlyerTrailFx()
    {
    }


    //--------------------------------
    // 出撃演出
    public void StartAppearDemo()
    {
      // Places the player at its post's x and y, on the z of the demo start transform, and shows
      // it in standby under the idle update.
      SetDisplayMesh( true );
      mUpdate = Update_Idle;
      currentPosition = GetAppearDemoPosition();
      PlayFlyerTrailFx();
      PlayAnim( PlayerMotionId.Standby, true );
    }

    // 戦闘後出撃演出
    public void UpdateAppearDemo( float t )
    {
      // At t = 0 the player is on the start line and at t = 1 it is at its post.
      currentPosition = Vector3.Lerp( GetAppearDemoPosition(), postPosition, t );
      UpdateFlyerTrailFx( currentPosition );
    }

    public void EndAppearDemo()
    {
      // Unforced, so a locked action ignores it.
      ChangeAction( PlayerActionId.Idle );
    }

    private Vector3 GetAppearDemoPosition()
    {
      var posi = postPosition;
      posi.z = controller.startDemoTform.position.z;
      return posi;
    }

    //--------------------------------
    public void UpdateFlyerTrailSpeed( float speed )
    {
    }

    //--------------------------------
    // DemoCommand

    public void GameClear()
    {
      // Drops tasks and returns to the idle update before disabling fire, so nothing fires or
      // ticks after clearing.
      ClearTask();
      mUpdate = Update_Idle;
      enableFire = false;
      RequestFireEnd();
      SetDisplayGauge( false );
      condition.Reset();
    }

    public void EnableFire( bool enabled )
    {
      enableFire = enabled;
      // Disabling also ends any shot in progress.
      if( !enabled ) { RequestFireEnd(); }
    }

    public void Marshal()
    {
      // Unforced, so a locked action ignores it.
      ChangeAction( PlayerActionId.Marshal );
    }
  }
}
