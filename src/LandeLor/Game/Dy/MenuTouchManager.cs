/*
 * Keeps two 32-bit layer masks, a master mask and a local mask, and a list of registered touch
 * objects. An object is touchable only when its layer bit is set in both masks. The setters change
 * the masks only; Apply, or registering an object, pushes the combined result into each object's
 * enableLayer. Every write passes through the static SetFlags, which always clears the
 * MenuDefines.Layer.Common bit. Callers switch a single layer off, for example while a popup is
 * open, and switch it back on afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public class MenuTouchManager : LanbeTix.SingletonBehaviour<MenuTouchManager>
    {
        // 全て有効
        private const int FULL_ON = -1;

        // 全て無効
        private const int FULL_OFF = 0;


        /// <summary>
        /// タッチ制御の対象 (メニューのタッチレイヤー)
        /// </summary>
        public enum Target
        {
            /// <summary>
            /// Each member of these nested enums holds the integer value of MenuDefines.Layer.List,
            /// so passing any of them to SetEnableApply(Enum, bool) addresses that same layer bit.
            /// </summary>
            All = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// ガチャ画面でのタッチ制御レイヤー
        /// </summary>
        public enum eTouchType
        {
            Gacha = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// ウィンドウ表示中のタッチ制御レイヤー
        /// </summary>
        public enum TouchType
        {
            WindowRoot = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// チュートリアル例外時のタッチ制御レイヤー
        /// </summary>
        public enum eTouchControlType
        {
            EXCEPTION_TUTORIAL = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// タグ表示中に無効にするレイヤー
        /// </summary>
        public enum TouchDisable
        {
            TAG_DISPLAY = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// ポップアップ表示中のタッチ制御レイヤー
        /// </summary>
        public enum Key
        {
            Popup = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// メニュー遷移中に無効にするレイヤー
        /// </summary>
        public enum NotEnableBit
        {
            TRANSITION_MENU = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// ウィンドウ表示中のタッチ制御レイヤー
        /// </summary>
        public enum ApplyFlag
        {
            GreeTouch = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// 編成画面でのタッチ制御レイヤー
        /// </summary>
        public enum UsageType
        {
            Formation = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// 通信・システム処理中のタッチ制御レイヤー
        /// </summary>
        public enum Request
        {
            System = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// 通常のタッチ領域のレイヤー
        /// </summary>
        public enum TouchArea
        {
            General = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// メニュー操作・排他制御のタッチレイヤー
        /// </summary>
        public enum ApplyType
        {
            Menu = (int)MenuDefines.Layer.List,
            /// <summary>
            /// Menu and Exclusion share one underlying value, so either one converts to the same
            /// layer number.
            /// </summary>
            Exclusion = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// 共通のタッチ制御レイヤー
        /// </summary>
        public enum EnableApply
        {
            Common = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// 操作ブロック用のタッチ制御レイヤー
        /// </summary>
        public enum CategoryType
        {
            Block = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// 詳細画面表示中に無効にするタッチ制御レイヤー
        /// </summary>
        public enum EnableType
        {
            Detail = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// メニュー操作全体のタッチ制御レイヤー
        /// </summary>
        public enum Operation
        {
            ALL = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// 通信中の入力排他制御のタッチレイヤー
        /// </summary>
        public enum ExclusionControl
        {
            EXC_REVERSE_INPUT_REASON_NETWORKING = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// イベントメニューのタッチ制御レイヤー
        /// </summary>
        public enum ApplyCategory
        {
            EventMenu = (int)MenuDefines.Layer.List,
        }

        /// <summary>
        /// メニュー画面のタッチ制御レイヤー
        /// </summary>
        public enum SceneIndex
        {
            Menu = (int)MenuDefines.Layer.List,
        }


        // touch target object.
        private List<IMenuTouchObject> m_touchObjList = new List<IMenuTouchObject>();

        // マスター用
        private int m_touchMasterFlags = FULL_ON;

        // bit flags.
        private int m_touchFlags = FULL_ON;

        /// <summary>
        /// マスターフラグ
        /// </summary>
        public int touchMasterFlags { get { return m_touchMasterFlags; } }

        /// <summary>
        /// Local mask. ApplyToTouchObj ANDs it with touchMasterFlags, so a layer needs its bit set
        /// in both masks to be touchable.
        /// </summary>
        public int touchFlags { get { return m_touchFlags; } }


        /// <summary>
        /// The field initialisers store FULL_ON without going through SetFlags; these calls after
        /// base.Awake pass both masks through it, so the Common bit is cleared in both from the
        /// start.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // 全て有効
            SetMasterFlags(FULL_ON);
            SetFlags(FULL_ON);
        }

        #region Flags 操作系

        /// <summary>
        /// フラグをセット
        /// </summary>
        private static void SetFlags(ref int touchFlags, int flags)
        {
            touchFlags = flags;

            // レイヤー0はメニュー背景と共通レイヤーなので、それだけは有効にできないように処理する
            int layer0Mask = (1 << (int)MenuDefines.Layer.Common);
            // Clearing happens after the assignment, and every setter here routes through this
            // method, so the Common bit can never stay on; if Common were 0, FULL_ON (-1) would be
            // stored as -2, which is every bit except bit 0.
            touchFlags = touchFlags & ~layer0Mask; // 一番下は常に抜けるので、無条件でオフ
        }

        private static void SetEnable(ref int touchFlags, int touchLayer, bool isEnable)
        {
            // C# masks an int shift count to its low five bits, so layer 32 maps back to bit 0 and
            // layer 31 sets the sign bit; only layers 0 to 31 are distinct.
            int value = 1 << touchLayer;

            if (isEnable)
            {
                // This is a read-modify-write through SetFlags, so a request to enable the Common
                // layer sets the bit and then clears it again.
                SetFlags(ref touchFlags, touchFlags | value);
            }
            else
            {
                SetFlags(ref touchFlags, touchFlags & ~value);
            }
        }

        #endregion Flags 操作系



        #region マスターフラグ関連

        /// <summary>
        /// マスターフラグをセット
        /// </summary>
        public void SetMasterFlags(int flags)
        {
            // The master mask is an outer gate: clearing a bit here disables that layer even if
            // the local mask enables it. Nothing reaches the objects until Apply runs.
            SetFlags(ref m_touchMasterFlags, flags);
        }

        /// <summary>
        /// マスターフラグでの全オン
        /// </summary>
        public void DoMasterEnableAll()
        {
            SetMasterFlags(FULL_ON);
        }

        /// <summary>
        /// マスターフラグでの全オフ
        /// </summary>
        public void DoMasterDisableAll()
        {
            // Every layer is masked regardless of the local flags, and the local mask is left
            // untouched, so DoMasterEnableAll followed by Apply brings back the earlier local
            // state.
            SetMasterFlags(FULL_OFF);
        }

        /// <summary>
        /// マスターフラグの有効設定
        /// </summary>
        public void SetMasterEnable(int touchLayer, bool isEnable)
        {
            SetEnable(ref m_touchMasterFlags, touchLayer, isEnable);
        }

        #endregion マスターフラグ関連



        #region ローカルフラグ関連

        /// <summary>
        /// 操作を受け付けないように設定
        /// </summary>
        public void DoDisableAll()
        {
            // Only the local mask changes here; registered objects keep their current state until
            // Apply, which is the extra step the *Apply variant adds.
            SetFlags(FULL_OFF);
        }

        /// <summary>
        /// 操作を受け付けないように設定してから更新
        /// </summary>
        public void DoDisableAllApply()
        {
            DoDisableAll();
            Apply();
        }

        /// <summary>
        /// 全て操作を受け付けるように設定
        /// </summary>
        public void DoEnableAll()
        {
            SetFlags(FULL_ON);
        }

        /// <summary>
        /// 全て操作を受け付けるように設定してから更新
        /// </summary>
        public void DoEnableAllApply()
        {
            DoEnableAll();
            Apply();
        }

        /// <summary>
        /// 指定レイヤーのみを操作できるように設定
        /// </summary>
        public void DoEnableOnly(int touchLayer)
        {
            // The whole local mask is replaced by one bit, so every other layer turns off; passing
            // the Common layer leaves the mask at 0 once SetFlags clears that bit.
            SetFlags((1 << touchLayer));
        }

        /// <summary>
        /// 指定レイヤーのみを操作できるように設定してから更新
        /// </summary>
        public void DoEnableOnlyApply(int touchLayer)
        {
            DoEnableOnly(touchLayer);
            Apply();
        }

        /// <summary>
        /// 指定レイヤーでのタッチ受付設定
        /// </summary>
        /// <param name="touchLayer">対象レイヤー</param>
        /// <param name="isEnable">true で有効、 false で無効</param>
        public void SetEnable(int touchLayer, bool isEnable)
        {
            SetEnable(ref m_touchFlags, touchLayer, isEnable);
        }

        /// <summary>
        /// 指定レイヤーでのタッチ受付設定してから更新
        /// </summary>
        public void SetEnableApply(int touchLayer, bool isEnable)
        {
            SetEnable(touchLayer, isEnable);
            Apply();
        }

        /// <summary>
        /// 指定レイヤー (レイヤー番号を値に持つ列挙) でのタッチ受付設定してから更新
        /// </summary>
        public void SetEnableApply(Enum touchLayer, bool isEnable)
        {
            // Convert.ToInt32 takes the enum's underlying number, so any of the nested enums above
            // resolves to its layer value here.
            SetEnableApply(Convert.ToInt32(touchLayer), isEnable);
        }

        /// <summary>
        /// フラグを反映
        /// </summary>
        public void SetFlags(int flags)
        {
            SetFlags(ref m_touchFlags, flags);
        }

        /// <summary>
        /// フラグを反映してから更新
        /// </summary>
        public void SetFlagsApply(int flags)
        {
            SetFlags(flags);
            Apply();
        }

        #endregion ローカルフラグ関連



        /// <summary>
        /// 反映
        /// </summary>
        public void Apply()
        {
            // Pushes the combined masks to every registered object in list order; call it after
            // any setter whose name has no Apply suffix.
            for (int i = 0; i < m_touchObjList.Count; i++)
            {
                ApplyToTouchObj(m_touchObjList[i]);
            }
        }

        /// <summary>
        /// 反映
        /// </summary>
        public void ApplyToTouchObj(IMenuTouchObject touchObj)
        {
            // Example: master -1 and a local mask with bit 5 cleared give 0 for an object on layer
            // 5, so it is disabled; the master can veto a layer but can never enable one the local
            // mask has cleared.
            bool isEnable = ((touchMasterFlags & touchFlags & (1 << touchObj.touchLayer)) != 0);
            touchObj.enableLayer = isEnable;
        }

        /// <summary>
        /// 登録
        /// </summary>
        public void RegistTouchObjectInHierarchy(Transform root)
        {
            // The root's own component may be null, which RegistTouchObject ignores.
            // GetComponentsInChildren also returns the root's own component and includes inactive
            // objects (true), and the Contains check keeps the root from being added twice.
            RegistTouchObject(root.GetComponent<IMenuTouchObject>());
            var array = root.gameObject.GetComponentsInChildren<IMenuTouchObject>(true);
            for (int i = 0; i < array.Length; i++)
            {
                RegistTouchObject(array[i]);
            }
        }

        /// <summary>
        /// 登録
        /// </summary>
        public bool RegistTouchObject(IMenuTouchObject touchObj)
        {
            // Null and already registered objects return false. A new object gets the current
            // masks at once and does not wait for the next Apply; Contains makes each registration
            // a linear scan.
            if (touchObj != null && m_touchObjList.Contains(touchObj) == false)
            {
                m_touchObjList.Add(touchObj);
                ApplyToTouchObj(touchObj);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 登録 解除
        /// </summary>
        public bool UnregistTouchObject(IMenuTouchObject touchObj)
        {
            if (touchObj != null && m_touchObjList.Contains(touchObj))
            {
                // Removal leaves the object's enableLayer at whatever was last applied; later
                // Apply calls simply no longer reach it.
                m_touchObjList.Remove(touchObj);
                return true;
            }

            return false;
        }
    } // MenuTouchManager
} // LandeLor.Game.Dy
