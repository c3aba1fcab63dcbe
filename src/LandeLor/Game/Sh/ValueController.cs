using System;
using Tween = LanbeTix.Math.Tween;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 値の変更を管理する抽象クラス
	/// </summary>
	/// <typeparam name="T">管理する値の型</typeparam>
	public abstract class ValueController<T>
	{
		public ValueController(T init)
		{
			easingFunc = Tween.EasingFunc.Liner;
			// Only start is set here; current and end keep their default until SetCurrent or
			// Start.
			start = init;
			mTimer = new ShDemoTimer();
			mUpdate = Update_Idle;
		}

		private ShDemoTimer mTimer;
		private Action mUpdate;

		/// <summary>
		/// 値を変更する関数
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		protected abstract T Apply(float t);

		/// <summary>
		/// 値の変更終了時に呼び出される
		/// </summary>
		protected abstract void Finish();

		/// <summary>
		/// 値を可変動作させるイージング関数
		/// </summary>
		public Tween.EasingFunc easingFunc { get; set; }

		/// <summary>
		/// (読込専用)開始の値
		/// </summary>
		public T start { get; protected set; }

		/// <summary>
		/// (読込専用)終了の値
		/// </summary>
		public T end { get; protected set; }

		/// <summary>
		/// (読込専用)現在の値
		/// </summary>
		public T current { get; private set; }

		/// <summary>
		/// (読込専用)変更動作中か
		/// </summary>
		public bool isRunning
		{
			get
			{
				if (mUpdate == Update_Idle) { return false; }
				return true;
			}
		}

		/// <summary>
		/// 現在の値を設定する
		/// </summary>
		/// <param name="current_"></param>
		public void SetCurrent(T current_)
		{
			// start, current and end collapse to one value, so the next Start begins from here.
			start = current_;
			current = current_;
			end = current_;
			Finish();
		}

		/// <summary>
		/// 値の変更を開始する
		/// </summary>
		/// <param name="target_">終了値</param>
		/// <param name="time_">変更にかかる時間(秒)　0以下の場合はすぐに終了値に設定</param>
		public void Start(T target_, float time_)
		{
			end = target_;
			if (0 >= time_)
			{
				// With no duration, Apply(1) runs once, then Finish runs twice: directly and
				// inside SetCurrent.
				current = Apply(1);
				Finish();
				SetCurrent(end);
				return;
			}
			mTimer.Begin(time_);
			mUpdate = Update_Run;
		}

		/// <summary>
		/// 更新する
		/// </summary>
		public void Update()
		{
			mUpdate();
		}

		private void Update_Idle()
		{
		}

		private void Update_Run()
		{
			float t = mTimer.ElapsedRate01();
			// Linear progress from 0 to 1 is remapped by easingFunc before Apply.
			t = Tween.Evaluate(easingFunc, 0, 1, t);
			current = Apply(t);
			if (mTimer.IsElapsed())
			{
				// Finish runs before SetCurrent snaps the values, and SetCurrent calls Finish
				// again.
				Finish();
				SetCurrent(end);
				mUpdate = Update_Idle;
			}
		}
	}

}
