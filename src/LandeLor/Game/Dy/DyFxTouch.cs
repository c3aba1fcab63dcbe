/*
 * Spawns a touch effect wherever the first touch begins, driven by a state delegate. Init waits
 * until FxManager is assigned, creates a TOUCH_NORMAL pool of three and switches to Busy. Busy
 * polls touches, and Idle does nothing. IsBusy toggles only between Busy and Idle, so setting it
 * has no effect during Init.
 */
using System;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DyFxTouch : MonoBehaviour
	{
		[SerializeField]
		private Camera	m_camera;




		private Action	m_update;
		private int		m_fxRegister;



		public DyFxManager FxManager
		{
			private get; set;
		}




		public bool IsBusy
		{
			get
			{
				return m_update == Update_Busy;
			}
			set
			{
				if ( value & m_update == Update_Idle ) { m_update = Update_Busy; }
				else if ( !value & m_update == Update_Busy ) { m_update = Update_Idle; }
			}
		}




		#region MonoBehaviour

		private void Awake()
		{
			m_update = Update_Init;
		}




		public void Release()
		{
			FxManager.DisposePool( m_fxRegister );
			m_update = Update_Idle;
		}




		private void Update()
		{
			m_update();
		}




		private void Update_Init()
		{
			if ( FxManager != null )
			{
				m_fxRegister = FxManager.CreatePool( DyFxManager.eType.TOUCH_NORMAL, 3 );
				m_update = Update_Busy;
			}
		}




		private void Update_Busy()
		{
			var ti = InputManager.Instance.GetTouchInfo( 0 );
			if ( ti != null && ti.isBegan )
			{
				RequestEffect( ti );
			}
		}




		private void Update_Idle()
		{
			// なにもしない
		}
		#endregion




		private void RequestEffect( TouchInfo ti )
		{
			var eff = FxManager.AllocForce( m_fxRegister );
			if ( eff == null ) { return; }

			var scrPos = ti.nativePosition;
			// The screen z sets the distance from the camera, so the effect appears 0.3 units in
			// front of it.
			scrPos.z = 0.3f;
			var pos = m_camera.ScreenToWorldPoint( scrPos );
			eff.transform.position = pos;
			eff.isFreeInKill = true;
			eff.Play();
		}
	}
}
