/*
 * Turns EventSystem pointer events into drag, drop, tap and down callbacks tagged with this box's
 * id. It also forwards drag events to an enclosing ScrollRect so the list still scrolls.
 * OnPointerDown arms a drag and marks the press as inside. OnBeginDrag then fires onBeginDrag, or
 * onOutFocus if no drag was armed, and cancels the pending tap. OnPointerClick fires onTapSelect
 * only if the press stayed inside. Drag and drop callbacks obey the lock flags and the focus
 * button in AnimButtonManager. Down, click and drag start are mirrored to an optional
 * syncAnimButton. The box registers with MenuTouchManager while enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class DragDropBox : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IInitializePotentialDragHandler, IDropHandler, IEndDragHandler, IPointerExitHandler, IEventSystemHandler, IBeginDragHandler, IMenuTouchObject
    {
        public bool isLockDrag = false;
        public bool isLockDrop = false;

        /// <summary>
        /// Dragging is allowed when the box is not locked. If AnimButtonManager has a focus button,
        /// that button must also be this box's syncAnimButton, so focus on any other button blocks
        /// the drag.
        /// </summary>
        public bool isEnableDrag
        {
            get
            {
                bool result = !this.isLockDrag;
                if( LanbeTix.SingletonBehaviour<AnimButtonManager>.Instance.focusButton != null )
                {
                    result = result & (LanbeTix.SingletonBehaviour<AnimButtonManager>.Instance.focusButton == this.syncAnimButton);
                }

                return result;
            }
        }
        /// <summary>
        /// The same rule as isEnableDrag, using isLockDrop, and it is checked on the box being
        /// dropped onto.
        /// </summary>
        public bool isEnableDrop
        {
            get
            {
                bool result = !this.isLockDrop;
                if (LanbeTix.SingletonBehaviour<AnimButtonManager>.Instance.focusButton != null)
                {
                    result = result & (LanbeTix.SingletonBehaviour<AnimButtonManager>.Instance.focusButton == this.syncAnimButton);
                }

                return result;
            }
        }

        public int id
        {
            get { return this.m_id; }
            set { this.m_id = value; }
        }
        /// <summary>
        /// Looked up on first use and then cached. Reset clears the cache so the next read looks it
        /// up again.
        /// </summary>
        public Graphic raycastComponent
        {
            get
            {
                if (this.m_raycastComponent == null)
                {
                    this.m_raycastComponent = this.GetComponent< Graphic >();
                }
                return this.m_raycastComponent;
            }
        }

        public AnimButtonBaseEx syncAnimButton { get; set; }

        /// <summary>
        /// Every callback receives this box's id and the box itself, and the drag and drop ones
        /// also receive the pointer event.
        /// </summary>
        public System.Action<int, DragDropBox, PointerEventData> onBeginDrag { get; set; }
        public System.Action<int, DragDropBox, PointerEventData> onDrag { get; set; }
        public System.Action<int, DragDropBox, PointerEventData> onEndDrag { get; set; }
        public System.Action<int, DragDropBox, PointerEventData> onDrop { get; set; }
        public System.Action<int, DragDropBox> onDown { get; set; }
        public System.Action<int, DragDropBox> onTapSelect { get; set; }
        public System.Action<int, DragDropBox> onPressSelect { get; set; }
        public System.Action<int, DragDropBox> onOutFocus { get; set; }

        public RectTransform rectTransform
        {
            get
            {
                if( this.m_rectTransform == null )
                {
                    this.m_rectTransform = this.GetComponent<RectTransform>();
                }

                return this.m_rectTransform;
            }
        }
        public int touchLayer
        {
            get
            {
                return m_touchLayer;
            }
            set
            {
                m_touchLayer = value;
            }
        }
        /// <summary>
        /// Both setters call UpdateEnable, and the Graphic takes raycasts only while enableLayer
        /// and enableTouch are both true.
        /// </summary>
        public virtual bool enableLayer
        {
            get
            {
                return m_isEnableLayer;
            }
            set
            {
                m_isEnableLayer = value;
                this.UpdateEnable();
            }
        }
        public virtual bool enableTouch
        {
            get
            {
                return m_isEnableTouch;
            }
            set
            {
                m_isEnableTouch = value;
                this.UpdateEnable();
            }
        }

        [SerializeField]
        int m_touchLayer = 1;
        [SerializeField]
        float m_dragThreshold = 0.2f;
        [SerializeField]
        float m_pressSelectThreshold = 0.1f;

        int m_id = -1;

        /// <summary>
        /// Looked up again on every OnPointerDown, so each press forwards to whatever ScrollRect
        /// encloses the box at that time.
        /// </summary>
        ScrollRect m_parentScrollRect;
        Graphic m_raycastComponent;

        float m_delta;
        /// <summary>
        /// Set by OnPointerDown and cleared when a permitted drag ends. It decides whether a drag
        /// start counts as a real drag.
        /// </summary>
        bool m_isDragExec;
        /// <summary>
        /// True while the current press has stayed on the box. Exit, drag start and click each
        /// clear it.
        /// </summary>
        bool m_isPointerDownInRegion = true;

        RectTransform m_rectTransform;

        private bool m_isEnableLayer = true;
        private bool m_isEnableTouch = true;

        /// <summary>
        /// Returns the box to its defaults and drops all callbacks and cached components so it can
        /// be reused. Unity also calls a method named Reset in the editor when the component is
        /// added or reset.
        /// </summary>
        public void Reset()
        {
            this.isLockDrag = false;
            this.isLockDrop = false;
            this.id = -1;
            this.m_parentScrollRect = null;
            this.m_raycastComponent = null;
            this.syncAnimButton = null;
            this.m_delta = 0f;
            this.m_isDragExec = false;
            this.m_isPointerDownInRegion = true;
            this.onBeginDrag = null;
            this.onDrag = null;
            this.onEndDrag = null;
            this.onDrop = null;
            this.onDown = null;
            this.onTapSelect = null;
            this.onPressSelect = null;
            this.onOutFocus = null;
            this.m_rectTransform = null;
            // Set through the properties rather than the fields, so UpdateEnable reapplies
            // raycastTarget after the Graphic cache was cleared.
            this.enableLayer = true;
            this.enableTouch = true;
        }
        /// <summary>
        /// Does nothing when the object has no Graphic component.
        /// </summary>
        protected void UpdateEnable()
        {
            if (this.raycastComponent != null)
            {
                this.raycastComponent.raycastTarget = this.enableLayer && this.enableTouch;
            }
        }

        /// <summary>
        /// Registration is skipped when no MenuTouchManager instance exists, and OnDisable mirrors
        /// this on the way out.
        /// </summary>
        void OnEnable()
        {
            if (SingletonBehaviour<MenuTouchManager>.HasInstance)
            {
                SingletonBehaviour<MenuTouchManager>.Instance.RegistTouchObject(this);
            }
        }

        void OnDisable()
        {
            if (SingletonBehaviour<MenuTouchManager>.HasInstance)
            {
                SingletonBehaviour<MenuTouchManager>.Instance.UnregistTouchObject(this);
            }
        }

        public void OnBeginDrag(PointerEventData pointerEventData)
        {
            // Once a drag starts the press no longer counts as a tap, so the click that follows
            // fires nothing.
            this.m_isPointerDownInRegion = false;
            if (this.isEnableDrag)
            {
                // A drag that starts without an armed drag fires onOutFocus instead of
                // onBeginDrag.
                if( !this.m_isDragExec )
                {
                    if( this.onOutFocus != null )
                    {
                        this.onOutFocus(this.id, this);
                    }
                }
                else if (this.onBeginDrag != null)
                {
                    this.onBeginDrag(this.id, this, pointerEventData);
                }
            }

            // A child that handles drag events keeps them from reaching the ScrollRect, so they
            // are passed on here to keep scrolling working. The same is done in OnDrag, OnEndDrag
            // and OnInitializePotentialDrag.
            if (this.m_parentScrollRect != null)
            {
                this.m_parentScrollRect.OnBeginDrag(pointerEventData);
            }

            // The synced button is told the pointer has exited as soon as a drag begins.
            if( this.syncAnimButton != null )
            {
                this.syncAnimButton.OnExit(pointerEventData);
            }
        }

        public void OnDrag(PointerEventData pointerEventData)
        {
            if (this.isEnableDrag)
            {
                if ( this.m_isDragExec )
                {
                    if (this.onDrag != null)
                    {
                        this.onDrag(this.id, this, pointerEventData);
                    }
                }
            }

            if (this.m_parentScrollRect != null)
            {
                this.m_parentScrollRect.OnDrag(pointerEventData);
            }
        }

        public void OnEndDrag(PointerEventData pointerEventData)
        {
            if (this.isEnableDrag)
            {
                if( this.m_isDragExec )
                {
                    if (this.onEndDrag != null)
                    {
                        this.onEndDrag(this.id, this, pointerEventData);
                    }

                    // The flag is only cleared when dragging is still allowed at the end.
                    // Otherwise it stays set until the next OnPointerDown.
                    this.m_isDragExec = false;
                }
            }

            if (this.m_parentScrollRect != null)
            {
                this.m_parentScrollRect.OnEndDrag(pointerEventData);
            }
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            this.m_delta = 0f;
            this.m_isDragExec = true;
            this.m_isPointerDownInRegion = true;

            // The ScrollRect forwarded to is refreshed on each press.
            this.m_parentScrollRect = LayoutUGUIUtility.GetParentComponent<ScrollRect>(this.transform);

            if (this.onDown != null)
            {
                this.onDown(this.id, this);
            }

            // The synced button receives the same down event as this box.
            if ( this.syncAnimButton != null )
            {
                this.syncAnimButton.OnDown(pointerEventData);
            }
        }

        public void OnPointerExit(PointerEventData pointerEventData)
        {
            // Leaving the box cancels the pending tap, even if the pointer comes back before
            // release.
            this.m_isPointerDownInRegion = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A tap fires only if the pointer stayed on the box from down to click. The flag is
            // then cleared either way, so a further click without a new down does nothing.
            if ( this.m_isPointerDownInRegion )
            {
                if ( this.onTapSelect != null )
                {
                    this.onTapSelect(this.id, this);
                }

                if ( this.syncAnimButton != null )
                {
                    this.syncAnimButton.OnClick(eventData);
                }
            }

            this.m_isPointerDownInRegion = false;
        }

        public void OnDrop(PointerEventData pointerEventData)
        {
            // Both the lock and the focus check apply to this box as the drop target, not to the
            // box being dragged.
            if( this.isEnableDrop )
            {
                if ( this.onDrop != null )
                {
                    this.onDrop(this.id, this, pointerEventData);
                }
            }
        }

        /// <summary>
        /// Uses the ScrollRect found in OnPointerDown, so it does nothing if no press has set one.
        /// </summary>
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (this.m_parentScrollRect != null)
            {
                this.m_parentScrollRect.OnInitializePotentialDrag(eventData);
            }
        }
    }
}   // namespace LandeLor.Game.Dy
