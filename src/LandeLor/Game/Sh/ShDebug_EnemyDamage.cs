/*
 * Debug panel that times how long the player keeps firing and shows a damage total. Time builds up
 * only in frames where the player controller reports firing, and the text is redrawn each time.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShDebug_EnemyDamage : MonoBehaviour
	{
		[SerializeField] Text textDamage;
		[SerializeField] Text textTime;
		[SerializeField] Button buttonReset;
		[SerializeField] Toggle[] playerFireToggles;
		[SerializeField] GameObject activeRoot;

		float mElapsedTime = 0f;
		long mTotalDamage = 0;

		// Use this for initialization
		void Start()
		{
			ResetData();
		}

		// Update is called once per frame
		void Update()
		{
			if (ShScene.Instance.playerController.IsFiring())
			{
				// Uses ShTimeBehaviour's delta rather than Unity's, so the timer follows that time
				// source.
				mElapsedTime += ShTimeBehaviour.deltaTime;
				UpdateTimeText();
			}
		}

		public void OnClick_Reset()
		{
			ResetData();
			// Besides clearing the counters, reset also brings the player back from a tech skill
			// and restores active enemy health.
			ShScene.Instance.playerController.ReturnFromTechSkill();
			ShEnemyController.Instance.ResetActiveEnemyHealth();
		}

		public void OnToggle_PlayerFire(int id)
		{
		}

		void ResetData()
		{
			mElapsedTime = 0f;
			mTotalDamage = 0;
			UpdateTimeText();
			UpdateDamageText();
		}

		void UpdateTimeText()
		{
			// Two decimals plus a suffix, e.g. 1.234 shows as "1.23秒".
			textTime.text = mElapsedTime.ToString("F2") + "秒";
		}

		void UpdateDamageText()
		{
			textDamage.text = mTotalDamage.ToString();
		}

		public void SetDamage(long damage)
		{
			// Replaces the total rather than adding to it, so callers pass the running sum.
			mTotalDamage = damage;
			UpdateDamageText();
		}
	}
}
