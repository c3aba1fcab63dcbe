/*
 * Drives a 3D flower-shaped ring of menu panels that opens around a chosen player, can be spun by
 * dragging, and starts a menu transition when a panel is pressed. A per-frame delegate,
 * m_updateDraw, acts as a state machine: Idle, Open, ImageOn, Wait, then Hide and back to Idle.
 * Open and Hide only set m_nextPlayer, and the states react when it differs from m_crntPlayer.
 * Load must finish before the menu opens, because positioning and activation index the panel
 * arrays it fills.
 */
using UnityEngine;
using System;

using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class FlowerMenu : MonoBehaviour
    {
        // 定数
        private const float FLOWER_INTERVAL_ANGLE = 36.0f;
        /// <summary>
        /// Only the panel count from MENU_COUNT is used for layout here.
        /// </summary>
        private const int FLOWER_MODEL_NUM = 8;


        [SerializeField]
        private Animator m_animator;

        /// <summary>
        /// Petal and circle objects are indexed in step with the panels: panel i sits on petal i,
        /// and both are toggled together.
        /// </summary>
        [SerializeField]
        private GameObject[] m_hanabiraObj;

        [SerializeField]
        private GameObject[] m_circleObj;

        [SerializeField]
        private GameObject m_panelRoot;

        [SerializeField]
        private GameObject m_panelParent;

        [SerializeField]
        private Transform m_panelCamera;

        [SerializeField]
        private float m_angleX = 20.0f;

        [SerializeField]
        private float m_angleZ = 30.0f;

        [SerializeField]
        private float m_speedRate = 0.1f;

        [SerializeField]
        private float m_rollBrake = 0.6f;

        [SerializeField]
        private float m_panelY = 0.05f;

        [SerializeField]
        private float m_scale = 0.5f;

        [SerializeField]
        private float m_posYRate = 0.8f;

        /// <summary>
        /// Filled by CoroutineLoad with one billboard parent per menu entry, and destroyed by
        /// Unload.
        /// </summary>
        private GameObject[] m_panelObj = null;

        /// <summary>
        /// Images start disabled and are switched on only in UpdateDrawImageOn, one frame after the
        /// panels become active.
        /// </summary>
        private LanbeTix.Gfx.RawImageEx[] m_panelImage = null;

        /// <summary>
        /// The player the ring is currently shown for; UpdatePosition follows its transform every
        /// frame while open.
        /// </summary>
        private DyPlayer m_crntPlayer = null;

        /// <summary>
        /// Requested target set by Open and cleared by Hide or SetActive(false); the state machine
        /// compares it with m_crntPlayer to decide when to open or close.
        /// </summary>
        private DyPlayer m_nextPlayer = null;

        private Transform m_transform = null;

        private Action m_updateDraw;

        private Vector3 m_slidePosition;

        /// <summary>
        /// Accumulated horizontal drag that UpdatePosition turns into rotation and then damps every
        /// frame.
        /// </summary>
        private float m_slideSpeed;

        private bool m_isSlide;

        private bool m_isControl;

        /// <summary>
        /// Current spin of the ring in degrees, clamped to the range from m_angleMin to m_angleMax
        /// that is set when the menu opens.
        /// </summary>
        private float m_angleY;

        private float m_angleMin;

        private float m_angleMax;

        private DyPlayerManager.PlayerTouchInfo m_touchInfo = new DyPlayerManager.PlayerTouchInfo();

        /// <summary>
        /// Sizes the panel arrays and the sort list, and bounds the loops in Load and Unload.
        /// </summary>
        private readonly int MENU_COUNT = LanbeTix.Utility.EnumCount<eMenu>();

        private enum eMenu
        {
            PROFILE = 0,
            ALBUM,
            TRAINING,
            EFFORT,
            CLOSET,
            EQUIP,
        };

        /// <summary>
        /// This is delegate equality, so the menu counts as open in every state except idle,
        /// including while it hides.
        /// </summary>
        public bool IsOpen { get { return m_updateDraw != UpdateDrawIdle; } }

        public bool IsSlide { get { return m_isSlide; } }

        private void Awake()
        {
            // Scale is applied once here, so changing m_scale later has no effect.
            m_transform = transform;

            m_transform.localScale = new Vector3(m_scale, m_scale, m_scale);

            m_updateDraw = UpdateDrawIdle;

            for (int i = 0; i < m_hanabiraObj.Length; ++i)
            {
                m_hanabiraObj[i].SetActive(false);
                m_circleObj[i].SetActive(false);
            }

            m_panelObj = new GameObject[MENU_COUNT];
            m_panelImage = new LanbeTix.Gfx.RawImageEx[MENU_COUNT];
            // One PanelSort per panel, created once; UpdatePosition overwrites these entries each
            // frame instead of creating new ones.
            m_panelSort = new System.Collections.Generic.List<PanelSort>(MENU_COUNT);
            for (int i = 0; i < MENU_COUNT; ++i)
            {
                m_panelSort.Add(new PanelSort());
            }
        }

        private void Start()
        {
            if (DyScene.Instance != null)
            {
                // Registers itself on the scene so FlowerMenuPanel can reach OnClick_Panel through
                // DyScene.Instance.FlowerMenu.
                DyScene.Instance.FlowerMenu = this;
            }
            // Starts with control off and everything reset to idle; input drags only work after
            // SetActive(true).
            SetActive(false);
        }

        private void Update()
        {
            // Dragging needs control enabled and the pointer not over a UI object.
            bool menuOpen = !LanbeTix.Utility.IsPointerOverGameObject() && m_isControl;

            // The state step runs before positioning, so a state that just became open is
            // positioned in the same frame.
            m_updateDraw();

            if (IsOpen)
            {
                // Spinning is also blocked while the common slide menu is open, but the ring keeps
                // following the player.
                if (menuOpen && !DyScene.Instance.CommonMenu.slideMgr.isOpenMenu)
                {
                    UpdateSlide();
                }
                UpdatePosition();
            }
        }

        public bool IsLoading { get; private set; }

        public void Load()
        {
            StartCoroutine(CoroutineLoad());
        }

        /// <summary>
        /// Loads one panel prefab per menu entry in order, waiting frames until each asynchronous
        /// load reports back; IsLoading is true for the whole run.
        /// </summary>
        System.Collections.IEnumerator CoroutineLoad()
        {
            IsLoading = true;

            Transform parent = m_panelRoot.transform;

            for (int i = 0; i < MENU_COUNT; ++i)
            {
                var parentObj = Instantiate(m_panelParent);
                parentObj.transform.SetParent(parent, false);
                // Each parent billboards toward m_panelCamera, so panels face that camera whatever
                // the ring's rotation.
                parentObj.GetComponent<DyBillboard>().SetTarget(m_panelCamera);

                GameObject panel = null;
                GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.FlowerPanel, (go) => panel = go);

                // The callback sets panel, so the coroutine yields a frame at a time until the
                // prefab arrives.
                while (panel == null)
                {
                    yield return null;
                }

                panel.transform.SetParent(parentObj.transform, false);
                var fmp = panel.GetComponent<FlowerMenuPanel>();
                fmp.SetNumber(i);

                m_panelObj[i] = parentObj;
                m_panelImage[i] = panel.GetComponentInChildren<LanbeTix.Gfx.RawImageEx>(true);
                m_panelImage[i].enabled = false;
            }

            IsLoading = false;
        }

        public void Unload()
        {
            for (int i = 0; i < MENU_COUNT; ++i)
            {
                Destroy(m_panelObj[i]);
                m_panelObj[i] = null;
            }
        }

        /// <summary>
        /// Idle resets the spin, and once a player is requested it computes the angle limits, shows
        /// the model, plays "open" and moves to the open state.
        /// </summary>
        private void UpdateDrawIdle()
        {
            m_isSlide = false;
            m_angleY = 0.0f;

            if (m_nextPlayer != null)
            {
                // With six panels: pass is 126 and overMax is 36 × 5 × 0.5 = 90, so the start
                // angle is -36 and the limits are -126 and 54.
                float pass = FLOWER_INTERVAL_ANGLE * 3.5f;
                float overMax = FLOWER_INTERVAL_ANGLE * (this.GetPanelNum() - 1) * 0.5f;

                m_angleY = -(pass - overMax);

                m_angleMin = m_angleY - overMax;
                m_angleMax = m_angleY + overMax;

                SetActiveModel(true);
                m_crntPlayer = m_nextPlayer;
                m_animator.Play("open");
                m_updateDraw = UpdateDrawOpen;
            }
        }

        private void UpdateDrawOpen()
        {
            // A change of target during the open animation goes straight to hiding.
            if (m_crntPlayer != m_nextPlayer)
            {
                GoHide();
            }
            else if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                // Panels are activated only after the open animation's normalized time reaches 1.
                DyScene.Instance.SetActiveCanvas3D(true);
                SetActivePanel(true);
                m_updateDraw = UpdateDrawImageOn;
            }
        }

        private void UpdateDrawImageOn()
        {
            SetActivePanelImage(true);
            m_updateDraw = UpdateDrawWait;
        }

        /// <summary>
        /// Waits until the target changes. If Open is called with a different player, the menu
        /// hides and Idle then reopens it for the new player.
        /// </summary>
        private void UpdateDrawWait()
        {
            if (m_crntPlayer != m_nextPlayer)
            {
                GoHide();
            }
        }

        /// <summary>
        /// Playing "init" snaps the animation back, and the model is switched off on the next frame
        /// in UpdateDrawHide.
        /// </summary>
        private void GoHide()
        {
            m_animator.Play("init");
            m_updateDraw = UpdateDrawHide;
        }

        private void UpdateDrawHide()
        {
            SetActiveModel(false);
            m_updateDraw = UpdateDrawIdle;
        }

        /// <summary>
        /// A drag counts only while the first touch hits something on the FX2 layer within 100
        /// units. The first hit frame just records the position, and later frames add the negated
        /// horizontal movement to m_slideSpeed.
        /// </summary>
        private void UpdateSlide()
        {
            var info = LanbeTix.InputManager.Instance.GetTouchInfo(0);

            if (info != null)
            {
                int triggerMask = (1 << LayerMask.NameToLayer("FX2"));
                Ray ray = Camera.main.ScreenPointToRay(info.nativePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 100.0f, triggerMask))
                {
                    if (!m_isSlide)
                    {
                        m_isSlide = true;
                    }
                    else
                    {
                        // Moving right by 20 adds -20, which turns the ring toward lower angles.
                        m_slideSpeed += -(info.appPosition.x - m_slidePosition.x);
                    }
                    m_slidePosition = info.appPosition;
                }

                // A drag ends when the touch ends, so the next touch starts a fresh drag with no
                // jump from an old position.
                if (info.isEnded)
                {
                    m_isSlide = false;
                }
            }
        }

        [SerializeField]
        private GameObject m_triggerButton;

        private DyPlayer m_openPlayer;
        /// <summary>
        /// Pairs a panel with its squared distance to the panel camera so UpdatePosition can order
        /// the panels back to front.
        /// </summary>
        private class PanelSort
        {
            public float distance;
            public GameObject obj;
        }

        private System.Collections.Generic.List<PanelSort> m_panelSort;
            
        /// <summary>
        /// Places the ring at the player's height blend, turns it to face the main camera on the
        /// horizontal plane, and applies the tilt and spin. It then moves each panel onto its petal
        /// and reorders the panels by camera distance.
        /// </summary>
        private void UpdatePosition()
        {
            // Speed is damped by m_rollBrake each frame after it is applied. With the defaults, a
            // speed of 50 adds 5 degrees, then 3, then 1.8, and so on, about 12.5 degrees in
            // total.
            m_angleY += m_slideSpeed * m_speedRate;
            m_angleY = Mathf.Clamp(m_angleY, m_angleMin, m_angleMax);
            m_slideSpeed *= m_rollBrake;

            Vector3 pos = m_crntPlayer.Trans.position;
            // The height sits m_posYRate of the way from the player's root to the head; 0.8 puts
            // it near the head.
            pos.y = Mathf.Lerp(m_crntPlayer.Trans.position.y, m_crntPlayer.NeckRoll.Head.position.y, m_posYRate);
            m_transform.position = pos;

            // Zeroing y keeps the ring upright while it turns toward the camera.
            Vector3 vec = Camera.main.transform.position - pos;
            vec.y = 0.0f;
            Quaternion qt = Quaternion.LookRotation(vec);
            m_transform.rotation = qt;

            Quaternion qtY = Quaternion.Euler(0.0f, m_angleY, 0.0f);
            Quaternion qtX = Quaternion.Euler(m_angleX, 0.0f, m_angleZ);
            // In qtX * qtY the spin about Y is applied first in local space, then the fixed X/Z
            // tilt.
            m_animator.transform.localRotation = qtX * qtY;

            for (int i = 0; i < m_panelObj.Length; ++i)
            {
                // Each panel sits at a point 0.1 units along its petal's local negative X, then
                // rises by m_panelY in world space.
                pos = m_hanabiraObj[i].transform.TransformPoint(Vector3.right * -0.1f);
                pos.y += m_panelY;
                m_panelObj[i].transform.position = pos;

                var cameraVec = m_panelCamera.position - pos;
                m_panelSort[i].distance = cameraVec.sqrMagnitude;
                m_panelSort[i].obj = m_panelObj[i];
            }

            // Panels are sorted farthest first, so the sibling order below puts the nearest panel
            // last among its siblings.
            m_panelSort.Sort(SortPanel);

            for (int i = 0; i < m_panelObj.Length; ++i)
            {
                var p = m_panelSort[i];
                p.obj.transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Orders by squared distance, largest first; equal distances compare as 0.
        /// </summary>
        private static int SortPanel(PanelSort a, PanelSort b)
        {
            if(a.distance < b.distance)
            {
                return 1;
            }
            else if(a.distance > b.distance)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Only records the request; UpdateDrawIdle opens the menu on a later frame, and passing
        /// null behaves like Hide for the state machine.
        /// </summary>
        public void Open(DyPlayer player)
        {
            m_nextPlayer = player;
        }

        /// <summary>
        /// Also clears OpenPlayer, which hides the trigger button.
        /// </summary>
        public void Hide()
        {
            m_nextPlayer = null;
            OpenPlayer = null;
        }

        private int GetPanelNum()
        {
            return m_panelObj.Length;
        }

        /// <summary>
        /// Turning off also hides the panels, their images, the 3D canvas and the 3D UI camera.
        /// Turning on enables only the camera and its copy, and the panels come later in
        /// UpdateDrawOpen.
        /// </summary>
        private void SetActiveModel(bool active)
        {
            if (!active)
            {
                SetActivePanel(false);
                SetActivePanelImage(false);
                DyScene.Instance.SetActiveCanvas3D(false);
                DyScene.Instance.SetActive3DUICamera(false);
            }
            else
            {
                DyScene.Instance.SetActive3DUICamera(true);
                DyScene.Instance.Enable3DUICameraCopy(true);
            }

            for (int i = 0; i < this.GetPanelNum(); ++i)
            {
                m_hanabiraObj[i].SetActive(active);
                m_circleObj[i].SetActive(active);
            }
        }

        private void SetActivePanel(bool active)
        {
            for (int i = 0; i < this.GetPanelNum(); ++i)
            {
                if (m_panelObj[i] != null)
                {
                    m_panelObj[i].SetActive(active);
                }
            }
        }

        private void SetActivePanelImage(bool active)
        {
            for (int i = 0; i < m_panelImage.Length; ++i)
            {
                if (m_panelImage[i] != null)
                {
                    m_panelImage[i].enabled = active;
                }
            }
        }

        /// <summary>
        /// Enabling only allows drag input. Disabling also resets the model, the state and both
        /// player references, and snaps the animation to "init".
        /// </summary>
        public void SetActive(bool active)
        {
            m_isControl = active;

            if (!active)
            {
                SetActiveModel(false);
                m_updateDraw = UpdateDrawIdle;
                m_crntPlayer = m_nextPlayer = null;
                m_animator.Play("init");

                OpenPlayer = null;
            }
        }

        public void OnClick_Panel(int number)
        {
            // Panel numbers follow eMenu order, so panel 0 opens the profile and 5 the equipment
            // change; any other number does nothing.
            eMenu menu = (eMenu)number;

            switch (menu)
            {
                case eMenu.PROFILE:
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.Profile, true, m_nextPlayer.CharacterID);
                    break;
                case eMenu.ALBUM:
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.Album, true, m_nextPlayer.CharacterID);
                    break;
                case eMenu.TRAINING:
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.TrainingRoot, true, UIAssetManager.Type.TrainingSelect, m_nextPlayer.CharacterID);
                    break;
                case eMenu.EFFORT:
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.Student, true, UIAssetManager.Type.CrystalChange, m_nextPlayer.CharacterID);
                    break;
                case eMenu.CLOSET:
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.Student, true, UIAssetManager.Type.ClotheChange, m_nextPlayer.CharacterID);
                    break;
                case eMenu.EQUIP:
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.Student, true, UIAssetManager.Type.EquipChange, m_nextPlayer.CharacterID);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Write-only: a non-null player shows the trigger button and null hides it.
        /// </summary>
        public DyPlayer OpenPlayer
        {
            set
            {
                m_openPlayer = value;
                m_triggerButton.SetActive(m_openPlayer != null);
            }
        }

        /// <summary>
        /// Opens the menu for the player stored through OpenPlayer and hides the trigger button.
        /// </summary>
        public void OnTrigger()
        {
            Open(m_openPlayer);
            m_triggerButton.SetActive(false);
        }
    }
}
