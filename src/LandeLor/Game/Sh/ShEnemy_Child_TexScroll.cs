/*
 * Enemy that scrolls its main texture by m_scrollSpeed on every update, using Time.deltaTime. The
 * offset is wrapped with Repeat between zero and one and written as the texture ST through one
 * MaterialPropertyBlock applied to every renderer.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh {
	public class ShEnemy_Child_TexScroll : ShEnemy_Child_Default {
		[SerializeField]
		private Vector2 m_scrollSpeed;
		MaterialPropertyBlock mMpb;
		Vector2 mCurrent;
		public override void Create() {
			base.Create();
			mMpb = new MaterialPropertyBlock();
			mCurrent = Vector2.zero;
		}
		protected override void DoUpdateMain() {
			mCurrent += m_scrollSpeed * Time.deltaTime;
			mCurrent = Math.Repeat( mCurrent, Vector2.zero, Vector2.one );
			Vector4 st = new Vector4( 1.0f, 1.0f, mCurrent.x, mCurrent.y );
			mMpb.SetVector( ShConst.ShaderPropId_MainTexST, st );
			ForEachRenderes( (r)=> {
				r.SetPropertyBlock( mMpb );
			} );
		}
	}
}
