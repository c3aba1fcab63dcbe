/*
 * Scrolls a material's main texture by adding speed times deltaTime to the offset each frame,
 * unless paused or no material is set. Start takes the Renderer's material, replacing any assigned
 * one, and begins from its current offset.
 */
using UnityEngine;

namespace LandeLor.Game
{
	/// <summary>
	/// マテリアルのメインテクスチャをスクロールさせる.
	/// </summary>
	public class MaterialTextureScroller : MonoBehaviour
	{
		/// <summary>スクロールの設定.</summary>
		public ScrollInfo scroll = new ScrollInfo();

		/// <summary>スクロールさせるマテリアル.</summary>
		public Material material;

		/// <summary>現在のオフセット.</summary>
		public Vector2 offset;

		/// <summary>一時停止中かどうか.</summary>
		public bool isPaused;

		/// <summary>経過時間(継承先で時間の流れを変える).</summary>
		public virtual float deltaTime
		{
			get { return Time.deltaTime; }
		}

		/// <summary>スクロール速度の設定.</summary>
		public void SetSpeed(Vector2 speed)
		{
			scroll.speed = speed;
		}

		protected virtual void Start()
		{
			Renderer meshRenderer = GetComponent<Renderer>();
			if (meshRenderer != null)
			{
				material = meshRenderer.material;
				offset = material.mainTextureOffset;
			}
		}

		protected virtual void Update()
		{
			if (isPaused || material == null)
			{
				return;
			}
			offset += scroll.speed * deltaTime;
			// Repeat wraps each axis into [0, 1): 1.25 becomes 0.25 and -0.1 becomes 0.9, keeping
			// the offset bounded.
			offset.x = Mathf.Repeat(offset.x, 1f);
			offset.y = Mathf.Repeat(offset.y, 1f);
			material.mainTextureOffset = offset;
		}
	}
}
