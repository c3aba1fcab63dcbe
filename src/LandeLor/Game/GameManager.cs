/*
 * Builds and holds the game's long-lived runtime services. Create instantiates the prefab at most
 * once under the name "GameManager". Awake keeps it across scene loads, stores the static instance
 * and runs Initialize, which creates singletons, the font, UI canvases, fader, system popup,
 * letterbox, web view and other managers in a fixed order. The static helpers reach these through
 * Instance and quietly do nothing until Awake has run. The indicator and tips windows are loaded
 * later by coroutines that wait for the asset callback and then for readiness. A PlayerPrefs flag
 * written on pause and read at startup sets forceQuit, and memory size and measured fps classify
 * the device.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.uGUI;
using LandeLor.Core;
using LandeLor.Game.Common;

namespace LandeLor.Game
{
	/// <summary>
	/// ゲームのコントローラ.
	/// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Device memory class chosen by InitializeMemoryInfo; isLowMemory relies on this order,
        /// treating every value after Full as low.
        /// </summary>
        public enum MemorySize
        {
            Full,
            Low,
            Bad,
        }
        /// <summary>
        /// Fade duration in seconds used when FadeIn or FadeOut get no argument.
        /// </summary>
        private const float DEFAULT_FADE_TIME = 0.4f;

        [SerializeField]
        private FontManager fontManagerPrefab;

        [Space(10)]
        [SerializeField]
        private UGUILetterBoxController letterboxPrefab;

        [SerializeField]
        private UGUIFader faderPrefab;

		[SerializeField]
		private GameObject popupPrefab;

        [SerializeField]
        private UIAssetManager uiAssetManagerPrefab;

        [SerializeField]
        private FileUpdateManager fileUpdateManagerPrefab;
		
		[SerializeField]
		private TutorialManager tutorialManagerPrefab;

        /// <summary>
        /// Assigned in Awake, so it stays null between Create and the new object's Awake, and the
        /// static helpers test it before use.
        /// </summary>
        static private GameManager mInstance;
        /// <summary>
        /// The scene object that Create found or instantiated; Release destroys it.
        /// </summary>
        static private GameObject mMyObject;
		static bool mAppMode = false;

        public WebView mWebView;
        private WebViewObject mWebViewObj;
        private Action<string> mWebViewCallback;

        /// <summary>
        /// Sibling index of the system popup under the system canvas, recorded in CreateUGUI;
        /// Co_SetupTips decrements it to slot tips in below the popup.
        /// </summary>
        private int mSystemPopupSiblingIndex;

        /// <summary>
        /// Set once at startup by CheckForceQuit; true when the previous session ended without a
        /// pause being recorded.
        /// </summary>
        public static bool forceQuit;

        [SerializeField]
        private Text m_textDebugLog;

        private static string ANDROID_SENDER_ID = "YOUR_ANDROID_SENDER_ID";
        /// <summary>
        /// PlayerPrefs key that holds 1 after a pause and 0 while the game is running.
        /// </summary>
        private static string KEY_PAUSE = "apppause";

		/// <summary>
		/// GameManager.
		/// </summary>
		public static GameManager Instance { get { return mInstance; } }

        public FontManager font { get; private set; }

        public UGUIFader fullscreenFader { get; private set; }

        public PopupWindow systemPopup { get; private set; }

        public UGUILetterBoxController letterbox { get; private set; }

        public UIAssetManager uiAssetManager { get; private set; }

        public FileUpdateManager fileUpdateManager { get; private set; }

        public LandeLor.Game.Dy.CmnLoadingWindow indicator { get; private set; }

        public LandeLor.Game.Dy.CmnTips tips { get; private set; }

        public Canvas systemCanvas { get; private set; }

        public Canvas windowCanvas { get; private set; }

        public Camera windowCanvasCamera { get; private set; }

        public ResumeTimeoutWatcher resumeTimeoutWatcher { get; private set; }

        public FpsCounter fpsCounter { get; private set; }

        /// <summary>
        /// 初期化.
        /// </summary>
		public static void Create(GameObject prefab)
		{
			// Creation only happens once: an existing scene object named "GameManager" is reused,
			// and mInstance is set later by that object's Awake, not here.
			if (null != mInstance) { return; }
			if (null == prefab) { return; }
			mMyObject = GameObject.Find("GameManager");
			if (null == mMyObject)
			{
				mMyObject = Instantiate(prefab) as GameObject;
				mMyObject.name = "GameManager";
			}
		}

		/// <summary>
		/// 解放処理.
		/// </summary>
        public static void Release()
        {
            // Nothing is destroyed until Awake has set the instance; mInstance itself is not
            // cleared here.
            if (null == mInstance) { return; }

            Destroy(mMyObject);
            mMyObject = null;
        }

		/// <summary>
		/// Awake this instance.
		/// </summary>
        void Awake()
        {
			// Passing a component to DontDestroyOnLoad keeps its whole GameObject, with its
			// children, alive across scene loads.
			DontDestroyOnLoad(this);
			mInstance = this;
            // Initialize runs in Awake so the services exist before Start runs on objects loaded
            // together with this one.
            Initialize();
        }

        void Start()
        {
            GameSettings.ApplySound();

			Platform.RegisterRemoteNotification( ANDROID_SENDER_ID );

            // ResumeTimeoutWatcher must be on the same GameObject, because the next line
            // dereferences the result. The watcher starts out disabled.
            resumeTimeoutWatcher = GetComponent<ResumeTimeoutWatcher>();
            resumeTimeoutWatcher.IsValid = false;

			Application.runInBackground = false;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
		void Update()
		{
            // fpsCounter is created in Initialize, so this per-frame tick depends on Awake having
            // run.
            Singleton<IndicatorController>.Instance.Update();

            fpsCounter.Update();
        }

		private void Initialize()
		{
            // All network access is set to HTTPS and screen dimming is turned off before anything
            // else is built.
            AppEnv.useHttps = true;

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Must run before anything reads memorySize or isLowMemory.
            InitializeMemoryInfo();

            // Android版は800x480が基準
            SetupResolution();

            // メッセージマネージャ生成.
            Singleton<MessageManager>.Create();

            // NGワードマネージャ生成.
            Singleton<NGWordManager>.Create();

            // フォント.
            CreateFont();

            // SharedPreference 初期化.
            Platform.InitializePreference( "majigirl" );

            // UGUI.
            CreateUGUI();

            // システムポップアップ.
            Singleton<SystemPopupController>.Create();

            // ユーザデータ初期化.
            UserData.Instance.Initialize();

            // DBデータ・ローダー.
            Singleton<DbLoader>.Create();

			// インジケータ生成.
			Singleton<IndicatorController>.Create();

            // Web
            SetupWebView();

			// ゲーム設定読み込み(サウンドオプション読み込み).
			GameSettings.Instance.Initialize();

            // These managers are created as children of, or attached to, this persistent object,
            // so they survive scene loads with it.
            SystemTextManager.Create(gameObject);

			OpenEventSettingAssetManager.CreateManager(transform);

            UGuiImgFontAssetManager.CreateManager(transform);

            Singleton<TimeUtility>.Create();

            fpsCounter = new FpsCounter();

            CheckForceQuit();
        }

        private void CheckForceQuit()
        {
            // Trace: on first launch the key is missing and is set to 1, so forceQuit is false.
            // The value is then reset to 0 for the running session. OnApplicationPause(true)
            // writes 1. If the process ends while paused, the next launch reads 1 and forceQuit is
            // false. If it ends while running, the next launch reads 0 and forceQuit is true.
            string key = KEY_PAUSE;
            if (!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetInt(key, 1);
            }
            int cnt = PlayerPrefs.GetInt(key);
            if (0 < cnt)
            {
                forceQuit = false;
            }
            else
            {
                forceQuit = true;
            }
            PlayerPrefs.SetInt(key, 0);
            PlayerPrefs.Save();
        }

        private void OnApplicationPause(bool paused)
        {
            string key = KEY_PAUSE;
            // Saved at once because the process may be killed while paused, before any later save.
            if (paused)
            {
                PlayerPrefs.SetInt(key, 1);
            }
            else
            {
                PlayerPrefs.SetInt(key, 0);
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// メモリ量ごとに挙動を変える用
        /// </summary>
        private void InitializeMemoryInfo()
        {
            // systemMemorySize is in megabytes. For example, 512 gives Bad, 900 gives Low, and
            // 1024 or more stays Full.
            memorySize = MemorySize.Full;
            if (SystemInfo.systemMemorySize < 800)
            {
                memorySize = MemorySize.Bad;
            }
            else if (SystemInfo.systemMemorySize < 1024)
            {
                memorySize = MemorySize.Low;
            }
        }

		/// <summary>
		/// 解像度の初期設定セットアップ.
		/// </summary>
        public void SetupResolution(int refreshRate = 0)
        {
			// Android端末は基準サイズを保持
            float w = SystemManager.BaseScreenSize.y/RenderManager.startHeight;
			// The scale factor is capped at 1, so resolution is only ever scaled down. With
			// startHeight 1920, w = 1280/1920 ≈ 0.667 and a 1080x1920 start becomes 720x1280. With
			// startHeight 720, w would be about 1.78 and is clamped to 1.
			w = 1280f / RenderManager.startHeight;
			if( w > 1 )
				w = 1;
			Vector2 screenSize = Vector2.zero;
			screenSize.x = RenderManager.startWidth * w;
			screenSize.y = RenderManager.startHeight * w;
            RenderManager.ChangeResolution( screenSize, refreshRate );
			
			// 更新フレームレート
			if( refreshRate == 0 )
			{
				// A refreshRate of 0 means no explicit rate was given, so the target frame rate
				// defaults to 60.
				Application.targetFrameRate = 60;
			}
			else
			{
				Application.targetFrameRate = refreshRate;
			}
        }

		/// <summary>
		/// Creates the UG.
		/// </summary>
		private void CreateUGUI()
        {

			// UGUI Canvasの生成.
			Canvas systemCnv = CreateCanvasOverlay("Canvas-System");
			// The overlay canvas hosts the system layer (fader, popup, letterbox, and later the
			// indicator and tips). The camera canvas below hosts menu windows.
			systemCanvas = systemCnv;

            // WindowRoot becomes WindowManager.attachSystemObj at the end of this method.
            GameObject windowRoot = new GameObject("WindowRoot");
            windowRoot.SetParent(systemCnv.gameObject, false);

            GameObject cameraGo = new GameObject("WindowCanvasCamera");
            cameraGo.transform.SetParent(transform);
            Camera camera = cameraGo.AddComponent<Camera>();
            // Clearing depth only lets this camera draw over what lower-depth cameras rendered.
            // The culling mask limits it to the UI and FX layers.
            camera.clearFlags = CameraClearFlags.Depth;
            camera.cullingMask = (1 << LayerMask.NameToLayer("UI")) |
                                 (1 << LayerMask.NameToLayer("FX"));
            camera.depth = 10f;
            // The camera and the window canvas both start inactive and are not activated in this
            // file.
            camera.gameObject.SetActive(false);
            windowCanvasCamera = camera;

			Canvas windowCnv = CreateCanvasCamera("Canvas-Window", camera);
			windowCnv.gameObject.layer = LayerMask.NameToLayer("UI");
			// Sorting order 10 replaces the 100 that CreateCanvasCamera set.
			windowCnv.sortingOrder = 10;
			windowCnv.gameObject.SetActive(false);
			windowCanvas = windowCnv;

			// イベントシステム.
			GameObject eventSystemGo = new GameObject("EventSystem");
			// The EventSystem is kept across scene loads like the manager, and input goes through
			// CustomInputModule.
			DontDestroyOnLoad(eventSystemGo);
			eventSystemGo.AddComponent<UnityEngine.EventSystems.EventSystem>();
            eventSystemGo.AddComponent<CustomInputModule>();

			// UIAssetManager.
			UIAssetManager assetManagerClone = 
				Instantiate(uiAssetManagerPrefab) as UIAssetManager;
            assetManagerClone.transform.SetParent(transform, false);
			assetManagerClone.name = "UIAssetManager";
			uiAssetManager = assetManagerClone;

            // FileUpdateManager.
            FileUpdateManager fileUpdateManagerClone =
                Instantiate(fileUpdateManagerPrefab) as FileUpdateManager;
            fileUpdateManagerClone.transform.SetParent(transform, false);
            fileUpdateManagerClone.name = "FileUpdateManager";
            fileUpdateManager = fileUpdateManagerClone;

			// フェーダーの生成.
            var fader = Instantiate(faderPrefab) as UGUIFader;
            fader.transform.SetParent(systemCnv.transform, false);
            // A zero-time fade to clear leaves the screen unobscured at startup.
            fader.Fade(0f, Color.clear);
            fullscreenFader = fader;

			// ポップアップの生成.
			GameObject popupGo = Instantiate(popupPrefab) as GameObject;
			systemPopup = popupGo.GetComponent<PopupWindow>();
			systemPopup.name = "PopupWindow(System)";
			systemPopup.transform.SetParent(systemCnv.transform, false);

            // With only the objects made here, the children are WindowRoot 0, fader 1, popup 2, so
            // 2 is stored. The letterbox is added next at 3.
            mSystemPopupSiblingIndex = systemPopup.transform.GetSiblingIndex();

			// レターボックスの生成.
			letterbox = Instantiate(letterboxPrefab) as UGUILetterBoxController;
			letterbox.transform.SetParent(systemCnv.transform, false);

            // Menus are parented under the window canvas, and system windows under WindowRoot on
            // the overlay canvas.
            WindowManager windowManager = SingletonMonoBehaviour<WindowManager>.Instance;

            windowManager.attachMenuObj = windowCanvas.transform;
            windowManager.attachSystemObj = windowRoot.transform;
        }

        /// <summary>
        /// Both canvas builders match except for render mode and camera. They scale to
        /// SystemManager.BaseScreenSize with Expand, so the canvas is never smaller than that
        /// reference size, and graphics raycasts are not blocked by 2D or 3D objects.
        /// </summary>
        private Canvas CreateCanvasOverlay(string _name)
        {
			GameObject parent = new GameObject(_name);
			parent.transform.SetParent(transform);
			Canvas canvas = parent.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			canvas.pixelPerfect = false;
			canvas.sortingOrder = 100;
			CanvasScaler scaler = parent.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = SystemManager.BaseScreenSize;
			scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
			scaler.referencePixelsPerUnit = 100;
			var ray = parent.AddComponent<UnityEngine.UI.GraphicRaycaster>();
			ray.ignoreReversedGraphics = true;
			ray.blockingObjects = UnityEngine.UI.GraphicRaycaster.BlockingObjects.None;
            return canvas;
        }

        private Canvas CreateCanvasCamera(string _name, Camera _cam)
        {
			GameObject parent = new GameObject(_name);
			parent.transform.SetParent(transform);
			Canvas canvas = parent.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = _cam;
			canvas.pixelPerfect = false;
			canvas.sortingOrder = 100;
			CanvasScaler scaler = parent.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.referenceResolution = SystemManager.BaseScreenSize;
			scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
			scaler.referencePixelsPerUnit = 100;
			var ray = parent.AddComponent<UnityEngine.UI.GraphicRaycaster>();
			ray.ignoreReversedGraphics = true;
			ray.blockingObjects = UnityEngine.UI.GraphicRaycaster.BlockingObjects.None;
            return canvas;
        }

        /// <summary>
        /// フォントを生成.
        /// </summary>
        private void CreateFont()
        {
            // Without a prefab, font stays null. If a child named "Font" already exists, it is
            // kept and the font property is not assigned.
            if (null == fontManagerPrefab) { return; }

            GameObject fontGo = Utility.SearchGameObjectRecursively("Font", transform);
            if (null == fontGo)
            {
                font = Instantiate(fontManagerPrefab) as FontManager;
                DontDestroyOnLoad(font);
                font.name = "Font";
                font.transform.parent = transform;
            }
        }

		/// <summary>
		/// ポップアップの生成.
		/// </summary>
		/// <returns>生成したポップアップ.</returns>
		/// <param name="parent">親.</param>
		public PopupWindow CreatePopupWindow( RectTransform parent )
		{
			// Each call makes a new popup under the given parent, which owns it. Passing false
			// keeps the prefab's local layout.
			GameObject popupObj = Instantiate( popupPrefab ) as GameObject;
			popupObj.transform.SetParent( parent, false );
            PopupWindow popup = popupObj.GetComponent<PopupWindow>();

            return popup;
		}

		/// <summary>
		/// フェードイン
		/// </summary>
        public static void FadeIn(float time = DEFAULT_FADE_TIME)
        {
            if (null == Instance) { return; }
            if (null == Instance.fullscreenFader) { return; }

            // FadeIn fades toward clear and FadeOut toward black, both over the given seconds.
            Instance.fullscreenFader.Fade(time, Color.clear);
        }

		/// <summary>
		/// フェードアウト
		/// </summary>
        public static void FadeOut(float time = DEFAULT_FADE_TIME)
        {
            if (null == Instance) { return; }
            if (null == Instance.fullscreenFader) { return; }
            
            Instance.fullscreenFader.Fade(time, Color.black);
        }

        public static bool IsFading()
        {
            if (null == Instance) { return false; }
            if (null == Instance.fullscreenFader) { return false; }

            return Instance.fullscreenFader.isFading;
        }

		/// <summary>
		/// 瞬間的にフェードを解除.
		/// </summary>
		public static void FadeReset()
        {
            if (null == Instance) { return; }

            // A zero time makes the fader go clear at once.
            Instance.fullscreenFader.Fade(0, Color.clear);
        }

		/// <summary>
		/// レターボックス表示の設定.
		/// </summary>
		/// <param name="display">表示フラグ.</param>
        public static void SetDisplayLetterbox(bool display)
        {
            if (null == Instance) { return; }

            Instance.letterbox.SetVisible(display);
        }

        private void SetupWebView()
        {
            mWebViewObj = new GameObject("WebViewObj").AddComponent<WebViewObject>();
            mWebViewObj.transform.SetParent(transform);

            mWebView = new WebView();
            // Web view messages arrive through WebViewCallback, which forwards them to whatever
            // callback OpenWebView stored.
            mWebView.Initialize(mWebViewObj, WebViewCallback);
        }

        private void WebViewCallback(string msg)
        {
            // Messages are dropped when no callback is set, that is, before any open or after
            // CloseWebView.
            if (null != mWebViewCallback)
            {
                mWebViewCallback(msg);
            }
        }

        /// <summary>
        /// URLを開く
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="screenRect">Screen  rectangle.</param>
        /// <param name="callback">閉じたした時のコールバック</param>
        public void OpenWebView(string url, Rect screenRect, Action<string> callback = null)
        {
            // While a page is visible, further calls are ignored, keeping the earlier URL and
            // callback. The rect components are truncated to whole pixels.
            if (mWebView.visible) { return; }

            mWebViewCallback = callback;
            mWebView.SetScreenRect((int)screenRect.x, (int)screenRect.y, (int)screenRect.width, (int)screenRect.height);
            mWebView.LoadURL(url);
        }

        public void CloseWebView()
        {
            mWebViewCallback = null;
            mWebView.SetVisibility(false);
        }
        
		/// <summary>
		/// チュートリアルマネージャを生成
		/// </summary>
		public static void CreateTutorialManager()
		{
			if (null == Instance) { return; }
			// The tutorial manager is instantiated without a parent, and the instance is not kept
			// here.
			Instantiate( Instance.tutorialManagerPrefab );
		}

		// メニューインジケータ関連
		#region indicator

        public bool isReadyIndicator
        {
            get
            {
                // アイコンが無い場合は、準備ができていない
                if (null == indicator) { return false; }
                // Ready only when the window has loaded and reports isReady.
                if (!indicator.isReady) { return false; }
                return true;
            }
        }

        public void SetupIndicator()
        {
            StartCoroutine(Co_SetupIndicator());
        }

        private IEnumerator Co_SetupIndicator()
        {
            // Clearing the field first keeps isReadyIndicator false during a reload. The loop then
            // polls each frame until the load callback assigns it.
            indicator = null;
            uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnLoadingWindow, loadGO =>
            {
                indicator = loadGO.GetComponent<LandeLor.Game.Dy.CmnLoadingWindow>();
            });
            while (indicator == null)
            {
                yield return null;
            }

            indicator.Setup();

            // 表示準備待ち.
            while (!indicator.isReady) { yield return null; }

            // Once ready, the window is hidden and moved onto the system canvas, the fader's
            // parent, keeping its local layout.
            indicator.isEnabled = false;

            indicator.transform.SetParent(fullscreenFader.transform.parent, false);
        }
		
		#endregion

		// チップ.
		#region tips
        public bool isReadyTips
        {
            get
            {
                // アイコンが無い場合は、準備ができていない
                if (null == tips) { return false; }
                if (!tips.isReady) { return false; }
                return true;
            }
        }

        public void SetupTips()
        {
            StartCoroutine(Co_SetupTips());
        }

        private IEnumerator Co_SetupTips()
        {
            tips = null;
            uiAssetManager.LoadPrefab(UIAssetManager.Type.Tips, loadGO =>
            {
                tips = loadGO.GetComponent<LandeLor.Game.Dy.CmnTips>();
            });
            while (tips == null)
            {
                yield return null;
            }

            tips.Setup();

            // 表示準備待ち.
            while (!tips.isReady) { yield return null; }

            tips.isEnabled = false;

            tips.transform.SetParent(fullscreenFader.transform.parent, false);

            // Trace, with indicator already added: the children are WindowRoot, fader, popup(2),
            // letterbox, indicator, tips. The index drops to 1, so tips move to 1, above
            // WindowRoot but drawn beneath fader and popup. Each further call lowers the index
            // again, never below 0.
            --mSystemPopupSiblingIndex;
            if (0 >= mSystemPopupSiblingIndex)
            {
                mSystemPopupSiblingIndex = 0;
            }
            tips.transform.SetSiblingIndex(mSystemPopupSiblingIndex);
        }
		#endregion

		// AppServer関連
		#region appserver
		static public bool isAppConnect
		{
			get
			{
				return false;
			}

		}
        
        static public void AppModeAction(System.Action action)
        {

        }
        
        static public void ChangeAppMode()
        {
            // Points both the action server and the file server at the APPLICATION type. mAppMode
            // is not changed here.
            AppEnv.actionServerType = AppEnv.ActionServerType.APPLICATION;
            AppEnv.fileServerType = AppEnv.FileServerType.APPLICATION;
        }

		static public void ClearAppMode()
		{
		}

		static public bool IsAppMode()
		{
			return mAppMode;
		}
		#endregion

		// Memory
		#region membory
		static public MemorySize memorySize { get; private set; }
        static public bool isLowMemory
        {
            get
            {
                // True for Low or Bad, false only for Full.
                int mem = (int)memorySize;
                if (mem > (int)MemorySize.Full)
                {
                    return true;
                }
                return false;
            }
        }
		#endregion

        // PC Spec
        #region pc_spec
        public void CheckLowSpec()
        {
            // ゲーム開始画面辺りからフレームレートを計測しておいて、
            // 平均値が閾値以下であれば低スペック
            if (fpsCounter.average < 35.0f)
            {
                // The caller decides when to sample. For example, an average of 30 fps gives true
                // and 40 gives false. isLowSpec stays false until this runs.
                isLowSpec = true;
            }
            else
            {
                isLowSpec = false;
            }
        }
        static public bool isLowSpec { get; private set; }
        #endregion

        #region Utility
        public static void OpenURL(string _url)
        {
            _url = _url.Replace("http://", "https://");
            Application.OpenURL(_url);

            return;
        }
		#endregion
    }
}
