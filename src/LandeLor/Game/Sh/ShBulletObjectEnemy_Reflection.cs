/*
 * Enemy bullet whose main update runs the base movement, then lets
 * ShEnemyController.CheckReflection rewrite moveDirection in place. Its begin and end phases
 * finish at once.
 */
namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 壁反射弾.
	/// </summary>
	public class ShBulletObjectEnemy_Reflection : ShBulletObjectEnemy
	{
		protected override bool DoUpdateBegin()
		{
			return	true;
		}

		protected override bool DoUpdateMain()
		{
			base.DoUpdateMain();

			UnityEngine.Vector3	newDir = moveDirection;
			ShEnemyController.Instance.CheckReflection( position, ref newDir );
			moveDirection = newDir;

			return	false;
		}

		protected override bool DoUpdateEnd()
		{
			return	true;
		}
	}
}
