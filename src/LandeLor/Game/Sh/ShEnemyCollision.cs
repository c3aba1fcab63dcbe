/*
 * Collision proxy for an enemy. On Awake it takes the ShEnemyObject from its parent transform, and
 * if trackTform is set it assigns that to parentTform. Trigger entries are forwarded to the enemy.
 * CalcColliderSize finds the first collider among its children, inactive ones included, and
 * records that collider's local extent as colliderBounds.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShEnemyCollision : ShObjectYZeroComponent
	{
		public ShEnemyObject enemy { get; private set; }

		public Bounds colliderBounds { get; private set; }
		public Collider enemyCollider { get; private set; }

		public Transform trackTform;

		private BoxCollider mBoxCollider;
		private SphereCollider mSphereCollider;

		protected override void Awake()
		{
			base.Awake();

			// This needs a parent transform. If the parent has no ShEnemyObject, enemy is null.
			enemy = transform.parent.GetComponent<ShEnemyObject>();

			if (null != trackTform)
			{
				parentTform = trackTform;
			}
		}

		private void OnTriggerEnter(Collider collider)
		{
			enemy.OnTriggerEnter(collider);
		}

		/// <summary>
		/// 上下左右のコライダーサイズの計算
		/// </summary>
		public void CalcColliderSize()
		{
			Collider col = GetComponentInChildren<Collider>(true);
			enemyCollider = col;
			if (null == col)
			{
				colliderBounds = new Bounds(Vector3.zero, Vector3.one);
			}
			else if (col is BoxCollider)
			{
				BoxCollider boxCol = col as BoxCollider;
				mBoxCollider = boxCol;
				colliderBounds = new Bounds(boxCol.center, boxCol.size);
			}
			else if (col is SphereCollider)
			{
				SphereCollider sphereCol = col as SphereCollider;
				mSphereCollider = sphereCol;
				// A sphere of radius 0.5 gives a cube of size 1. Other collider types, or no
				// collider at all, fall back to a unit box at the origin.
				colliderBounds = new Bounds(sphereCol.center, Vector3.one * sphereCol.radius * 2);
			}
			else
			{
				colliderBounds = new Bounds(Vector3.zero, Vector3.one);
			}
		}
	}
}
