/*
 * Extends a stat row with a variation number that is loaded at runtime. Initialize starts a
 * coroutine that requests the CmnValuePlusItem prefab and waits for the load callback. It then
 * waits until the item reports ready, parents it under m_attachVariation and sets it to zero.
 * Callers can poll isInitializing and isInitialized to see when the item exists, and
 * SetVariationValue does nothing until then.
 */
using UnityEngine;
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class StdStatusParamVar : StdStatusParam
	{
		/// <summary> 変動値のアタッチ先. </summary>
		[SerializeField]
		protected Transform m_attachVariation;

		/// <summary> 変動値. </summary>
		protected CmnValuePlusItem m_variation;

		/// <summary> 初期化中かどうか. </summary>
		private bool m_isInitializing = false;
		public bool isInitializing { get { return m_isInitializing; } }

		/// <summary> 初期化が完了しているかどうか. </summary>
		private bool m_isInitialized = false;
		public bool isInitialized { get { return m_isInitialized; } }

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize()
		{
			StartCoroutine(Co_Initialize());
		}

		public IEnumerator Co_Initialize()
		{
			m_isInitializing = true;

			// 変動値アイテム.
			GameObject go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnValuePlusItem, (loadGo) =>
			{
				go = loadGo;
			});
			// The load result arrives through the callback, which may come in a later frame, so
			// the coroutine polls go each frame.
			while (go == null)
			{
				yield return null;
			}
			m_variation = go.GetComponent<CmnValuePlusItem>();
			m_variation.Setup();

			while (!m_variation.isReady)
			{
				yield return null;
			}

			// The item is attached only once it is ready, so it never appears half set up.
			DyUtility.SetParent(m_attachVariation, m_variation.transform, false);

			// Starts the variation at zero so that no stale value shows.
			SetVariationValue(0);

			m_isInitializing = false;
			m_isInitialized = true;
		}

		/// <summary>
		/// セットアップ.
		/// </summary>
		public void SetVariationValue(int value)
		{
			if (m_variation != null)
			{
				m_variation.SetNumber(value);
			}
		}
	}
}
