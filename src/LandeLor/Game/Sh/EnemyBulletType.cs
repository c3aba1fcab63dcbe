/*
 * Enemy bullet kinds with explicit values 0 to 19. These numbers differ from EnemyBulletEffect:
 * Paralyze is 3 here but 2 there, and Laser is 5 here but 4 there. Casting one enum to the other
 * therefore gives a different member.
 */
namespace LandeLor.Game.Sh
{
    public enum EnemyBulletType
	{
        Normal              = 0,
        Fireball            = 1,
        Breakable           = 2,
        Paralyze            = 3,
        Stop                = 4,
        Laser               = 5,
        Narrow              = 6,
        Cursed              = 7,
        Wide                = 8,
        Fireball_Explosion  = 9,
        Laser_Short         = 10,
        Laser_L             = 11,
        Namako              = 12,
        Poision             = 13,
        Sticky              = 14,
        SnowBall            = 15,
        Koban               = 16,
        Choco               = 17,
        ChocoWhite          = 18,
        /// <summary>
        /// Values are explicit, so a new kind can take 20 after Card without renumbering the
        /// earlier ones.
        /// </summary>
        Card                = 19,
	}
}
