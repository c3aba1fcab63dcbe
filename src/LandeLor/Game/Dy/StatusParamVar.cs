/*
 * Extends StatusParam with a variation item that shows how a value changes. Co_Initialize loads a
 * CmnValuePlusItem prefab, waits for it and for its setup, and parents it under m_attachVariation.
 * Until m_variation exists, the SetNumber overloads update only the base digits and
 * enableVariation reads false. Co_Clear returns the prefab to the asset manager and drops the
 * reference.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;


namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 培養で使う、数字+変動値の管理クラス
    /// </summary>
    public class StatusParamVar : StatusParam
    {
        /// <summary>
        /// 変動の種類
        /// </summary>
        public enum VariationType
        {
            Normal, // 0 通常
            Plus, // 1 プラス
            Minus, // 2 マイナス
        }

        /// <summary>
        /// 変動スペースアタッチ
        /// </summary>
        [SerializeField]
        protected Transform m_attachVariation;
        /// <summary>
        /// 変動
        /// </summary>
        protected CmnValuePlusItem m_variation;
        /// <summary>
        /// 変動の種類
        /// </summary>
        private VariationType m_variationType = VariationType.Normal;

        /// <summary>
        /// 表示中の数値変動
        /// </summary>
        private int m_variationValue;
        /// <summary>
        /// 変動スペースのレイアウト
        /// </summary>
        public AbsoluteLayout attachVariationView { get; private set; }

        /// <summary>
        /// True while Co_Initialize is running. isInitialized becomes true only after the item is
        /// attached and shows 0.
        /// </summary>
        private bool m_isInitializing = false;
        public bool isInitializing { get { return m_isInitializing; } }

        private bool m_isInitialized = false;
        public bool isInitialized { get { return m_isInitialized; } }


        public void Initialize()
        {
            StartCoroutine(Co_Initialize());
        }
        public IEnumerator Co_Initialize()
        {
            m_isInitializing = true;

            // 変動スペースの準備
            var lytRuntime = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
            // The layout view of the attach point, passed to DyUtility.SetParent so the item is
            // attached to it.
            attachVariationView = lytRuntime.FindViewBase(m_attachVariation as RectTransform) as AbsoluteLayout;

            GameObject go = null;
            // The load result arrives through the callback. The loop below checks once per frame
            // until it arrives, and the coroutine never finishes if no object is delivered.
            GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.CmnValuePlusItem, (loadGo)=>
            {
                go = loadGo;
            } );
            while (go == null) { yield return null; }


            // 変動部品の初期化と追加
            m_variation = go.GetComponent<CmnValuePlusItem>();
            // Setup is started with null, and the item is attached only after it reports isReady.
            m_variation.Setup(null);
            while (!m_variation.isReady) { yield return null; }
            DyUtility.SetParent(m_attachVariation, attachVariationView, m_variation.transform, false);

            // 初期数値のセット
            SetNumber(0);

            m_isInitializing = false;
            m_isInitialized = true;
        }

        /// <summary>
        /// 廃棄
        /// </summary>
        /// <returns></returns>
        public IEnumerator Co_Clear()
        {
            if (m_variation != null)
            {
                var go = m_variation.gameObject;
                // The object goes back through the asset manager, and the reference is cleared, so
                // later SetNumber calls update only the base digits.
                GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnValuePlusItem, go);
                m_variation = null;
            }
            yield break;
        }


        /// <summary>
        /// 数値セット
        /// 基本はこれを使う
        /// </summary>
        /// <param name="number"></param>
        public override void SetNumber(int number)
        {
            // 基底処理
            base.SetNumber(number);

            // Without a variation item this behaves like StatusParam.SetNumber.
            if (m_variation != null)
            {
                m_variation.SetNumber(number, false);
            }
        }

        /// <summary>
        /// 数値の変動後を設定したい場合はこれ
        /// </summary>
        public void SetNumber(int _prevNum, int _nextNum)
        {
            // 基底処理
            base.SetNumber(_prevNum);

            if (m_variation != null)
            {
                m_variation.SetNumber(_prevNum, _nextNum, false);
            }
        }


        /// <summary>
        /// [変動の表示・非表示]
        /// </summary>
        public bool enableVariation
        {
            get
            {
                // Reads false and ignores writes until Co_Initialize has created the item, and
                // again after Co_Clear.
                if (m_variation != null)
                {
                    return m_variation.isEnable;
                }
                return false;
            }
            set
            {
                if (m_variation != null)
                {
                    m_variation.isEnable = value;
                }
            }
        }
    }
}
