/*
 * Extends the texture sheet animation with a billboard mode. In LateUpdate, after that frame's
 * Update calls, the object copies the main camera's rotation so the mesh faces it. In Plane mode
 * the rotation is left untouched.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// エフェクトのテクスチャのコマ送りアニメーション. 表示メッシュをカメラに向けることもできる.
	/// </summary>
	public class EffectTextureFrameAnimation : MaterialTextureSheetAnimation
	{
		/// <summary>
		/// 表示メッシュの設定.
		/// </summary>
		[Serializable]
		public class ViewMeshParameter
		{
			/// <summary>メッシュの種類.</summary>
			public enum MeshType
			{
				Plane,		// 板(向きはそのまま)
				Billboard,	// 常にカメラを向く板
			}

			/// <summary>メッシュの種類.</summary>
			public MeshType meshType = MeshType.Plane;
		}

		/// <summary>表示メッシュの設定.</summary>
		public ViewMeshParameter viewMesh = new ViewMeshParameter();

		protected virtual void LateUpdate()
		{
			if (viewMesh.meshType != ViewMeshParameter.MeshType.Billboard)
			{
				return;
			}
			Camera cam = Camera.main;
			// If no camera is tagged as main, Camera.main is null and the rotation is kept.
			if (cam != null)
			{
				transform.rotation = cam.transform.rotation;
			}
		}
	}
}
