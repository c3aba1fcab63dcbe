/*
 * Fetches every character's level, equipment, boost and skill status and writes it into the shared
 * character database. Each entry updates the database's CharacterData for its ID, creating and
 * registering one when none exists. retCharaList then references those same database objects in
 * response order.
 */
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Net
{
	public class NetClosetGetCharacterList : NetBase
	{
		public NetClosetGetCharacterList() : base( "closet/getCharacterList" )
		{
			// Stays null until a full response has been parsed.
			retCharaList = null;
		}

		/// <summary>
		/// キャラリスト.
		/// </summary>
		public List<CharacterData> retCharaList{ get; private set; }



		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();

			if (onlyCommonResponse) return true;

			// キャラクターリストの取得.
			Dictionary<object, object> charaList = NextResultArray();
			retCharaList = new List<CharacterData>( charaList.Count );
			CharacterDatabase charaDB = SingletonBehaviour<Database>.Instance.chara;
			for( int i = 0; i < charaList.Count; ++i)
			{
				// キャラクターステータスの格納
				Dictionary<object, object> chara = GetArrayElement( charaList, i );
				int charaID = (int)GetElementValue<long>( chara, 0 );
				CharacterData charaData = charaDB.GetData_( charaID );
				// A missing character is created and added to the database before it is filled, so
				// later lookups by this ID find the same object.
				if (charaData == null)
				{
					charaData = new CharacterData();
					// データベースにキャラクターデータを追加.
					charaDB.AddData_( charaID, charaData );
				}

				//キャラクターステータスの格納
				charaData.status.characterID = charaID;
				charaData.status.characterLv = (int)GetElementValue<long>( chara, 1 );
				charaData.status.characterExp = (int)GetElementValue<long>( chara, 2 );

				// The top-level id, level and exp mirror the status values just read.
				charaData.id = charaData.status.characterID;
				charaData.level = charaData.status.characterLv;
				charaData.exp = charaData.status.characterExp;

				// Response index 4 falls between the weapon and the dress fields, and index 12 is
				// likewise skipped below; neither is read.
				charaData.status.equipWeaponID = (int)GetElementValue<long>( chara, 3 );

				//着用データの取得
				charaData.status.equipDressID = (int)GetElementValue<long>( chara, 5 );
				charaData.status.equipDressOwnerID = (int)GetElementValue<long>( chara, 6 );
				charaData.status.wearDressID = (int)GetElementValue<long>( chara, 7 );

				//装備データの取得
				charaData.status.equipAccessoryID = (int)GetElementValue<long>( chara, 8 );
				charaData.status.equipAccessoryOwnerID = (int)GetElementValue<long>( chara, 9 );
				charaData.status.wearAccessoryID = (int)GetElementValue<long>( chara, 10 );
				//ウィングデータ
				charaData.status.equipWingID = (int)GetElementValue<long>( chara, 11 );

				//武器レベル
				charaData.status.equipWeaponLv = (int)GetElementValue<long>(chara, 13 );

				//装備服レベル
				charaData.status.equipDressLv = (int)GetElementValue<long>(chara, 14 );

				//装備アクセサリーレベル
				charaData.status.equipAccessoryLv = (int)GetElementValue<long>(chara, 15 );

				//ウィングレベル
				charaData.status.equipWingLv = (int)GetElementValue<long>(chara, 16 );

				//補正値
				//防御力補正値
				charaData.status.boostDefense = GetElementValue<long>(chara, 17) / 100.0f;
				//攻撃力補正値
				charaData.status.boostAttack = GetElementValue<long>(chara, 18) / 100.0f;
				//回避力補正値
				charaData.status.boostEvasion = GetElementValue<long>(chara, 19) / 100.0f;
				//命中力補正値
				charaData.status.boostPrecision = GetElementValue<long>( chara, 20 ) / 100.0f;

				//スキルIDとスキルレベルの取得
				charaData.status.characterSkillList.Clear();
				// The skill list is cleared first so that parsing again replaces skills rather
				// than appending duplicates.
				Dictionary<object, object> skillList = GetArrayElement(chara, 21 );
				for( int j = 0; j < skillList.Count; ++j)
				{
					Dictionary<object, object> skill = GetArrayElement( skillList, j );
					int skillID = (int)GetElementValue<long>( skill, 0 );
					int skillLv = (int)GetElementValue<long>( skill, 1 );
					// Each skill pairs an ID from element 0 with a level from element 1.
					SkillData skillData = new SkillData( skillID );
					skillData.level = skillLv;
					charaData.status.characterSkillList.Add( skillData );
				}

				//新規装備フラグ (0:なし、1:あり)
				charaData.haveNewEquip = ( 0 < (int)GetElementValue<long>( chara, 22 ) );

				//新規クリスタルフラグ (0:なし、1:あり)
				charaData.haveNewCrystal = ( 0 < (int)GetElementValue<long>( chara, 23 ) );

				//自分が所持している服のレベル
				charaData.status.wearDressLv = (int)GetElementValue<long>( chara, 24 );

				//自分が所持しているアクセサリーのレベル
				charaData.status.wearAccessoryLv = (int)GetElementValue<long>( chara, 25 );

				// The list holds the database instances themselves, so changing an entry changes
				// the database too.
				retCharaList.Add( charaData );
			}

			return true;
		}
	}
}
