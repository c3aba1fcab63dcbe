/*
 * Animates a two-phase effect. Phase 1 loops an explosion sprite sheet on matExplosion. In phase
 * 2, the explosion and the first stream fade out over one second and are hidden, the second stream
 * and satellite stream appear and fade in over one second, and the second stream's texture then
 * scrolls vertically. mUpdate holds the current step, which UpdateInner runs each frame; during a
 * cut scene only the phase-1 step advances. Ids 0, 1 and 2 follow the other gimmicks' camera
 * pattern, and mChanged lets id 1 jump straight to the scrolling stream.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0003 : ShBgGimmick
	{
		public Material matExplosion = null;
		public Material matStream01 = null;
		public Material matStream02 = null;
		public Transform tfSatellite = null;
		public Transform tfExplosion = null;
		public Transform tfStream01 = null;
		public Transform tfStream02 = null;
		public Transform tfSatelliteStream = null;
		private Vector2[] mExplosionTexOffsetArray = null;

		/// <summary>
		/// 16 frames laid out on an 8x2 sheet, each shown for 0.1 s, so one loop lasts 1.6 s.
		/// </summary>
		private const int EXP_PTN_COUNT = 16;
		private const int EXP_SHEET_WIDTH = 8;
		private const int EXP_SHEET_HEIGHT = 2;
		private const float EXP_CHANGE_TIME = 0.1f;

		private float mExpTime = 0.0f;
		private int mExpIndex = 0;
		private Action mUpdate = null;

		private float mStreamTime = 0.0f;
		private Vector2 mStreamOffset = Vector2.zero;

		private ShDemoTimer mTimer = null;

		private bool mChanged = false;

		protected override void UpdateInner()
		{
			mUpdate();
		}

		protected override void UpdateCutSceneInner()
		{
			// Delegate equality checks whether the current step is Update_1st. Fades and stream
			// scrolling therefore stay frozen during a cut scene.
			if (mUpdate == Update_1st)
				Update_1st();
		}

		private void Update_1st()
		{
			mExpTime += ShTimeBehaviour.deltaTime_PauseScale;
			if (EXP_CHANGE_TIME <= mExpTime)
			{
				// Subtracting, rather than zeroing, carries leftover time into the next frame. A
				// long delta still advances only one sprite frame per call.
				mExpTime -= EXP_CHANGE_TIME;

				mExpIndex++;
				if (EXP_PTN_COUNT <= mExpIndex)
				{
					mExpIndex = 0;
				}

				matExplosion.mainTextureOffset = mExplosionTexOffsetArray[mExpIndex];
			}
		}

		private void Update_2nd_1stOut()
		{
			// Lowers alpha from 1 to 0 over the timer. When the timer ends, the second stream is
			// shown at alpha 0 and a one-second fade-in begins.
			var currentColor = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), mTimer.ElapsedRate01());
			matExplosion.color = currentColor;
			matStream01.color = currentColor;

			if (mTimer.IsElapsed())
			{
				tfExplosion.gameObject.SetActive(false);
				tfStream01.gameObject.SetActive(false);

				matStream02.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				tfStream02.gameObject.SetActive(true);
				tfSatelliteStream.gameObject.SetActive(true);

				mTimer.Begin(1.0f);

				mUpdate = Update_2nd_2ndIn;
			}
		}

		private void Update_2nd_2ndIn()
		{
			Color currentColor = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, mTimer.ElapsedRate01());

			matStream02.color = currentColor;

			// The stream already scrolls while it fades in.
			Update_2nd();

			if (mTimer.IsElapsed())
			{
				mUpdate = Update_2nd;
			}
		}

		private void Update_2nd()
		{
			// The texture moves 1.875 heights per second. At a delta of 1/60 this adds 0.03125 per
			// frame, so the offset wraps every 32 frames.
			float currentTime = 1.875f;

			float currentOffsetY = currentTime * ShTimeBehaviour.deltaTime_PauseScale;

			mStreamOffset.y += currentOffsetY;
			if (1.0f < mStreamOffset.y)
			{
				mStreamOffset.y -= 1.0f;
			}

			matStream02.mainTextureOffset = mStreamOffset;
		}

		protected override void InitializeInner()
		{
			AddCutSceneDisplayList("_explosion");

			mChanged = false;
			mTimer = new ShDemoTimer();
			// Play_1st only sets visibility, colors and the step. The offset table that Update_1st
			// reads is built below, before any Update can run.
			Play_1st();

			mExpIndex = 0;
			mExpTime = 0.0f;


			// テクスチャスプライトシートの座標情報を作る
			mExplosionTexOffsetArray = new Vector2[EXP_PTN_COUNT];
			for (int i = 0; i < EXP_PTN_COUNT; ++i)
			{
				// For example, i = 11 gives column 3 and row 1, which is offset (0.375, 0.5).
				int ptnX = i % EXP_SHEET_WIDTH;
				int ptnY = i / EXP_SHEET_WIDTH;

				mExplosionTexOffsetArray[i] = new Vector2((float)ptnX / (float)EXP_SHEET_WIDTH, (float)ptnY / (float)EXP_SHEET_HEIGHT);
			}

			SetupMaterial(tfExplosion, matExplosion);
			SetupMaterial(tfStream02, matStream02);
			SetupMaterial(tfSatelliteStream, matStream02);
		}

		protected override void ResetGimmickInner()
		{
			mChanged = false;
		}

		// モデル化しているので。
		private void SetupMaterial(Transform tf, Material mat)
		{
			// Includes inactive children and assigns the material fields themselves. Color and
			// offset changes made on those fields therefore reach these meshes.
			var mrs = tf.GetComponentsInChildren<MeshRenderer>(true);
			for (int i = 0; i < mrs.Length; ++i)
			{
				mrs[i].material = mat;
			}
		}

		protected override void StartGimmickInner()
		{
			switch (gimmickID)
			{
				case 0:
					ShBgController.Instance.PlayCamera(0);
					Play_1st();
					break;

				case 1:
					if (mChanged)
					{
						ShBgController.Instance.PlayCamera(2);
						Play_2nd_Changed();
						break;
					}

					// Id 1 restarts phase 1, and the camera change callback starts phase 2.
					Play_1st();
					ShBgController.Instance.ChangeCamera(1, onChanged:(int current, int next)=>{
						mChanged = true;
						Play_2nd();
					});
					break;

				case 2:
					ShBgController.Instance.PlayCamera(2);
					Play_2nd();
					break;
			}
		}

		protected override void ChangeGimmickInner()
		{
			StartGimmickInner();
		}

		private void Play_1st()
		{
			tfExplosion.gameObject.SetActive(true);
			tfStream01.gameObject.SetActive(true);
			tfStream02.gameObject.SetActive(false);
			tfSatelliteStream.gameObject.SetActive(false);

			matExplosion.color = Color.white;
			matStream01.color = Color.white;
			matStream02.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			mUpdate = Update_1st;
		}

		private void Play_2nd()
		{
			mStreamTime = 0.0f;
			mStreamOffset = Vector2.zero;

			// Resets the scroll offset and starts the one-second fade-out. The white set on
			// matStream02 here is replaced by alpha 0 when the fade-out ends.
			mTimer.Begin(1.0f);

			matStream02.color = Color.white;

			mUpdate = Update_2nd_1stOut;
		}

		/// <summary>
		/// Skips both fades and goes straight to the fully visible, scrolling second stream.
		/// </summary>
		private void Play_2nd_Changed()
		{
			tfExplosion.gameObject.SetActive(false);
			tfStream01.gameObject.SetActive(false);

			matStream02.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			tfStream02.gameObject.SetActive(true);
			tfSatelliteStream.gameObject.SetActive(true);

			mUpdate = Update_2nd;
		}
	}
}
