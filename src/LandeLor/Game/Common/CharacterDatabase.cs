/*
 * Holds the character master tables loaded from a packed byte buffer, together with the player's
 * owned characters and teams. Each Load method reads records from fileInfo.offset up to
 * fileInfo.end, each record's Make advancing the offset, and replaces its table; lookups then use
 * the id as a list position. Name and call helpers build labels such as "FIRST_NAME_05" from a
 * character number, resolve them through the "common" message bank or the call tables, and then
 * replace bracketed tags in the text. The call tables are split at TEACHER_POS, and that same
 * value is used as the teacher's target column. Owned characters and teams are searched linearly;
 * OnEnable empties only the character list. The equip helpers map an item id to a character
 * through database owner fields or two 32-bit masks.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using System.Linq;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// キャラクタデータベース.
    /// </summary>
    public class CharacterDatabase : ScriptableObject
    {
        public int maxLevel
        {
            get { return this.m_maxLevel; }
            set { this.m_maxLevel = value; }
        }

        [SerializeField]
        private int m_maxLevel;

        public List<DbCharacter> characterDatabase;
        public List<DbCharacterLevelStep> characterLevelStepDatabase;
        [SerializeField]
        private List<DbCall> callSecondDatabase;
        [SerializeField]
        private List<DbCall> callThirdDatabase;
        public List<DbCharacterPlace> placeDatabase;

        /// <summary>
        /// Cache keyed by character id, then by level, filled lazily by GetLvData and emptied only
        /// by ClearLvDataCache.
        /// </summary>
        private Dictionary<int, Dictionary<int, CharacterLvData>> m_cacheLvData = new Dictionary<int, Dictionary<int, CharacterLvData>>();

        // キャラクターデータ.
        [SerializeField]
        private List<CharacterData> m_CharaDataList = new List<CharacterData>();
        // チームデータリスト
        [SerializeField]
        private List<TeamData> m_TeamDataList = new List<TeamData>();

        #region アプリ起動時に一度呼ばれる
        void OnEnable()
        {
            // Runs when Unity enables the asset; only the owned-character list is emptied, while
            // teams, loaded tables and the level cache are kept.
            m_CharaDataList.Clear();
        }
        #endregion

        /// <summary>
        /// キャラクターデータベースの読み込み.
        /// </summary>
        public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            // A null fileInfo leaves the previously loaded table untouched.
            if (fileInfo == null)
            {
                return;
            }
            // The table is replaced rather than appended to, so loading twice does not duplicate
            // records.
            characterDatabase = new List<DbCharacter>();

            var offset = fileInfo.offset;
            // The loop ends only because each Make moves offset past one record. The check is made
            // before each read, so a record that starts before end is read in full.
            while (offset < fileInfo.end)
            {
                DbCharacter dbData = new DbCharacter();
                dbData.Make(bytes, ref offset);
                // データ追加.
                characterDatabase.Add(dbData);
            }
        }

        /// <summary>
        /// キャラクター限界突破データベースの読み込み.
        /// </summary>
        public void LoadLevelStepDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return;
            }
            
            // データ作成.
            characterLevelStepDatabase = new List<DbCharacterLevelStep>();

            var offset = fileInfo.offset;
            while (offset < fileInfo.end)
            {
                DbCharacterLevelStep dbData = new DbCharacterLevelStep();
                dbData.Make(bytes, ref offset);
                // データ追加.
                characterLevelStepDatabase.Add(dbData);
            }
        }

        /// <summary>
        /// 指定IDのキャラクターデータベースを取得.
        /// </summary>
        public DbCharacter GetDbData(int id)
        {
            // The id is the record's position in load order; a negative id, an id past the end, or
            // an unloaded table gives null.
            if(this.characterDatabase != null && 0<= id && id < characterDatabase.Count)
            {
                return characterDatabase[id];
            }
            return null;
        }

        /// <summary>
        /// 指定IDのキャラクター限界突破データベースを取得.
        /// </summary>
        public DbCharacterLevelStep GetDbLevelStepData(int id)
        {
            if (this.characterDatabase != null && 0 <= id && id < characterLevelStepDatabase.Count)
            {
                return characterLevelStepDatabase[id];
            }
            return null;
        }

        /// <summary>
        /// 指定 ID,LVのステータスを取得.
        /// </summary>
        public CharacterLvData GetLvData(int id,int lv)
        {
            // A repeated call such as GetLvData(3, 10) returns the same CharacterLvData object
            // from the cache instead of building a new one.
            Dictionary<int, CharacterLvData> table = null;
            if (!this.m_cacheLvData.TryGetValue(id, out table))
            {
                table = new Dictionary<int, CharacterLvData>();
                this.m_cacheLvData.Add(id, table);
            }
            
            CharacterLvData data = null;
            if (!table.TryGetValue(lv, out data))
            {
                // Built once per id and level pair.
                data = new CharacterLvData(id, lv);
                table.Add(lv, data);
            }
            return data;
        }

        /// <summary>
        /// LVデータキャッシュをクリアする.
        /// </summary>
        public void ClearLvDataCache()
        {
            // After this, the next GetLvData call builds fresh objects; objects returned earlier
            // are no longer the ones handed out.
            this.m_cacheLvData.Clear();
        }

        /// <summary>
        /// Serves as the number of call records, plus one, that go to the second-person table, and
        /// as the target column meaning the teacher in the call lookups.
        /// </summary>
        private const int TEACHER_POS = 20;

        /// <summary>
        /// キャラクター呼称データベースの読み込み.
        /// </summary>
        public void LoadCallDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return;
            }

            callSecondDatabase = new List<DbCall>();
            callThirdDatabase = new List<DbCall>();

            var offset = fileInfo.offset;
            // count++ < 21 sends records 0 to 20 (21 records) to the second-person table and the
            // rest to the third-person table, so record 21 becomes callThirdDatabase[0]. Both
            // tables are indexed by the speaking character from 0.
            var count = 0;
            while (offset < fileInfo.end)
            {
                DbCall dbData = new DbCall();
                dbData.Make(bytes, ref offset);
                // データ追加.
                if(count++ < TEACHER_POS + 1)
                {
                    callSecondDatabase.Add(dbData);
                }else{
                    callThirdDatabase.Add(dbData);
                }
            }
        }

        /// <summary>
        /// キャラクター配置データベースの読み込み.
        /// </summary>
        public void LoadCharacterPlaceDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return;
            }
            // Replaced on each load, like the other tables.
            placeDatabase = new List<DbCharacterPlace>();


            var offset = fileInfo.offset;
            while (offset < fileInfo.end)
            {
                DbCharacterPlace dbData = new DbCharacterPlace();
                dbData.Make(bytes, ref offset);
                // データ追加.
                placeDatabase.Add(dbData);
            }
        }

    	/// <summary>
        /// 指定キャラの名をもつラベルの文字列を取得.
        /// </summary>
    	public string GetFirstName( int chara )
    	{
    		// The bank is fetched on every call, so nothing is cached here.
    		MessageBank bank = MessageManager.Instance.GetBank("common");

    		// D2 pads to at least two digits: chara 5 gives "FIRST_NAME_05", 12 gives
    		// "FIRST_NAME_12", and 105 gives "FIRST_NAME_105".
    		string label = string.Format( "FIRST_NAME_{0:D2}", chara );
    		string message = bank.GetMessageByLabel(label);
    		
    		return message;
    	}

        /// <summary>
        /// 指定キャラの名字をもつラベルの文字列を取得.
        /// </summary>
    	public string GetSecondName( int chara )
    	{
    		MessageBank bank = MessageManager.Instance.GetBank("common");
    		
    		
    		string label = string.Format( "SECOND_NAME_{0:D2}", chara );
    		string message = bank.GetMessageByLabel(label);
    		
    		return message;
    	}

        /// <summary>
        /// 指定キャラのフルネームをもつラベルの文字列を取得.
        /// </summary>
    	public string GetFullName( int chara )
    	{
    		// Family name first, then one space, then given name: "X" and "Y" give "X Y".
    		string message = GetSecondName(chara) + " " + GetFirstName(chara);
    		return message;
    	}

        /// <summary>
        /// 指定キャラの愛称をもつラベルの文字列を取得.
        /// </summary>
    	public string GetNickName( int chara )
    	{
    		MessageBank bank = MessageManager.Instance.GetBank("common");
    		
    		string label = string.Format( "NICK_NAME_{0:D2}", chara );
    		string message = bank.GetMessageByLabel(label);
    		
    		return message;
    	}

        /// <summary>
        /// プレイヤー名取得.
        /// </summary>
        public string GetPlayerName()
        {
            // Comes from the player's nickname in UserData and does not depend on any character.
            string message = UserData.Instance.nickname;

            return message;
        }

        /// <summary>
        /// メッセージの名前タグを指定キャラ名に置換する.
        /// </summary>
    	public bool ConvertNameTag(ref string message, int chara=0)
    	{
    		// Text with no '[' returns false unchanged. Otherwise the result is true even when no
    		// known tag was present.
    		if(!message.Contains("["))
    		{
    			return false;
    		}

    		if( message.Contains("[名前]") )
    		{
    			// Replace swaps every occurrence of the tag, and each name is looked up once per
    			// call.
    			message = message.Replace("[名前]", GetFirstName(chara));
    		}

    		if( message.Contains("[名字]") )
    		{
    			message = message.Replace("[名字]", GetSecondName(chara));
    		}

    		if( message.Contains("[フルネーム]") )
    		{
    			message = message.Replace("[フルネーム]", GetFullName(chara));
    		}

    		if( message.Contains("[愛称]") )
    		{
    			message = message.Replace("[愛称]", GetNickName(chara));
    		}

            if (message.Contains("[プレイヤー名]"))
            {
                message = message.Replace("[プレイヤー名]", GetPlayerName());
            }

            return true;
    	}
    	
        /// <summary>
        /// 指定キャラ一人称をもつラベルの文字列を取得.
        /// </summary>
    	public string GetCallNameFirst( int chara )
    	{
    		MessageBank bank = MessageManager.Instance.GetBank("common");
    		
    		
    		string label = string.Format( "CALL_FIRST_{0:D2}", chara );
    		string message = bank.GetMessageByLabel(label);
    		// Tags inside the first-person text are resolved against the speaker's own names.
    		ConvertNameTag(ref message, chara);
    		
    		return message;
    	}

        /// <summary>
        /// 指定キャラ二人称をもつラベルの文字列を取得.
        /// </summary>
    	public string GetCallNameSecond( int fromChara, int toChara )
    	{
    	    // The row is the speaking character and the column the one addressed; a fromChara past
    	    // the table's end throws from the List indexer. Name tags in the result resolve to
    	    // toChara, the addressed character.
    	    string message = callSecondDatabase[fromChara].GetTarget(toChara);
    	    ConvertNameTag(ref message, toChara);
    	    return message;
    	}

        /// <summary>
        /// 指定キャラ三人称をもつラベルの文字列を取得.
        /// </summary>
    	public string GetCallNameThird( int fromChara, int toChara )
    	{
    		string message = callThirdDatabase[fromChara].GetTarget(toChara);
    		// An empty third-person entry falls back to the second-person text for the same pair.
    		if(message.Equals(string.Empty))
    		{
    			message = callSecondDatabase[fromChara].GetTarget(toChara);
    		}
    		ConvertNameTag(ref message, toChara);
    		return message;
    	}

        /// <summary>
        /// 指定キャラから先生の二人称をもつラベルの文字列を取得.
        /// </summary>
    	public string GetCallTeacherSecond( int fromChara)
    	{
    	    // Asks the speaker's call record for column TEACHER_POS.
    	    string message = GetCallNameSecond(fromChara, TEACHER_POS);
    	    return message;
    	}

        /// <summary>
        /// 指定キャラから先生の三人称をもつラベルの文字列を取得.
        /// </summary>
    	public string GetCallTeacherThird( int fromChara)
    	{
    		string message = GetCallNameThird(fromChara, TEACHER_POS);
    		return message;
    	}

        /// <summary>
        /// 指定キャラから先生の二三人称の名前タグを正しい呼称に置換する.
        /// </summary>
    	public bool ConvertMultiCallMessage(ref string message, int fromChara, List<int> toCharaList)
    	{
    		// Returns false, with the message unchanged, only when it has no '['; otherwise true.
    		if(!message.Contains("["))
    		{
    			return false;
    		}

    		// "[1:二人称]と[一人称]" splits into "", "1:二人称]と" and "一人称]". The empty first piece is
    		// skipped.
    		string[] strTagSeps = message.Split('[');
    		for(var i=0; i<strTagSeps.Length; ++i)
    		{
    			if(strTagSeps[i].Equals(string.Empty))
    			{
    				continue;
    			}
    			
    			// The text up to the first ']' is the tag body. For "1:二人称" the colon split gives
    			// target position 1 and tag 二人称; a body with no colon uses position 0.
    			string[] strTags = strTagSeps[i].Split(']');
    			string[] strIndex = strTags[0].Split(':');
                
                // The rebuilt tag is what Replace searches for. Text before the first '[' becomes
                // a bracketed string that normally does not occur, so it replaces nothing.
                string strTag = "[" + strTags[0] + "]";
               
    		    int toPos = 0;
                string targetTag = null;
    		    if(strIndex.Length >= 2)
                {
                    // int.Parse throws FormatException when the text before the colon is not a
                    // number.
                    toPos = int.Parse(strIndex[0]);
                    targetTag = strIndex[1];
                }else{
                    targetTag = strTags[0];
                }
    			// 対応タグなければ無視.
    			string callName = string.Empty;
    			// A tag matching none of these branches leaves callName empty, so the Replace
    			// below deletes that tag from the message.
    			if(targetTag.Equals("一人称"))
    			{
    				callName = GetCallNameFirst(fromChara);
    			}
    			else if(targetTag.Equals("二人称"))
    			{
    				// toCharaList must be non-null and have an element at toPos; otherwise this
    				// throws. The first-person, teacher and player-name tags do not read the list.
    				callName = GetCallNameSecond(fromChara, toCharaList[toPos]);
    			}
    			else if(targetTag.Equals("三人称"))
    			{
    				callName = GetCallNameThird(fromChara, toCharaList[toPos]);
    			}
    			else if(targetTag.Equals("先生二"))
    			{
    				callName = GetCallTeacherSecond(fromChara);
    			}
    			else if(targetTag.Equals("先生三"))
    			{
    				callName = GetCallTeacherThird(fromChara);
    			}
                else if (targetTag.Equals("名前"))
                {
                    callName = GetFirstName(toCharaList[toPos]);
                }
                else if (targetTag.Equals("名字"))
                {
                    callName = GetSecondName(toCharaList[toPos]);
                }
                else if (targetTag.Equals("フルネーム"))
                {
                    callName = GetFullName(toCharaList[toPos]);
                }
                else if (targetTag.Equals("愛称"))
                {
                    callName = GetNickName(toCharaList[toPos]);
                }
                else if (targetTag.Equals("プレイヤー名"))
                {
                    callName = GetPlayerName();
                }

    			// Replaces every occurrence at once, so later pieces holding the same tag find
    			// nothing left to replace.
    			message = message.Replace(strTag, callName);
    		}
    		return true;
    	}

    	// 所持しているキャラクタ情報をクリア.
    	public void ClearData_()
    	{
    		this.m_CharaDataList.Clear();
    	}

    	// 現在所持しているキャラクタ数を取得.
    	public int GetDataNum_()
    	{
    		return this.m_CharaDataList.Count;
    	}

    	// キャラクタIDからデータを検索.
    	public CharacterData GetData_(int id)
    	{
    		// Linear search returning the first entry with this id, or null.
    		for(int i=0; i<this.m_CharaDataList.Count; i++)
    		{
    			if(this.m_CharaDataList[i].id == id){
    				return this.m_CharaDataList[i];
    			}
    		}
    		return null;
    	}

    	// 所持しているかチェック.
    	public bool IsExist_(int id)
    	{
    		bool ret = (GetData_(id) != null);
    		return ret;
    	}

        public bool IsAttendance_(int id)
        {
            // An id that is not owned counts as not attending.
            bool ret = false;
            var data = GetData_(id);
            if (data != null)
            {
                ret = data.IsAttendance;
            }
            return ret;
        }


        // index番目のデータを取得.
        public CharacterData GetDataByIndex_(int index)
    	{
    		// Indexes by position in the owned list, not by character id.
    		if(0<=index && index<this.m_CharaDataList.Count)
    		{
    			return this.m_CharaDataList[index];
    		}
    		return null;
    	}

    	// データ追加.
    	public bool AddData_(int id, CharacterData data)
    	{
    		// Null data and ids already owned, checked with the id argument, are skipped.
    		if(data != null){
    			if(GetData_(id) == null){
    				this.m_CharaDataList.Add(data);
    			}
    		}
    		return false;
    	}

        /// <summary>
        /// 指定したキャラがマッチするか.
        /// </summary>
        public bool IsMatch(Character.Enum chara, List<int> member, System.Func<CharacterData, bool> match)
        {
            // A specific character is tested even when it is not owned, so match receives null and
            // must handle it.
            if (chara != Character.Enum.Any)
            {
                var charaData = GetData_((int)chara);
                return match(charaData);
            }
            else
            {
                var result = false;
                // With a member list, only those ids are tested in order, stopping at the first
                // true; an empty list gives false. Without a list, every owned character is
                // tested.
                if (member != null)
                {
                    for (int i = 0; i < member.Count; i++)
                    {
                        var charaData = GetData_(member[i]);
                        if (match(charaData))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < GetDataNum_(); i++)
                    {
                        var charaData = GetDataByIndex_(i);
                        if (match(charaData))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        // 現在所持しているを全員のステータスバフを除去する.
        public void ClearCharacterAllEffect()
        {
            // Removes equipment effects and stat-up coefficients from every owned character's
            // status.
            for (var i = 0; i < this.m_CharaDataList.Count; i++)
            {
                CharacterData data = this.m_CharaDataList[i];
                data.status.ClearEquipEffect();
                data.status.ClearCharaStatusUpCoef();
            }
        }

    	// 現在登録済みのチームデータ数を取得.
    	public int GetTeamDataNum_()
    	{
    		return this.m_TeamDataList.Count;
    	}

    	// index番目のデータを取得.
    	public TeamData GetTeamDataByIndex_(int idx)
    	{
    		if(0<=idx && idx<this.m_TeamDataList.Count)
    		{
    			return this.m_TeamDataList[idx];
    		}
    		return null;
    	}

    	// チームNoからチームデータを検索.
    	public TeamData GetTeamDataByNo_(int no)
    	{
    		for(var i=0; i<this.m_TeamDataList.Count; i++)
    		{
    			if(this.m_TeamDataList[i].no == no){
    				return this.m_TeamDataList[i];
    			}
    		}
    		return null;
    	}
    	
    	public TeamData GetAceTeamData_()
    	{
    		// The team numbered 0 is the ace team; null when it is not registered.
    		return this.GetTeamDataByNo_(0);
    	}

    	// チームデータ追加.
    	public bool AddTeamData_(int no, TeamData data)
    	{
    		// Duplicates are detected by data.no, so a team whose number already exists is not
    		// added.
    		if(data != null){
    			if(GetTeamDataByNo_(data.no) == null){
    				this.m_TeamDataList.Add(data);
    			}
    		}
    		return false;
        }

        /// <summary>
        /// 装備可能なキャラクターIDを取得
        /// </summary>
        public int GetCanBeEquippedCharacterID(int _equipID)
        {
            // -1 means no character was found.
            int charaID = -1;

            var type = DyConst.GetItemType(_equipID);
            // A dress returns its owner_id. An accessory returns 0, which marks it as usable by
            // everyone.
            if (type == DyConst.ItemType.Dress
                || type == DyConst.ItemType.Accessory)
            {
                switch (type)
                {
                    case DyConst.ItemType.Dress:
                        {
                            var dbCostume = Database.Instance.dress.GetDbData(_equipID);
                            charaID = dbCostume.owner_id;
                        }
                        break;

                    case DyConst.ItemType.Accessory:
                        {
                            var dbAccessory = Database.Instance.accessory.GetDbData(_equipID);

                            // 全員装備可能.
                            charaID = 0;
                        }
                        break;
                }
            }
            else
            {
                // Weapons and wings name characters through two 32-bit masks: bit j of word i
                // stands for position i*32+j, so equipValue2 = 1 stands for position 32. Any other
                // item type leaves both masks zero, so no bit matches and -1 is returned.
                int[] equipValues = new int[2];
                switch (type)
                {
                  case DyConst.ItemType.Weapon:
                      {
                          var dbWeapon = Database.Instance.weapon.GetDbData(_equipID);
                          equipValues[0] = dbWeapon.equipValue1;
                          equipValues[1] = dbWeapon.equipValue2;
                      }
                        break;

                    case DyConst.ItemType.Wing:
                        {
                            var dbWing = Database.Instance.wing.GetDbData(_equipID);
                            equipValues[0] = dbWing.equipValue1;
                            equipValues[1] = dbWing.equipValue2;
                        }
                        break;
                }

                for (int i = 0; i < equipValues.Length; i++)
                {
                    for (int j = 0; j < 32; j++)
                    {
                        // 1 << 31 is int.MinValue, so bit 31 is still tested correctly by the mask
                        // and the != 0 check.
                        if ((equipValues[i] & (1 << j)) != 0)
                        {
                            // The bit position is used as a position in the owned list, not as a
                            // character id.
                            CharacterData characterData = GetDataByIndex_(i * 32 + j);
                            if (characterData != null)
                            {
                                charaID = characterData.id;
                                break;
                            }
                        }
                    }

                    if (charaID != -1)
                        break;
                }

                for (int i = 0; i < equipValues.Length; i++)
                {
                    for (int j = 0; j < 32; j++)
                    {
                        if ((equipValues[i] & (1 << j)) != 0)
                        {
                            charaID = i * 32 + j;
                            break;
                        }
                    }

                    if (charaID != -1)
                        break;
                }
            }
            return charaID;
        }

        /// <summary>
        /// ガシャ演出用の装備可能キャラクター一人を返す
        /// </summary>
        public int GetGachaEquipCharacterID(int _equipID)
        {
            // -1 means none. A weapon gives chara_id, a dress owner_id, an accessory 0, a wing the
            // result of the mask scan, and any other type leaves -1.
            int charaID = -1;

            var type = DyConst.GetItemType(_equipID);

            switch (type)
            {
                case DyConst.ItemType.Weapon:
                    {
                        var dbWeapon = LanbeTix.SingletonBehaviour<Database>.Instance.weapon.GetDbData(_equipID);
                        charaID = dbWeapon.chara_id;
                    }
                    break;

                case DyConst.ItemType.Dress:
                    {
                        var dbCostume = LanbeTix.SingletonBehaviour<Database>.Instance.dress.GetDbData(_equipID);
                        charaID = dbCostume.owner_id;
                    }
                    break;

                case DyConst.ItemType.Accessory:
                    {
                        var dbAccessory = LanbeTix.SingletonBehaviour<Database>.Instance.accessory.GetDbData(_equipID);

                        // 全員装備可能.
                        charaID = 0;
                    }
                    break;

                case DyConst.ItemType.Wing:
                    {
                        int[] equipValues = new int[2];
                        switch (type)
                        {
                            case DyConst.ItemType.Weapon:
                                {
                                    var dbWeapon = Database.Instance.weapon.GetDbData(_equipID);
                                    equipValues[0] = dbWeapon.equipValue1;
                                    equipValues[1] = dbWeapon.equipValue2;
                                }
                                break;

                            case DyConst.ItemType.Wing:
                                {
                                    var dbWing = Database.Instance.wing.GetDbData(_equipID);
                                    equipValues[0] = dbWing.equipValue1;
                                    equipValues[1] = dbWing.equipValue2;
                                }
                                break;
                        }

                        // Bit j of word i stands for position i*32+j, as in
                        // GetCanBeEquippedCharacterID.
                        for (int i = 0; i < equipValues.Length; i++)
                        {
                            for (int j = 0; j < 32; j++)
                            {
                                if ((equipValues[i] & (1 << j)) != 0)
                                {
                                    // Looks up the owned character at that list position.
                                    var characterData = GetDataByIndex_(i * 32 + j);
                                    if (characterData != null)
                                    {
                                        charaID = characterData.id;
                                        break;
                                    }
                                }
                            }

                            if (charaID != -1)
                                break;
                        }

                        for (int i = 0; i < equipValues.Length; i++)
                        {
                            for (int j = 0; j < 32; j++)
                            {
                                if ((equipValues[i] & (1 << j)) != 0)
                                {
                                    charaID = i * 32 + j;
                                    break;
                                }
                            }

                            if (charaID != -1)
                                break;
                        }

                        break;
                    }

            }
            return charaID;

        }
    }
}
