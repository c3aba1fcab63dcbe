/*
 * Builds the list of character groups (GroupState) for one time slot of the school scene.
 * Initialize fills a Parameter per character id from the database, and SetGroup must run after it
 * to rebuild m_groupList. SetGroup takes the tutorial's groups as they are, or places reserved
 * event characters first, then starts each remaining attending character as a one-member group. It
 * merges those groups at random, using a pairwise rating table built from friendly and opposition
 * values and each character's group size limit. It then sets each group's panel type and adds
 * guests. GetGroup and GroupList read the result afterwards.
 */
namespace LandeLor.Game.Dy
{
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;
    using LandeLor.Game.Common;

    /// <summary>
    /// Holds state shared across calls: the parameters, the rating table and the group list, which
    /// SetGroup replaces each time it runs.
    /// </summary>
    public class DyGroupSetting
    {
        private const int SELECT_COUNT_MAX = 3;
        /// <summary>
        /// Floor applied to a non-negative merge weight, so a candidate group whose summed rating
        /// is exactly zero still gets a nonzero weight in the draw.
        /// </summary>
        private const float FRIENDLY_MIN = 0.001f;
        /// <summary>
        /// Indexed directly by character id. Ids with no CharacterData stay null and get a rating
        /// of -1 in CreateRatingTable.
        /// </summary>
        private Parameter[] m_parameter;
        /// <summary>
        /// [r, c] is r's rating toward c and is not symmetric. It holds -1 for missing characters
        /// or pairs under the friendly limit, -1000 for serious opposition, and 0 on the diagonal.
        /// </summary>
        private float[,] m_groupRatingTable;
        private List<GroupState> m_groupList;

        public DyGroupSetting() { }

        public List<GroupState> GroupList { get { return m_groupList; } }

        public void Initialize()
        {
            // 初期化
            this.m_parameter = new Parameter[21];

            // データベース情報で初期化
            CharacterDatabase chara = Database.Instance.chara;
            SchoolDatabase school = Database.Instance.school;
            for (int i = 0; i < chara.GetDataNum_(); i++)
            {
                CharacterData cd = chara.GetDataByIndex_(i);
                if (cd != null)
                {
                    this.m_parameter[cd.id] = new Parameter(cd, school);
                    //テスト
                    m_parameter[cd.id].SetPlaceTable(chara.placeDatabase);
                }
            }
        }

        /// <summary>
        /// 学園全体の交友関係からグループを決定して任意のキャラクター数以下に収まるように整理する
        /// </summary>
        public void SetGroup(DyConst.eTime time, DyEventManager eventMan)
        {
			// チュートリアル対象者を絶対的に優先するため、他の前段処理の全てを無視してグループを作る
			if (TutorialManager.IsValid) {
				m_groupList = TutorialManager.Instance.GetGroup();
				return;
			}
			
            // This is the parameter array length (21), not the number of loaded characters. Every
            // id loop and the rating table use this range.
            int charaMax = m_parameter.Length;
            // リストの作成
            this.m_groupList = new List<GroupState>(charaMax);

            // イベントで生成するグループを生成する
            List<int> normalTalk = this.GenerateEventGroup(charaMax);
            // イベントグループのみの場合は通常会話を作らない
            if (normalTalk == null)
            {
                // A null list means one event group has taken the whole slot. The rating table,
                // panel types and guests are then skipped, so the list holds only that group.
                return;
            }
            if (eventMan != null)
            {
                // 会話イベント作るかもしれない、的な関数とか
                List<GroupState> eventGroupList = eventMan.SetFirstGroup(ref normalTalk);
                // The event manager receives normalTalk by ref and may take characters out of it
                // for its own groups. Only the characters left in the list become singleton groups
                // below.
                if (eventGroupList.Count > 0)
                {
                    m_groupList.AddRange(eventGroupList);
                }
            }

            // 通常会話グループを生成する
            for (int i = 0; i < normalTalk.Count; i++)
            {
                // Each remaining character starts alone. Event groups sit before these in the list
                // and keep their nonzero EventGroup, so the merge step never joins them.
                m_groupList.Add(new GroupState(normalTalk[i]));
            }

            // グループを決定するための参照テーブルを作成する
            this.CreateRatingTable(charaMax, time);

            // 通常会話用のグループを生成する
            this.GenerateNormalTalkGroup(charaMax, time);

            // グループのパネルタイプを設定する
            this.SetGroupType();

			// お客さんを増やす
			Character.Enum guestChara;
			int guestCount = Database.Instance.school.GetCurrentBigEventHomeGuestCount(out guestChara);
			if (guestCount > 0 & guestChara != Character.Enum.Empty)
			{
				this.AddGuest(guestCount, guestChara);
			}
        }

