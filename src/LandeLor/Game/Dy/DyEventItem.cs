/*
 * Pooled scene item that hands placement, movement and turning to an internal DyMoveObject, and
 * animation to an optional PlayerMotionController. Awake binds the mover. OnCreate must then run
 * once to cache the original parent, Rigidbody, BoxCollider and Animator that later calls rely on.
 * Kill undoes the item's use: it runs killCallback, frees the item, puts it back under the cached
 * parent and deactivates it.
 */
using System;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	[Serializable]
	public class DyEventItem : PoolObject
	{
		/// <summary>
		/// Kill invokes this with this item before freeing and deactivating it.
		/// </summary>
		public Action<DyEventItem>	killCallback;
		private Transform		m_transParent;
		private BoxCollider		m_collider;
		private Rigidbody		m_rigidBody;
		private	PlayerMotionController	m_motionCtrl;
		private DyMoveObject		m_move = new DyMoveObject();




		public Transform Trans { get { return m_move.Trans; } }




		public bool IsMove { get { return m_move.IsMove; } }




		#region MonoBehaviour
		private void Awake()
		{
			m_move.Initialize( this );
		}
		#endregion




		public void OnCreate()
		{
			m_transParent = transform.parent;

			m_rigidBody = GetComponent< Rigidbody >();
			// The physics layer is set on this object and all its children only when a Rigidbody
			// already exists. GetRigidBody does the same when it adds one later.
			if ( m_rigidBody != null ) { SetPhysicsLayer(); }

			m_collider = GetComponent< BoxCollider >();
			// The collider starts enabled only if a Rigidbody is present. SetEnableHit can change
			// it afterwards.
			if ( m_collider != null ) { m_collider.enabled = m_rigidBody != null; }

			var anim = GetComponent< Animator >();
			if ( anim != null ) { m_motionCtrl = new PlayerMotionController( anim ); }
		}




		public override void Dispose()
		{
			// Unity's overloaded equality reports a destroyed component as null, so base disposal
			// is skipped once the object is gone.
			if ( this != null ) { base.Dispose(); }
		}




		public void SetEnableHit( bool enable )
		{
			if ( m_collider != null ) { m_collider.enabled = enable; }
		}




		public Rigidbody GetRigidBody()
		{
			if ( m_rigidBody == null )
			{
				m_rigidBody = gameObject.AddComponent< Rigidbody >();
				SetPhysicsLayer();
			}
			return m_rigidBody;
		}




		private void SetPhysicsLayer()
		{
			Utility.SetLayerRecursively( gameObject, 25 );
		}




		public void Kill()
		{
			if ( killCallback != null ) { killCallback( this ); }
			Free();

			// With worldPositionStays false, the local transform values are kept as they are under
			// the original parent.
			if ( m_transParent != null ) { transform.SetParent( m_transParent, false ); }
			gameObject.SetActive( false );
		}




		public void Locate( Vector3 pos, Quaternion rot )
		{
			m_move.Locate( pos, rot );
		}




		public void Locate( Transform trans )
		{
			m_move.Locate( trans );
		}




		public void Locate( Vector3 pos )
		{
			m_move.Locate( pos );
		}

		public void LookAt( Vector3 target )
		{
			m_move.LookAt( target );
		}


		public void SetMove( Transform[] targetList, float moveSpeed, float rollSpeed )
		{
			m_move.SetMove( targetList, moveSpeed, rollSpeed );
		}




		public void SetSimpleMove( Transform[] targetList, float speed )
		{
			m_move.SetSimpleMove( targetList, speed );
		}




		public void SkipMove()
		{
			if ( gameObject.activeSelf )
			{
				m_move.SkipMove();
			}
		}




		public void SetRoll( Vector3 position, float rollSpeed )
		{
			m_move.SetRoll( position, rollSpeed );
		}




		public void SetRoll( float angle, float rollSpeed )
		{
			m_move.SetRoll( angle, rollSpeed );
		}
		
		
		
		
		public void SetMotion( string motionName, float changeTime, bool isLoopRandom = true, float normalizedTime = 0f )
		{
			if( m_motionCtrl != null ) { m_motionCtrl.CrossFade( motionName, changeTime, isLoopRandom, normalizedTime ); }
		}
		
		
		
		
		public void SkipMotion()
		{
			if( m_motionCtrl != null ) { m_motionCtrl.Skip(); }
		}
	}
}
