/*
 * Serialized list of particle prefabs, plus a Loader that pulls such a list from an asset bundle.
 * The Loader builds one DyFxManager pool per entry and keeps the resulting registers in list
 * order. Callers then allocate or clear effects by list index through the Loader, and Unload
 * releases the pools and the asset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class DyFxCustomList : ScriptableObject
	{
		[SerializeField]
		private DyFxParticleObject[] m_effectList;




		public int Count { get { return m_effectList.Length; } }





		public DyFxParticleObject Get( int index )
		{
			return m_effectList[index];
		}




		public DyFxParticleObject Find( string name )
		{
			// Linear search on the exact GameObject name. Returns null when nothing matches.
			for ( int i = 0; i < m_effectList.Length; ++i )
			{
				var obj = m_effectList[i];
				if ( obj.gameObject.name.Equals( name ) ) { return obj; }
			}
			return null;
		}




		public class Loader
		{
			private List<int>		m_capaList;
			private List<int>		m_register;
			private int			m_hash;



			public IEnumerator Execute( DyFxManager.eAssetBundle ab, List<int> capaList = null )
			{
				// loadedCallback is a single shared slot on the asset manager, so this waits for
				// any other load to finish before claiming it, then waits again for its own load.
				while ( GameAssetManager.Instance.isLoading ) { yield return null; }
				GameAssetManager.Instance.loadedCallback = Loaded;

				m_capaList = capaList;
				m_hash = GameAssetManager.Instance.Load( GameAssetManager.FileType.SchoolFx, (int) ab );

				while ( GameAssetManager.Instance.isLoading ) { yield return null; }
			}




			private IEnumerator Loaded( UnityEngine.Object[] objlist )
			{
				var fxList = objlist[ 0 ] as DyFxCustomList;
				var fxMgr = DyScene.Instance.FxManager;

				m_register = new List<int>( fxList.Count );

				// With capaList, entry i gets capacity capaList[i], so the list needs at least
				// Count items. Otherwise every pool holds one object.
				if ( m_capaList != null )
				{
					m_register = fxMgr.CreatePool( fxList, m_capaList );
				}
				else
				{
					m_register = fxMgr.CreatePool( fxList, 1 );
				}
				yield return null;
			}




			public void Unload()
			{
				// Returns early when nothing is registered, so a second Unload does nothing.
				if ( m_register == null ) return;

				var fxMgr = DyScene.Instance.FxManager;
				fxMgr.DisposePool( m_register );
				GameAssetManager.Instance.Unload( m_hash, false );
				m_register = null;
			}




			public int GetRegister( int index )
			{
				return m_register[ index ];
			}




			public DyFxParticleObject Alloc( int index )
			{
				var eff = DyScene.Instance.FxManager.Alloc( GetRegister( index ) );
				return eff;
			}




			public DyFxParticleObject AllocForce( int index )
			{
				var eff = DyScene.Instance.FxManager.AllocForce( GetRegister( index ) );
				return eff;
			}




			public void Clear( int index )
			{
				DyScene.Instance.FxManager.Clear( GetRegister( index ) );
			}




			public void Clear()
			{
				for ( int i=0; i<m_register.Count; ++i )
				{
					DyScene.Instance.FxManager.Clear( m_register[ i ] );
				}
			}
		}
	}
}