        /// <summary>
        /// 予約されたイベントのグループを生成し、通常会話に参加するキャラのリストを返す
        /// </summary>
        private List<int> GenerateEventGroup(int charaMax)
        {
            SchoolDatabase school = Database.Instance.school;
            CharacterDatabase chara = Database.Instance.chara;
            // A pending meeting overrides any reserved event with a group-30 id: index 0 for Good,
            // index 100 otherwise.
            if (school.meetingType != DyConst.MeetingType.None)
            {
                if (school.meetingType == DyConst.MeetingType.Good)
                {
                    school.eventGenerate = EventID.GetID(30, 0, 0);
                }
                else
                {
                    school.eventGenerate = EventID.GetID(30, 100, 0);
                }
            }
            // With no reserved event these defaults match none of the branches below, so every
            // attending character goes to normal talk.
            int eventID = -1;
            int eventIndex = 0;
            EventID.Folder folder = EventID.Folder.NormalTalk;
            // 予約されたイベントがあった場合、生成するグループを決める
            if (school.eventGenerate > 0)
            {
                eventID = EventID.GetGroup(school.eventGenerate);
                eventIndex = EventID.GetIndex(school.eventGenerate);
                folder = EventID.GetFolderType(school.eventGenerate);
            }

            // グループを登録する
            if (eventID == 30)
            {
                // The group-30 meeting places its members in the classroom and ends normal talk
                // for the slot.
                GroupState state = new GroupState();
                state.Place = DyConst.ePlace.CLASS_ROOM;
                state.SetEventID(school.eventGenerate);

                // 教室に入る組み合わせを決定する
                List<int> memberList = school.meetingMember;
                state.Member.Clear();
                // The order is [0], [2], [1], then the rest in order. This needs at least three
                // entries in meetingMember, or the indexer throws.
                state.Member.Add(memberList[0]);
                state.Member.Add(memberList[2]);
                state.Member.Add(memberList[1]);
                for (int i = 3; i < memberList.Count; i++)
                {
                    state.Member.Add(memberList[i]);
                }
                // グループリストに登録
                m_groupList.Add(state);

                return null;
            }
            else if (folder == EventID.Folder.CommuSingle)
            {
                // A CommuSingle event is a one-character group that replaces all normal talk.
                int character = EventID.GetActiveCharacterID(school.eventGenerate);
                GroupState state = new GroupState(character);
                state.SetEventID(school.eventGenerate);
                this.m_groupList.Add(state);

                return null;
            }
            else if (EventID.IsSpecialEventGroup(eventID))
            {
                GroupState state = GetGroupStateFromDB(school.specialEventData, school.eventGenerate, "specialEventData");
                m_groupList.Add(state);
                // Only special group 20 lets the remaining characters also form normal talk. They
                // are collected below, leaving out anyone already placed in the special group.
                if (eventID != 20)
                {
                    return null;
                }
            }
            // 通常会話のグループメンバーに出席者を参加させる
            List<int> normalTalk = new List<int>(charaMax);
            // Collects each attending character id that no existing group contains. The check
            // scans every group, so the cost is charaMax times the total member count.
            for (int i = 0; i < charaMax; i++)
            {
                // 生成済みのキャラは追加しない
                bool isContains = false;
                for (int j = 0; j < this.m_groupList.Count; j++)
                {
                    if (this.m_groupList[j].Member.Contains(i))
                    {
                        isContains = true;
                        break;
                    }
                }
                if (isContains)
                {
                    continue;
                }
                if (chara.IsAttendance_(i))
                {
                    normalTalk.Add(i);
                }
            }
            return normalTalk;
        }

