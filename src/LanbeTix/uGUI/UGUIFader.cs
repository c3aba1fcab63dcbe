/*
 * Fades a full-screen Graphic from a start color to an end color over unscaled seconds, one Update
 * step at a time. The two shorter Fade overloads take their start from the last color set, or from
 * the image's own color on first use, and pass it to the three-argument Fade, which resets the
 * timer. Update then lerps until the elapsed time reaches the duration. Every color write goes
 * through SetColor, which also disables the image whenever alpha is zero or below.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTix.uGUI
{
	/// <summary>
	/// 画面を覆う画像の色を時間をかけて変えるフェーダー
	/// 透明になったら画像を無効にする (タッチを遮らない)。
	/// </summary>
	public class UGUIFader : MonoBehaviour
	{
		/// <summary>
		/// 同じ GameObject の Graphic を IImage として扱う
		/// </summary>
		private class GraphicImage : IImage
		{
			private readonly Graphic mGraphic;

			public GraphicImage(Graphic graphic)
			{
				mGraphic = graphic;
			}

			public Color color
			{
				get { return mGraphic.color; }
				set { mGraphic.color = value; }
			}

			public bool enabled
			{
				get { return mGraphic.enabled; }
				set { mGraphic.enabled = value; }
			}
		}

		/// <summary>
		/// Null until InitImage first runs, and it stays null when GetImageComponent finds nothing;
		/// colors are then still tracked in mCurrentColor but drawn nowhere.
		/// </summary>
		private IImage mImage;
		private Color mStartColor;
		private Color mEndColor;
		private Color mCurrentColor;
		private float mTime;
		private float mElapsed;
		private bool mIsFading;

		/// <summary>フェード中か</summary>
		public bool isFading
		{
			get { return mIsFading; }
		}

		/// <summary>今の色</summary>
		public Color currentColor
		{
			get
			{
				InitImage();
				return mCurrentColor;
			}
		}

		/// <summary>
		/// 色を変える画像 (派生クラスで差し替える)
		/// </summary>
		protected virtual IImage GetImageComponent()
		{
			var graphic = GetComponent<Graphic>();
			return graphic != null ? new GraphicImage(graphic) : null;
		}

		/// <summary>
		/// 今の色からアルファだけを変える
		/// </summary>
		public void Fade(float time, float alpha)
		{
			// Reading currentColor runs InitImage first, so on a first call mCurrentColor on the
			// next line already holds the image's color.
			var end = currentColor;
			end.a = alpha;
			Fade(time, mCurrentColor, end);
		}

		/// <summary>
		/// 今の色から color へ変える
		/// </summary>
		public void Fade(float time, Color color)
		{
			Fade(time, currentColor, color);
		}

		/// <summary>
		/// start から end へ time 秒で変える (time が 0 以下ならすぐ end にする)
		/// </summary>
		public void Fade(float time, Color start, Color end)
		{
			InitImage();
			mStartColor = start;
			mEndColor = end;
			mTime = time;
			mElapsed = 0f;
			if (time <= 0f) {
				mIsFading = false;
				SetColor(end);
			} else {
				mIsFading = true;
				SetColor(start);
			}
		}

		private void Update()
		{
			if (!mIsFading) {
				return;
			}

			// Unscaled time keeps fades running while Time.timeScale is 0; for example, 0.25 s
			// into a 0.5 s fade gives a lerp t of 0.5.
			mElapsed += Time.unscaledDeltaTime;
			if (mElapsed >= mTime) {
				mIsFading = false;
				SetColor(mEndColor);
			} else {
				SetColor(Color.Lerp(mStartColor, mEndColor, mElapsed / mTime));
			}
		}

		private void InitImage()
		{
			if (mImage != null) {
				return;
			}
			mImage = GetImageComponent();
			mCurrentColor = mImage != null ? mImage.color : Color.clear;
		}

		private void SetColor(Color color)
		{
			mCurrentColor = color;
			if (mImage != null) {
				mImage.color = color;
				mImage.enabled = 0f < color.a;
			}
		}
	}
}
