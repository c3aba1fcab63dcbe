namespace LandeLor.Net {
	//学校段階(1:出席、2:10時休憩、3:12時半休憩、4:給食、5:昼休み、6:15時休憩、7:下校)
	public enum SchoolPhase {
		/// <summary>
		/// Phases run from 1 to 7 in daily order, so zero is not a phase.
		/// </summary>
		Attendance = 1,		// 出席時
		BreakTime1 = 2,		// 10時休憩
		BreakTime2 = 3,		// 12時半休憩
		Lunch = 4,		// 給食
		LunchBreak = 5,		// 昼休み
		AfterSchool1 = 6,		// 15時休憩
		AfterSchool2 = 7,		// 下校時
	}
}
