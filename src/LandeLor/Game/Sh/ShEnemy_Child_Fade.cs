/*
 * Enemy whose body material "_Rate" value rises and falls between m_min and m_max once per
 * m_fadeTime period. It can also scroll the main texture offset. Create gives every child renderer
 * the shared bodyMaterial, so a single SetFloat updates all of them.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh {
	public class ShEnemy_Child_Fade : ShEnemy_Child_Default {
		[SerializeField]
		private float m_fadeTime = 5.0f;

		[SerializeField]
		private float m_min = 0.0f;
		
		[SerializeField]
		private float m_max = 1.0f;

		[SerializeField]
		private bool m_enableTexScoll = false;

		[SerializeField]
		private Vector2 m_texScrollSpeed; // テクスチャスクロールスピード

		private float mTime;

		private Renderer[] mRenderers;

		public override void Create() {
			base.Create();

			mRenderers = this.GetComponentsInChildren< Renderer >();
			for ( int i = 0 ; i < mRenderers.Length ; i++ ) {
				mRenderers[ i ].material = bodyMaterial;
			}
		}
		
        public override void Begin(  DbBattleEnemy db  ) {
            base.Begin(  db  );
			this.mTime = 0.0f;
			// Guards the division below: a fade time of zero or less becomes 1 second.
			if ( 0.0f >= this.m_fadeTime ) {
				this.m_fadeTime = 1.0f;
			}
        }

        protected override void DoUpdateMain() {
			base.DoUpdateMain();
			
			mTime += ShTimeBehaviour.deltaTime_PauseScale;
			if ( mTime >= m_fadeTime ) {
				mTime -= m_fadeTime;
			}
			// Triangle wave. With a 5 second period, time 1.25 gives 0.25, which doubles to 0.5.
			// Time 3.75 gives 0.75, which folds to 0.25 and doubles to 0.5.
			float rate = mTime / m_fadeTime;
			if ( 0.5f < rate ) {
				rate = 1.0f - rate;
			}
			rate *= 2.0f;
			rate = Mathf.Lerp( m_min, m_max, rate );

			this.bodyMaterial.SetFloat( "_Rate", rate );

			// テクスチャスクロール
			if( this.m_enableTexScoll ){
				// Offset advances by pause-scaled time and is kept between zero and one by Repeat.
				Vector2 deltaVector = this.m_texScrollSpeed * ShTimeBehaviour.deltaTime_PauseScale;
				Vector2 nowOffting = bodyMaterial.mainTextureOffset;
				nowOffting += deltaVector;
				nowOffting = LanbeTix.Math.Repeat( nowOffting, Vector2.zero, Vector2.one );
				bodyMaterial.mainTextureOffset = nowOffting;
			}
		}
	}
}