        private GroupState GetGroupStateFromDB(SchoolEventData[] evDataList, int eventID, string listName)
        {
            SchoolEventData evData = SchoolDatabase.GetEventData(evDataList, eventID);
            GroupState state = GetGroupStateFromDB(evData);
            return state;
        }
        /// <summary>
        /// Copies the event's id, place and character list in order. The panel keeps its default,
        /// Normal.
        /// </summary>
        public static GroupState GetGroupStateFromDB(SchoolEventData evData)
        {
            GroupState state = new GroupState();
            state.SetEventID(evData.ID);
            state.Place = evData.place;
            for (int i = 0; i < evData.characterList.Length; i++)
            {
                state.Member.Add((int)evData.characterList[i]);
            }
            return state;
        }
        /// <summary>
        /// グループを作成するための仮表
        /// </summary>
        private void CreateRatingTable(int charaMax, DyConst.eTime time)
        {
            //--参照テーブルの作成--
            this.m_groupRatingTable = new float[charaMax, charaMax];

            SchoolDatabase school = Database.Instance.school;
            for (int r = 0; r < charaMax; r++)
            {
                for (int c = 0; c < charaMax; c++)
                {
                    if (r == c)
                    {// 自分自身との相性はチェックしないので、無視
                        continue;
                    }
                    Parameter paramR = this.m_parameter[r];
                    Parameter paramC = this.m_parameter[c];
                    if (paramR == null || paramC == null)
                    {
                        // A missing parameter on either side rejects the pair in that direction.
                        // The reverse cell is also set to -1 when the loop reaches it.
                        this.m_groupRatingTable[r, c] = -1f;
                        continue;
                    }
                    // The rating is r's friendly value toward c minus both oppositions, or -1000
                    // once the opposition sum passes the border.
                    float rating = paramR.GetGroupRating(paramC);
                    if (rating >= 0f)
                    {
                        // 親交値チェック
                        float friendlyLimit = SchoolDatabase.GetSchoolConfigFixedDecimal(school.schoolConfig.GetFriendlyLimit((int)time));
                        if (rating < friendlyLimit)
                        {
                            rating = -1f;
                        }
                    }

                    this.m_groupRatingTable[r, c] = rating;
                }
            }
        }

