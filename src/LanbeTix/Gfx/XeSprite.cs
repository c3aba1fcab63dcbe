using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 2D スプライト
	/// 大きさ・中心・UV (ピクセル単位)・色を持ち、Update で渡された行列から描画用の行列を作る。
	/// 描画は XeMeshSpriteManager (PostRenderManager 経由) が matrix の単位矩形を板ポリにして行う。
	/// </summary>
	public class XeSprite
	{
		private Vector2 mSize;
		private Vector2 mCenter;
		private Vector2 mUVPos;
		private Vector2 mUVSize;
		private bool mIsSetUV;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public XeSprite()
		{
			mSize = Vector2.zero;
			mCenter = Vector2.zero;
			baseColor = Color.white;
			offsetColor = Color.clear;
			matrix = new Matrix23(1f);
			renderType = XeSpriteRenderType.Default;
			renderQueue = 3000;
		}

		/// <summary>テクスチャ</summary>
		public Texture texture { get; private set; }

		/// <summary>乗算色</summary>
		public Color baseColor { get; private set; }

		/// <summary>加算色</summary>
		public Color offsetColor { get; private set; }

		/// <summary>描画用行列 (単位矩形を画面上の矩形へ移す)</summary>
		public Matrix23 matrix { get; private set; }

		/// <summary>描画順</summary>
		public int renderQueue { get; set; }

		/// <summary>描画設定</summary>
		public XeSpriteRenderType renderType { get; set; }

		public void SetTexture(Texture tex)
		{
			texture = tex;
		}

		public void SetSize(Vector2 size)
		{
			mSize = size;
		}

		public void SetSize(float width, float height)
		{
			mSize = new Vector2(width, height);
		}

		/// <summary>
		/// 中心 (大きさに対する割合、0.5 で中央)
		/// </summary>
		public void SetCenter(float x, float y)
		{
			mCenter = new Vector2(x, y);
		}

		public void SetBaseColor(Color color)
		{
			baseColor = color;
		}

		public void SetOffsetColor(Color color)
		{
			offsetColor = color;
		}

		/// <summary>
		/// UV 位置 (テクスチャ左上からのピクセル)
		/// </summary>
		public void SetUVPos(Vector2 pos)
		{
			mUVPos = pos;
			mIsSetUV = true;
		}

		/// <summary>
		/// UV サイズ (ピクセル)
		/// </summary>
		public void SetUVSize(Vector2 size)
		{
			mUVSize = size;
			mIsSetUV = true;
		}

		/// <summary>
		/// メッシュ用 UV 位置 (Unity の UV 座標、左下)
		/// </summary>
		public Vector2 GetUVPos()
		{
			if (!mIsSetUV || texture == null) {
				return Vector2.zero;
			}
			return new Vector2(mUVPos.x / texture.width, 1f - (mUVPos.y + mUVSize.y) / texture.height);
		}

		/// <summary>
		/// メッシュ用 UV サイズ (Unity の UV 座標)
		/// </summary>
		public Vector2 GetUVSize()
		{
			if (!mIsSetUV || texture == null) {
				return Vector2.one;
			}
			return new Vector2(mUVSize.x / texture.width, mUVSize.y / texture.height);
		}

		/// <summary>
		/// 描画用行列の更新
		/// </summary>
		/// <param name="mtx">スプライトを置く行列</param>
		public void Update(Matrix23 mtx)
		{
			var m = mtx;
			m.Translate(-mCenter.x * mSize.x, -mCenter.y * mSize.y);
			m.Scale(mSize.x, mSize.y);
			matrix = m;
		}
	}
}
