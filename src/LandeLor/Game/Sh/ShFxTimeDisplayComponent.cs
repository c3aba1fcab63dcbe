/*
 * Shows target only from startTime until endTime seconds after this component is enabled, counting
 * with ShTimeBehaviour.deltaTime.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShFxTimeDisplayComponent : MonoBehaviour
	{
		public GameObject target;
		public float startTime;
		public float endTime = 1f;

		private float mElapsedTime;


		private void Standby()
		{
			mElapsedTime = 0f;
			// A startTime of 0 shows the target as soon as the component is enabled.
			if( 0f < startTime )
			{
				target.SetActive(false);
			}
			else
			{
				target.SetActive(true);
			}
		}

		private void OnEnable()
		{
			Standby();
		}

		private void Update()
		{
			mElapsedTime += ShTimeBehaviour.deltaTime;
			// The end check comes first, so an endTime at or below startTime keeps the target
			// hidden from then on.
			if (mElapsedTime >= endTime)
			{
				target.SetActive(false);
			}
			else if (mElapsedTime >= startTime)
			{
				target.SetActive(true);
			}
		}

	}
}
