/*
 * Runs a boss purely from data: the base class gets a living table and a dead table, and every
 * update and death hook is left empty. The living table matches ShEnemy_Boss_0000's. On death it
 * waits 3 s instead of 5 s before Term, and it has no body pulse.
 */
using UnityEngine;

using LanbeTix;
using static LanbeTix.Math.Tween;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Boss_0003: ShEnemyBossObject
	{
		[SerializeField]
		Vector3 m_startPosition = new Vector3(0f, -20f, -20f);

		/// <summary>
		/// Rises from the start point (0, -20, -20) to (0, -20, 10) while grey, and the closing
		/// Move returns there before the Jump.
		/// </summary>
		ActionData[] s_ActionDataTable =
		{
			ActionData.InvincibleON(),
			ActionData.TexColor(0f, new Color(0.3f, 0.3f, 0.3f, 1f), EasingFunc.OutQuint),
			ActionData.Move(3f, new Vector3(0f, -20f, 10f), EasingFunc.OutQuint),

			ActionData.Child(0, 7f),
			ActionData.Wait_DestoryChild(),

			ActionData.TexColor(3f, Color.white, EasingFunc.InOutQuint),
			ActionData.Move(3f, new Vector3(0f, 0f, -10f), EasingFunc.InOutQuart),
			ActionData.Wait(3f),
			ActionData.InvincibleOFF(),

			ActionData.BaseColor(0.5f, 1f, -0.5f, -1f, EasingFunc.InOutQuad),
			ActionData.Discolor(0.5f, 1f, 0f, -0.7f, EasingFunc.InOutQuad),
			ActionData.Wait(0.5f),

			ActionData.Shot(7f),

			ActionData.InvincibleON(),
			ActionData.BaseColor(0.5f, 0f, 0f, 0f, EasingFunc.InOutQuad),
			ActionData.Discolor(0.5f, 0f, 0f, 0f, EasingFunc.InOutQuad),

			ActionData.TexColor(3f, new Color(0.3f, 0.3f, 0.3f, 1f), EasingFunc.OutQuint),
			ActionData.Move(3f, new Vector3(0f, -20f, 10f), EasingFunc.InOutQuart),

			ActionData.Jump(3),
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
	}
}
