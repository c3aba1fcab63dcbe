namespace LandeLor.Game.Common
{
	// プリセットの種類
	public enum FacialPresetType
	{
		/// <summary>
		/// Auto is zero, the default; every later preset takes an implicit value in listed order.
		/// </summary>
		Auto = 0,		// 自動
		Normal1,		// 標準1					(キャラにより異なる)
		Normal2,		// 標準2					(キャラにより異なる)
		Normal3,		// 標準3					(キャラにより異なる)
		Smile1,			// 笑顔1					(目を細める)
		Smile2,			// 笑顔2					(笑顔度100 目を細める)
		Smile3,			// 笑顔3					(口を大きく開けて歯を見せる笑顔)
		Smile4,			// 笑顔4					(微笑んで目を半分閉じる)
		Smile5,			// 笑顔5					(怒り気味の微笑)
		Smile6,			// 笑顔6					(歯を見せた笑顔)
		Smile7,			// 笑顔7					(にかっとして笑う)
		Angry1,			// 怒り1					(怒って目を見開く)
		Angry2,			// 怒り2					(怒って叱る)
		Angry3,			// 怒り3					(睨み)
		FeelBad1,		// イヤな気持ち1			(忌避)
		FeelBad2,		// イヤな気持ち2			(ぶぅ)
		FeelBad3,		// イヤな気持ち3			(さげすみ)
		FeelBad4,		// イヤな気持ち4			(鬱1)
		Surprise1,		// 驚き1					(軽い驚く)
		Surprise2,		// 驚き2					(大きく驚く)
		Surprise3,		// 驚き3					(呆れをともなう驚き)
		Comical1,		// まじめなことが崩れる1	(痛そうだが怖くない)
		Comical2,		// まじめなことが崩れる2	(痛そうで怖い)
		Proud1,			// 誇る1					(余裕で笑う)
		Disgust1,		// 嫌気、嫌悪				(ウザッ！)
		Grin1,			// ニヤリ1					(悪巧み)
		Grin2,			// ニヤリ2					(嫉妬)
		/// <summary>
		/// Angry4 follows Grin2 rather than Angry3, giving it 27, so earlier presets keep their
		/// numbers.
		/// </summary>
		Angry4,			// 怒り4					(怒りすぎて涙)
		Angry5			// 怒り5					(怒りすぎてあきれる)
	}
}
