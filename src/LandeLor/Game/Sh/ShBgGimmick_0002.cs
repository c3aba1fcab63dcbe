/*
 * Follows the same camera flow as the first gimmick and adds an enemy model. At initialization it
 * finds the first model whose name contains _enemy, caches its Animator and alpha fader, and hides
 * it. Each path that reaches the changed camera state (clip 2, or the change callback for id 1)
 * then calls StartLowerGimmick to show the enemy, play its animation state and start the fade.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0002 : ShBgGimmick
	{
		private GameObject mEnemyModel = null;
		private Animator mEnemyModelAnimator = null;
		private ShFxGroupAlphaFadingComponent mFader = null;
		private bool mChanged = false;

		protected override void UpdateInner()
		{}

		protected override void UpdateCutSceneInner()
		{}

		protected override void InitializeInner()
		{
			mEnemyModel = ShBgController.Instance.SearchModelObject(mdl=>{
				if (mdl.name.Contains("_enemy"))
				{
					return true;
				}
				return false;
			});

			if (null != mEnemyModel)
			{
				mEnemyModelAnimator = mEnemyModel.GetComponent<Animator>();
				mFader = mEnemyModel.GetComponent<ShFxGroupAlphaFadingComponent>();
				mEnemyModel.SetActive(false);
			}
		}

		protected override void ResetGimmickInner()
		{
			mChanged = false;
		}

		protected override void StartGimmickInner()
		{
			switch (gimmickID)
			{
				case 0: // オープン
					ShBgController.Instance.PlayCamera(0);
					break;

				case 1: // 変身
					// チェンジ前からチェンジされていたら再生をしない。
					if (mChanged)
					{
						ShBgController.Instance.PlayCamera(2);
						StartLowerGimmick();
						break;
					}

					ShBgController.Instance.ChangeCamera(1, onChanged:(int current, int next)=>{
						mChanged = true; // ギミック再生時に即時チェンジが入った時に次のカメラを再生して良いか判定するために使う。
						StartLowerGimmick();
					});
					break;

				case 2: // 再変身
					ShBgController.Instance.PlayCamera(2);
					StartLowerGimmick();
					break;
			}
		}

		protected override void ChangeGimmickInner()
		{
			StartGimmickInner();
		}

		private void StartLowerGimmick()
		{
			// Requires the enemy model, Animator and fader that InitializeInner looks up.
			mEnemyModel.SetActive(true);
			mEnemyModelAnimator.Play("Take 001");
			mFader.Play();
		}
	}
}
