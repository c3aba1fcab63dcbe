/*
 * Root of the transmit tree that holds state UI logic depends on. This includes initialization
 * flags set by subclasses, a touch-disable reference count and a list of layouts whose animations
 * are being waited on. Touch is enabled while the count is zero. isPlayingAnim stays true until
 * Update finds every watched layout stopped and drops it.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections.Generic;
	using LanbeTix.Gfx;

	/// <summary>
	/// UIロジック側で管理する必要がある資源を管理するオブジェクト基底クラス
	/// 使用時はAwakeで初期化状態のresource管理テーブルを保持して下さい。
	/// 初期化時は、isInitialized、isInitializingで初期化時の対応を踏んで下さい。
	/// </summary>
	public class TransmitRoot : TransmitObject
	{
		public bool isInitializing
		{
			get
			{
				return m_isInitializing;
			}
			protected set
			{
				m_isInitializing = value;
			}
		}
		public bool isInitialized
		{
			get
			{
				return m_isInitialized;
			}
			protected set
			{
				m_isInitialized = value;
			}
		}	
		/// <summary>
		/// タッチ可能かどうか
		/// </summary>
		public bool isEnableTouch
		{
			get
			{
				// Each add must be matched by a subtract before touch is enabled again.
				return (m_disableTouchRefCount <= 0);
			}
		}
		/// <summary>
		/// アニメーションを再生中かどうか
		/// </summary>
		public bool isPlayingAnim
		{
			get
			{
				return 0 < m_watchAnimAbsList.Count;
			}
		}

		/// <summary>
		/// タッチを無効にする参照カウントを加算
		/// </summary>
		protected void AddTouchDisableRefCount()
		{
			m_disableTouchRefCount++;
		}
		/// <summary>
		/// タッチを無効にする参照カウントを減算
		/// </summary>
		protected void SubTouchDisableRefCount()
		{
			// Clamping at zero means an unmatched subtract does not require an extra add before
			// touch can be disabled again.
			m_disableTouchRefCount--;
			if (m_disableTouchRefCount < 0)
			{
				m_disableTouchRefCount = 0;
			}
		}

		/// <summary>
		/// アニメーションの終了待ちを開始
		/// </summary>
		/// <param name="abs"></param>
		public void StartWatchAnimFinish(AbsoluteLayout abs)
		{
			m_watchAnimAbsList.Add(abs);
		}
		/// <summary>
		/// アニメーションの終了待ちを停止
		/// </summary>
		public void StopWatchAnimFinish(AbsoluteLayout abs)
		{
			for(int index = 0; index < m_watchAnimAbsList.Count; ++index)
			{
				if(m_watchAnimAbsList.Contains(abs))
				{
					m_watchAnimAbsList.Remove(abs);
				}
			}
		}

		protected virtual void Update()
		{
			if(0 < m_watchAnimAbsList.Count)
			{
				for(int index = 0; index < m_watchAnimAbsList.Count; ++index)
				{
					AbsoluteLayout abs = m_watchAnimAbsList[index];
					// Stopped layouts are collected first and removed after the scan, so the list
					// is not changed while it is being indexed.
					if(!abs.IsPlaying())
					{
						m_removeWatchAnimAbsList.Add(abs);
					}
				}

				if (0 < m_removeWatchAnimAbsList.Count)
				{
					for (int index = 0; index < m_removeWatchAnimAbsList.Count; ++index)
					{
						m_watchAnimAbsList.Remove(m_removeWatchAnimAbsList[index]);
					}
					m_removeWatchAnimAbsList.Clear();
				}
			}
		}

		#region private fields
		private bool m_isInitializing;
		private bool m_isInitialized;
		private int m_disableTouchRefCount = 0;
		private List<AbsoluteLayout> m_watchAnimAbsList = new List<AbsoluteLayout>();
        private List<AbsoluteLayout> m_removeWatchAnimAbsList = new List<AbsoluteLayout>();
        #endregion
	}
}
