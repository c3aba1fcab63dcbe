namespace LandeLor.Net {
	//プレゼント履歴種別
	public enum PresentHistoryType{
		//0
		Illegal,
		//1は使わず 2から始める
		//プレゼント受け取り済み 2
		Acquired = 2,
		//プレゼント期間終了 3
		TimeOver,
		//プレゼント受け取り個数上限 4
		LimitOver,
	}
}
