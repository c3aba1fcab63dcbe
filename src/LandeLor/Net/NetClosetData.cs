namespace LandeLor.Net
{
	public class NetClosetData
	{
		/// <summary>
		/// アイテムの種類
		/// </summary>
		public enum TargetType
		{
			/// <summary>
			/// Illegal = 0 marks an unset type. The real types follow from 1.
			/// </summary>
			Illegal = 0,
			Weapon,
			Dress,
			Accessory,
			Wing,
			Crystal,
		}

		/// <summary>
		/// ソートするパラメータ種類
		/// </summary>
		public enum SortKey
		{
			None = 0,	// 未設定
			Get,		// 取得日順
			Level,      // Lv
			Rarity,     // レア度
			Attack,     // 攻撃力
			Defense,    // 防御力
			Evasion,	// 回避力
		}

		/// <summary>
		/// ソートの昇順・降順
		/// </summary>
		public enum SortOrder
		{
			None = 0,           // 未設定
			Desc,               // 降順
			Asc,                // 昇順
		}

		/// <summary>
		/// レア度の絞り込み
		/// RarityFilterのメンバ名と設定値は対応させておくかぁ
		/// </summary>
		public enum RarityFilter
		{
			None = 0, // なし
			/// <summary>
			/// Each member's digit matches its value, for example _3 is 3, so reordering the
			/// members breaks that match.
			/// </summary>
			_1,       // レア度1を表示
			_2,       // レア度2を表示
			_3,       // レア度3を表示
			_4,       // レア度4を表示
			_5,       // レア度5を表示
		}
	}
}
