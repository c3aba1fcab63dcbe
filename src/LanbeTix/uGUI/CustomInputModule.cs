using UnityEngine;
using UnityEngine.EventSystems;

namespace LanbeTix.uGUI
{
	/// <summary>
	/// ゲーム用の入力モジュール
	/// StandaloneInputModule と同じだが、2 本以上の指で触れている間は UI に入力を渡さない
	/// (複数のボタンの同時押しを防ぐ)。
	/// </summary>
	public class CustomInputModule : StandaloneInputModule
	{
		public override void Process()
		{
			if (Input.touchCount > 1) {
				return;
			}
			base.Process();
		}
	}
}
