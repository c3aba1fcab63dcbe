/*
 * Represents one character slot button on the formation panel. Pointer events drag it across the
 * panel, clamped by the controller, while the bound player moves by the matching world-space
 * offset. Move and SetPosition place it at a slot, either through a short eased tween or at once.
 * Setup must run before the other calls, because pointer handling and SetPosition read slot
 * positions and bounds through the controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LandeLor.Game.Sh
{
	public class ShUIFormationPlayerButton : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
        [SerializeField]
        private Image m_imageCharacter;
        [SerializeField]
        private Image m_imageIcon;
        [SerializeField]
        private Transform m_lifeGaugeNode;
        [SerializeField]
        private Transform m_spGaugeNode;

        private float mDownStartTime;

        private System.Action mUpdate;

    	private Vector2 mDragStartPointerPosition;
    	private Vector3 mDragStartButtonPosition;

    	private ShTimer mTimer;

        private Vector3 mMoveStartPosition;
        private Vector3 mMoveEndPosition;

        public UnityEngine.Vector3 position{ get{ return transform.localPosition; } private set{ transform.localPosition = value; } }

        public int positionId { get; private set; }
        public int lineId { get; private set; }
        public ShPlayer player { get; private set; }
        public Vector3 basePosition { get; private set; }
        /// <summary>
        /// Screen-space offset of the pointer from where the press began.
        /// </summary>
        public Vector3 dragVector { get; private set; }
        public float   dragTime { get; private set; }
        public System.Action onMoved { get; set; }
        private ShUIFormationController controller { get; set; }

        private RectTransform mRTform;
        private ShUICharaGauge mGauge;


        private Vector3 mDragStartPlayerPosition;

        private Vector3 mDragStartWorldPosition;
        private Vector3 mDragCurrentWorldPosition;

        // UnityEvent
        void Awake()
        {
            mTimer = new ShTimer();
            mUpdate = Update_Idle;

            mRTform = transform as RectTransform;

            mGauge = GetComponent<ShUICharaGauge>();
        }

        void Update()
        {
            mUpdate();
        }

        void Update_Idle()
        {}

        void Update_Drag()
        {
        }

        /// <summary>
        /// Unprojects the drag point at a depth of three times the camera height. It then scales
        /// the camera-to-point vector by the ratio of the camera's height to that vector's vertical
        /// part, and unprojects again using the resulting length as depth.
        /// </summary>
        Vector3 GetDragWorldPosition()
        {
            // The current pointer position is the press position plus dragVector.
            Vector3 position = (Vector3)mDragStartPointerPosition + dragVector;
            
            var camera = LanbeTix.SingletonBehaviour<ShCameraManager>.Instance.characterCamara;
            
            var tform = ( camera.transform as Transform );
            position.z = Mathf.Abs( tform.transform.position.y ) * 3.0f;

            Vector3 p0 = camera.ScreenToWorldPoint( position );

            UnityEngine.Vector3 cameraPosition = camera.transform.position;

            // カメラから仮点への方向ベクトル
            Vector3 vector = p0 - cameraPosition;

            float n = Vector3.Dot( cameraPosition  , Vector3.up );
            float t = Vector3.Dot( vector  , Vector3.up );
            
            float k = n / t;
            Vector3 point = cameraPosition + vector * k;

            // カメラ位置から、点までの距離
            Vector3 apple = point - cameraPosition;
            position.z = apple.magnitude;

            Vector3 p = camera.ScreenToWorldPoint( position );
            return p;
        }

        void Update_Move()
        {
            float rate = LanbeTix.Math.Tween.EasingOutSine( 0f , 1f , mTimer.ElapsedRate01() );
            Vector3 position = Vector3.Lerp( mMoveStartPosition , mMoveEndPosition , rate );
            this.position = position;

            if( !mTimer.IsElapsed() ){ return; }

            // When the tween ends, onMoved fires, the controller resets the scale, and the target
            // becomes the new base position.
            if( onMoved != null ){ onMoved(); }

            if( controller != null )
            {
            	transform.localScale = controller.GetButtonScale( positionId );
            }

            basePosition = mMoveEndPosition;

            mUpdate = Update_Idle;
        }
        
        public void Setup( ShUIFormationController ctrl )
        {
            controller = ctrl;
        }

        public void OnPointerDown( PointerEventData ped )
        {
            mDownStartTime = LanbeTix.TimeWrapper.time;

            mDragStartPointerPosition = ped.position;
            mDragStartButtonPosition = position;

            dragVector = Vector3.zero;
            dragTime = 0f;

            mUpdate = Update_Drag;

            controller.OnPointerDown( this );

            // Reads the bound player, so this handler relies on Initialize having bound one.
            // Buttons without a player are deactivated there and get no pointer events.
            mDragStartPlayerPosition = player.currentPosition;
            mDragStartWorldPosition = GetDragWorldPosition();
        }

        public void OnPointerUp( PointerEventData ped )
        {
            mUpdate = Update_Idle;

            dragVector = ped.position - mDragStartPointerPosition;
            // Uses TimeWrapper.time directly, so dragTime ignores the scene pause.
            // controller.OnPointerUp compares it with 0.15 s.
            dragTime = LanbeTix.TimeWrapper.time - mDownStartTime;

            controller.OnPointerUp( this );
        }

        public void OnDrag( PointerEventData ped )
        {
            dragVector = ped.position - mDragStartPointerPosition;
            // The pointer delta is scaled by the rendering scale into panel units before clamping
            // to the slot box. Example: 40 px at a scale of 0.5 moves the button 20.
            position = mDragStartButtonPosition + dragVector * LanbeTix.Gfx.RenderManager.renderingScale;
            position = controller.CheckMovableRange( position );

            mDragCurrentWorldPosition = GetDragWorldPosition();
            if( player != null)
            {
                Vector3 worldDragAmount = mDragCurrentWorldPosition - mDragStartWorldPosition;
                Vector3 target = mDragStartPlayerPosition + worldDragAmount;
                // The player moves by the world difference between the press point and the current
                // drag point, kept at y = 0.
                target.y = 0f;
                player.currentPosition = target;
            }
        }

        public void Move( int posiId_, Vector3 target )
        {
            positionId = posiId_;
            mUpdate = Update_Move;

            // A fixed 0.1 s eased tween that starts from the current position.
            float duration = 0.1f;
            mTimer.Begin( duration );
            mMoveEndPosition = target;
            mMoveStartPosition = position;
        }

        public void MoveToBasePosition()
        {
            Move( positionId , basePosition );
        }

        public void Initialize( ShUIFormationController.PositionData pd , ShPlayer player_ , Sprite charaSprite )
        {
            mUpdate = Update_Idle;

            // Without a player the button is hidden and keeps its earlier slot and player.
            if( player_ == null )
            {
                gameObject.SetActive( false );
                return;
            }

            gameObject.SetActive( true );

            positionId = pd.formIndex;

            player = player_;

            SetPosition( pd.formId );

            lineId = pd.line;

            m_imageCharacter.sprite = charaSprite;            
        }

        public bool IsMoved()
        {
            // Moved means the drag went past half the button width, e.g. over 50 px for a button
            // 100 px wide.
            if( dragVector.magnitude > mRTform.sizeDelta.x * 0.5f )
            {
                return true;
            }
            return false;
        }

        public void SetPosition( PlayerFormId formid )
        {
            positionId = (int)formid;
            basePosition = controller.GetPosition( positionId );
            // Snaps at once and cancels any tween by setting both ends to the new spot and
            // returning to idle.
            position = basePosition;

            mMoveEndPosition = position;
            mMoveStartPosition = position;

            mUpdate = Update_Idle;

            transform.localScale = controller.GetButtonScale( positionId );
        }

	}
}
