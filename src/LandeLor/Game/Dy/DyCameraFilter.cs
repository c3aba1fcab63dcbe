/*
 * Shows an overlay texture on a RawImage, chosen by Type. SetTexture must supply the array before
 * SetType, which indexes it by the enum value. SetActive shows or hides the image, and it always
 * hides it while the type is None.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>カメラフィルターを出す</summary>
	public class DyCameraFilter : MonoBehaviour
	{
		// カメラフィルタータイプ
		public enum Type {
			None,	// 切られている状態
			Inner,
			Outer,
			Castle,
		}
		public static readonly int TYPE_COUNT = Utility.EnumCount<Type>();

		private Type m_type = Type.None;	// テクスチャタイプ
		private RawImage m_image = null;	// 画像
		private Texture[] m_textures = null;	// 画像用のテクスチャ配列

		private void Start()
		{
			m_image = GetComponent<RawImage>();
			// Starts hidden. SetType does not change visibility, so SetActive(true) is needed
			// afterwards to show the image.
			SetActive(false);
		}

		/// <summary>テクスチャを設定</summary>
		public void SetTexture(Texture[] textures)
		{
			m_textures = textures;
		}

		/// <summary>表示非表示</summary>
		public void SetActive(bool active)
		{
			// 種類が無しにされたとき
			if ( m_type == Type.None ) {
				active = false;
			}

			m_image.enabled = active;
			m_image.gameObject.SetActive(active);
		}

		/// <summary>タイプを設定</summary>
		public void SetType(Type type)
		{
			m_type = type;

			// Noneの場合、あるいはテクスチャが無い場合処理しない
			if ( type == Type.None || m_textures == null ) {
				return;
			}

			// The index equals the enum value, so the array needs an entry at each used Type's
			// value; index 0 for None is never read.
			m_image.texture = m_textures[(int)type];
		}
	}
}
