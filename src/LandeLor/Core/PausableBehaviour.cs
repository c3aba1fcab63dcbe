using UnityEngine;

namespace LandeLor.Core
{
	/// <summary>
	/// ポーズに対応した MonoBehaviour.
	/// isPause が立っている間は PausableUpdate の代わりに PausableInPause を呼び、
	/// ポーズに入った時に PausableBegin、抜けた時に PausableEnd を呼ぶ.
	/// </summary>
	public class PausableBehaviour : MonoBehaviour
	{
		/// <summary>全体のポーズ状態.</summary>
		public static bool isPause { get; set; }

		bool mInPause;

		void Awake()
		{
			PausableAwake();
		}

		void Start()
		{
			PausableStart();
		}

		void Update()
		{
			if (isPause)
			{
				if (!mInPause)
				{
					mInPause = true;
					PausableBegin();
				}
				PausableInPause();
			}
			else
			{
				if (mInPause)
				{
					mInPause = false;
					PausableEnd();
				}
				PausableUpdate();
			}
		}

		/// <summary>Awake 時の処理.</summary>
		protected virtual void PausableAwake()
		{
		}

		/// <summary>Start 時の処理.</summary>
		protected virtual void PausableStart()
		{
		}

		/// <summary>ポーズしていない間の毎フレーム処理.</summary>
		protected virtual void PausableUpdate()
		{
		}

		/// <summary>ポーズ中の毎フレーム処理.</summary>
		protected virtual void PausableInPause()
		{
		}

		/// <summary>ポーズに入った時の処理.</summary>
		protected virtual void PausableBegin()
		{
		}

		/// <summary>ポーズから抜けた時の処理.</summary>
		protected virtual void PausableEnd()
		{
		}
	}
}
