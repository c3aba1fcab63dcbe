/*
 * Animates a material's main texture through frames laid out in a sheetColumn by sheetRow grid,
 * showing each frame for changeTime seconds. OnEnable restarts at frame 0, and Update turns the
 * accumulated time into a frame index and calls SetOffset only when it changes. Awake falls back
 * to the Renderer's material only when none is assigned.
 */
using UnityEngine;

namespace LandeLor.Game
{
	/// <summary>
	/// マテリアルのメインテクスチャをシート(格子状に並んだコマ)でアニメーションさせる.
	/// </summary>
	public class MaterialTextureSheetAnimation : MonoBehaviour
	{
		/// <summary>シートの列数.</summary>
		public int sheetColumn = 1;

		/// <summary>シートの行数.</summary>
		public int sheetRow = 1;

		/// <summary>コマ数.</summary>
		public int slices = 1;

		/// <summary>1コマの表示時間(秒).</summary>
		public float changeTime = 0.1f;

		/// <summary>ループするか.</summary>
		public bool loop = true;

		/// <summary>テクスチャのスケールを1コマの大きさにするか.</summary>
		public bool enableScale = true;

		/// <summary>アニメーションさせるマテリアル.</summary>
		public Material material;

		/// <summary>現在のコマ.</summary>
		public int currentIndex { get; protected set; }

		private float m_time;

		/// <summary>1コマの幅(UV).</summary>
		public float sliceWidth
		{
			get { return 1f / Mathf.Max(1, sheetColumn); }
		}

		/// <summary>1コマの高さ(UV).</summary>
		public float sliceHeight
		{
			get { return 1f / Mathf.Max(1, sheetRow); }
		}

		/// <summary>経過時間(継承先で時間の流れを変える).</summary>
		public virtual float deltaTime
		{
			get { return Time.deltaTime; }
		}

		protected virtual void Awake()
		{
			Renderer meshRenderer = GetComponent<Renderer>();
			if (material == null && meshRenderer != null)
			{
				material = meshRenderer.material;
			}
		}

		protected virtual void OnEnable()
		{
			currentIndex = 0;
			m_time = 0f;
			SetOffset();
		}

		protected virtual void Update()
		{
			if (changeTime <= 0f)
			{
				return;
			}
			m_time += deltaTime;
			// With changeTime 0.1 and 0.35 s elapsed the index is 3; looping over 3 slices wraps
			// it to 0, and without looping it holds at slice 2.
			int index = (int)(m_time / changeTime);
			if (loop)
			{
				index %= Mathf.Max(1, slices);
			}
			else
			{
				index = Mathf.Min(index, slices - 1);
			}
			if (index != currentIndex)
			{
				currentIndex = index;
				SetOffset();
			}
		}

		/// <summary>
		/// 現在のコマのオフセットをマテリアルに設定する.
		/// </summary>
		protected virtual void SetOffset()
		{
			if (material == null)
			{
				return;
			}
			// Frames run left to right from the top row, while texture v runs upward: with 4
			// columns and 2 rows, frame 5 is column 1, row 1, at offset (0.25, 0).
			material.mainTextureOffset = new Vector2(
				(currentIndex % sheetColumn) / (float)sheetColumn,
				1f - (currentIndex / sheetColumn + 1) / (float)sheetRow);
			if (enableScale)
			{
				material.mainTextureScale = new Vector2(sliceWidth, sliceHeight);
			}
		}
	}
}
