/*
 * Makes a group of renderers share one copied material whose alpha can be changed. The copy comes
 * from the first renderer's shared material, made in Awake for inspector-set renderers or in
 * AddTarget for ones added from code. Each Update assigns it to every listed renderer, and
 * OnDestroy destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	/**
	 * グループ α設定コンポーネント
	 */
	public class ShFxGroupAlphaFadingComponent : ShFxAlphaFadingComponent
	{
		[SerializeField]
		private List<Renderer> m_targetRenderers;

		/**
		 * 先頭レンダラのマテリアルを複製する
		 */
		protected override void Awake()
		{
			// コードから追加した場合はAddTargetでマテリアル生成する
			if (null == m_targetRenderers || 0 == m_targetRenderers.Count)
			{
				return;
			}
			// Only the first renderer's material is copied; the other renderers receive that copy
			// in Update.
			var renderer = m_targetRenderers[0];
			// 初期化前はNULLになっているのでAwakeの最初でマテリアル生成している
			this.material = new Material(renderer.sharedMaterial);
		}

		/**
		 * ターゲットレンダラのシェアドマテリアルにこのフェーディングのマテリアルを設定する
		 */
		protected override void Update()
		{
			base.Update();
            for (var i = 0; i < m_targetRenderers.Count; i++)
			{
				// Reassigned every frame, so renderers added later through AddTarget also pick up
				// the shared copy.
				m_targetRenderers[i].sharedMaterial = this.material;
			}
		}
		/**
		 * デストロイ
		 */
		private void OnDestroy()
		{
			if (null != this.material)
			{
				Material.Destroy(this.material);
				this.material = null;
			}
        }

		public void SetAlpha(float alpha)
		{
			// Color is a struct, so the alpha is set on a local copy and written back.
			Color c = material.color;
			c.a = alpha;
			material.color = c;
		}

        public void AddTarget(Renderer target)
        {
            if (null == m_targetRenderers)
            {
                m_targetRenderers = new List<Renderer>(8);
            }
            m_targetRenderers.Add(target);
            // Only the first target added supplies the material; later targets reuse it.
            if (null == this.material)
            {
                this.material = new Material(target.sharedMaterial);
            }
        }

        public void AddTarget(Renderer[] targets)
        {
            if (null == m_targetRenderers)
            {
                m_targetRenderers = new List<Renderer>(8);
            }
            for (int i_i = 0; i_i < targets.Length; i_i++)
            {
                m_targetRenderers.Add(targets[i_i]);
            }
            // The count check stops an empty array from indexing an empty list.
            if (null == this.material && 0 < m_targetRenderers.Count)
            {
                this.material = new Material(m_targetRenderers[0].sharedMaterial);
            }
        }
	}

}
