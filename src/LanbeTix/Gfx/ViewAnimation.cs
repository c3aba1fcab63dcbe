using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 補間アニメーション: 基準 (Base) から目標 (Target) へ指定時間で線形補間する
	/// (ViewBase.AnimType が interpolationAnim のとき ViewBase.UpdateAnim で進む)。
	/// 位置・回転は IsPosAnim / IsRotAnim が立っているときだけ動かす。拡大率と色は常に補間する。
	/// </summary>
	public class ViewAnimation
	{
		private float mTime;
		private float mElapsed;

		public ViewAnimation()
		{
			Base = new ViewTransformData();
			Target = new ViewTransformData();
			IsPosAnim = true;
			IsRotAnim = true;
			IsAnimEnd = true;
		}

		/// <summary>補間の開始値</summary>
		public ViewTransformData Base { get; private set; }

		/// <summary>補間の目標値</summary>
		public ViewTransformData Target { get; private set; }

		/// <summary>位置を補間するか</summary>
		public bool IsPosAnim { get; set; }

		/// <summary>回転を補間するか</summary>
		public bool IsRotAnim { get; set; }

		/// <summary>補間が終わっているか</summary>
		public bool IsAnimEnd { get; private set; }

		/// <summary>
		/// 開始値の設定 (値をコピーする)
		/// </summary>
		public void SetBase(ViewTransformData data)
		{
			Base.CopyFrom(data);
		}

		/// <summary>
		/// 補間の開始
		/// </summary>
		/// <param name="time">補間にかける時間 (秒)</param>
		public void Start(float time)
		{
			mTime = time;
			mElapsed = 0f;
			IsAnimEnd = false;
		}

		/// <summary>
		/// 補間を進めて結果を書き込む
		/// </summary>
		public void Update(float deltaTime, ViewTransformData output)
		{
			if (IsAnimEnd) {
				return;
			}

			mElapsed += deltaTime;
			float t = mTime <= 0f ? 1f : Mathf.Clamp01(mElapsed / mTime);
			if (t >= 1f) {
				IsAnimEnd = true;
			}

			if (IsPosAnim) {
				output.Pos = Vector2.Lerp(Base.Pos, Target.Pos, t);
			}
			if (IsRotAnim) {
				output.Rot = Mathf.Lerp(Base.Rot, Target.Rot, t);
			}
			output.ScaleX = Mathf.Lerp(Base.ScaleX, Target.ScaleX, t);
			output.ScaleY = Mathf.Lerp(Base.ScaleY, Target.ScaleY, t);
			output.Col = Color.Lerp(Base.Col, Target.Col, t);
		}
	}
}
