/*
 * Two-stage melee bullet. First a slash effect plays in place for m_slashTime, with the hit volume
 * enabled only mid-swing. Then the bullet jumps ahead of its start position and travels as a sonic
 * wave whose mesh and hit volume grow along curves by distance, while its alpha follows a third
 * curve. Create prepares the mesh, its material and a child slash effect once, and Alloc resets
 * the stages for each use.
 */
using UnityEngine;
using picoFSM;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;
using ViewMeshParameter = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter;
using MeshType = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter.MeshType;

namespace LandeLor.Game.Sh
{
	public class ShBulletObjectPlayer_Slash : ShBulletObjectPlayer 
	{
		[SerializeField]
		private float m_slashTime = 1f;
		[SerializeField]
		private AnimationCurve m_wideCurve;
		[SerializeField]
		private AnimationCurve m_depthCurve;
		[SerializeField]
		private AnimationCurve m_alphaCurve;
		[SerializeField]
		private float m_maxWideSizeDistance;
		[SerializeField]
		private float m_sonicBoomStartOffset = 2f;
		[SerializeField]
		private Vector3 m_slashCollisionSize;
		[SerializeField]
		private ShFxObject[] m_slashFxPrefabs;

		private System.Action mUpdate;
		
		private GameObject		mBulletMesh;
		private ShDemoTimer 	mTimer;
		private float			mSonicBoomTime;
		private Material		mSocicBoomMaterial;
		private ShFxObject		mFxSlash;
		private int				mSlashedCount;

		public override void Create()
		{
			base.Create();
			mBulletMesh = LanbeTix.Utility.SearchGameObjectRecursively("mesh", transform);
			ShTexSheetAnimation texSheet = mBulletMesh.GetComponent<ShTexSheetAnimation>();
			mSocicBoomMaterial = texSheet.material;
			// With poolIndex 5 and three prefabs, prefab 2 is used, so variants are spread across
			// pooled instances.
			int slashFxIndex = poolIndex % m_slashFxPrefabs.Length;
			mFxSlash = Instantiate(m_slashFxPrefabs[slashFxIndex]) as ShFxObject;
			mFxSlash.gameObject.SetActive(false);
			mFxSlash.transform.ResetLocal ();
			mFxSlash.transform.SetParent(transform, false);
			// The effect is scaled to half the collision size.
			mFxSlash.MultiplyStartScale(m_slashCollisionSize * 0.5f);

			mTimer = new ShDemoTimer();
		}

		public override void Alloc()
		{
			base.Alloc();
			mFxSlash.Play();
			mBulletMesh.gameObject.SetActive(false);
			mTimer.Begin(m_slashTime);
			collision.transform.localScale = m_slashCollisionSize;
			mSlashedCount = 0;
			mUpdate = Update_Slash;
		}
		
		protected override bool DoUpdateBegin()
		{
			return true;
		}

		protected override bool DoUpdateMain()
		{
			mUpdate();
			return base.DoUpdateMain();
		}

		/// <summary>
		/// Speed is held at 0 so the bullet stays in place during the slash. With m_slashTime 1 the
		/// hit volume is on from 0.3 to 0.7 seconds, both ends excluded.
		/// </summary>
		private void Update_Slash()
		{
			currentSpeed = 0f;

			float rate = mTimer.ElapsedRate01();
			if(0.3f < rate && rate < 0.7f) {
				// 攻撃判定ON
				collision.gameObject.SetActive(true);
			} else {
				// 攻撃判定OFF
				collision.gameObject.SetActive(false);
			}
			
			if(!mTimer.IsElapsed()) {
				return;
			}

			mFxSlash.gameObject.SetActive(false);
			// The sonic wave starts m_sonicBoomStartOffset units ahead of the start position along
			// moveDirection.
			var pos = startPosition + moveDirection * m_sonicBoomStartOffset;
			ResetPosition(pos);
			collision.gameObject.SetActive(true);
			mBulletMesh.gameObject.SetActive(true);
			ResetLife();
			currentSpeed = initialSpeed;
			mSonicBoomTime = 0f;
			mUpdate = Update_SonicWave;
		}

		/// <summary>
		/// t is the horizontal distance travelled divided by m_maxWideSizeDistance and clamped: 3
		/// units out of 6 gives 0.5, and anything past 6 gives 1. The mesh and the collision share
		/// the curve scale.
		/// </summary>
		private void Update_SonicWave()
		{			
			mSonicBoomTime += ShTimeBehaviour.deltaTime_PauseScale;

			var v = position - startPosition;
			v.y = 0f;

			float t = v.magnitude / m_maxWideSizeDistance;
			t = Mathf.Clamp01(t);

			float wide = m_wideCurve.Evaluate(t);
			float depth = m_depthCurve.Evaluate(t);
			var scale = new Vector3(wide, 1f, depth);
			mBulletMesh.transform.localScale = scale;

			// 攻撃判定のスケール調整
			collision.transform.localScale = scale;

			float alpha = m_alphaCurve.Evaluate(t);
			alpha = Mathf.Clamp01(alpha);
			var col = mSocicBoomMaterial.color;
			col.a = alpha;
			mSocicBoomMaterial.color = col;
		}

	}
}
