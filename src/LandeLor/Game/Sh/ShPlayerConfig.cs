/*
 * Stores tunable player settings in a ScriptableObject asset and exposes the most recently enabled
 * one through a static accessor. The avoid group holds evasion radii and recovery values; the
 * other groups cover damage feedback, formation, drop items, lock-on, tech skills and friend data.
 * Instance is null until an asset has been enabled.
 */
namespace LandeLor.Game.Sh
{
	using UnityEngine;
	
	
	public class ShPlayerConfig : ScriptableObject
	{
		public Vector3				damageHitFxOffset;
		public Vector3				avoidFxOffset;

		public float				modelLocalRotationX = 30.0f;
		public float				modelScale_Front = 1.5f;
		public float				modelScale_Back = 1.4f;
		
		public float				hitbackTime = 0.1f;
		public float				hitbackDistance = 0.2f;
		
		public float				damageInvincibleTime = 0.5f;
		
		public float				damageBlinkTime = 1.5f;
		public float				damageBlinkSpan = 0.07f;
		public Color				damageBlinkColor = Color.white;
		
		public float				paralyzeTime = 1.0f;
		public Color				paralyzeBlinkColor = Color.yellow;
		
		public float				formationChangeTime = 0.5f;
		
		public float				piercingSpeedDecayRate = 0.7f;
		public float				piercingCollisionDisableTime = 0.3f;

		public float				bulletScaleMain = 1.0f;
		public float				bulletScaleSub = 0.5f;

		public float				dropItemSplashTime = 0.5f;
		public float				dropItemSplashMinLength = 1.0f;
		public float				dropItemSplashMaxLength = 2.0f;
		public float				dropItemSpeed = 8.0f;

		public float				fireTargetZOffset = 1.5f;
		public float				fireTargetLimitAngle = 10.0f;

		public float				lockOnTime = 3.0f;
		public float				relockOnTime = 0.5f;

		/// <summary>
		/// The search distance is both the starting radius and the ceiling for recovery. The normal
		/// and emergency radii are scaled per object and capped at the current search radius.
		/// </summary>
		public float				avoidSearchMaxDistance = 3.0f;
		public float				avoidNormalDistance = 2.0f;
		public float				avoidEmergencyDistance = 1.0f;
		public float				avoidPower = 0.2f;
		public float				avoidRecoverValue = 1.0f;
		/// <summary>
		/// Multiplies recovery while in a hard situation, and is read through Instance rather than
		/// a player's own config.
		/// </summary>
		public float				avoidOnlyRecoverRate = 0.1f;

		public float			techSkillStandbyTime = 0.7f;
		public float			techSkillScale = 4.0f;
		public float			techSkillChargeTime = 0.7f;
		public float			techSkillReduceTime = 0.15f;
		public FormationData[]	formData;


		public AnimationCurve	persScaleCurve;
		public float			persScaleStartZ = - 5.0f;

		public FriendCombinationData[]				friendCombData;

		public FriendDownData[]	friendDownData;
		public string[]			friendDownDemoMessageLabels;
		public string			friendDownStartMessageLabel;
		public string			friendDownEndMessageLabel;
		public float			friendDownEffectTime = 10.0f;

		public Color			spSkillBgColor = Color.white;
		
		public float		manualReloadClickTime = 0.2f;
		public float		manualReloadDoubleClickTime = 0.25f;

		private static ShPlayerConfig	mInstance = null;
		public static ShPlayerConfig Instance
		{
			get{ return mInstance; }
		}


		void OnEnable()
		{
			// Each enable replaces the static instance, so the last asset enabled wins.
			mInstance = this;
		}
	}
}
