/*
 * Builds the request that starts a PvP match. The constructor stores event, NPC flag, opponent
 * user and opponent formation, AddCharacter collects the player's characters, and DoRequest writes
 * the four scalars and then one array element per character. Each element carries IDs, levels,
 * equipment and stat breakdowns, an MD5 hex string of a sum of selected stats, and two critical
 * skill values. The response has no body of its own; IsExceptionFail reports true for the
 * out-of-period code and otherwise defers to the base.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetPvpStart : NetBase
	{
		public NetPvpStart(int _eventId, int _npcFlag, int _userID, int _enemyFormationId)
			: base("pvp/pvpStart")
		{
			// Created in the constructor so AddCharacter can append before DoRequest runs; it
			// starts empty.
			reqCharacterStatus = new List<NetPvpCharacterStatusData>();
			reqEventId = _eventId;
			reqNpcFlag = _npcFlag;
			reqEnemyUserID = _userID;
			reqEnemyFomationId = _enemyFormationId;
		}

		private List<NetPvpCharacterStatusData> reqCharacterStatus { get; set; }

		/// <summary>
		/// pvpのイベントIDを送る
		/// </summary>
		private int reqEventId { get; set; }

		/// <summary>
		/// 対戦相手のユーザIDを送る
		/// </summary>
		private int reqEnemyUserID { get; set; }

		private int reqNpcFlag { get; set; }
		private int reqEnemyFomationId { get; set; }

		// 追加
		public void AddCharacter(NetPvpCharacterStatusData _player)
		{
			// Entries with characterId -1 are dropped, so empty slots never reach the request; a
			// null argument throws here.
			if (_player.characterId == -1) { return; }
			this.reqCharacterStatus.Add(_player);
		}

		private const int HASH_LENGTH = 16;

		/// <summary>
		/// ハッシュ値の生成
		/// </summary>
		/// <returns></returns>
		private string CreateHash(long count)
		{
			// Hashes the decimal text of count, encoded as UTF-8, with MD5; for example count 510
			// hashes the three bytes of "510".
			Byte[] bytes = Encoding.UTF8.GetBytes(count.ToString());
			MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
			Byte[] hashvalue = hashProvider.ComputeHash(bytes);
			hashProvider.Clear();

			string hash = string.Empty;
			for (int i = 0; i < hashvalue.Length; i++)
			{
				// "x2" writes each byte as two lowercase hex digits, with a leading zero below 16,
				// so the 16-byte digest becomes 32 characters.
				hash += hashvalue[i].ToString("x2");
			}
			return hash;
		}

		/// <summary>
		/// リクエスト実行直前
		/// </summary>
		protected override void DoRequest()
		{
			// The order of AddParam calls here and in the loop below forms the request layout;
			// reordering them changes what each position holds.
			this.AddParam(this.reqEventId);
			this.AddParam(this.reqEnemyUserID);
			this.AddParam(this.reqNpcFlag);
			this.AddParam(this.reqEnemyFomationId);

			long count = 0;
			var catringCharacterListParam = this.AddArray();
			for (int i = 0; i < this.reqCharacterStatus.Count; i++)
			{
				// Reset for each character so every hash covers only that character's own stats.
				count = 0;

				// キャラクター配置
				var characterStatusParam = AddArrayElement(catringCharacterListParam);
				// Each character element holds 34 positional values: these 31 fields, then the
				// hash, then the two critical skill values.
				characterStatusParam.Add(this.reqCharacterStatus[i].characterId);             // キャラクターのID
				characterStatusParam.Add(this.reqCharacterStatus[i].formation);               // フォーメーション
				characterStatusParam.Add(this.reqCharacterStatus[i].leaderFlag);              // リーダーフラグ. 0: 通常、1: リーダー

				characterStatusParam.Add(this.reqCharacterStatus[i].Lv);                      // レベル
				characterStatusParam.Add(this.reqCharacterStatus[i].Hp);                      // HP

				characterStatusParam.Add(this.reqCharacterStatus[i].equipmentWeaponType);     // 装備武器タイプ
				characterStatusParam.Add(this.reqCharacterStatus[i].equipmentWeaponId);       // 装備武器ID
				characterStatusParam.Add(this.reqCharacterStatus[i].equipmentWeaponReality);  // 武器リアリティ
				characterStatusParam.Add(this.reqCharacterStatus[i].equipmentWeaponLv);       // 武器レベル

				characterStatusParam.Add(this.reqCharacterStatus[i].equipmentDressId);        // 装備衣装ID
				characterStatusParam.Add(this.reqCharacterStatus[i].equipmentDressReality);   // 衣装リアリティ
				characterStatusParam.Add(this.reqCharacterStatus[i].equipmentDressLv);        // 衣装レベル

				characterStatusParam.Add(this.reqCharacterStatus[i].attack);                  // 総合バランス
				characterStatusParam.Add(this.reqCharacterStatus[i].attackWeapon);            // 武器パラメーター
				characterStatusParam.Add(this.reqCharacterStatus[i].attackCharacterSkill);    // キャラスキル
				characterStatusParam.Add(this.reqCharacterStatus[i].attackBoost);             // ブースト
				characterStatusParam.Add(this.reqCharacterStatus[i].defense);                 // 総合バランス
				characterStatusParam.Add(this.reqCharacterStatus[i].defenseEquipment);        // 装備のパラメータ
				characterStatusParam.Add(this.reqCharacterStatus[i].defenseCharacterSkill);   // キャラスキル
				characterStatusParam.Add(this.reqCharacterStatus[i].defenseBoost);            // ブースト
				characterStatusParam.Add(this.reqCharacterStatus[i].precision);               // 総合バランス
				characterStatusParam.Add(this.reqCharacterStatus[i].precisionCharacterSkill); // キャラスキル
				characterStatusParam.Add(this.reqCharacterStatus[i].precisionBoost);          // ブースト
				characterStatusParam.Add(this.reqCharacterStatus[i].evasion);                 // 総合バランス
				characterStatusParam.Add(this.reqCharacterStatus[i].evasionEquipment);        // 装備のパラメータ
				characterStatusParam.Add(this.reqCharacterStatus[i].evasionCharacterSkill);   // キャラスキル
				characterStatusParam.Add(this.reqCharacterStatus[i].evasionBoost);            // ブースト
				characterStatusParam.Add(this.reqCharacterStatus[i].finisher);                // 総合バランス
				characterStatusParam.Add(this.reqCharacterStatus[i].finisherCharacterSkill);  // キャラスキル
				characterStatusParam.Add(this.reqCharacterStatus[i].finisherBoost);           // ブースト
				characterStatusParam.Add(this.reqCharacterStatus[i].totalStatus);             // 評価

				// ハッシュの計算。
				count += this.reqCharacterStatus[i].Lv;
				// Together with Lv above, the sum covers 16 values: it includes attackBoost but
				// not attackCharacterSkill, and defenseCharacterSkill but not defenseBoost, and
				// leaves out evasionCharacterSkill, evasionBoost, equipment fields, formation,
				// leaderFlag and totalStatus, so changing an omitted field leaves the hash
				// unchanged. Example: Lv 10, Hp 500 and every other summed field 0 give count 510.
				count += this.reqCharacterStatus[i].Hp;
				count += this.reqCharacterStatus[i].attack;
				count += this.reqCharacterStatus[i].attackWeapon;
				count += this.reqCharacterStatus[i].attackBoost;
				count += this.reqCharacterStatus[i].defense;
				count += this.reqCharacterStatus[i].defenseEquipment;
				count += this.reqCharacterStatus[i].defenseCharacterSkill;
				count += this.reqCharacterStatus[i].precision;
				count += this.reqCharacterStatus[i].precisionCharacterSkill;
				count += this.reqCharacterStatus[i].precisionBoost;
				count += this.reqCharacterStatus[i].evasion;
				count += this.reqCharacterStatus[i].evasionEquipment;
				count += this.reqCharacterStatus[i].finisher;
				count += this.reqCharacterStatus[i].finisherCharacterSkill;
				count += this.reqCharacterStatus[i].finisherBoost;
				string hash = this.CreateHash(count);
				// The hash goes in the 32nd slot, right after totalStatus.
				characterStatusParam.Add(hash);

				characterStatusParam.Add(this.reqCharacterStatus[i].criticalRateSkill);       // キャラスキル
				characterStatusParam.Add(this.reqCharacterStatus[i].criticalDamageSkill);     // キャラスキル
			}

			// Called last so every parameter is in place before the base continues.
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// No payload is read beyond the common part; both paths return true.
			if (this.onlyCommonResponse) { return true; }
			return true;
		}

		protected override bool IsExceptionFail()
		{
			NetConst.ReturnCode resultCode_ = NetState.returnCode;
			// EVENT_OUT_PERIOD returns true here; every other code falls through to the base rule.
			if (resultCode_ == NetConst.ReturnCode.EVENT_OUT_PERIOD) { return true; }
			return base.IsExceptionFail();
		}
	}
}
