/*
 * Singleton holding four linked lists: player bodies, player bullets, enemy bodies and enemy
 * bullets. The constructor creates them empty, and Dispose empties them but keeps the lists, so
 * the instance stays usable afterwards.
 */
using System;
using System.Collections.Generic;

using LanbeTix;


namespace LandeLor.Game.Sh
{
    /// <summary>
    /// 当たり判定リスト管理
    /// </summary>
    public class ShCollisionManager : Singleton<ShCollisionManager>, IDisposable
    {
        public ShCollisionManager()
        {
            mPlayerBodyList = new LinkedList<ShPlayer>();
            mPlayerBulletList = new LinkedList<ShBulletObjectPlayer>();

            mEnemyBulletList = new LinkedList<ShBulletObjectEnemy>();
            mEnemyBodyList = new LinkedList<ShEnemyObject>();
        }

        public void Dispose()
        {
            mPlayerBodyList.Clear();
            mPlayerBulletList.Clear();

            mEnemyBodyList.Clear();
            mEnemyBulletList.Clear();
        }

        /// <summary>
        /// These initializers run before the constructor, which replaces the nulls.
        /// </summary>
        private LinkedList<ShBulletObjectPlayer> mPlayerBulletList = null;
        private LinkedList<ShPlayer> mPlayerBodyList = null;

        private LinkedList<ShBulletObjectEnemy> mEnemyBulletList = null;
        private LinkedList<ShEnemyObject> mEnemyBodyList = null;
    }
}
