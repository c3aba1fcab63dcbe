/*
 * Moves eye textures each frame by writing the offset part of _MainTex_ST into per-renderer
 * property blocks. In normal mode the offsets come from the local positions of leftUV and rightUV.
 * In manual mode they come from a normalized sight direction scaled by offsetRange. Every active
 * eye pair receives the same left and right offsets.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
	public class PlayerEyeController : MonoBehaviour
	{
		[System.Serializable]
		public class EyeRenderer
		{
			public Renderer left;
			public Renderer right;
		};
		public EyeRenderer[] eyeRenderers;
		public Transform leftUV;
		public Transform rightUV;
		public bool manualMode = false;
		public bool reverseRightEyeXdir = false;
		public Vector2 lineOfSightPower = new Vector2(0, 0);
		public Vector2 offsetRange;
		MaterialPropertyBlock mMpbLeft;
		MaterialPropertyBlock mMpbRight;

		int mPropId_MainTexST;
		/// <summary>
		/// Scale (x, y) stays 1; only z and w, the texture offset, are rewritten in Update.
		/// </summary>
		Vector4 mOffsetLeft = new Vector4(1, 1);
		Vector4	mOffsetRight = new Vector4(1, 1);

		void Awake()
		{
			mPropId_MainTexST = Shader.PropertyToID("_MainTex_ST");
			mMpbLeft = new MaterialPropertyBlock();
			mMpbRight = new MaterialPropertyBlock();
		}

		void Update()
		{
			for (int i = 0; i < eyeRenderers.Length; ++i)
			{
				EyeRenderer er = eyeRenderers[i];
				// A pair is skipped based on the left eye's activeSelf alone.
				if (!er.left.gameObject.activeSelf)
					continue;

				if (manualMode)	//デバッグ用マニュアルモード
				{
					Vector2 sightDirNormal = lineOfSightPower.normalized;
					// E.g. power (3, 4) normalizes to (0.6, 0.8), and with range (0.005, 0.005)
					// gives (0.003, 0.004). Reversing makes the right eye (-0.003, 0.004). A zero
					// power yields a zero offset.
					Vector2 eyeOffset = Vector2.Scale(sightDirNormal, offsetRange);
					Vector2 eyeOffsetRight = eyeOffset;
					if (reverseRightEyeXdir)
					{
						eyeOffsetRight.x *= -1;
					}

					mOffsetLeft.z = eyeOffset.x;
					mOffsetLeft.w = eyeOffset.y;
					mOffsetRight.z = eyeOffsetRight.x;
					mOffsetRight.w = eyeOffsetRight.y;
				}
				else
				{
					// E.g. a local position of (0.01, 0.02, z) becomes offset (1, -2); the cast to
					// Vector2 drops z.
					Vector2 p = (Vector2)(leftUV.localPosition * 100);	// 座標系反転
					p.y *= -1;
					mOffsetLeft.z = p.x;
					mOffsetLeft.w = p.y;

					p = (Vector2)(rightUV.localPosition * 100); // 座標系反転
					p.y *= -1;
					mOffsetRight.z = p.x;
					mOffsetRight.w = p.y;
				}

				mMpbLeft.SetVector(mPropId_MainTexST, mOffsetLeft);
				er.left.SetPropertyBlock(mMpbLeft);

				mMpbRight.SetVector(mPropId_MainTexST, mOffsetRight);
				er.right.SetPropertyBlock(mMpbRight);
			}
		}

		/// <summary>
		/// Resets the manual-mode inputs: zero power gives a zero offset, with a 0.005 range kept
		/// for later directions.
		/// </summary>
		public void ResetParameter()
		{
			reverseRightEyeXdir = false;
			lineOfSightPower.x = 0;
			lineOfSightPower.y = 0;
			offsetRange.x = 0.005f;
			offsetRange.y = 0.005f;
		}
	}
}
