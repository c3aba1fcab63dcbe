/*
 * Runs a boss whose translucent parts fade through a dissolve value written straight onto their
 * shared materials, following fixed living and dead tables. Create puts the material name in the
 * exclude list before base creation and hooks the dissolve controller to OnApplyDissolve. It then
 * gathers the matching shared materials from every child skinned mesh. SetValue(0) writes a
 * dissolve of 0 directly, outside the controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanbeTix;
using static LanbeTix.Math.Tween;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Boss_0005 : ShEnemyBossObject
	{
		List<string> mExcludeList;

		List<Material> mDissolveMaterialList;

		static string DISSOLVE_MATERIAL_NAME = "bs0005_00_alp_";

		[SerializeField]
		Vector3 m_startPosition = new Vector3(0f, -20f, -20f);

		/// <summary>
		/// Dissolve alternates between 1 and 0 around the two Child steps and the Shot, and the
		/// closing Dissolve to 1 matches the opening one before the Jump.
		/// </summary>
		ActionData[] s_ActionDataTable =
		{	
			ActionData.InvincibleON(),
			ActionData.Dissolve(0f, 1f, EasingFunc.OutQuad),
			ActionData.Move(3f, new Vector3(0f, -20f, 10f), EasingFunc.OutQuint),

			ActionData.Wait(3f),

			// Shot 1
			ActionData.Child(0, 7f),
			ActionData.Wait_DestoryChild(),
			ActionData.AnimPlay("close"),
			ActionData.AnimWait(),

			ActionData.Dissolve(0.5f, 0f, EasingFunc.OutQuad),
			ActionData.Wait(0.5f),

			// Shot 2
			ActionData.Move(0f, new Vector3(0f, 0f, -10f), EasingFunc.OutQuint),
			ActionData.Wait(0.1f),

			ActionData.Dissolve(0.5f, 1f, EasingFunc.OutQuad),
			ActionData.Wait(0.5f),

			ActionData.AnimPlay("open"),

			ActionData.Child(0, 7f),
			ActionData.Wait_DestoryChild(),
			ActionData.InvincibleOFF(),

			ActionData.Dissolve(0.5f, 0f, EasingFunc.OutQuad),

			ActionData.Shot(7f),

			ActionData.InvincibleON(),
			ActionData.Move(3f, new Vector3(0f, -20f, 10f), EasingFunc.OutQuint),

			ActionData.Dissolve(0.5f, 1f, EasingFunc.OutQuad),

			ActionData.Jump(4),
		};

		ActionData[] s_DeadActionDataTable =
		{
			ActionData.DeadExplosion(),
			ActionData.Wait(3f),
			ActionData.Term(),
		};

		// Property
		protected override Vector3 startPosition { get { return m_startPosition; } }
		protected override ActionData[] actionData { get { return s_ActionDataTable; } }
		protected override ActionData[] deadActionData { get { return s_DeadActionDataTable; } }
		protected override List<string> excludeMaterialContainsNames { get { return mExcludeList; } }

		// Initialize
		public override void Create()
		{
			mExcludeList = new List<string>();
			// Added before base.Create so excludeMaterialContainsNames already returns this name
			// when creation runs.
			mExcludeList.Add(DISSOLVE_MATERIAL_NAME);

			base.Create();

			dissolveCtrl.onApply = OnApplyDissolve;

			mDissolveMaterialList = new List<Material>(4);
			SkinnedMeshRenderer[] renderers = this.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			for(int i = 0;i < renderers.Length;i++){
				// sharedMaterial is the asset itself, so the dissolve value set later reaches
				// every renderer using that material, including ones outside this boss. Two
				// renderers sharing one material add it to the list twice.
				if(renderers[i].sharedMaterial.name.Contains(DISSOLVE_MATERIAL_NAME)){
					mDissolveMaterialList.Add(renderers[i].sharedMaterial);
				}

				// Applied to every child skinned mesh, matched or not.
				renderers[i].sortingOrder = -1;
			}
		}

		void OnApplyDissolve(float v)
		{
			for(int i = 0;i < mDissolveMaterialList.Count;i++){
				Material material = mDissolveMaterialList[i];
				material.SetFloat(ShConst.ShaderPropId_Dissolve, v);
			}
		}

		// Update
		protected override void UpdateInner_Living()
		{

		}

		protected override void UpdateInner_Dead()
		{

		}

		// OnEvent
		protected override void OnDeadStart()
		{

		}

		protected override void OnDeadEnd()
		{

		}

		public override void SetValue(int v)
		{
			switch(v)
			{
				case 0:
					OnApplyDissolve(0f);
					break;
			}
		}
	}
}
