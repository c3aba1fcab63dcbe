/*
 * Plays a frame animation stored in a binary .swf buffer. The header section is read first and
 * gives the offsets of the label, slice and anim sections, which are each parsed into their own
 * section object. DoSetupSwf must run before any update or render, because it fills the pool of
 * XeSprite objects that both of them index. Each update, UpdateSprite fills the pooled sprites for
 * currentFrame from frame data, slice rectangles and textures. DoRender then passes the first
 * dataCount sprites to PostRenderManager. Slices and textures can be swapped at runtime and later
 * put back from the originals.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanbeTix.Gfx
{
	public class SwfSprite : SwfBase
	{
		/// <summary>
		/// .swfファイルヘッダ
		/// </summary>
		private SwfFileHeader mSwfHeader;

		/// <summary>
		/// .swfラベルセクション
		/// </summary>
		private SwfFileLabel mSwfLabel;

		/// <summary>
		/// .swfスライスセクション
		/// </summary>
		private SwfFileSlice mSwfSlice;

		/// <summary>
		/// .swfアニメセクション
		/// </summary>
		private SwfFileAnim mSwfAnim;

		/// <summary>
		/// Maps each texture's name to its position in the textures array passed to DoSetupTexture.
		/// </summary>
		private Dictionary<string, int> mTextureDic;

		/// <summary>
		/// Textures as currently used for drawing, indexed by a slice's imagePackId; ChangeTexture
		/// replaces entries in place.
		/// </summary>
		private List<Texture2D> mTextureList;

		/// <summary>
		/// Appended alongside mTextureList in DoSetupTexture, so RestoreTextures can copy the
		/// originals back over any swaps.
		/// </summary>
		private List<Texture2D> mOriginalTextureList;

		/// <summary>
		/// XeSpriteリスト
		/// </summary>
		private List<XeSprite> mSpriteList;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SwfSprite() : this(string.Empty)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="name">名前</param>
		public SwfSprite(string name) : base(name)
		{
			// .swfセクションにそれぞれアクセスするクラスを生成
			mSwfHeader = new SwfFileHeader();
			mSwfLabel = new SwfFileLabel();
			mSwfSlice = new SwfFileSlice();
			mSwfAnim = new SwfFileAnim();

			// XeSpriteリストをあらかじめ用意しておく
			mSpriteList = new List<XeSprite>(64);

			// These counts are only initial capacities; the collections grow as needed.
			mTextureDic = new Dictionary<string, int>(16);
			mTextureList = new List<Texture2D>(16);
			mOriginalTextureList = new List<Texture2D>(16);
		}

		/// <summary>
		/// 解放処理
		/// </summary>
		protected override void DoRelease()
		{
			// Drops the pooled sprites; DoSetupSwf adds a new pool.
			mSpriteList.Clear();

			mTextureDic.Clear();
			mTextureList.Clear();
			mOriginalTextureList.Clear();

			// 各セクションの解放
			mSwfHeader.Release();
			mSwfLabel.Release();
			mSwfSlice.Release();
			mSwfAnim.Release();
		}

		/// <summary>
		/// .swfデータをセットアップ
		/// </summary>
		/// <param name="swfData">.swfデータ(バイトデータ)</param>
		protected override void DoSetupSwf(byte[] swfData)
		{
			// 各セクションのセットアップ
			mSwfHeader.Setup(swfData, 0);
			// The header must be set up first, because its offsets locate the other three sections
			// in the same buffer.
			mSwfLabel.Setup(swfData, mSwfHeader.labelSectionOffset);
			mSwfSlice.Setup(swfData, mSwfHeader.sliceSectionOffset);
			mSwfAnim.Setup(swfData, mSwfHeader.animSectionOffset);

			// アニメセクションに使われているパーツ数のXeSpriteをあらかじめ生成しておく
			for (var i = 0; i < mSwfAnim.maxSpriteCount; ++i) {
				var spr = new XeSprite();
				mSpriteList.Add(spr);
			}
		}

		/// <summary>
		/// .swf用テクスチャのセットアップ
		/// </summary>
		/// <param name="textures">テクスチャ群</param>
		protected override void DoSetupTexture(Texture2D[] textures)
		{
			mTextureDic.Clear();

			int id = 0;
			// id follows the order of the textures array; Dictionary.Add throws if two textures
			// share a name.
			foreach (var tex in textures) {
				mTextureList.Add(tex);
				mOriginalTextureList.Add(tex);

				mTextureDic.Add(tex.name, id);
				id ++;
			}
		}

		/// <summary>
		/// 再生開始処理
		/// </summary>
		protected override void DoPlay()
		{
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		protected override void DoUpdate()
		{
			UpdateSprite();
		}

		/// <summary>
		/// 描画処理
		/// </summary>
		protected override void DoRender()
		{
			// The sprite count comes from renderingFrame's header; the sprites themselves hold
			// whatever the last UpdateSprite wrote.
			SwfFrameHeader header = mSwfAnim.GetHeader(renderingFrame);
			for (var i = 0; i < header.dataCount; ++i) {
				PostRenderManager.Instance.AddElement(mSpriteList[i], 0, 0);
			}
		}

		/// <summary>
		/// ラベル数の取得
		/// </summary>
		/// <returns>ラベル数</returns>
		public override int GetLabelCount()
		{
			// Returns 0 when there is no label section object.
			if (mSwfLabel == null) {
				return 0;
			}

			return mSwfLabel.labelCount;
		}

		/// <summary>
		/// ラベル名の取得
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>ラベル名</returns>
		public override string GetLabelName(int index)
		{
			if (mSwfLabel == null) {
				return string.Empty;
			}

			var data = mSwfLabel.GetLabelData(index);
			return data.label;
		}

		/// <summary>
		/// ラベル文字列からフレーム数を取得
		/// </summary>
		/// <param name="label">ラベル文字列</param>
		/// <returns>フレーム数</returns>
		public override int GetFrameByLabel(string label)
		{
			var frame = mSwfLabel.GetFrame(label);
			return frame;
		}

		/// <summary>
		/// 終了フレーム数を取得
		/// </summary>
		/// <returns>終了フレーム数</returns>
		public override int GetEndFrame()
		{
			if (mSwfAnim == null) {
				return 0;
			}

			return mSwfAnim.GetEndFrame();
		}

		/// <summary>
		/// 総フレーム数を取得
		/// </summary>
		/// <returns>総フレーム数</returns>
		public override int GetFrameCount()
		{
			if (mSwfAnim == null) {
				return 0;
			}

			return mSwfAnim.frameCount;
		}

		/// <summary>
		/// The returned SwfSliceData comes straight from the slice section's ChangeSlice.
		/// </summary>
		public override SwfSliceData ChangeSlice(string targetName, SwfSliceData data)
		{
			return mSwfSlice.ChangeSlice(targetName, data);
		}

		/// <summary>
		/// Looks up the slice named sourceName in another SwfBase and applies it to targetName in
		/// this one.
		/// </summary>
		public override SwfSliceData ChangeSlice(string targetName, SwfBase sourceSwf, string sourceName)
		{
			var data = sourceSwf.GetSliceData(sourceName);
			return ChangeSlice(targetName, data);
		}

		public override SwfSliceData GetSliceData(string name)
		{
			return mSwfSlice[name];
		}

		public override void RestoreSlices()
		{
			mSwfSlice.RestoreSliceList();
		}

		public override Texture2D ChangeTexture(int index, Texture2D texture)
		{
			// Returns the texture being replaced so the caller keeps hold of it; an index outside
			// the list throws ArgumentOutOfRangeException.
			var oldTexture = mTextureList[index];
			mTextureList[index] = texture;
			return oldTexture;
		}

		public override void RestoreTextures()
		{
			// Works because both lists are appended together in DoSetupTexture and so stay the
			// same length.
			for (var i = 0; i < mTextureList.Count; ++i) {
				mTextureList[i] = mOriginalTextureList[i];
			}
		}

		/// <summary>
		/// Sprite更新処理
		/// </summary>
		private void UpdateSprite()
		{
			// Slice size and UV are stored as fractions of the texture and scaled to pixels here.
			// For example, a sliceSize of (0.25, 0.5) on a 512x256 texture gives 128x128 pixels.
			SwfFrameHeader header = mSwfAnim.GetHeader(currentFrame);
			for (var i = 0; i < header.dataCount; ++i) {
				XeSprite spr = mSpriteList[i];
				SwfFrameData frame = mSwfAnim.GetFrameData(currentFrame, i);
				SwfSliceData slice = mSwfSlice[frame.sliceId];

				// The texture is chosen through the slice's imagePackId, so a ChangeTexture on
				// that index affects every slice that uses it.
				spr.SetTexture(mTextureList[slice.imagePackId]);

				Vector2 imgSize = slice.sliceSize;
				// This reads spr.texture, so it must come after SetTexture above.
				imgSize.x *= spr.texture.width;
				imgSize.y *= spr.texture.height;

				Vector2 imgUv = slice.sliceUV;
				imgUv.x *= spr.texture.width;
				imgUv.y *= spr.texture.height;

				spr.SetSize(imgSize);
				spr.SetUVPos(imgUv);
				// The UV size is the same pixel size as the sprite, so the slice is drawn at its
				// native pixel size.
				spr.SetUVSize(imgSize);

				spr.SetBaseColor(frame.baseColor);
				spr.SetOffsetColor(frame.offsetColor);

				// When isUseLocalMatrix is set, the product localMatrix * frame.matrix replaces
				// the frame matrix alone.
				if (false == isUseLocalMatrix) {
					spr.Update(frame.matrix);
				} else {
					var mtx = localMatrix * frame.matrix;
					spr.Update(mtx);
				}
			}
		}

		/// <summary>
		/// Headerセクションを解析
		/// </summary>
		/// <param name="bytes">バイト列</param>
		/// <param name="offset">開始位置</param>
		private int AnalyzeHeader(byte[] bytes, int offset)
		{
			return offset;
		}

		/// <summary>
		/// Labelセクションを解析
		/// </summary>
		/// <param name="bytes">バイト列</param>
		/// <param name="offset">開始位置</param>
		private int AnalyzeLabel(byte[] bytes, int offset)
		{
			return offset;
		}

		/// <summary>
		/// Sliceセクションを解析
		/// </summary>
		/// <param name="bytes">バイト列</param>
		/// <param name="offset">開始位置</param>
		/// <returns>開始位置</returns>
		private int AnalyzeSlice(byte[] bytes, int offset)
		{
			return offset;
		}

		/// <summary>
		/// Animセクションを解析
		/// </summary>
		/// <param name="bytes">バイト列</param>
		/// <param name="offset">開始位置</param>
		/// <returns>開始位置</returns>
		private int AnalyzeAnim(byte[] bytes, int offset)
		{
			return offset;
		}
	}
} // LanbeTix.Gfx
