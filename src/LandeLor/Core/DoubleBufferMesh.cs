/*
 * Keeps two meshes and alternates which one callers write into, clearing the newly chosen one on
 * each Swap. The mesh written before the swap is left untouched.
 */
using UnityEngine;

namespace LandeLor.Core
{
	/// <summary>
	/// 毎フレーム作り直すメッシュ用の二枚のメッシュ. Swap で書き込む側を切り替える
	/// (描画中のメッシュを書き換えないため).
	/// </summary>
	public class DoubleBufferMesh
	{
		Mesh[] mMeshes;
		int mActive;

		public DoubleBufferMesh()
		{
			mMeshes = new Mesh[] { new Mesh(), new Mesh() };
			mActive = 0;
		}

		/// <summary>書き込む側を切り替え、空にする.</summary>
		public void Swap()
		{
			mActive = 1 - mActive;
			mMeshes[mActive].Clear();
		}

		/// <summary>書き込む側のメッシュ.</summary>
		public Mesh GetActiveMesh()
		{
			return mMeshes[mActive];
		}

		/// <summary>二枚とも破棄する.</summary>
		public void Destroy()
		{
			for (int i = 0; i < mMeshes.Length; ++i)
			{
				if (null != mMeshes[i])
				{
					Object.Destroy(mMeshes[i]);
					mMeshes[i] = null;
				}
			}
		}
	}
}
