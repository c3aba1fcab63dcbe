using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// レイアウトのビュー (表示要素) の基底
	/// 位置・大きさ・拡大率・回転・色・表示状態と、2 種類のアニメーション
	/// (タイムラインをラベルで再生するフレームアニメーション、目標値へ補間する補間アニメーション) を持つ。
	/// uGUI 上の実体 (UguiInfo) は LayoutUGUIRuntime が作って値を反映する。
	/// </summary>
	public class ViewBase
	{
		/// <summary>
		/// アニメーションの種類
		/// </summary>
		public enum EAnimType
		{
			/// <summary>フレームアニメーション (タイムライン)</summary>
			frameAnim,
			/// <summary>補間アニメーション (ViewAnimation)</summary>
			interpolationAnim,
		}

		/// <summary>初期状態のラベル</summary>
		public const string ANIMLABEL_DEFAULT = "default";
		/// <summary>出現アニメのラベル</summary>
		public const string ANIMLABEL_IN_START = "go_in";
		/// <summary>出現後の停止ラベル</summary>
		public const string ANIMLABEL_IN_END = "st_in";
		/// <summary>退出アニメのラベル</summary>
		public const string ANIMLABEL_OUT_START = "go_out";
		/// <summary>退出後の停止ラベル</summary>
		public const string ANIMLABEL_OUT_END = "st_out";

		private bool mEnabled = true;

		public ViewBase()
		{
			TransformData = new ViewTransformData();
			viewAnimation = new ViewAnimation();
			FrameAnimation = new ViewFrameAnimation();
			AnimType = EAnimType.frameAnim;
			TimeScale = 1f;
		}

		/// <summary>ID (レイアウト上の名前)</summary>
		public string Id { get; set; }

		/// <summary>拡張 ID (レイアウト全体で一意な名前)</summary>
		public string ExId { get; set; }

		/// <summary>親のレイアウト (ルートは null)</summary>
		public AbsoluteLayout Parent { get; internal set; }

		/// <summary>uGUI 上の実体 (LayoutUGUIRuntime が作るまでは null)</summary>
		public ViewUGUIInfo UguiInfo { get; internal set; }

		public float Width { get; set; }

		public float Height { get; set; }

		/// <summary>姿勢 (位置・移動量・回転・拡大率・色)</summary>
		public ViewTransformData TransformData { get; private set; }

		/// <summary>補間アニメーション</summary>
		public ViewAnimation viewAnimation { get; private set; }

		/// <summary>フレームアニメーション</summary>
		public ViewFrameAnimation FrameAnimation { get; private set; }

		/// <summary>アニメーションの種類</summary>
		public EAnimType AnimType { get; set; }

		/// <summary>アニメーションの速さの倍率</summary>
		public float TimeScale { get; set; }

		public float X
		{
			get { return TransformData.Pos.x; }
			set { TransformData.Pos = new Vector2(value, TransformData.Pos.y); }
		}

		public float Y
		{
			get { return TransformData.Pos.y; }
			set { TransformData.Pos = new Vector2(TransformData.Pos.x, value); }
		}

		/// <summary>位置からの移動量 X</summary>
		public float MoveX
		{
			get { return TransformData.Move.x; }
		}

		/// <summary>位置からの移動量 Y</summary>
		public float MoveY
		{
			get { return TransformData.Move.y; }
		}

		public float ScaleX
		{
			get { return TransformData.ScaleX; }
			set { TransformData.ScaleX = value; }
		}

		public float ScaleY
		{
			get { return TransformData.ScaleY; }
			set { TransformData.ScaleY = value; }
		}

		/// <summary>色 (アルファ込み)</summary>
		public Color Col
		{
			get { return TransformData.Col; }
			set
			{
				TransformData.Col = value;
				ApplyToUGUI();
			}
		}

		/// <summary>表示するか</summary>
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				mEnabled = value;
				if (UguiInfo != null) {
					UguiInfo.ApplyActive(value);
				}
			}
		}

		/// <summary>自分と親がすべて表示されているか</summary>
		public bool IsVisible
		{
			get { return mEnabled && (Parent == null || Parent.IsVisible); }
		}

		//------------------------------------------------------------------
		// 補間アニメーション
		//------------------------------------------------------------------

		public void SetAnimTargetPos(float x, float y)
		{
			viewAnimation.Target.Pos = new Vector2(x, y);
		}

		public void SetAnimTargetRot(float rot)
		{
			viewAnimation.Target.Rot = rot;
		}

		public void SetAnimTargetScale(float x, float y)
		{
			viewAnimation.Target.ScaleX = x;
			viewAnimation.Target.ScaleY = y;
		}

		public void SetAnimTargetColAlpha(float alpha)
		{
			var col = viewAnimation.Target.Col;
			col.a = alpha;
			viewAnimation.Target.Col = col;
		}

		public void SetAnimTragetColor(Color color)
		{
			viewAnimation.Target.Col = color;
		}

		/// <summary>
		/// 補間アニメーションの開始
		/// </summary>
		/// <param name="time">補間にかける時間 (秒)</param>
		public void StartAnim(float time)
		{
			viewAnimation.Start(time);
		}

		/// <summary>
		/// アニメーションを進める (AnimType の種類のもの)
		/// </summary>
		public void UpdateAnim(float deltaTime)
		{
			if (AnimType == EAnimType.interpolationAnim) {
				viewAnimation.Update(deltaTime * TimeScale, TransformData);
			} else {
				FrameAnimation.Update(deltaTime * TimeScale);
				FrameAnimation.Apply(this);
			}
			ApplyToUGUI();
		}

		//------------------------------------------------------------------
		// フレームアニメーション
		//------------------------------------------------------------------

		/// <summary>
		/// ラベル go を再生し、終わったらラベル stop で止める
		/// </summary>
		public void StartAnimGoStop(string go, string stop = null)
		{
			FrameAnimation.GoStop(go, stop);
			FrameAnimation.Apply(this);
		}

		/// <summary>
		/// フレーム start から stop まで再生して stop で止める
		/// </summary>
		public void StartAnimGoStop(int start, int stop)
		{
			FrameAnimation.GoStop(start, stop);
			FrameAnimation.Apply(this);
		}

		/// <summary>
		/// 出現アニメ (go_in を再生して st_in で止める)
		/// </summary>
		public void StartAnimIn()
		{
			StartAnimGoStop(ANIMLABEL_IN_START, ANIMLABEL_IN_END);
		}

		/// <summary>
		/// 退出アニメ (go_out を再生して st_out で止める)
		/// </summary>
		public void StartAnimOut()
		{
			StartAnimGoStop(ANIMLABEL_OUT_START, ANIMLABEL_OUT_END);
		}

		/// <summary>
		/// 初期状態のラベルで止める
		/// </summary>
		public void StartAnimDefault()
		{
			StartAnimGoStop(ANIMLABEL_DEFAULT, ANIMLABEL_DEFAULT);
		}

		/// <summary>
		/// ラベル start から end まで (end 省略時は start の区間) をループ再生
		/// </summary>
		public void StartAnimLoop(string start, string end = null)
		{
			FrameAnimation.Loop(start, end);
			FrameAnimation.Apply(this);
		}

		/// <summary>
		/// フレーム start から end までをループ再生
		/// </summary>
		public void StartAnimLoop(int start, int end)
		{
			FrameAnimation.Loop(start, end);
			FrameAnimation.Apply(this);
		}

		/// <summary>
		/// アニメーションの停止
		/// </summary>
		public void StopAnim()
		{
			FrameAnimation.Stop();
		}

		/// <summary>
		/// アニメーション再生中か (AnimType の種類のもの)
		/// </summary>
		public bool IsPlaying()
		{
			if (AnimType == EAnimType.interpolationAnim) {
				return !viewAnimation.IsAnimEnd;
			}
			return FrameAnimation.IsPlaying;
		}

		/// <summary>
		/// 1 フレーム分の更新 (フレームアニメーションを進める)
		/// </summary>
		internal virtual void Tick(float deltaTime)
		{
			if (AnimType == EAnimType.frameAnim) {
				FrameAnimation.Update(deltaTime * TimeScale);
				FrameAnimation.Apply(this);
			}
		}

		/// <summary>
		/// uGUI 上の実体へ今の値を反映 (実体がある場合)
		/// </summary>
		internal virtual void ApplyToUGUI()
		{
			if (UguiInfo != null) {
				UguiInfo.Apply(this);
			}
		}
	}
}
