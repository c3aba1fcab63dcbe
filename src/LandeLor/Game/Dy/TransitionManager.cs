/*
 * Keeps one shared, lazily loaded instance per transition screen type and decides where such
 * screens sit in the hierarchy. Create loads a prefab through the UI asset manager in a coroutine,
 * waits for its TransitionRoot to finish preparing, caches it by type and passes it to the
 * callback. Get, Delete and DeleteAll read or release that cache. Placement methods parent a
 * screen under the common menu's node, the canvas, or the front or back node; the canvas path
 * keeps back first and front last among the canvas children. Menu masks are loaded fresh on each
 * request and not cached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
    public class TransitionManager : MonoBehaviour
    {
        /// <summary>自身のインスタンス.</summary>
        public static TransitionManager m_instance = null;

        /// <summary>遷移画面を配置するキャンバス.</summary>
        [SerializeField]
        Canvas m_canvas = null;

        /// <summary>前面ノードの取得.</summary>
        public static Transform front { get { return m_instance != null ? m_instance.m_front.transform : null; } }

        /// <summary>後面ノードの取得.</summary>
        public static Transform back { get { return m_instance != null ? m_instance.m_back.transform : null; } }

        /// <summary>生成済みの遷移画面のインスタンス.</summary>
        Dictionary<int, TransitionRoot> m_instanceList = new Dictionary<int, TransitionRoot>(549);

        /// <summary>
        /// 遷移画面の生成.
        /// </summary>
        /// <param name="transition">Transition.</param>
        /// <param name="callback">Callback.</param>
        public static void Create(UIAssetManager.Type transition, System.Action<TransitionRoot> callback)
        {
            m_instance.CreateImpl(transition, callback);
        }
        void CreateImpl(UIAssetManager.Type transition, System.Action<TransitionRoot> callback)
        {
            StartCoroutine(CoroutineCreate(transition, callback));
        }
        IEnumerator CoroutineCreate(UIAssetManager.Type transition, System.Action<TransitionRoot> callback)
        {
            int transitionNo = (int)transition;
            TransitionRoot transitionInstance = null;
            // On a cache hit the coroutine never yields, and StartCoroutine runs a coroutine up to
            // its first yield, so the callback fires before Create returns.
            if (!m_instanceList.TryGetValue(transitionNo, out transitionInstance))
            {
                GameObject instantiateGO = null;
                GameManager.Instance.uiAssetManager.LoadPrefab(transition, (loadGO) => { instantiateGO = loadGO; });
                // Polls once per frame until the load callback delivers the object; if it never
                // does, this coroutine keeps waiting.
                while (instantiateGO == null) { yield return null; }

                transitionInstance = instantiateGO.GetComponent<TransitionRoot>();

                transitionInstance.Setup();
                while (transitionInstance.IsPreparing) { yield return null; }

                // The key is added only here, after loading and preparation, so a second Create
                // for the same type begun before this point loads again and Dictionary.Add throws
                // on the existing key.
                m_instanceList.Add(transitionNo, transitionInstance);
            }

            callback.Invoke(transitionInstance);
        }

        /// <summary>
        /// 遷移画面の破棄.
        /// </summary>
        /// <param name="transition">Transition.</param>
        public static void Delete(UIAssetManager.Type transition)
        {
            m_instance.DeleteImpl(transition);
        }
        void DeleteImpl(UIAssetManager.Type transition)
        {
            int transitionNo = (int)transition;
            TransitionRoot transitionInstance;
            if (m_instanceList.TryGetValue(transitionNo, out transitionInstance))
            {
                // PreDelete runs while the screen is still registered, then the entry is dropped
                // before the object goes back to the asset manager; types never created do
                // nothing.
                transitionInstance.PreDelete();
                m_instanceList.Remove(transitionNo);
                GameManager.Instance.uiAssetManager.FreePrefab(transition, transitionInstance.gameObject);
            }
        }

        public static TransitionRoot Get(UIAssetManager.Type transition)
        {
            return m_instance.GetImpl(transition);
        }
        TransitionRoot GetImpl(UIAssetManager.Type transition)
        {
            int transitionNo = (int)transition;
            TransitionRoot transitionInstance = null;
            // Yields null for a type never created, already deleted, or still loading.
            m_instanceList.TryGetValue(transitionNo, out transitionInstance);
            return transitionInstance;
        }

        /// <summary>
        /// 遷移画面の全破棄.
        /// </summary>
        public static void DeleteAll()
        {
            m_instance.DeleteAllImpl();
        }

        /// <summary>
        /// 遷移画面の全破棄.
        /// </summary>
        public void DeleteAllImpl()
        {
            // Keys are copied out first because DeleteImpl removes entries, and changing a
            // Dictionary while enumerating its Keys throws InvalidOperationException.
            var array = new int[m_instanceList.Count];
            m_instanceList.Keys.CopyTo(array, 0);
            for (int i = 0; i < array.Length; i++)
            {
                UIAssetManager.Type type = (UIAssetManager.Type)array[i];
                DeleteImpl(type);
            }
        }

        /// <summary>
        /// メニューマスクの取得.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void GetUnuseMenuMask(System.Action<CmnMenuMask> callback)
        {
            m_instance.GetUnuseMenuMaskImp(callback);
        }
        void GetUnuseMenuMaskImp(System.Action<CmnMenuMask> callback)
        {
            StartCoroutine(CoroutineGetUnuseMenuMask(callback));
        }
        IEnumerator CoroutineGetUnuseMenuMask(System.Action<CmnMenuMask> callback)
        {
            // Unlike Create, each call loads a new mask and keeps no reference, so the receiver
            // owns it and hands it back through FreeMenuMask.
            CmnMenuMask instance = null;
            GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, (loadGO) => { instance = loadGO.GetComponent<CmnMenuMask>(); });
            while (instance == null) { yield return null; }

            instance.Setup(null);
            while (!instance.isReady) { yield return null; }

            callback.Invoke(instance);
        }
        public static void FreeMenuMask(CmnMenuMask mask)
        {
            if (mask != null)
            {
                GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, mask.gameObject);
            }
        }

        public static void TrySetMenuNode(GameObject go)
        {
            // Falls back to the canvas when the common menu cannot take the object, so either way
            // the object gets a parent.
            if (!SetMenuNode(go))
            {
                SetCanvas(go);
            }
        }
        public static void TrySetMenuNode(UIAssetManager.Type transition)
        {
            TransitionRoot transitionInstance = Get(transition);
            // The type-based overloads do nothing, or return false, when that type has no created
            // screen.
            if (transitionInstance != null)
            {
                TrySetMenuNode(transitionInstance.gameObject);
            }
        }

        public static bool SetMenuNode(GameObject go)
        {
            return m_instance.SetMenuNodeImpl(go);
        }
        public static bool SetMenuNode(UIAssetManager.Type transition)
        {
            TransitionRoot transitionInstance = Get(transition);
            if (transitionInstance != null)
            {
                return m_instance.SetMenuNodeImpl(transitionInstance.gameObject);
            }

            return false;
        }
        bool SetMenuNodeImpl(GameObject go)
        {
            CommonMenu2 menu = Get(UIAssetManager.Type.CommonMenu2) as CommonMenu2;
            // The common menu must be a created CommonMenu2 not reserved for destruction, and a
            // DyScene must exist; otherwise false lets TrySetMenuNode use the canvas.
            if (DyScene.Instance != null && menu != null && !menu.isReserveDestroy)
            {
                go.transform.SetParent(menu.menuNode, false);
                return true;
            }

            return false;
        }

        public static Canvas GetCanvas()
        {
            if (m_instance != null)
            {
                return m_instance.m_canvas;
            }

            return (null);
        }

        public static void SetCanvas(GameObject go)
        {
            m_instance.SetCanvasImpl(go);
        }
        public static void SetCanvas(UIAssetManager.Type transition)
        {
            TransitionRoot transitionInstance = Get(transition);
            if (transitionInstance != null)
            {
                m_instance.SetCanvasImpl(transitionInstance.gameObject);
            }
        }
        void SetCanvasImpl(GameObject go)
        {
            // Reparenting appends the object as last child, then back moves first and front last,
            // so it lands between them and uGUI draws it above back and below front. Example:
            // [back, A, front] plus B gives [back, A, front, B], then [back, A, B, front].
            go.transform.SetParent(m_canvas.transform, false);
            m_back.transform.SetAsFirstSibling();
            m_front.transform.SetAsLastSibling();
        }

        public static void SetCanvasFront(GameObject go)
        {
            m_instance.SetCanvasImplFront(go);
        }
        public static void SetCanvasFront(UIAssetManager.Type transition)
        {
            TransitionRoot transitionInstance = Get(transition);
            if (transitionInstance != null)
            {
                m_instance.SetCanvasImplFront(transitionInstance.gameObject);
            }
        }
        void SetCanvasImplFront(GameObject go)
        {
            // No sibling reordering here; the object goes last under the front node, drawn above
            // that node's earlier children.
            go.transform.SetParent(m_front.transform, false);
        }

        public static void SetCanvasBack(GameObject go)
        {
            m_instance.SetCanvasImplBack(go);
        }
        public static void SetCanvasBack(UIAssetManager.Type transition)
        {
            TransitionRoot transitionInstance = Get(transition);
            if (transitionInstance != null)
            {
                m_instance.SetCanvasImplBack(transitionInstance.gameObject);
            }
        }
        void SetCanvasImplBack(GameObject go)
        {
            go.transform.SetParent(m_back.transform, false);
        }

        /// <summary>
        /// MonoBehaviour standard Awake function
        /// </summary>
        public void Awake()
        {
            if (m_instance == null)
            {
                m_instance = this;
            }
        }

        /// <summary>前面ノード.</summary>
        [SerializeField]
        GameObject m_front = null;
        /// <summary>後面ノード.</summary>
        [SerializeField]
        GameObject m_back = null;
    }
}
