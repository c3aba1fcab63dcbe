/*
 * Drives a player laser beam that fades and widens in over startTime, follows moveDirection and
 * checks hits while active, then fades and narrows out over endTime once RequireEnd is called.
 * Standby sizes the beam, picks the renderer set and runs the first begin step. DoUpdateBegin,
 * DoUpdateMain and DoUpdateEnd share one ShDemoTimer, restarted at each hand-off, and its elapsed
 * rate feeds the easing functions. LaserRenderer holds copies of the beam materials for two child
 * renderers and swaps between main and fade looks. IsEnd and RequireEnd let outside code stop the
 * beam and poll for its finish.
 */
using UnityEngine;
using System.Collections.Generic;
using picoFSM;
using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using LandeLor.Game.Menu;
using ViewMeshParameter = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter;
using MeshType = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter.MeshType;

namespace LandeLor.Game.Sh
{
	public class ShBulletObjectPlayerLaser : ShBulletObjectPlayer 
	{
		/// <summary>
		/// Fixed Z length of the beam in local scale, used at Standby and on every scale update, so
		/// easing only ever changes the width.
		/// </summary>
		private const float LENGTH = 15f;

		/// <summary>
		/// Each array is indexed by renderer setup order, 0 for the "Transparent" child and 1 for
		/// the "Add" child, so the material arrays need at least two entries.
		/// </summary>
		[System.Serializable]
		public class MaterialInfo 
		{
			public Material[] mainMaterial;
			public int mainSlices;
			public float mainSliceChangeTime;
			public Material[] fadeMaterial;
			public int fadeSlices;
			public float fadeSliceChangeTime;
		}

		/// <summary>
		/// Wraps the two child renderers of one beam and holds material copies made with
		/// Material.Instantiate from a MaterialInfo, so alpha writes go to these copies rather than
		/// to the MaterialInfo assets.
		/// </summary>
		private class LaserRenderer 
		{
			private class RenderInfo 
			{
				public Renderer renderer;
				public Material mainMaterial;
				public Material fadeMaterial;
				public ShBulletLaserTexture laserTex;

				/// <summary>
				/// Destroys only the material copies; the renderer and laser texture components are
				/// not destroyed here.
				/// </summary>
				public void Destroy() 
				{
					if(null != mainMaterial) {
						GameObject.Destroy(mainMaterial);
						mainMaterial = null;
					}
					if(null != fadeMaterial) {
						GameObject.Destroy(fadeMaterial);
						fadeMaterial = null;
					}
				}
			}

			private MaterialInfo mMaterialInfo;
			private List<RenderInfo> mRenderList;

			public LaserRenderer(GameObject rootObj, MaterialInfo mi) 
			{
				mMaterialInfo = mi;
				mRenderList = new List<RenderInfo>(2);

				SetupRenderer("Transparent", rootObj.transform);
				SetupRenderer("Add", rootObj.transform);
			}

			/// <summary>
			/// The current list count becomes the material index, so the call order in the
			/// constructor decides which MaterialInfo entry each child uses.
			/// </summary>
			private void SetupRenderer(string objname, Transform rootTform) 
			{
				int i = mRenderList.Count;

				var obj = LanbeTix.Utility.SearchGameObjectRecursively(objname, rootTform); 
				var renderInfo = new RenderInfo();
				renderInfo.laserTex = obj.GetComponent<ShBulletLaserTexture>();
				renderInfo.renderer = obj.GetComponent<Renderer>();
				renderInfo.mainMaterial = Material.Instantiate(mMaterialInfo.mainMaterial[i]);
				renderInfo.fadeMaterial = Material.Instantiate(mMaterialInfo.fadeMaterial[i]);
				mRenderList.Add(renderInfo);
			}

			/// <summary>
			/// Clears the list after destroying the copies, so a second call does nothing.
			/// </summary>
			public void Destroy() 
			{
				for(int i=0; i<mRenderList.Count; ++i) {
					var ri = mRenderList[i];
					ri.Destroy();
				}
				mRenderList.Clear();
			}

			private void ForEach(System.Action<RenderInfo> action) 
			{
				for(int i=0; i<mRenderList.Count; ++i) {
					var ri = mRenderList[i];
					action(ri);
				}				
			}

			/// <summary>
			/// Switches both renderers to their main copy and restarts the texture slice animation
			/// with the main slice count and interval.
			/// </summary>
			public void ChangeMainMaterial() 
			{
				ForEach((ri) => {
					ri.renderer.material = ri.mainMaterial;
					ri.laserTex.Setup(mMaterialInfo.mainSlices, mMaterialInfo.mainSliceChangeTime);
				});
			}

			public void ChangeFadeMaterial() 
			{
				ForEach((ri) => {
					ri.renderer.material = ri.fadeMaterial;
					ri.laserTex.Setup(mMaterialInfo.fadeSlices, mMaterialInfo.fadeSliceChangeTime);
				});
			}

			/// <summary>
			/// Writes only the alpha channel and keeps each material's RGB.
			/// </summary>
			public void SetMaterialAlpha(float alpha) 
			{
				ForEach((ri) => {
					var col = ri.renderer.material.color;
					col.a = alpha;
					ri.renderer.material.color = col;
				});
			}
		}
		
		public float width = 1f;
		public float startTime = 0.3f;
		public LanbeTix.Math.Tween.EasingFunc	startAlphaFunc; 
		public LanbeTix.Math.Tween.EasingFunc	startScaleFunc;
		
		public float endTime = 0.5f;
		public LanbeTix.Math.Tween.EasingFunc	endAlphaFunc;
		public LanbeTix.Math.Tween.EasingFunc	endScaleFunc;
		
