namespace LandeLor.Net
{
	/// <summary>PvP 開始時に送るキャラクターのステータス（PvpCharacterData から作る）</summary>
	public class NetPvpCharacterStatusData
	{
		public int characterId = -1;			// キャラクターのID
		public int formation;					// フォーメーション
		public int leaderFlag;					// リーダーフラグ. 0: 通常、1: リーダー
		public int Lv;							// レベル
		public int Hp;							// HP
		public int equipmentWeaponType;			// 装備武器タイプ
		public int equipmentWeaponId;			// 装備武器ID
		public int equipmentWeaponReality;		// 武器リアリティ
		public int equipmentWeaponLv;			// 武器レベル
		public int equipmentDressId;			// 装備衣装ID
		public int equipmentDressReality;		// 衣装リアリティ
		public int equipmentDressLv;			// 衣装レベル
		public int attack;						// 総合バランス
		public int attackWeapon;				// 武器パラメーター
		public int attackCharacterSkill;		// キャラスキル
		public int attackBoost;					// ブースト
		public int defense;						// 総合バランス
		public int defenseEquipment;			// 装備のパラメータ
		public int defenseCharacterSkill;		// キャラスキル
		public int defenseBoost;				// ブースト
		public int precision;					// 総合バランス
		public int precisionCharacterSkill;		// キャラスキル
		public int precisionBoost;				// ブースト
		public int evasion;						// 総合バランス
		public int evasionEquipment;			// 装備のパラメータ
		public int evasionCharacterSkill;		// キャラスキル
		public int evasionBoost;				// ブースト
		public int finisher;					// 総合バランス
		public int finisherCharacterSkill;		// キャラスキル
		public int finisherBoost;				// ブースト
		public int totalStatus;					// 評価
		public int criticalDamageSkill;			// キャラスキル
		public int criticalRateSkill;			// キャラスキル
	}
}
