/*
 * Accumulates one play session's results: a clamped total score, an avoid bonus, elapsed game
 * time, and special-skill (Sp) statistics, alongside five per-player records indexed by
 * ShPlayer.index. Score, avoid bonus, kill and damage calls update the totals and forward to the
 * matching ShPlayerRecord. Timing follows StartTime, AddTime once per frame, then StopTime. Each
 * Sp activation is bracketed by StartSp and EndSp: StartSp resets the current Sp counters and
 * fixes the damage-to-score rate, and EndSp keeps the best values seen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Sh
{
    public class ShRecord
    {
        public const int MAX_SCORE = 9999999;

        public ShRecord()
        {
            mPlayerRecord = new List<ShPlayerRecord>();
            for (int i = 0; i < 5; i++)
            {
                mPlayerRecord.Add(new ShPlayerRecord());
            }

            spUseCharasList = new List<List<int>>();

            // Reset walks and clears both lists, so it has to run after they are created.
            Reset();
        }

        public int score { get; private set; }
        public int avoidBonus { get; private set; }
        public int time { get; private set; }
        public float maxSpDamage { get; private set; }
        public int maxSpScore { get; private set; }

        public float currentSpDamage { get; private set; }
        public int currentSpScore { get; private set; }
        public int currentSpScoreBonus { get; private set; }

        public List<List<int>> spUseCharasList { get; private set; }

        public void Reset()
        {
            score = 0;
            avoidBonus = 0;
            time = 0;
            maxSpScore = 0;
            currentSpScore = 0;
            maxSpDamage = 0;
            currentSpDamage = 0;
            currentSpScoreBonus = 0;

            mInGame = false;
            mGameTime = 0;

            for (int i = 0; i < mPlayerRecord.Count; i++)
            {
                mPlayerRecord[i].Reset();
            }

            spUseCharasList.Clear();
        }

        /// <summary>
        /// Valid indices are 0 to 4; any other index throws ArgumentOutOfRangeException.
        /// </summary>
        public ShPlayerRecord GetPlayerRecord(int index)
        {
            return mPlayerRecord[index];
        }

        public void RegisterEnemy(int enemyId)
        {
            for (int i = 0; i < mPlayerRecord.Count; i++)
            {
                mPlayerRecord[i].RegisterEnemy(enemyId);
            }
        }


        public void AddKillCount(ShPlayer player, ShEnemyObject enemy)
        {
            ShPlayerRecord record = mPlayerRecord[player.index];
            record.AddKillCount(enemy);
        }

        public void AddAvoidBonus(ShPlayer player, int delta)
        {
            avoidBonus += delta;

            ShPlayerRecord record = mPlayerRecord[player.index];
            record.AddAvoidBonus(delta);
        }

        public void AddScore(ShPlayer player, int delta)
        {
            // Example: a delta of 100 with an enemyScoreScale of 1.5 becomes 150, truncated to an
            // int. The bonus below is taken from this scaled value, so a spScoreRatio of 0.2 gives
            // 30.
            delta = (int)(delta * Common.Database.Instance.battle.enemyScoreScale);

            score += delta;

            int scoreBonus = (int)(delta * player.controller.spScoreRatio);

            // Only the total is clamped to [0, MAX_SCORE]; the per-player record receives the
            // unclamped delta and bonus.
            score = Mathf.Clamp(score, 0, MAX_SCORE);

            ShPlayerRecord record = mPlayerRecord[player.index];
            record.AddScore(delta, scoreBonus);

            if (ShPlayerController.Instance.spSkillPlaying)
            {
                currentSpScore += scoreBonus;
            }

            // The UI is given the score held by the scene's record rather than this instance's
            // field.
            ShUIController.Instance.SetScore(ShScene.Instance.record.score);
        }

        public void AddDealtTotalDamage(ShPlayer player, float damage)
        {
            ShPlayerRecord record = mPlayerRecord[player.index];
            record.AddDealtTotalDamage(damage);

            if (ShPlayerController.Instance.spSkillPlaying)
            {
                currentSpDamage += damage;

                // Damage dealt during Sp becomes extra score and goes through AddScore, so it is
                // scaled again by enemyScoreScale. This bonus is zero until StartSp has set the
                // rate.
                int scoreBonus = (int)(damage * mScoreBonusRate);
                currentSpScoreBonus += scoreBonus;

                AddScore(player, scoreBonus);
            }
        }

        public void StartSp(List<ShPlayer> usePlayerList)
        {
            currentSpDamage = 0;
            currentSpScore = 0;
            currentSpScoreBonus = 0;

            // The config value is per mille: 250 gives a rate of 0.25, so 400 damage yields a
            // 100-point bonus.
            mScoreBonusRate = (float)Common.Database.Instance.battle.config.spScoreBonusRate / 1000.0f;

            List<int> spUseCharaIds = new List<int>(5);
            for (int i = 0; i < usePlayerList.Count; i++)
            {
                spUseCharaIds.Add(usePlayerList[i].characterId);
            }
            // Appends one entry per activation, holding the character ids used in it.
            spUseCharasList.Add(spUseCharaIds);
        }

        /// <summary>
        /// Current values are not cleared here; StartSp clears them at the next activation.
        /// </summary>
        public void EndSp()
        {
            if (currentSpDamage > maxSpDamage)
            {
                maxSpDamage = currentSpDamage;
            }

            if (currentSpScore > maxSpScore)
            {
                maxSpScore = currentSpScore;
            }
            
        }

        public void AddTime()
        {
            if (!mInGame)
            {
                return;
            }

            if (ShCutSceneController.Instance.isPlaying)
            {
                return;
            }
            mGameTime += ShTimeBehaviour.deltaTime_PauseScale;
        }

        public void StartTime()
        {
            mGameTime = 0.0f;
            time = 0;
            mInGame = true;
        }

        public void StopTime()
        {
            // Seconds are stored as whole milliseconds, truncated: 12.3456 s becomes 12345.
            this.time = (int)(mGameTime * 1000.0f);
            mInGame = false;
        }

        List<ShPlayerRecord> mPlayerRecord;

        float mScoreBonusRate;

        float mGameTime;
        bool mInGame;
    }
}
