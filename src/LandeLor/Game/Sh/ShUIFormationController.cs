/*
 * Runs the formation screen: it slides a panel in and out with an eased tween, and while the panel
 * is shown it lets the player drag a character in the world to swap formation slots. Two delegates
 * drive it. mUpdate selects the panel phase (idle, moving, shown), and mDragAction, called only in
 * the shown phase, steps through idle, dragging and waiting for the form change to finish. Awake
 * must build the button list before the position data, and the position data before the movable
 * range, since each step reads the one before. OnClick_FormationButton is the entry from the
 * toggle button and flips between play and formation modes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public class ShUIFormationController : LanbeTix.SingletonBehaviour<ShUIFormationController>
	{
		/// <summary>
		/// One formation slot. MakePositionData stores slot N at index N, so lookups index the list
		/// by formId.
		/// </summary>
		public class PositionData
		{
			public int line; // 列数（Z方向）
			public PlayerFormId formId;
			public int formIndex { get { return (int)formId; } }

			public Vector3 uiPosition;
			public Vector3 scale;

			/// <summary>
			/// Indexes 0-4 are the front row and 5-9 the back row.
			/// </summary>
			public bool isForward { get { if( formIndex < 5 ) { return true; } return false; } }

			public ShUIFormationPlayerButton button;

            public int GetInversePositionIndex()
            {
                if (isForward)
                {
                    // Maps to the same line in the other row: 2 becomes 7 and 7 becomes 2.
                    return (formIndex + 5);
                }
                else
                {
                    return (formIndex - 5);
                }
            }
		}

        [SerializeField]
        private Transform formUIRootTform; // 格納用のルートのトランスフォーム
        [SerializeField]
        private Transform buttonGroupTform;
        [SerializeField]
        private Transform inputRangeTform;
        [SerializeField]
        private Transform[] buttonPositionTforms;
        [SerializeField]
        private ShUIFormationButton m_formButton;
        [SerializeField]
        private ShUISupporterWarning m_warning;
        [SerializeField]
        private Sprite[] m_characterSprites;

        [SerializeField]
        private ShUIFormationPlayerButton m_prevPosiButton;

        public float formChangeMoveSpeed = 1500f;
        [SerializeField]
        private float panelMoveTime = 1f;

        public bool enableShow = true;
        private List<PositionData> mPositionList;
        private List<ShUIFormationPlayerButton> mButtonList;

        private Vector3 mMovableMin;
        private Vector3 mMovableMax;

        private List<Rect> mInputRangeList;

        /// <summary>
        /// Per-frame handler for the panel phase. Update calls it every frame, so it must be set
        /// from Awake onward.
        /// </summary>
        private System.Action mUpdate;
        /// <summary>
        /// Phase that takes over when the move tween finishes.
        /// </summary>
        private System.Action mNextUpdate;

        private ShTimer mTimer;

        private Vector3 mHidePosition;
        private Vector3 mShowPosition;

        private Vector3 mMoveStartPosition;
        private Vector3 mMoveEndPosition;

        /// <summary>
        /// Per-frame handler for the drag phase, run only from Update_Show.
        /// </summary>
        private System.Action mDragAction;
        private float mDragTime;

        private ShPlayer mDragPlayer;
        private Vector3 mDragStartPlayerPosition;
        private Vector3 mDragStartPosition;
        private Vector3 mDragLastPosition;
        private int mDragStartTouchId;

        private ColorBlock mColorBlock;

        /// <summary>
        /// Set in OnClick_FormationButton to the controllable player at the moment the screen
        /// opens.
        /// </summary>
        private ShPlayer mFormBeginCenter;

        public ShUIFormationButton formButton{ get{ return m_formButton; } }

        // Unity イベント
        protected override void Awake()
        {
            base.Awake();
            mDragAction = Drag_Idle;
            MakeButtonList();
            MakePositionData();
            MakeMovableRange();
            MakeInputRange();

            // Show and hide positions share x. The hidden one is lowered by five times the
            // vertical span of the slot positions, e.g. a span of 200 places it 1000 lower.
            mShowPosition = formUIRootTform.localPosition;
            mHidePosition = formUIRootTform.localPosition;
            mHidePosition.y -= Mathf.Abs( mMovableMax.y - mMovableMin.y ) * 5f;
            formUIRootTform.localPosition = mHidePosition;
            // The panel starts hidden and inactive until Show is called.
            formUIRootTform.gameObject.SetActive( false );

            mTimer = new ShTimer();
            mUpdate = Update_Idle;
        }

        void Update()
        {
            mUpdate();
        }

        void Update_Idle()
        {
        }

        void Update_Move()
        {
            // The timer's 0-1 rate is eased so the panel slows near its end. The last frame lands
            // at rate 1 because ElapsedRate01 clamps.
            float rate = LanbeTix.Math.Tween.EasingOutSine( 0f , 1f , mTimer.ElapsedRate01() );
            Vector3 position = Vector3.Lerp( mMoveStartPosition , mMoveEndPosition , rate );
            formUIRootTform.localPosition = position;

            if( !mTimer.IsElapsed() ){ return; }

            // Once the time is up, control passes to the phase that Show or Hide queued.
            mUpdate = mNextUpdate;
        }

        void Update_Show()
        {
            // Hide switches mUpdate, but the rest of this frame still runs the drag step and the
            // formation update.
            if( !enableShow ){ Hide(); }

            mDragAction();

            ShPlayerController.Instance.UpdateFormation();
        }

        void Drag_Idle()
        {
            if( LanbeTix.InputManager.isTouchEmpty ){ return; }

            if( ShPlayerController.Instance.IsFormChainging() )
            {
                return;
            }

            if( LanbeTix.InputManager.Instance.ExistOnlyTouchID( 0 ) == false ){ return; }

            var touch = LanbeTix.InputManager.Instance.GetTouchInfo( 0 );

            // Only a touch that has just begun can start a drag, so a touch held from before is
            // ignored.
            if( !touch.isBegan ){ return; }

            mDragStartTouchId = touch.id;
            mDragTime = 0f;

            var camera = LanbeTix.SingletonBehaviour<ShCameraManager>.Instance.characterCamara;
            var cameraTform = camera.transform;
            Vector3 screen = touch.nativePosition;
            // Builds the ray direction by unprojecting the touch at its own depth and again at 1.5
            // times the camera's distance from the world origin, then normalising the difference.
            float dist = cameraTform.position.magnitude;

            Vector3 p0 = camera.ScreenToWorldPoint( screen );
            screen.z = dist * 1.5f;
            Vector3 p1 =  camera.ScreenToWorldPoint(  screen );
            Vector3 dir = ( p1 - p0 ).normalized;

            // Each living player whose damage collider the ray hits within 30 units is taken. If
            // several are hit, the last one visited becomes the dragged player.
            ShPlayerController.Instance.ForEachLivingPlayer( player =>
            {
                var ray = new Ray( p0 , dir );

                RaycastHit hitInfo;

                if( player.damageCollider.Raycast( ray , out hitInfo , 30f ) )
                {
                    // The pause button stays disabled for the whole drag and is re-enabled in
                    // ReturnPrevPosition or Drag_Wait.
                    LanbeTix.SingletonBehaviour<ShUIController>.Instance.pauseButton.SetInteractive( false );
                    mDragPlayer = player;
                    mDragStartPosition = ShPlayerController.Instance.CalcTouchWorldPosition( 1.5f );
                    // Drag offsets stay on the ground plane because y is zeroed.
                    mDragStartPosition.y = 0f;
                    mDragLastPosition = mDragStartPosition;
                    mDragStartPlayerPosition = player.currentPosition;
                    mDragAction = Drag_Dragging;
                }
            } );
        }

        void Drag_Dragging()
        {
            mDragTime += ShTimeBehaviour.deltaTime;

            bool dragEnd = false;

            if( LanbeTix.InputManager.isTouchEmpty )
            {
                dragEnd = true;
            }
            else
            {
                var touch = LanbeTix.InputManager.Instance.GetTouchInfo( 0 );

                // A different touch ID in slot 0 means the original finger lifted, so the drag
                // ends.
                if( touch.id != mDragStartTouchId )
                {
                    dragEnd = true;
                }
            }

            if( dragEnd )
            {
                mDragStartTouchId = -1;

                Vector3 v = mDragLastPosition - mDragStartPosition;
                float distance = v.sqrMagnitude;
                
                // It counts as a real drag when held at least 0.15 s or moved more than 1 unit
                // (squared length above 1). Example: 0.1 s and 0.8 units (0.64) is a tap, and the
                // player snaps back.
                if( mDragTime >= 0.15f || distance > 1f )
                {
                    // A supporter may not end up in a center slot, so the warning shows and the
                    // player snaps back.
                    if( IsSupporterCenter( mDragPlayer ) )
                    {
                        m_warning.Show();
                        ReturnPrevPosition();
                    }
                    else
                    {
                        ShSound.PlaySE_FormSet();

                        // The player controller places the dragged player here, and the center
                        // voice check then reads the player's position after this call.
                        ShPlayerController.Instance.SwitchPostPlayer( mDragPlayer );

                        // ここまで来たらフォーメーション設定完了。
                        if( IsCurrentPositionCenter( mDragPlayer ) )
                        {
                            ShSound.PlayVoice_FormCenter();
                        }

                        // Drag_Wait holds further input until the player controller reports that
                        // the form change has finished.
                        mDragAction = Drag_Wait;
                    }
                }
                else
                {
                    ReturnPrevPosition();
                }
            }
            else
            {
                mDragLastPosition = ShPlayerController.Instance.CalcTouchWorldPosition( 1.5f );

                Vector3 v = mDragLastPosition - mDragStartPosition;
                       v.y = 0f;
                
                // The player follows the finger by its world offset from the drag start, and the
                // player controller clamps the result to the allowed area.
                Vector3 targetPosition = mDragStartPlayerPosition + v;

                mDragPlayer.currentPosition = ShPlayerController.Instance.ClampUIFormPosition( targetPosition );
            }
        }

        bool IsCurrentPositionCenter( ShPlayer player )
        {
            // Center means the center slot of either row, front or back, whichever lies nearest to
            // the player's current position.
            PlayerFormId nearPosiId = ShPlayerController.Instance.SearchNearFormPositionId( player.currentPosition );

            switch( nearPosiId )
            {
                case PlayerFormId.Front_Center:
                case PlayerFormId.Back_Center:

                    return true;

                default:
                break;
            }
            return false;
        }

        /// <summary>
        /// Decides whether the swap would put a supporter in a center slot. If the other player is
        /// a supporter, the answer follows the dragged player's current line. If the dragged player
        /// is a supporter, it follows where it was dropped. Otherwise the answer is false.
        /// </summary>
        bool IsSupporterCenter( ShPlayer dragPlayer )
        {
            ShPlayer switchPlayer = ShPlayerController.Instance.SearchSwitchPlayer( dragPlayer );
            if( switchPlayer != null )
            {
                if( switchPlayer.isSupporter )
                {
                    return dragPlayer.isCenterFormLine;
                }
                else if( dragPlayer.status.isSupporter )
                {
                    return IsCurrentPositionCenter( dragPlayer );
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if( dragPlayer.status.isSupporter )
                {
                    return IsCurrentPositionCenter( dragPlayer );
                }
                else
                {
                    return false;
                }
            }
        }

        void ReturnPrevPosition()
        {
            LanbeTix.SingletonBehaviour<ShUIController>.Instance.pauseButton.SetInteractive( true );

            // Restores the position saved when the drag began, then waits for a new touch.
            mDragPlayer.currentPosition = mDragStartPlayerPosition;
            
            mDragAction = Drag_Idle;
        }

        void Drag_Wait()
        {
            if( ShPlayerController.Instance.IsFormChainging() )
            {
                return;
            }

             // After the form change completes, the skill state is refreshed before input is
             // allowed again.
             ShPlayerController.Instance.skill.Update();
            LanbeTix.SingletonBehaviour<ShUIController>.Instance.pauseButton.SetInteractive( true );

            mDragAction = Drag_Idle;
        }

        void MakeInputRange()
        {
            // Without an input range root, the rect list is not created.
            if( inputRangeTform == null ){ return; }

            mInputRangeList = new List<Rect>();

            var corners = new Vector3[4];

            foreach( Transform tform in inputRangeTform )
            {
                var rtform = tform as RectTransform;
                rtform.GetWorldCorners( corners );

                // 要素0がLeft,Bottom
                float lx = corners[0].x;
                float ly = corners[0].y;

                // InputManagerのRectとあわせて、Bottom,Leftを起点に上に伸ばす
                float w = corners[3].x - corners[0].x;
                // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
                // order, so width comes from corners 3 and 0 and height from corners 1 and 0.
                float h = corners[1].y - corners[0].y;

                var rect = new Rect( lx , ly , w , h );

                mInputRangeList.Add( rect );
            }
        }

        void MakePositionData()
        {
            mPositionList = new List<PositionData>();

            // The front row takes the first five buttons in child order, so the button group needs
            // at least five children and buttonPositionTforms at least ten entries.
            for( int loop = 0; loop < 5; ++loop )
            {
                ShUIFormationPlayerButton button = mButtonList[loop];

                var data = new PositionData();
                data.line = loop;
                data.formId = (PlayerFormId) loop;
                data.uiPosition = buttonPositionTforms[data.formIndex].localPosition;
                data.button = button;

                mPositionList.Add( data );
            }
			// 2列目
            for( int loop = 0; loop < 5; ++loop )
            {
                var data = new PositionData();

                data.line = loop;
                data.formId = (PlayerFormId)( loop + 5 );
                data.uiPosition = buttonPositionTforms[data.formIndex].localPosition;
                // Back-row slots start with no button, and SetButton can assign one later.
                data.button = null;

                mPositionList.Add( data );
            }
        }

        void MakeMovableRange()
        {
            // Starts from out-of-range sentinels so the first slot sets both bounds. Only x and y
            // are tracked, which matches CheckMovableRange.
            Vector3 min = new Vector3( 10000f , 10000f );
            Vector3 max = new Vector3( -10000f , -10000f );

            foreach( PositionData data in mPositionList )
            {
                if( min.x > data.uiPosition.x ){ min.x = data.uiPosition.x; }
                if( max.x < data.uiPosition.x ){ max.x = data.uiPosition.x; }
                if( min.y > data.uiPosition.y ){ min.y = data.uiPosition.y; }
                if( max.y < data.uiPosition.y ){ max.y = data.uiPosition.y; }
            }

            mMovableMin = min;
            mMovableMax = max;
        }

        void MakeButtonList()
        {
            mButtonList = new List<ShUIFormationPlayerButton>();

            foreach( Transform tform in buttonGroupTform )
            {
                var playerButton = tform.GetComponent<ShUIFormationPlayerButton>();
                mButtonList.Add( playerButton );

                // Each button gets this controller before any SetPosition call, which reads slot
                // positions through it.
                playerButton.Setup( this );
            }
        }

        void OnMovedPrevButton()
        {
            m_prevPosiButton.gameObject.SetActive( false );
        }

        public void Show()
        {
            if( !enableShow ){ return; }

            ShPlayerController.Instance.ShowFormation();

            formUIRootTform.gameObject.SetActive( true );

            // Starts the slide-in from the hidden position. The shown phase, with its drag
            // handling, begins only after panelMoveTime.
            mTimer.Begin( panelMoveTime );
            mMoveStartPosition = mHidePosition;
            mMoveEndPosition = mShowPosition;
            mUpdate     = Update_Move;
            mNextUpdate = Update_Show;

            // Refreshes each assigned player's gauge with the current life, SP skill and bullet
            // rates. Empty slots and buttons without a player are skipped.
            for( int loop = 0; loop < mPositionList.Count; ++loop )
            {
                PositionData data = mPositionList[loop];

                if( data.button == null ){ continue; }

                if( data.button.player == null ){ continue; }

                ShPlayer player = data.button.player;

                player.gauge.SetGauge(
                    player.status.lifeRate,
                    player.status.spSkillRate,
                    player.weapon.bulletsRate);
            }
        }

        public void Hide()
        {
            ShPlayerController.Instance.HideFormation();

            m_warning.Hide();
            // The root is deactivated at once, so the slide-out tween that follows moves an
            // inactive object that is not rendered. Update_Idle takes over afterwards.
            formUIRootTform.gameObject.SetActive( false );

            mTimer.Begin( panelMoveTime );
            mMoveStartPosition = mShowPosition;
            mMoveEndPosition = mHidePosition;
            mUpdate     = Update_Move;
            mNextUpdate = Update_Idle;
        }

        public void ClearFormButton()
        {
            for( int loop = 0; loop < mPositionList.Count; ++loop )
            {
                PositionData data = mPositionList[loop];
                data.button = null;
            }
        }

        public void SetButton( PlayerFormId formid , ShUIFormationPlayerButton button )
        {
            // formid indexes the list directly because MakePositionData stores slots in formId
            // order.
            PositionData data = mPositionList[(int)formid];
            data.button = button;
        }

        public Vector3 GetPosition( int posiId )
        {
            PositionData pdata = mPositionList[posiId];
            return pdata.uiPosition;
        }

        /// <summary>
        /// Clamps a button position into the box spanned by all slot positions. z passes through
        /// unchanged.
        /// </summary>
        public Vector3 CheckMovableRange( Vector3 posi )
        {
            if( posi.x < mMovableMin.x ){ posi.x = mMovableMin.x; }
            if( posi.x > mMovableMax.x ){ posi.x = mMovableMax.x; }
            if( posi.y < mMovableMin.y ){ posi.y = mMovableMin.y; }
            if( posi.y > mMovableMax.y ){ posi.y = mMovableMax.y; }

            return posi;
        }

        /// <summary>
        /// Tests a raw touch position against the rects from MakeInputRange, which are in world
        /// corner coordinates.
        /// </summary>
        public bool ContainsFireInputRange( Vector3 nativeTouchPosition )
        {
            foreach( var rect in mInputRangeList )
            {
                if( rect.Contains( nativeTouchPosition ) ){ return true; }
            }
            return false;
        }

        public void OnPointerDown( ShUIFormationPlayerButton button )
        {
            for( int loop = 0; loop < mButtonList.Count; ++loop )
            {
                if( mButtonList[loop] == button ){ continue; }
                // Moves every other button to the front of the sibling order, so the pressed
                // button ends last and draws above them.
                mButtonList[loop].transform.SetAsFirstSibling();
            }
        }

        public void OnPointerUp( ShUIFormationPlayerButton button )
        {
            if( button.dragTime > 0.15f || button.IsMoved() )
            {
            }
            else
            {
            }
        }

        public Vector3 GetButtonScale( int posiId )
        {
            // Returns unit scale for every slot; posiId is not read.
            return Vector3.one;
        }
        public void SetActivePlayerButton( ShPlayer player , bool active )
        {
            for( int loop = 0; loop < mButtonList.Count; ++loop )
            {
                // Only the first button bound to this player is changed.
                if( mButtonList[loop].player == player )
                {
                    mButtonList[loop].gameObject.SetActive( active );
                    return;
                }
            }
        }

        public void SetSpMode( bool spmode )
        {
            m_formButton.SetSpMode( spmode );
        }
        public bool isSpMode
        {
            get
            {
                return m_formButton.isSpMode;
            }
        }

        public bool OnClick_FormationButton()
        {
            ShSound.PlaySE_FormationButton();

          	var ctrl = LanbeTix.SingletonBehaviour<ShUIController>.Instance;
            // From Play the screen opens. From Pause, Formation or any other mode it closes, but
            // only when no living player is in the middle of a form change; otherwise the method
            // returns false so the caller keeps its sprite.
            switch( ctrl.mode )
            {
            	case ShUIController.Mode.Play:
                    Show();
                    ctrl.SetMode( ShUIController.Mode.Formation );
                    // Recorded after the mode switch.
                    mFormBeginCenter = ShPlayerController.Instance.GetControlablePlayer();
            		break;

            	case ShUIController.Mode.Pause:
            	case ShUIController.Mode.Formation:
            	default:
            		{
                        bool enableChange = true;
                        ShPlayerController.Instance.ForEachLivingPlayer( p =>
                        {
                            if( p.IsFormChanging() ){ enableChange = false; }
                        } );
                        
                        if( enableChange == false ){ return false; }
                    }
                    Hide();
                    ctrl.SetMode( ShUIController.Mode.Play );
            		break;
            }

            return true;
        }

        public void Standby()
        {
            // Resets to the plain sprite and allows Show again, e.g. after enableShow was cleared.
            this.SetSpMode( false );
            this.enableShow = true;
        }
    }
}
