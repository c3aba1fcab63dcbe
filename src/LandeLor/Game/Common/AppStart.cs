/*
 * Static front for the app start flow that holds one AppStartController. Begin caches the
 * singleton instance, End clears it and releases the singleton, and the other methods forward to
 * it. ExecStart, ExecStartFirst and ExecStartTransfer use the cached controller directly, so they
 * need Begin first. The queries, MoveNextPhase and Logined answer with fixed defaults instead when
 * no controller is held.
 */
namespace LandeLor.Game.Common
{
	/// <summary>
	/// App start.
	/// </summary>
	public class AppStart
	{
		public enum Mode
		{
			/// <summary>
			/// 通常
			/// </summary>
			Normal,
			/// <summary>
			/// 初回、やり直し
			/// </summary>
			FirstStart,
			/// <summary>
			/// 引き継ぎ
			/// </summary>
			Transfer,
		}

		public enum Phase
		{
			/// <summary>
			/// Returned by GetCurrentPhase when no controller is held.
			/// </summary>
			Ilegal = -1,
			Login = 0,
			ConfirmTerms,
			MinimumDownload,
			InputName,
			InputShiftCode,
			Start1,		//	チュートリアル挨拶
			Start2,		//	チュートリアル報酬受け取り
			Start3,		//	里センター登場
			Start4,		//	期間限定ガチャ誘導
		}

        /// <summary>
        /// Non-null only between Begin and End; IsExecuting reports exactly this.
        /// </summary>
        private static AppStartController m_ctrl = null;

        //--------------------------------------------
        //  制御流れ用

        /// <summary>
        /// 初回導入フローか
        /// </summary>
        /// <returns></returns>
        public static bool IsFirstStart()
        {
            // A first start is any launch where the user data holds no login ID.
            return !UserData.Instance.HasLoginID();
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        public static void Begin()
        {
            m_ctrl = AppStartController.Instance;
        }

        /// <summary>
        /// 強制終了処理
        /// </summary>
        public static void End()
        {
            // The field is cleared before Release, so IsExecuting is false from here on.
            m_ctrl = null;
            AppStartController.Release();
        }

        /// <summary>
        /// 通常起動
        /// </summary>
        public static void ExecStart()
        {
            m_ctrl.ExecStart();
        }

        /// <summary>
        /// 初回起動
        /// </summary>
        public static void ExecStartFirst()
        {
            m_ctrl.ExecStartFirst();
        }

        /// <summary>
        /// 引き継ぎ起動
        /// </summary>
        public static void ExecStartTransfer()
        {
            m_ctrl.ExecStartTransfer();
        }

        public static bool IsExecuting()
        {
            return m_ctrl != null;
        }

        public static bool IsFinished()
        {
            if (m_ctrl == null)
            {
                // With no controller the flow reads as finished, while IsCompleted returns false,
                // so after End the flow counts as finished but not completed.
                return true;
            }
            return m_ctrl.isFinished;
        }

        public static bool IsCompleted()
        {
            if (m_ctrl == null)
            {
                return false;
            }
            return m_ctrl.isCompleted;
        }

        public static void MoveNextPhase()
        {
            if (m_ctrl == null)
            {
                // Calls made before Begin or after End are ignored.
                return;
            }
            m_ctrl.MoveNextPhase();
        }

        public static bool IsExecutingPhase()
        {
            if (m_ctrl == null)
            {
                return false;
            }

            return m_ctrl.isExecutingPhase;
        }

        public static Phase GetCurrentPhase()
        {
            if (m_ctrl == null)
            {
                return Phase.Ilegal;
            }

            return m_ctrl.currentPhase;
        }

        //--------------------------------------------
        //  通信用

        /// <summary>
        /// ログイン完了
        /// </summary>
        public static void Logined(bool sw)
        {
            if (m_ctrl == null)
            {
                return;
            }
            m_ctrl.SetLogined(sw);
        }
    }
}
