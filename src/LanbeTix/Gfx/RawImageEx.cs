using UnityEngine;
using UnityEngine.UI;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// テクスチャアトラスの UV 矩形 (uvRect) を表示する RawImage
	/// 色を別テクスチャに分けたアルファ (alphaTexture) と、乗算・加算用のマテリアルを持てる。
	/// </summary>
	public class RawImageEx : RawImage, IAlphaTexture
	{
		[SerializeField]
		private Texture m_alphaTexture;

		[SerializeField]
		private Material m_materialMul;

		[SerializeField]
		private Material m_materialAdd;

		[SerializeField]
		private string m_textureName;

		/// <summary>アルファテクスチャ (null なら texture のアルファを使う)</summary>
		public Texture alphaTexture
		{
			get { return m_alphaTexture; }
			set { m_alphaTexture = value; }
		}

		/// <summary>乗算描画用マテリアル</summary>
		public Material MaterialMul
		{
			get { return m_materialMul; }
			set { m_materialMul = value; }
		}

		/// <summary>加算描画用マテリアル</summary>
		public Material MaterialAdd
		{
			get { return m_materialAdd; }
			set { m_materialAdd = value; }
		}

		/// <summary>表示しているテクスチャの名前</summary>
		public string TextureName
		{
			get { return m_textureName; }
			set { m_textureName = value; }
		}

		/// <summary>
		/// テクスチャの設定 (名前も合わせる)
		/// </summary>
		public void SetTexture(Texture tex)
		{
			texture = tex;
			m_textureName = tex != null ? tex.name : null;
		}

		/// <summary>
		/// アルファテクスチャを使うか
		/// </summary>
		public bool IsUseAlphaTexture()
		{
			return m_alphaTexture != null;
		}
	}
}