		public Vector3		bulletScale { get; private set; }
		public MaterialInfo defaultInfo;
		
		/// <summary>
		/// Shared by the begin and end phases: Standby starts it with startTime and DoUpdateMain
		/// restarts it with endTime.
		/// </summary>
		private ShDemoTimer mTimer;
		private bool		mIsEnd;
		/// <summary>
		/// Set by RequireEnd and consumed by DoUpdateMain; Standby clears it so a reused bullet
		/// starts without a pending end.
		/// </summary>
		private bool		mRequireEnd;
		/// <summary>
		/// Captured when fading starts and reapplied on every end frame, so the fading beam no
		/// longer turns.
		/// </summary>
		private Quaternion	mEndRotation;
		private Vector3		mStandbyPosition;

		private List<LaserRenderer> mLaserRenderers;
		private LaserRenderer		mCurrentRenderer;
		
		/// <summary>
		/// Only defaultInfo is wrapped, so mLaserRenderers holds one entry and Standby always takes
		/// index 0.
		/// </summary>
		public override void Create ()
		{
			base.Create ();
			mTimer = new ShDemoTimer();
			mLaserRenderers = new List<LaserRenderer>(2);
			mLaserRenderers.Add(new LaserRenderer(objDefault, defaultInfo));
		}

		private void OnDestroy()
		{
			foreach(var laser in mLaserRenderers) {
				laser.Destroy();
			}
			mLaserRenderers.Clear();
		}

		/// <summary>
		/// Example: MakeBulletScale returning 2 gives a local scale of (2, 2, 15). Calling
		/// DoUpdateBegin here applies the start easing straight away instead of waiting for the
		/// next update.
		/// </summary>
		public override void Standby (ShPlayer owner, Vector3 startPosition, Vector3 direction, DbBulletChara db) 
		{
			base.Standby (owner, startPosition, direction, db);

			mStandbyPosition = startPosition;

			float scale = owner.MakeBulletScale();
			var _bulletScale = new Vector3(scale, scale, LENGTH);
			transform.localScale = _bulletScale;
			bulletScale = _bulletScale;

			mCurrentRenderer = mLaserRenderers[0];
			UpdateTransform();
			mCurrentRenderer.ChangeMainMaterial();
			mIsEnd = false;
			mRequireEnd = false;

			mTimer.Begin(startTime);
			DoUpdateBegin();
		}

		/// <summary>
		/// Eases alpha from 0 to 1 and width from 0 to width; isIgnore is cleared, and true
		/// returned, only once the timer has elapsed.
		/// </summary>
		protected override bool DoUpdateBegin()
		{
			UpdateAlpha(startAlphaFunc, 0f, 1f);
			UpdateScale(startScaleFunc, 0f, width);
			UpdateTransform();
			if(mTimer.IsElapsed()) {
				isIgnore = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// On a pending end request it sets isIgnore, swaps to the fade materials, captures the
		/// rotation, restarts the timer with endTime and returns true; otherwise it keeps the beam
		/// aimed and checks hits.
		/// </summary>
		protected override bool DoUpdateMain()
		{
			if(mRequireEnd) {
				isIgnore = true;
				mCurrentRenderer.ChangeFadeMaterial();
				mEndRotation = transform.localRotation;
				mTimer.Begin(endTime);
				return true;
			} else {
				UpdateTransform();
				UpdateHit();
			}
			return false;
		}

		protected override bool DoUpdateEnd()
		{
			UpdateAlpha(endAlphaFunc, 1f, 0f);
			UpdateScale(endScaleFunc, width, 0f);
			transform.localRotation = mEndRotation;
			if(mTimer.IsElapsed()) {
				mIsEnd = true;
				return true;
			}
			return false; 
		}

		/// <summary>
		/// Alpha is halved while the player is not controlable, so an eased 0.8 becomes 0.4.
		/// </summary>
		private void UpdateAlpha(LanbeTix.Math.Tween.EasingFunc easing, float start, float end) 
		{			
			float _alpha = LanbeTix.Math.Tween.Evaluate (easing, start, end, mTimer.ElapsedRate01());
			_alpha *= player.controlable ? 1f : 0.5f;  
			mCurrentRenderer.SetMaterialAlpha(_alpha);
		}
		
		/// <summary>
		/// X is the eased width times bulletScale.x, Y stays 1 and Z stays LENGTH. For example,
		/// width 1, bulletScale.x 2 and an eased 0.5 give (1, 1, 15), which is written to
		/// displayScale while prefabScale is reset to one.
		/// </summary>
		private void UpdateScale(LanbeTix.Math.Tween.EasingFunc easing, float start, float end) 
		{
			float _scale = LanbeTix.Math.Tween.Evaluate (easing, start, end, mTimer.ElapsedRate01());
			Vector3 _v = Vector3.one;
			_v.x = _scale * bulletScale.x;
			_v.z = LENGTH;
			displayScale = _v;
			prefabScale = Vector3.one;
		}

		private void UpdateTransform()
		{
			transform.localRotation = Quaternion.LookRotation(moveDirection);
		}  

		/// <summary>
		/// An inactive object counts as ended, so a caller waiting on an inactive beam sees it as
		/// finished.
		/// </summary>
		public bool IsEnd() 
		{ 
			return gameObject.activeSelf ? mIsEnd : true; 
		}

		/// <summary>
		/// Ignored on an inactive object, so no request is left pending; Standby also resets the
		/// flag.
		/// </summary>
		public void RequireEnd() 
		{ 
			if(gameObject.activeSelf) {
				mRequireEnd = true; 
			}
		}
	}
}