        /// <summary>
        /// 通常会話のキャラクターでグループを作ります
        /// </summary>
        private void GenerateNormalTalkGroup(int charaMax, DyConst.eTime time)
        {
            // グループ内容確定
            // 確定済みグループはm_groupListに収められる。

            CharacterDatabase charaDb = Database.Instance.chara;

            // An empty placeholder group is added so that SetGroupType can still read index 0.
            if (this.m_groupList.Count <= 0)
            {// 会話グループが空だった場合処理を抜ける。
                this.m_groupList.Add(new GroupState());
                return;
            }
            if (this.m_groupList.Count <= 1)
            {// 会話グループが１だけだった場合処理を抜ける。
                return;
            }

            // Capacity is doubled because characters can be queued again after a split.
            List<int> charaSort = new List<int>(charaMax * 2);
            // 出席しているキャラで抽出順リストを作る
            for (int i = 0; i < charaMax; i++)
            {
                if (charaDb.IsAttendance_(i))
                {
                    // Inserting at a random position from 0 to Count shuffles the attendance
                    // order. This order decides who tries to merge first.
                    charaSort.Insert(Random.Range(0, charaSort.Count + 1), i);
                }
            }
            float[] rating = new float[charaMax];
            int[] alreadySelected = new int[charaMax];

            // Threshold a member's rating toward a split-off character must reach before the
            // member goes with them.
            float groupOutFriendlyValue = SchoolDatabase.GetSchoolConfigFixedDecimal(Database.Instance.school.schoolConfig.followBorder);

            // Each pass takes the head character and tries to merge that character's whole group
            // into one other group. The loop ends when the queue is empty.
            while (charaSort.Count > 0)
            {
                int chara0 = charaSort[0];
                alreadySelected[chara0] += 1;  // 抽選を行った回数カウント

                GroupState curGroup = null;
                for (int i = 0; i < this.m_groupList.Count; i++)
                {
                    GroupState state = this.m_groupList[i];

                    if (state.Member.Contains(chara0))
                    {
                        curGroup = state;
                        break;
                    }
                }
                if (curGroup.EventGroup != 0)//通常会話以外はくっつかない
                {
                    charaSort.RemoveAt(0);
                    continue;
                }

                Parameter paramR = this.m_parameter[chara0];

                // charaR がいるグループ以外を探索し評価する
                System.Array.Clear(rating, 0, rating.Length);

                for (int i = 0; i < this.m_groupList.Count; ++i)
                {
                    GroupState group = this.m_groupList[i];
                    if (group == curGroup)
                    {
                        continue;
                    }
                    if (IsFitGroup(time, paramR, group, curGroup.Member.Count + group.Member.Count) == false)
                    {
                        continue;
                    }

                    // グループ間の相性の評価
                    float groupRating = this.GetGroupRating(curGroup, group);

                    // Any rejected pair makes the group rating negative, so that group's weight
                    // stays 0 and it cannot be drawn.
                    if (groupRating >= 0f)
                    {
                        groupRating = Mathf.Max(groupRating, FRIENDLY_MIN);
                        rating[i] = groupRating;
                    }
                }

                float ratingSum = 0f;
                for (int i = 0; i < rating.Length; i++)
                {
                    ratingSum += rating[i];
                }
                // No group qualifies, so chara0 is dropped from the queue and stays in its current
                // group.
                if (ratingSum <= 0f)
                {
                    charaSort.RemoveAt(0);
                    continue;
                }
                // The weights are indexed like m_groupList. Only groups that passed the fit and
                // rating checks carry a nonzero weight.
                int selIdx = DyUtility.SelectRandomTable(rating);

                // selIdxのグループにcurGroupを合流させる
                GroupState selGroup = this.m_groupList[selIdx];
                for (int i = 0; i < curGroup.Member.Count; i++)
                {
                    selGroup.Member.Add(curGroup.Member[i]);
                }
                // Removing curGroup shifts the list indices, but the weight array is not used
                // again in this pass.
                this.m_groupList.Remove(curGroup);
                // curGroup == selGroupの場合は存在しない

                // ３人以上になっているグループが存在するかもしれないので判断する
                for (int i = 0; i < selGroup.Member.Count; i++)
                {
                    // Each member is checked against the merged size. A member over its own limit
                    // is split off, and i-- rechecks the element that moved into its slot. Later
                    // members are checked against the smaller size. Example: in a group of 4, a
                    // member with GroupMax 3 leaves, and the rest are checked against 3.
                    int chara = selGroup.Member[i];
                    Parameter param = this.m_parameter[chara];
                    if (this.IsFitGroup(time, param, selGroup, selGroup.Member.Count))
                    {
                        continue;
                    }

                    // 相性が悪いので新しくグループを作る
                    selGroup.Member.RemoveAt(i);
                    i--;

                    // The split character is queued again so it can try another merge later.
                    if (charaSort.Contains(chara) == false)
                    {
                        charaSort.Add(chara);
                    }

                    GroupState state = new GroupState(chara);
                    this.m_groupList.Add(state);

                    // 孤独でないならもう１人追加する
                    if (param.IsLonely(time) == false)
                    {
                        float maxRating = 0f;
                        int maxChara = -1;
                        for (int j = 0; j < selGroup.Member.Count; j++)
                        {
                            int member = selGroup.Member[j];
                            // This reads the member's rating toward the split character, not the
                            // split character's rating toward the member.
                            float groupRating = this.m_groupRatingTable[member, chara];
                            if (groupRating >= groupOutFriendlyValue && maxRating < groupRating)
                            {
                                maxRating = groupRating;
                                maxChara = member;
                            }
                        }
                        if (maxChara >= 0)
                        {
                            selGroup.Member.Remove(maxChara);
                            state.Member.Add(maxChara);
                        }
                    }
                }
                // If merging and splitting left selGroup with one member, that member is queued
                // again, but only while chara0 has reached the head fewer than 3 times.
                if (selGroup.Member.Count == 1)
                {//単体会話用への仲間外れは最大3人までに抑制する
                    int mem = selGroup.Member[0];
                    if (alreadySelected[chara0] < 3)
                        charaSort.Add(mem);       //3人以上選ばれている奴は除去
                }

                // Index 0 is still chara0, because this pass only appends to the queue.
                charaSort.RemoveAt(0);
            }
        }

