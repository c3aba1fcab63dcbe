/*
 * Holds one scene object whose public fields are the game's data tables, which other code reaches
 * through Database.Instance (for example levelGrow, weapon, wing, chara and skill). On Awake it
 * keeps itself across scene loads when it sits at the root of the hierarchy, then initializes the
 * skill and school tables.
 */
namespace LandeLor.Game.Common
{
	/// <summary>データベース.</summary>
	public class Database : LanbeTix.SingletonBehaviour<Database>
	{
		// コード処理関係.
		public SystemDatabase system;

		//! ユーザーデータ.
		public UserData user;

		// 各データベース.
		public WeaponDatabase weapon;
		// 服.
		public DressDatabase dress;
		// 装飾.
		public AccessoryDatabase accessory;
		// ウィング.
		public WingDatabase wing;

		// 敵.
		public EnemyDatabase enemy;
		// キャラクター.
		public CharacterDatabase chara;
		// 学校.
		public SchoolDatabase school;
		// レベル成長.
		public LevelGrowDatabase levelGrow;
		// バトル.
		public BattleDatabase battle;

		// 訓練結果.
		public TrainingDatabase training;

		// Setting.
		public GameSettings setting;

		// スキル.
		public SkillDatabase skill;

		// ミッション.
		public MissionDatabase mission;

		// メニューボイス.
		public MenuSerifDatabase menuVoice;

		// クリスタル.
		public CrystalDatabase crystal;

		// PVP
		public PvpDatabase pvp;

		// 壁紙.
		public WallpaperDatabase wallpaper;

		// モーション.
		public MotionDatabase motion;

		/// <summary>起動.</summary>
		protected override void Awake()
		{
			base.Awake();

			// データベースであれば、親が居ない状態で使用する可能性がある為、シーン間で破棄しない.
			if (this.transform.parent == null)
			{
				// Unity only keeps root objects across scene loads, which is why the parent check
				// comes before this call.
				DontDestroyOnLoad(this);
			}

            // Runs after base.Awake, and skill is initialized before school.
            skill.Initialize();
            school.Initialize();
        }
	}
}
