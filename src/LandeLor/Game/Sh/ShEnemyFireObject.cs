/*
 * Base class for enemy fire patterns that spawn enemy bullets from the bullet pool. Fire aims a
 * fan of bullets at a target point on the horizontal plane. FireToForward fans them around the
 * straight-ahead line toward the front formation slot. Subclasses pick a base angle through
 * GetAngle, using RandomAngle or GetAngleToTarget. Each call stores its owner in the instance, so
 * the latest caller owns the shared object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public abstract class ShEnemyFireObject
	{
		protected ShEnemyObject owner { get; private set; }
		public float minAngle { get; set; }
		public float maxAngle { get; set; }

		/// <summary>
		/// バレットの発射角度を取得する
		/// </summary>
		protected abstract float GetAngle();


		protected float RandomAngle()
		{
			return Random.Range(minAngle, maxAngle);
		}

		/// <summary>
		/// Returns a signed angle in degrees from +z on the XZ plane. It is negative when the
		/// target lies toward -x, so a target straight along -x gives -90.
		/// </summary>
		protected float GetAngleToTarget(Vector3 start, Vector3 target)
		{
			Vector3 dir = target - start;
			dir.y = 0f;
			dir.Normalize();
			float angle = Vector3.Angle(Vector3.forward, dir);
			if (dir.x < 0f)
			{
				angle *= -1f;
			}
			return angle;
		}

		/// <summary>
		/// Nothing is fired when bulletCount_ is zero or less.
		/// </summary>
		public void Fire(ShEnemyObject owner_, Transform startNode, EnemyBulletType bulletType_, Vector3 offset, Vector3 target_, int bulletCount_ = 1, float minAngle_ = 0f, float maxAngle_ = 0f)
		{
			if (0 >= bulletCount_)
			{
				return;
			}
			owner = owner_;
			Vector3 fireStart3D;
			if (null == startNode)
			{
				fireStart3D = owner_.position + offset;
			}
			else
			{
				fireStart3D = startNode.position + offset;
			}
			// The aim angle is worked out the same way as in GetAngleToTarget. If start and target
			// coincide on XZ, the zero vector gives a dot of 0 and an angle of 90.
			Vector3 fireDir = target_ - fireStart3D;
			fireDir.y = 0f;
			fireDir = fireDir.normalized;
			float dot = Vector3.Dot(Vector3.forward, fireDir);
			float angle = Mathf.Acos(dot) * Mathf.Rad2Deg;
			if (fireDir.x < 0f)
			{
				angle = -angle;
			}

			// Bullets are spread evenly from min to max. For example, 3 bullets from -30 to 30
			// give offsets -30, 0 and 30. A single bullet uses minAngle_ only.
			float firstAngle = angle + minAngle_;
			float intervalAngle = 0f;
			if (1 < bulletCount_)
			{
				intervalAngle = (maxAngle_ - minAngle_) / (bulletCount_ - 1);
			}

			for (int i = 0; i < bulletCount_; ++i)
			{
				// If the main pool and the extra pool both fail, the bullet is skipped and
				// firstAngle is not advanced.
				var bulletObj = ShBulletManager.Instance.AllocForEnemy((int)bulletType_);
				if (null == bulletObj)
				{
					bulletObj = ShBulletManager.Instance.AllocExtraForEnemy((int)bulletType_);
					if (null == bulletObj)
					{
						continue;
					}
				}
				bulletObj.owner = owner_;
				bulletObj.startNode = startNode;
				bulletObj.startOffset = offset;
				// The spawn position is flattened to y = 0.
				fireStart3D.y = 0f;
				bulletObj.position = fireStart3D;
				var sheet = Common.Database.Instance.battle.GetDbBulletEnemy((int)bulletType_);
				// The angle is cut to whole degrees, e.g. 12.7 becomes 12.
				bulletObj.moveDirection = ShBulletObject.GetAngleDirection((int)firstAngle);
				bulletObj.SetTarget(target_);
				bulletObj.SetupParameter(sheet);
				bulletObj.Ready();
				firstAngle += intervalAngle;
			}
		}

		/// <summary>
		/// Unlike Fire, this call also stores the angle range in minAngle and maxAngle, and keeps
		/// the start height.
		/// </summary>
		public void FireToForward(List<ShBulletObjectEnemy> firedList, ShEnemyObject owner_, Transform startNode, Vector3 offset, EnemyBulletType bulletType_, int bulletCount_, float minAngle_ = 0f, float maxAngle_ = 0f)
		{
			if (0 >= bulletCount_)
			{
				return;
			}
			Vector3 fireStart3D;
			if (null == startNode)
			{
				fireStart3D = owner_.position + offset;
			}
			else
			{
				fireStart3D = startNode.position + offset;
			}
			owner = owner_;
			minAngle = minAngle_;
			maxAngle = maxAngle_;

			float firstAngle = minAngle_;
			float intervalAngle = 0f;
			if (1 < bulletCount_)
			{
				intervalAngle = (maxAngle_ - minAngle_) / (bulletCount_ - 1);
			}

			Vector3 playerPos = ShPlayerController.Instance.GetFormationTransform(PlayerFormId.Front_Center).position;
			playerPos.y += 0.5f;
			// The aim point shares the start's x, so the base direction runs straight along z,
			// tilted only by the height gap.
			playerPos.x = fireStart3D.x; // 自機のx座標にはズレなし
			float dist = playerPos.z - fireStart3D.z;
			// Returns without firing, and without clearing firedList, unless the front slot is
			// more than 1 unit ahead in z.
			if (dist <= 1.0f)
			{
				return; // ほぼ同位置なのでreturn
			}

			if (null != firedList)
			{
				firedList.Clear();
			}

			for (int i = 0; i < bulletCount_; ++i)
			{
				var bulletObj = ShBulletManager.Instance.AllocForEnemy((int)bulletType_);
				if (null == bulletObj)
				{
					bulletObj = ShBulletManager.Instance.AllocExtraForEnemy((int)bulletType_);
					if (null == bulletObj)
					{
						continue;
					}
				}
				if (null != bulletObj)
				{
					bulletObj.owner = owner_;
					bulletObj.position = fireStart3D;
					bulletObj.startNode = startNode;
					bulletObj.startOffset = offset;
					// Each bullet rotates the base direction by its fan angle about the up axis.
					Vector3 dir = (playerPos - fireStart3D).normalized;
					var quaternion = Quaternion.AngleAxis(firstAngle, Vector3.up);
					bulletObj.moveDirection = quaternion * dir;
					var sheet = Common.Database.Instance.battle.GetDbBulletEnemy((int)bulletType_);
					bulletObj.SetupParameter(sheet);
					bulletObj.Ready();
					firstAngle += intervalAngle;
					if (null != firedList)
					{
						firedList.Add(bulletObj);
					}
				}
			}
		}
	}
}