        /// <summary>
        /// グループのパネルタイプを設定する
        /// </summary>
        private void SetGroupType()
        {
            // An empty first group is the placeholder from GenerateNormalTalkGroup. Only it gets a
            // panel, and the loop is skipped.
            if (this.m_groupList[0].Member.Count <= 0)
            {
                this.m_groupList[0].Panel = GroupState.PanelType.Normal;
                return;
            }

            CharacterDatabase chara = Database.Instance.chara;
            SchoolDatabase school = Database.Instance.school;
            for (int i = 0; i < this.m_groupList.Count; i++)
            {
                GroupState group = this.m_groupList[i];
                if (group.EventGroup == 20)
                {
                    group.Panel = GroupState.PanelType.Friendly;
                }
                else
                {
                    // The panel depends only on the first member. A depressed first member
                    // outranks the active-event character check.
                    CharacterData cd = chara.GetData_(group.Member[0]);
                    if (cd.state == DyConst.CharacterState.Depress)
                    {
                        group.Panel = GroupState.PanelType.Depress;
                    }
                    else if (cd.id == school.currentHomeBigEventActiveCharacter)
                    {
                        group.Panel = GroupState.PanelType.ActiveEvent;
                    }
                    else
                    {
                        group.Panel = GroupState.PanelType.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// 通常会話のグループにお客さんを追加する。入りきらない分は新しいグループを作る
        /// </summary>
        private void AddGuest(int count, Character.Enum chara)
        {
            // Candidates are Normal-panel groups with room below MEMBER_MAX. The guest count for
            // each group index is tallied first, and members are added afterwards.
            List<int> candidate = new List<int>(this.m_groupList.Count);
            int[] addCount = new int[this.m_groupList.Count];
            for (int i = 0; i < this.m_groupList.Count; i++)
            {
                GroupState group = this.m_groupList[i];
                if (group.Panel != GroupState.PanelType.Normal)
                {
                    continue;
                }
                if (group.Member.Count < GroupState.MEMBER_MAX)
                {
                    candidate.Add(i);
                }
            }

            // 追加先のグループを抽選する
            for (; count > 0 && candidate.Count > 0; count--)
            {
                int index = candidate[Random.Range(0, candidate.Count)];
                GroupState group = this.m_groupList[index];
                addCount[index]++;
                // Once planned guests fill the group to MEMBER_MAX, it stops being a candidate.
                // Example: with 3 members, the first pick gives 4 and stays, and the second pick
                // gives 5 and is removed.
                if (addCount[index] + group.Member.Count >= GroupState.MEMBER_MAX)
                {
                    candidate.Remove(index);
                }
            }

            for (int i = 0; i < addCount.Length; i++)
            {
                GroupState group = this.m_groupList[i];
                int num = addCount[i];
                // In each group the guest ids are chara, chara+100, chara+200, and so on, starting
                // again from chara for every group.
                int guest = (int)chara;
                for (int j = 0; j < num; j++)
                {
                    group.Member.Add(guest);
                    guest += 100;
                }
            }

            // 入りきらなかったお客さんでグループを作る
            if (count > 0)
            {
                GroupState state = new GroupState();
                int guest = (int)chara;
                for (int i = 0; i < count; i++)
                {
                    state.Member.Add(guest);
                    guest += 100;
                }
                state.Panel = GroupState.PanelType.Normal;
                this.m_groupList.Add(state);
            }
        }

        /// <summary>
        /// グループ内走査にて制約外となった組み合わせを生成するかどうか。条件満たしていたらtrue
        /// </summary>
        private bool IsFitGroup(DyConst.eTime time, Parameter param, GroupState group, int memberNum)
        {
            // A group with any nonzero EventGroup never takes new members.
            if (group.EventGroup != 0)//通常会話以外はくっつかない
                return false;
            return !param.IsGroupOver(time, memberNum);
        }

        /// <summary>
        /// グループ全員の関係性値を導き出す
        /// </summary>
        /// <param name="group0"></param>
        /// <param name="group1"></param>
        /// <returns></returns>
        private float GetGroupRating(GroupState group0, GroupState group1)
        {
            // Sums group0's ratings toward group1 while every pair is non-negative. Once any pair
            // is negative, the result becomes the running minimum and stays negative for the rest
            // of the loop. Example: pairs (2,3), (1,-1), (4,4) give 2, then -1, then -1. If any
            // pair is -1000, the result is -1000.
            float rating = 0f;

            for (int g = 0; g < group0.Member.Count; g++)
            {
                for (int h = 0; h < group1.Member.Count; h++)
                {
                    int chara0 = group0.Member[g];
                    int chara1 = group1.Member[h];
                    float val0 = this.m_groupRatingTable[chara0, chara1];
                    float val1 = this.m_groupRatingTable[chara1, chara0];
                    if (val0 < 0f | val1 < 0f | rating < 0f)
                    {
                        rating = Mathf.Min(rating, val0);
                        rating = Mathf.Min(rating, val1);
                    }
                    else
                    {
                        rating += val0;
                    }
                }
            }

            return rating;
        }

        /// <summary>
        /// グループ全員が致命的な敵対関係でないかどうか
        /// </summary>
        private bool IsOppositionGroup(GroupState group0, GroupState group1)
        {
            // 致命的な拒絶を起こさないか判断する
            float matching = GetGroupRating(group0, group1);
            // Returns true when the combined rating reaches -1000 or lower, meaning at least one
            // pair is seriously opposed.
            bool isSeriousOpposition = matching <= Parameter.SERIOUS_OPPOSITION_RATING;
            return isSeriousOpposition;
        }

        /// <summary>
        /// 指定キャラを含んだグループ番号を求める。[0]
        /// </summary>
        public int GetGroup(int chara)
        {
            // With a single group every character maps to index 0, so the special-event lookup is
            // skipped.
            if (this.m_groupList.Count == 1)
            {
                return 0;
            }

            GroupState exceptionGroup = null;
            for (int i = 0; i < m_groupList.Count; i++)
            {
                GroupState group = m_groupList[i];
                // 特殊イベントはFORCEのみ主人公グループから取り出す
                if (group.EventGroup == 20)
                {
                    // Only the first group-20 group is examined. If its event is marked isForce,
                    // every caller is sent to that group.
                    exceptionGroup = group;

                    SchoolDatabase school = Database.Instance.school;
                    SchoolEventData data = SchoolDatabase.GetEventData(school.specialEventData, exceptionGroup.EventID);
                    if (data.isForce) {
                        return i;
                    }
                    break;
                }
            }

            // キャラが入っているグループのインデックス
            if (chara >= 0)
            {
                for (int i = 0; i < this.m_groupList.Count; i++)
                {
                    GroupState group = this.m_groupList[i];
                    if (group.Member.Contains(chara))
                    {
                        // A character found in the special group does not get its index here. It
                        // falls through to the random draw, which gives the special group zero
                        // weight.
                        if (group != exceptionGroup)
                        {
                            return i;
                        }
                        break;
                    }
                }
            }

            // 参照テーブルを作成する
            float[] referenceTable = new float[this.m_groupList.Count];
            // Every group except the special one gets weight 1, so the draw is spread evenly
            // across them.
            for (int i = 0; i < this.m_groupList.Count; i++)
            {
                GroupState group = this.m_groupList[i];
                if (group != exceptionGroup)
                {
                    referenceTable[i] = 1f;
                }
            }
            // 確率に従ってを抽選する
            int selected = DyUtility.SelectRandomTable(referenceTable);

            return selected;
        }

        /// <summary>
        /// 人間一人のパラメーターを提供するクラス
        /// </summary>
        public class Parameter
        {
            // パラメータブロック定義

            /// <summary>
            /// 好感値
            /// 好感度のROW 
            /// </summary>
            public float[] Friendly;
            /// <summary>
            /// 敵対値
            /// 敵対性のROW 
            /// </summary>
            public float[] Opposition;

            /// <summary>
            /// グループ最大数
            /// グループにいられる人数
            /// </summary>
            public float[] GroupMax;

            /// <summary>
            /// 自分が一人でいるときにほかの人が寄ってくる度合い
            /// </summary>
            public float Distance;

            /// <summary>周り全員とグループを作れなくなる、値なしとの差
            /// </summary>
            public static float SERIOUS_OPPOSITION_RATING = -1000f;

            //  パラメータブロック終わり(コンスト部)

            public float[][] PlaceTable;

            /// <summary>
            /// Character id. GetGroupRating uses it to index the other character's Friendly and
            /// Opposition arrays.
            /// </summary>
            public int Index;
            public string Name;

            public Parameter(int index, string name, float[] fr, float[] op, float[] gmax, float ds)
            {
                this.Index = index;
                this.Name = name;
                this.Friendly = fr;
                this.Opposition = op;
                this.GroupMax = gmax;
                this.Distance = ds;
            }

            /// <summary>
            /// Copies the friendly and opposition rows from the character data into new arrays.
            /// Changes made through the Add and Reset methods therefore do not reach the
            /// CharacterData.
            /// </summary>
            public Parameter(CharacterData cd, SchoolDatabase sdb)
            {
                this.Index = cd.id;
                this.Name = cd.name;
                this.Friendly = cd.friendly_.ToArray();
                this.Opposition = cd.opposition_.ToArray();

                // 鬱キャラor[主人公-アクティブキャラ]関係にある場合は常に一人で過ごす
                bool isLonely = cd.state == DyConst.CharacterState.Depress | sdb.currentHomeBigEventActiveCharacter == cd.id;
                // A depressed character, or the active character of the current home big event,
                // gets GroupMax 1 in every time slot. IsLonely is then true and merges always fail
                // the fit check.
                if (isLonely)
                {
                    this.GroupMax = new float[DyConst.TIME_COUNT];
                    for (int i = 0; i < DyConst.TIME_COUNT; i++)
                    {
                        this.GroupMax[i] = 1f;
                    }
                }
                else
                {
                    this.GroupMax = new float[DyConst.TIME_COUNT];
                    for (int i = 0; i < DyConst.TIME_COUNT; i++)
                    {
                        this.GroupMax[i] = cd.groupMax;
                    }
                }
                // This constructor always sets Distance to 1. Only the first constructor takes it
                // as a parameter.
                this.Distance = 1f;
            }

            public void SetPlaceTable(List<DbCharacterPlace> dbCp)
            {
            }

            public void ResetFriendly()
            {
                System.Array.Clear(this.Friendly, 0, this.Friendly.Length);
            }

            public void AddFriendly(int index, float value)
            {
                this.Friendly[index] += value;
            }

            public void ResetOpposition()
            {
                System.Array.Clear(this.Opposition, 0, this.Opposition.Length);
            }

            public void AddOpposition(int index, float value)
            {
                this.Opposition[index] += value;
            }

            /// <summary>
            /// とあるキャラとグループになったときの関係性値を取得する
            /// </summary>
            public float GetGroupRating(Parameter target)
            {
                // Both directions of opposition are added together. Example: with a border of 10,
                // oppositions 4 and 7 give 11, which returns -1000. With friendly 5 and
                // oppositions 1 and 2, the result is 2.
                float opposition0 = this.Opposition[target.Index];
                float opposition1 = target.Opposition[this.Index];
                float sumOpposition = opposition0 + opposition1;
                SchoolDatabase school = Database.Instance.school;
                if (sumOpposition > SchoolDatabase.GetSchoolConfigFixedDecimal(school.schoolConfig.oppositionBorder))
                {// 敵対値がボーダーを超えたら絶対にグループを拒絶する。拒絶があるとき友好値を無視する
                    return SERIOUS_OPPOSITION_RATING;
                }
                float friendly = this.GetFriendly(target.Index);
                float rating = friendly - sumOpposition;
                return rating;
            }

            /// <summary>
            /// とあるキャラに対する友好値を取得する
            /// </summary>
            public float GetFriendly(int target)
            {
                float value = this.Friendly[target];
                return value;
            }

            /// <summary>
            /// 人数オーバーだったらtrue
            /// </summary>
            public bool IsGroupOver(DyConst.eTime time, int number)
            {
                // The check is strictly greater, so a group exactly at GroupMax still fits. The
                // time enum indexes the per-slot array.
                bool isOver = number > this.GroupMax[(int)time];
                return isOver;
            }

            /// <summary>
            /// グループを作れないキャラかどうか、isGroupOver関数の２人用
            /// </summary>
            public bool IsLonely(DyConst.eTime time)
            {
                // True when GroupMax for the slot is below 2, meaning no pair fits.
                bool isLonely = this.IsGroupOver(time, 2);
                return isLonely;
            }
        }

        /// <summary>
        /// グループの状態を表現する
        /// </summary>
        public class GroupState
        {
            /// <summary>
            /// Number of PanelType values, counted once when the class loads.
            /// </summary>
            public static readonly int PANEL_TYPE_NUM = LanbeTix.Utility.EnumCount<PanelType>();

            /// <summary>
            /// 部屋に入れるキャラクター人数上限
            /// </summary>
            public const int MEMBER_MAX = 5;

            /// <summary>
            /// NPC生成する人物の情報
            /// </summary>
            public List<DyPlayerManager.CharaLoadInfo> CharaLoadInfo;

            /// <summary>
            /// カメラのベースになるトランスフォーム
            /// </summary>
            public Transform CameraTrans;

            /// <summary>
            /// リージョンID
            /// </summary>
            public DyConst.ePlace Place;

            /// <summary>
            /// 教室テクスチャID(プファイスがこれを使ってテクスチャーを切り替える)
            /// </summary>
            public DyConst.ePlaceTexture PlaceTex;

            /// <summary>
            /// イベント名登録番号
            /// </summary>
            public int EventIdx;

            /// <summary>
            /// イベント種類ID
            /// </summary>
            public int EventGroup;

            /// <summary>
            /// イベント名登録番号
            /// </summary>
            public int EventVari;

            /// <summary>
            /// 再開イベントに使われるのでSpecialEventData.csv の SubListを保持
            /// </summary>
            public int[] EventSubID;
            /// <summary>
            /// ローカルフラグ進歩情報
            /// </summary>
            public DyEventScheduler.ProgressInfo ProgressInfo;

            /// <summary>
            /// イベントで使うカメラを読み込んだ番号(プラットフォーム依存の値を登録するだけ
            /// </summary>
            public int CameraNo;

            public PanelType Panel;

            /// <summary>
            /// グループに属するキャラクターの番号リスト
            /// </summary>
            public List<int> Member;

            public int                  pickupCount = -1;

            public class LocateData
            {
                public Vector3 Pos;
                public Quaternion Rot;
                public bool isChair;
            }

            /// <summary>
            /// A new group has EventGroup 0, which the merge logic treats as normal talk that can
            /// be joined.
            /// </summary>
            public GroupState()
            {
                this.Member = new List<int>(MEMBER_MAX);
            }

            public GroupState(int chara) : this()
            {
                this.Member.Add(chara);
            }

            public GroupState(SchoolEventData evData) : this()
            {
                Set(evData);
            }

            public int EventID
            {
                // Rebuilt from the three stored parts on every read. SetEventID splits an id into
                // the same parts, so setting then reading returns an id built from them.
                get { return LandeLor.Game.Dy.EventID.GetID(EventGroup, EventIdx, EventVari); }
            }
            public void SetEventID(int id)
            {
                EventGroup = LandeLor.Game.Dy.EventID.GetGroup(id);
                EventIdx = LandeLor.Game.Dy.EventID.GetIndex(id);
                EventVari = LandeLor.Game.Dy.EventID.GetVariation(id);
            }

            public bool IsNormalTalk
            {
                get
                {
                    // A tutorial event counts as normal talk whatever its group. Otherwise only
                    // EventGroup 10 does.
                    if (LandeLor.Game.Dy.EventID.IsTutorial(EventID)) return true;
                    return (EventGroup == 10);
                }
            }
            public bool IsActiveEvent
            {
                get { return this.Panel == PanelType.ActiveEvent; }
            }

            /// <summary>
            /// Replaces the Member list with a new one, so any reference held to the old list no
            /// longer follows this group.
            /// </summary>
            public void Set(SchoolEventData evData)
            {
                this.SetEventID(evData.ID);
                this.Place = evData.place;
                this.Member = new List<int>( evData.characterList.Length );
                for (int i = 0; i < evData.characterList.Length; i++)
                {
                    this.Member.Add((int)evData.characterList[i]);
                }
            }

            /// <summary>
            /// Returns the argument's members that this group lacks, in their order and with
            /// duplicates kept. A negative id is always left out, because -1 marks a match.
            /// </summary>
            public List<int> GetDifferenceMember( GroupState group )
            {
                List<int> diff = new List<int>(group.Member.Count);
                for (int i = 0; i < group.Member.Count; i++)
                {
                    int c = group.Member[i];
                    for (int j = 0; j < this.Member.Count; j++)
                    {
                        if (this.Member[j] == c)
                        {
                            c = -1;
                            break;
                        }
                    }
                    if (c >= 0)
                    {
                        diff.Add(c);
                    }
                }
                return diff;
            }

            /// <summary>
            /// Joins member ids with underscores, for example "3_7_12". An empty group gives an
            /// empty string.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder(128);
                for (int i = 0; i < this.Member.Count; i++)
                {
                    sb.Append(this.Member[i]);
                    if (i < this.Member.Count-1)
                    {
                        sb.Append("_");
                    }
                }
                return sb.ToString();
            }

            public enum PanelType
            {
                Normal,
                Friendly,
                Depress,
                ActiveEvent,
            }
        }
    }
}
