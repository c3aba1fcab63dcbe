/*
 * Base for .swf animations: a derived class loads data and textures and draws sprites, while this
 * class keeps the playhead. Setup comes before Play, and Play jumps to a label's frame and starts.
 * Each Update first lets the derived class refresh for the current frame and records it as
 * renderingFrame. It then advances the playhead by elapsed time at 30 frames per second. Render
 * draws, and Release stops playback and frees the derived data.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf アニメーションの基底
	/// 再生位置 (フレーム) を時間で進め、派生クラスに更新・描画をさせる。
	/// </summary>
	public abstract class SwfBase
	{
		/// <summary>1 秒あたりのフレーム数</summary>
		public const float FRAME_RATE = 30f;

		/// <summary>
		/// Fractional frames not yet stepped. They carry over between Update calls, so uneven frame
		/// times still average out to FRAME_RATE.
		/// </summary>
		private float mFrameTime;
		/// <summary>
		/// Frame the current Play began at; looping returns here, not to frame 0.
		/// </summary>
		private int mStartFrame;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="name">名前</param>
		protected SwfBase(string name)
		{
			this.name = name;
			localMatrix = new Matrix23(1f);
		}

		/// <summary>名前</summary>
		public string name { get; private set; }

		/// <summary>現在のフレーム</summary>
		public int currentFrame { get; private set; }

		/// <summary>描画するフレーム (最後の Update で更新したフレーム)</summary>
		public int renderingFrame { get; private set; }

		/// <summary>再生中か</summary>
		public bool isPlaying { get; private set; }

		/// <summary>ループ再生か</summary>
		public bool isLoop { get; private set; }

		/// <summary>localMatrix を掛けて置くか</summary>
		public bool isUseLocalMatrix { get; set; }

		/// <summary>全体に掛ける行列</summary>
		public Matrix23 localMatrix { get; set; }

		/// <summary>
		/// .swf データとテクスチャのセットアップ
		/// </summary>
		public void Setup(byte[] swfData, Texture2D[] textures)
		{
			DoSetupSwf(swfData);
			DoSetupTexture(textures);
			currentFrame = 0;
			renderingFrame = 0;
			isPlaying = false;
		}

		/// <summary>
		/// ラベルから再生
		/// </summary>
		/// <param name="label">ラベル</param>
		/// <param name="loop">終了フレームまで来たらラベルへ戻るか</param>
		public void Play(string label, bool loop)
		{
			var frame = GetFrameByLabel(label);
			// An unknown label (negative frame) starts from frame 0.
			mStartFrame = frame < 0 ? 0 : frame;
			currentFrame = mStartFrame;
			mFrameTime = 0f;
			isLoop = loop;
			isPlaying = true;
			DoPlay();
		}

		/// <summary>
		/// 停止 (現在のフレームで止まる)
		/// </summary>
		public void Stop()
		{
			isPlaying = false;
		}

		/// <summary>
		/// 更新: 現在のフレームでスプライトを更新してから再生位置を進める
		/// </summary>
		public void Update(float deltaTime)
		{
			DoUpdate();
			// renderingFrame is the frame DoUpdate just used, so after the advance below it can
			// lag behind currentFrame.
			renderingFrame = currentFrame;

			if (!isPlaying) {
				return;
			}

			mFrameTime += deltaTime * FRAME_RATE;
			// Steps one frame per whole unit: a deltaTime of 0.1 adds 3 and gives three steps.
			// When non-looping playback ends, stepping stops and the remainder stays.
			while (mFrameTime >= 1f && isPlaying) {
				mFrameTime -= 1f;
				// The end frame is inclusive: the playhead reaches GetEndFrame, and only the
				// following step loops or stops.
				if (currentFrame < GetEndFrame()) {
					currentFrame++;
				} else if (isLoop) {
					currentFrame = mStartFrame;
				} else {
					isPlaying = false;
				}
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		public void Render()
		{
			DoRender();
		}

		/// <summary>
		/// 解放
		/// </summary>
		public void Release()
		{
			isPlaying = false;
			DoRelease();
		}

		protected abstract void DoRelease();
		protected abstract void DoSetupSwf(byte[] swfData);
		protected abstract void DoSetupTexture(Texture2D[] textures);
		protected abstract void DoPlay();
		protected abstract void DoUpdate();
		protected abstract void DoRender();

		public abstract int GetLabelCount();
		public abstract string GetLabelName(int index);
		public abstract int GetFrameByLabel(string label);
		public abstract int GetEndFrame();
		public abstract int GetFrameCount();
		public abstract SwfSliceData ChangeSlice(string targetName, SwfSliceData data);
		public abstract SwfSliceData ChangeSlice(string targetName, SwfBase sourceSwf, string sourceName);
		public abstract SwfSliceData GetSliceData(string name);
		public abstract void RestoreSlices();
		public abstract Texture2D ChangeTexture(int index, Texture2D texture);
		public abstract void RestoreTextures();
	}
}
