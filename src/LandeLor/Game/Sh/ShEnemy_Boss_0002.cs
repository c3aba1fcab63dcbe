/*
 * Runs a boss whose translucent parts fade through a dissolve shader value, stepping through fixed
 * living and dead tables. Create builds the exclude list first and lets the base class create. It
 * then collects each child renderer whose material name contains that list's entry and routes the
 * dissolve and dissolve line controllers to write their values onto those renderers. It also gives
 * the serialized meshes rising sorting orders by array position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LanbeTix;
using static LanbeTix.Math.Tween;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Boss_0002 : ShEnemyBossObject
	{
		const int GIMMICK_ID_TREE_ON = 0;
		const int GIMMICK_ID_TREE_OFF = 1;

		const float TREE_ON_TIME = 1.5f;
		const float TREE_OFF_TIME = 0.7f;

		[SerializeField]
		SkinnedMeshRenderer[] m_orderedMeshes;

		List<string> mExcludeList;

		List<Renderer> mDissolveRendererList;

		ShTimer mTimer;

		ActionData[] s_DeadActionDataTable =
		{
			ActionData.Dissolve(1f, 1f, EasingFunc.OutQuad),
			ActionData.Wait(2f),

			ActionData.DissolveLine(1f, 1f, EasingFunc.OutCubic),
			ActionData.Wait(2f),

			ActionData.Dissolve(3f, 0f, EasingFunc.InOutQuad),
			ActionData.Wait(3f),

			ActionData.DeadExplosion(),

			ActionData.Wait(5.0f),
			ActionData.Term(),
		};

		[SerializeField]
		float m_startDissolveLine = 0.15f;
		[SerializeField]
		Vector3 m_startPosition = new Vector3(0f, 0f, -20f);

		ActionData[] s_ActionDataTable =
		{
			ActionData.InvincibleON(),
			ActionData.Dissolve(0f, 0f, EasingFunc.Liner),

			ActionData.Move(3f, new Vector3(0f, 0f, -8.5f), EasingFunc.OutQuint),
			ActionData.Wait(3f),
			ActionData.Dissolve(0.7f, 1f, EasingFunc.OutQuint),

			ActionData.Child(GIMMICK_ID_TREE_ON, 7f),
			ActionData.Wait_DestoryChild(),
			ActionData.InvincibleOFF(),

			ActionData.Dissolve(1.2f, 0f, EasingFunc.InOutQuint),
			ActionData.Shot(7f),

			ActionData.InvincibleON(),
			ActionData.Jump(4),
		};


		// Property
		protected override ActionData[] actionData { get { return s_ActionDataTable; } }
		protected override ActionData[] deadActionData { get { return s_DeadActionDataTable; } }
		protected override Vector3 startPosition { get { return m_startPosition; } }
		protected override List<string> excludeMaterialContainsNames { get { return mExcludeList; } }

		// Initialize
		public override void Create()
		{
			mTimer = new ShTimer();

			// Built before base.Create so excludeMaterialContainsNames returns a filled list, not
			// null, from the start of creation. InitializeDissolve reads its first entry, so the
			// list needs at least one name.
			mExcludeList = new List<string>();
			mExcludeList.Add("bs0002_00_alp_");

			base.Create();

			InitializeDissolve();

			for(int i = 0;i < m_orderedMeshes.Length;i++)
			{
				SkinnedMeshRenderer renderer = m_orderedMeshes[i];
				if(null == renderer){
					continue;
				}

				// Index 0 draws at order 1 and index 2 at order 3; a null slot is skipped but
				// keeps its number.
				renderer.sortingOrder = 1+i;
			}
		}

		void InitializeDissolve()
		{
			// Passing true also takes renderers on inactive children, so hidden parts fade with
			// the rest.
			Renderer[] renderers = this.GetComponentsInChildren<Renderer>(true);

			mDissolveRendererList = new List<Renderer>(8);

			for(int i = 0;i < renderers.Length;i++){
				if(renderers[i].material.name.Contains(mExcludeList[0])){
					mDissolveRendererList.Add(renderers[i]);
				}
			}

			dissolveCtrl.onApply = OnApplyDissolve;
			dissolveLineCtrl.onApply = OnApplyDissolveLine;
			dissolveLineCtrl.SetCurrent(m_startDissolveLine);
		}

		void OnApplyDissolve(float v)
		{
			for(int i = 0;i < mDissolveRendererList.Count;i++)
			{
				Renderer renderer = mDissolveRendererList[i];

				// Renderer.material gives each renderer its own material instance, so only these
				// renderers change, not other users of the shared material.
				renderer.material.SetFloat (ShConst.ShaderPropId_Dissolve, v);
			}
		}

		void OnApplyDissolveLine(float v)
		{
			for(int i = 0;i < mDissolveRendererList.Count;i++)
			{
				Renderer renderer = mDissolveRendererList[i];

				renderer.material.SetFloat (ShConst.ShaderPropId_DisolveLine, v);
			}
		}

		// Update
		protected override void UpdateInner_Living()
		{
		}

		protected override void OnDeadStart()
		{
		}

		protected override void OnDeadEnd()
		{
		}

		protected override void UpdateInner_Dead()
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
