/*
 * Child collider component that looks up its parent's ShBulletObjectPlayer during Setup and
 * forwards trigger enter, stay and exit events to it.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShBulletObjectPlayer_Collision : ShObjectYZeroComponent
	{
		public ShBulletObjectPlayer bullet { get; private set; }

		public bool enableCollisionScaleZ = true;

		protected override void Awake()
		{
			base.Awake();
			Setup();
		}

		public void Setup ()
		{			
			base.Setup();
			if(null != transform.parent) {
				bullet = transform.parent.GetComponent<ShBulletObjectPlayer>();
			}
		}

		protected override void Update ()
		{
			base.Update();

			// When Z scaling is off, local Z becomes the parent's reciprocal so the net Z scale is
			// 1: a parent Z of 15 gives a local Z of 1/15.
			if(!enableCollisionScaleZ) {
				var localScale = transform.localScale;
				localScale.z = 1f / transform.parent.localScale.z;
				transform.localScale = localScale;
			}
		}

		void OnTriggerEnter(Collider collider)
		{
			bullet.OnTriggerEnter(collider);
		}

		void OnTriggerStay(Collider collider)
		{
			bullet.OnTriggerStay(collider);
		}

		void OnTriggerExit(Collider collider)
		{
			bullet.OnTriggerExit(collider);
		}
	}
}
