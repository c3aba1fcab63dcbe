/*
 * Sends the friend-related requests to the server and turns each positional response into
 * OtherUserData objects or single values. Every class derives from NetBase and passes its action
 * path to the base constructor; request parameters are added in DoRequest before the base call,
 * and AnalyzeResult parses the reply after calling the base version. The user records share one
 * layout: indices 0–3 hold the profile, 4–13 hold character and equipment ID/level pairs, 14–17
 * hold the boosts, and 18 holds a nested skill array. The fields after index 18 differ per
 * endpoint. Friend list and reception parsing also write to shared singletons, and sending a
 * comment writes to one as well.
 */
namespace LandeLor.Net
{
    using System;
    using System.Collections.Generic;
    using LandeLor.Game.Common;
    using LanbeTix;

    /// <summary>
    /// Fetches the caller's friends and the friend capacity. The response holds the friend array
    /// first and then the capacity value.
    /// </summary>
    public class NetFriendGetFriendList
        : NetBase
    {
        public NetFriendGetFriendList()
            : base("friend/getFriendList")
        {
            // none.
        }

        /// <summary>
        /// Read from the result that follows the friend array. It keeps its default of 0 when the
        /// reply carries only the common response.
        /// </summary>
        public int retMaxFriendCount
        {
            get;
            private set;
        }
        /// <summary>
        /// Holds one entry per element of the result array, in server order. It stays unassigned
        /// (null) if AnalyzeResult returns early or never runs.
        /// </summary>
        public List<OtherUserData> retFriendList
        {
            get;
            private set;
        }

        protected override void DoRequest()
        {
            base.DoRequest();
        }

        /// <summary>
        /// The base parse runs first so that onlyCommonResponse is set before this method checks
        /// it. Every path returns true, so a parse that finishes always reports success from here.
        /// </summary>
        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            // When only the common part came back there is no friend array to read, so the ret
            // properties keep their current values.
            if (this.onlyCommonResponse)
            {
                return true;
            }

            var resultList = this.NextResultArray();
            // The list is pre-sized to the element count. An empty array gives an empty list, not
            // null.
            this.retFriendList = new List<OtherUserData>(resultList.Count);
            for (var i = 0; i < resultList.Count; ++i)
            {
                var elem = this.GetArrayElement(resultList, i);

                var friendData = new OtherUserData();

                // IDs and levels come over the wire as long and are narrowed to int, here and in
                // every read below.
                friendData.userID = (int)this.GetElementValue<long>(elem, 0);
                friendData.nickname = this.GetElementValue<string>(elem, 1);
                friendData.latestLoginDate = this.GetElementValue<long>(elem, 2);
                friendData.comment = this.GetElementValue<string>(elem, 3);
                // Records built from this response are never marked new.
                friendData.characterStatus.isNew = false;
                // Indices 4 to 13 alternate between ID and level for the character, weapon, dress,
                // accessory and wing, in that order.
                friendData.characterStatus.characterID = (int)this.GetElementValue<long>(elem, 4);
                friendData.characterStatus.characterLv = (int)this.GetElementValue<long>(elem, 5);
                friendData.characterStatus.equipWeaponID = (int)this.GetElementValue<long>(elem, 6);
                friendData.characterStatus.equipWeaponLv = (int)this.GetElementValue<long>(elem, 7);
                friendData.characterStatus.equipDressID = (int)this.GetElementValue<long>(elem, 8);
                friendData.characterStatus.equipDressLv = (int)this.GetElementValue<long>(elem, 9);
                friendData.characterStatus.equipAccessoryID = (int)this.GetElementValue<long>(elem, 10);
                friendData.characterStatus.equipAccessoryLv = (int)this.GetElementValue<long>(elem, 11);
                friendData.characterStatus.equipWingID = (int)this.GetElementValue<long>(elem, 12);
                friendData.characterStatus.equipWingLv = (int)this.GetElementValue<long>(elem, 13);
                // The raw boost is stored scaled by 100. A raw 150 is cast to int and divided by
                // 100f, giving 1.5f.
                friendData.characterStatus.boostDefense = (int)this.GetElementValue<long>(elem, 14) / 100f;
                friendData.characterStatus.boostAttack = (int)this.GetElementValue<long>(elem, 15) / 100f;
                friendData.characterStatus.boostEvasion = (int)this.GetElementValue<long>(elem, 16) / 100f;
                friendData.characterStatus.boostPrecision = (int)this.GetElementValue<long>(elem, 17) / 100f;
                // Index 18 is itself an array. Each element of it is a two-item array holding the
                // skill ID and the skill level, and an empty array adds no skills.
                var skillList = this.GetArrayElement(elem, 18);
                for (var j = 0; j < skillList.Count; ++j)
                {
                    var skillElem = this.GetArrayElement(skillList, j);

                    var skillID = (int)this.GetElementValue<long>(skillElem, 0);
                    var skillLv = (int)this.GetElementValue<long>(skillElem, 1);
                    // The SkillData is built from the ID alone, and the level is assigned
                    // afterwards.
                    var skillData = new SkillData(skillID);
                    skillData.level = skillLv;
                    friendData.characterStatus.characterSkillList.Add(skillData);
                }
                // Every entry in this response is a friend, so the flag is set without reading a
                // field.
                friendData.isFriend = true;
                // Any positive raw value counts as true. For example, 1 gives true, while 0 or -1
                // gives false.
                friendData.isComfirmed = 0 < (int)this.GetElementValue<long>(elem, 19);
                friendData.isAcquireTP = 0 < (int)this.GetElementValue<long>(elem, 20);
                friendData.userLv = (int)this.GetElementValue<long>(elem, 21);
                friendData.titleID = (int)this.GetElementValue<long>(elem, 22);
                // This is the only read in the record that passes a third argument to
                // GetElementValue.
                friendData.classID = (int)this.GetElementValue<long>(elem, 23, 0);

                this.retFriendList.Add(friendData);
            }
            // This value is read only after the whole array has been consumed, so moving this line
            // above the loop would change which result it reads.
            this.retMaxFriendCount = (int)this.NextResultValue<long>(0);

            return true;
        }
    }

    /// <summary>
    /// Fetches a list of users with no request parameters. After the skill array at index 18, the
    /// record holds userLv, titleID and classID at 19–21, with no confirmation or TP fields.
    /// </summary>
    public class NetFriendGetPushUserList
        : NetBase
    {
        public NetFriendGetPushUserList()
            : base("friend/getPushUserList")
        {
            // none.
        }

        /// <summary>
        /// Stays unassigned when the reply is common-only. Otherwise it holds one entry per element
        /// of the result array.
        /// </summary>
        public List<OtherUserData> retUserList
        {
            get;
            private set;
        }

        /// <summary>
        /// The parse follows the same steps as the friend list, but it reads no trailing value
        /// after the array and does not set isFriend.
        /// </summary>
        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            var resultList = this.NextResultArray();
            this.retUserList = new List<OtherUserData>(resultList.Count);
            for (var i = 0; i < resultList.Count; ++i)
            {
                var elem = this.GetArrayElement(resultList, i);

                var userData = new OtherUserData();
                userData.userID = (int)this.GetElementValue<long>(elem, 0);
                userData.nickname = this.GetElementValue<string>(elem, 1);
                userData.latestLoginDate = this.GetElementValue<long>(elem, 2);
                userData.comment = this.GetElementValue<string>(elem, 3);
                userData.characterStatus.isNew = false;
                userData.characterStatus.characterID = (int)this.GetElementValue<long>(elem, 4);
                userData.characterStatus.characterLv = (int)this.GetElementValue<long>(elem, 5);
                userData.characterStatus.equipWeaponID = (int)this.GetElementValue<long>(elem, 6);
                userData.characterStatus.equipWeaponLv = (int)this.GetElementValue<long>(elem, 7);
                userData.characterStatus.equipDressID = (int)this.GetElementValue<long>(elem, 8);
                userData.characterStatus.equipDressLv = (int)this.GetElementValue<long>(elem, 9);
                userData.characterStatus.equipAccessoryID = (int)this.GetElementValue<long>(elem, 10);
                userData.characterStatus.equipAccessoryLv = (int)this.GetElementValue<long>(elem, 11);
                userData.characterStatus.equipWingID = (int)this.GetElementValue<long>(elem, 12);
                userData.characterStatus.equipWingLv = (int)this.GetElementValue<long>(elem, 13);
                // Scaled the same way as the friend list: a raw 250 becomes 2.5f.
                userData.characterStatus.boostDefense = (int)this.GetElementValue<long>(elem, 14)
						/ 100f;
                userData.characterStatus.boostAttack = (int)this.GetElementValue<long>(elem, 15)
						/ 100f;
                userData.characterStatus.boostEvasion = (int)this.GetElementValue<long>(elem, 16)
						/ 100f;
                userData.characterStatus.boostPrecision = (int)this.GetElementValue<long>(elem, 17)
						/ 100f;
                var skillList = this.GetArrayElement(elem, 18);
                for (var j = 0; j < skillList.Count; ++j)
                {
                    var skillElem = this.GetArrayElement(skillList, j);
                    var skillID = (int)this.GetElementValue<long>(skillElem, 0);
                    var skillLv = (int)this.GetElementValue<long>(skillElem, 1);
                    var skillData = new SkillData(skillID);
                    skillData.level = skillLv;
                    userData.characterStatus.characterSkillList.Add(skillData);
                }
                // These reads sit at 19–21 because this layout has no confirmation or TP flags.
                // Using the friend-list indices here would read the wrong fields.
                userData.userLv = (int)this.GetElementValue<long>(elem, 19);
                userData.titleID = (int)this.GetElementValue<long>(elem, 20);
                userData.classID = (int)this.GetElementValue<long>(elem, 21, 0);

                this.retUserList.Add(userData);
            }

            return true;
        }
    }

    /// <summary>
    /// Fetches the reception list. Its tail is isComfirmed at 19, then userLv, titleID and classID
    /// at 20–22.
    /// </summary>
    public class NetFriendGetReceptionList
        : NetBase
    {
        public NetFriendGetReceptionList()
            : base("friend/getReceptionList")
        {
            // none.
        }

        public List<OtherUserData> retUserList
        {
            get;
            private set;
        }

        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            var resultList = this.NextResultArray();
            this.retUserList = new List<OtherUserData>(resultList.Count);
            // This sets the shared notice count to the number of received entries before any
            // element is parsed. An empty array sets it to 0, and a common-only reply leaves it
            // unchanged.
            UserData.Instance.friendNoticeCount = resultList.Count;
            for (var i = 0; i < resultList.Count; ++i)
            {
                var elem = this.GetArrayElement(resultList, i);

                var receptionData = new OtherUserData();
                receptionData.userID = (int)this.GetElementValue<long>(elem, 0);
                receptionData.nickname = this.GetElementValue<string>(elem, 1);
                receptionData.latestLoginDate = this.GetElementValue<long>(elem, 2);
                receptionData.comment = this.GetElementValue<string>(elem, 3);
                receptionData.characterStatus.isNew = false;
                receptionData.characterStatus.characterID = (int)this.GetElementValue<long>(elem, 4);
                receptionData.characterStatus.characterLv = (int)this.GetElementValue<long>(elem, 5);
                receptionData.characterStatus.equipWeaponID = (int)this.GetElementValue<long>(elem, 6);
                receptionData.characterStatus.equipWeaponLv = (int)this.GetElementValue<long>(elem, 7);
                receptionData.characterStatus.equipDressID = (int)this.GetElementValue<long>(elem, 8);
                receptionData.characterStatus.equipDressLv = (int)this.GetElementValue<long>(elem, 9);
                receptionData.characterStatus.equipAccessoryID = (int)this.GetElementValue<long>(elem, 10);
                receptionData.characterStatus.equipAccessoryLv = (int)this.GetElementValue<long>(elem, 11);
                receptionData.characterStatus.equipWingID = (int)this.GetElementValue<long>(elem, 12);
                receptionData.characterStatus.equipWingLv = (int)this.GetElementValue<long>(elem, 13);
                receptionData.characterStatus.boostDefense = (int)this.GetElementValue<long>(elem, 14)
						/ 100f;
                receptionData.characterStatus.boostAttack = (int)this.GetElementValue<long>(elem, 15)
						/ 100f;
                receptionData.characterStatus.boostEvasion = (int)this.GetElementValue<long>(elem, 16)
						/ 100f;
                receptionData.characterStatus.boostPrecision = (int)this.GetElementValue<long>(elem, 17)
						/ 100f;
                var skillList = this.GetArrayElement(elem, 18);
                for (var j = 0; j < skillList.Count; ++j)
                {
                    var skillElem = this.GetArrayElement(skillList, j);

                    var skillID = (int)this.GetElementValue<long>(skillElem, 0);
                    var skillLv = (int)this.GetElementValue<long>(skillElem, 1);
                    var skillData = new SkillData(skillID);
                    skillData.level = skillLv;
                    receptionData.characterStatus.characterSkillList.Add(skillData);
                }
                // This field sits one slot earlier than in the friend list, which has no TP flag
                // here, so the indices after it shift as well.
                receptionData.isComfirmed = 0 < (int)this.GetElementValue<long>(elem, 19);
                receptionData.userLv = (int)this.GetElementValue<long>(elem, 20);
                receptionData.titleID = (int)this.GetElementValue<long>(elem, 21);
                receptionData.classID = (int)this.GetElementValue<long>(elem, 22, 0);

                this.retUserList.Add(receptionData);
            }

            return true;
        }
    }

    /// <summary>
    /// Fetches the transmission list. Its per-record layout is the same as the push user list, with
    /// userLv, titleID and classID at 19–21.
    /// </summary>
    public class NetFriendGetTransmissionList
        : NetBase
    {
        public NetFriendGetTransmissionList()
            : base("friend/getTransmissionList")
        {
            // none.
        }

        public List<OtherUserData> retUserList
        {
            get;
            private set;
        }

        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            var resultList = this.NextResultArray();
            this.retUserList = new List<OtherUserData>(resultList.Count);
            for (var i = 0; i < resultList.Count; ++i)
            {
                var elem = this.GetArrayElement(resultList, i);

                var transmissionData = new OtherUserData();
                transmissionData.userID = (int)this.GetElementValue<long>(elem, 0);
                transmissionData.nickname = this.GetElementValue<string>(elem, 1);
                transmissionData.latestLoginDate = this.GetElementValue<long>(elem, 2);
                transmissionData.comment = this.GetElementValue<string>(elem, 3);
                transmissionData.characterStatus.isNew = false;
                transmissionData.characterStatus.characterID = (int)this.GetElementValue<long>(elem, 4);
                transmissionData.characterStatus.characterLv = (int)this.GetElementValue<long>(elem, 5);
                transmissionData.characterStatus.equipWeaponID = (int)this.GetElementValue<long>(elem, 6);
                transmissionData.characterStatus.equipWeaponLv = (int)this.GetElementValue<long>(elem, 7);
                transmissionData.characterStatus.equipDressID = (int)this.GetElementValue<long>(elem, 8);
                transmissionData.characterStatus.equipDressLv = (int)this.GetElementValue<long>(elem, 9);
                transmissionData.characterStatus.equipAccessoryID = (int)this.GetElementValue<long>(elem, 10);
                transmissionData.characterStatus.equipAccessoryLv = (int)this.GetElementValue<long>(elem, 11);
                transmissionData.characterStatus.equipWingID = (int)this.GetElementValue<long>(elem, 12);
                transmissionData.characterStatus.equipWingLv = (int)this.GetElementValue<long>(elem, 13);
                transmissionData.characterStatus.boostDefense = (int)this.GetElementValue<long>(elem, 14)
						/ 100f;
                transmissionData.characterStatus.boostAttack = (int)this.GetElementValue<long>(elem, 15)
						/ 100f;
                transmissionData.characterStatus.boostEvasion = (int)this.GetElementValue<long>(elem, 16)
						/ 100f;
                transmissionData.characterStatus.boostPrecision = (int)this.GetElementValue<long>(elem, 17)
						/ 100f;
                var skillList = this.GetArrayElement(elem, 18);
                for (var j = 0; j < skillList.Count; ++j)
                {
                    var skillElem = this.GetArrayElement(skillList, j);

                    var skillID = (int)this.GetElementValue<long>(skillElem, 0);
                    var skillLv = (int)this.GetElementValue<long>(skillElem, 1);
                    var skillData = new SkillData(skillID);
                    skillData.level = skillLv;
                    transmissionData.characterStatus.characterSkillList.Add(skillData);
                }
                // There is no confirmation field in this layout, so the tail starts straight at
                // index 19.
                transmissionData.userLv = (int)this.GetElementValue<long>(elem, 19);
                transmissionData.titleID = (int)this.GetElementValue<long>(elem, 20);
                transmissionData.classID = (int)this.GetElementValue<long>(elem, 21, 0);

                this.retUserList.Add(transmissionData);
            }

            return true;
        }
    }

    /// <summary>
    /// Sends a single user ID to the rejectApply action and parses no result data.
    /// </summary>
    public class NetFriendRejectApply
        : NetBase
    {
        /// <summary>
        /// With no argument, the target ID defaults to -1, so a caller must set reqUserID before
        /// the request is sent.
        /// </summary>
        public NetFriendRejectApply()
            : this(-1)
        {
            // none.
        }

        public NetFriendRejectApply(int _userID)
            : base("friend/rejectApply")
        {
            this.reqUserID = _userID;
        }

        public int reqUserID
        {
            get;
            set;
        }

        /// <summary>
        /// The ID is the only parameter, and it is added before the base request runs.
        /// </summary>
        protected override void DoRequest()
        {
            this.AddParam(this.reqUserID);

            base.DoRequest();
        }

        /// <summary>
        /// Both friend return codes listed here answer true. Every other code falls through to the
        /// base decision.
        /// </summary>
        protected override bool IsExceptionFail()
        {
            switch (NetState.returnCode)
            {
                case NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO:
                case NetConst.ReturnCode.FRIEND_NOT:
					return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }

    /// <summary>
    /// Looks up one user by customer ID. The reply is a single record, not an array of records.
    /// </summary>
    public class NetFriendSearchFriend
        : NetBase
    {
        /// <summary>
        /// The default constructor leaves the search key as an empty string.
        /// </summary>
        public NetFriendSearchFriend()
            : this(string.Empty)
        {
            // none.
        }

        public NetFriendSearchFriend(string customerID)
            : base("friend/searchFriend")
        {
            this.reqCustomerID = customerID;
        }

        public string reqCustomerID
        {
            get;
            set;
        }

        public OtherUserData retUserData
        {
            get;
            private set;
        }

        protected override void DoRequest()
        {
            this.AddParam(this.reqCustomerID);

            base.DoRequest();
        }

        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            // The result array is the user record itself, so every field is read from resultList
            // directly instead of from a nested element.
            var resultList = this.NextResultArray();
            // An empty reply leaves retUserData null, so callers need to check for null before
            // reading it.
            if (0 < resultList.Count)
            {
                this.retUserData = new OtherUserData();
                this.retUserData.userID = (int)this.GetElementValue<long>(resultList, 0);
                this.retUserData.nickname = this.GetElementValue<string>(resultList, 1);
                this.retUserData.latestLoginDate = this.GetElementValue<long>(resultList, 2);
                this.retUserData.comment = this.GetElementValue<string>(resultList, 3);
                this.retUserData.characterStatus.characterID = (int)this.GetElementValue<long>(resultList, 4);
                this.retUserData.characterStatus.characterLv = (int)this.GetElementValue<long>(resultList, 5);
                this.retUserData.characterStatus.equipWeaponID = (int)this.GetElementValue<long>(resultList, 6);
                this.retUserData.characterStatus.equipWeaponLv = (int)this.GetElementValue<long>(resultList, 7);
                this.retUserData.characterStatus.equipDressID = (int)this.GetElementValue<long>(resultList, 8);
                this.retUserData.characterStatus.equipDressLv = (int)this.GetElementValue<long>(resultList, 9);
                this.retUserData.characterStatus.equipAccessoryID = (int)this.GetElementValue<long>(resultList, 10);
                this.retUserData.characterStatus.equipAccessoryLv = (int)this.GetElementValue<long>(resultList, 11);
                this.retUserData.characterStatus.equipWingID = (int)this.GetElementValue<long>(resultList, 12);
                this.retUserData.characterStatus.equipWingLv = (int)this.GetElementValue<long>(resultList, 13);
                this.retUserData.characterStatus.boostDefense = (int)this.GetElementValue<long>(resultList, 14)
						/ 100f;
                this.retUserData.characterStatus.boostAttack = (int)this.GetElementValue<long>(resultList, 15)
						/ 100f;
                this.retUserData.characterStatus.boostEvasion = (int)this.GetElementValue<long>(resultList, 16)
						/ 100f;
                this.retUserData.characterStatus.boostPrecision = (int)this.GetElementValue<long>(resultList, 17)
						/ 100f;
                var skillList = this.GetArrayElement(resultList, 18);
                for (var i = 0; i < skillList.Count; ++i)
                {
                    var skillElem = this.GetArrayElement(skillList, i);

                    var skillID = (int)this.GetElementValue<long>(skillElem, 0);
                    var skillLv = (int)this.GetElementValue<long>(skillElem, 1);
                    var skillData = new SkillData(skillID);
                    skillData.level = skillLv;
                    this.retUserData.characterStatus.characterSkillList.Add(skillData);
                }
                // The friend flag is compared as a long, with no int cast. Any positive value
                // means the found user is already a friend.
                this.retUserData.isFriend = 0 < this.GetElementValue<long>(resultList, 19);
                this.retUserData.userLv = (int)this.GetElementValue<long>(resultList, 20);
                this.retUserData.titleID = (int)this.GetElementValue<long>(resultList, 21);
                this.retUserData.classID = (int)this.GetElementValue<long>(resultList, 22, 0);
            }

            return true;
        }
    }

    /// <summary>
    /// Searches by name and can return several matches. Each match uses the same layout as the
    /// single ID search, with isFriend at 19 and userLv, titleID and classID at 20–22.
    /// </summary>
    public class NetFriendSearchFriendName
        : NetBase
    {
        public NetFriendSearchFriendName()
            : this(string.Empty)
        {
            // none.
        }

        public NetFriendSearchFriendName(string customerName)
            : base("friend/searchFriendName")
        {
            this.reqCustomerName = customerName;
        }

        public string reqCustomerName
        {
            get;
            set;
        }

        public List<OtherUserData> retUserList
        {
            get;
            private set;
        }

        protected override void DoRequest()
        {
            this.AddParam(this.reqCustomerName);

            base.DoRequest();
        }

        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            var resultList = this.NextResultArray();
            this.retUserList = new List<OtherUserData>(resultList.Count);
            for (var i = 0; i < resultList.Count; ++i)
            {
                var elem = this.GetArrayElement(resultList, i);

                var userData = new OtherUserData();
                userData.userID = (int)this.GetElementValue<long>(elem, 0);
                userData.nickname = this.GetElementValue<string>(elem, 1);
                userData.latestLoginDate = this.GetElementValue<long>(elem, 2);
                userData.comment = this.GetElementValue<string>(elem, 3);
                userData.characterStatus.isNew = false;
                userData.characterStatus.characterID = (int)this.GetElementValue<long>(elem, 4);
                userData.characterStatus.characterLv = (int)this.GetElementValue<long>(elem, 5);
                userData.characterStatus.equipWeaponID = (int)this.GetElementValue<long>(elem, 6);
                userData.characterStatus.equipWeaponLv = (int)this.GetElementValue<long>(elem, 7);
                userData.characterStatus.equipDressID = (int)this.GetElementValue<long>(elem, 8);
                userData.characterStatus.equipDressLv = (int)this.GetElementValue<long>(elem, 9);
                userData.characterStatus.equipAccessoryID = (int)this.GetElementValue<long>(elem, 10);
                userData.characterStatus.equipAccessoryLv = (int)this.GetElementValue<long>(elem, 11);
                userData.characterStatus.equipWingID = (int)this.GetElementValue<long>(elem, 12);
                userData.characterStatus.equipWingLv = (int)this.GetElementValue<long>(elem, 13);
                userData.characterStatus.boostDefense = (int)this.GetElementValue<long>(elem, 14)
						/ 100f;
                userData.characterStatus.boostAttack = (int)this.GetElementValue<long>(elem, 15)
						/ 100f;
                userData.characterStatus.boostEvasion = (int)this.GetElementValue<long>(elem, 16)
						/ 100f;
                userData.characterStatus.boostPrecision = (int)this.GetElementValue<long>(elem, 17)
						/ 100f;
                var skillList = this.GetArrayElement(elem, 18);
                for (var j = 0; j < skillList.Count; ++j)
                {
                    var skillElem = this.GetArrayElement(skillList, j);

                    var skillID = (int)this.GetElementValue<long>(skillElem, 0);
                    var skillLv = (int)this.GetElementValue<long>(skillElem, 1);
                    var skillData = new SkillData(skillID);
                    skillData.level = skillLv;
                    userData.characterStatus.characterSkillList.Add(skillData);
                }
                // A raw value of 0 or less means the match is not a friend.
                userData.isFriend = 0 < this.GetElementValue<long>(elem, 19);
                userData.userLv = (int)this.GetElementValue<long>(elem, 20);
                userData.titleID = (int)this.GetElementValue<long>(elem, 21);
                userData.classID = (int)this.GetElementValue<long>(elem, 22, 0);

                this.retUserList.Add(userData);
            }

            return true;
        }
    }

    /// <summary>
    /// Sends a comment to one user and receives training points back. Those points are added to the
    /// local user database.
    /// </summary>
    public class NetFriendSendComment
        : NetBase
    {
        /// <summary>
        /// Defaults to user ID -1 and an empty comment, so both need to be set before sending.
        /// </summary>
        public NetFriendSendComment()
            : this(-1, string.Empty)
        {
            // none.
        }

        public NetFriendSendComment(int _userID, string _comment)
            : base("friend/sendComment")
        {
            this.reqUserID = _userID;
            this.reqCheerComment = _comment;
        }

        public int reqUserID
        {
            get;
            set;
        }
        public string reqCheerComment
        {
            get;
            set;
        }

        public int retAcquiredTP
        {
            get;
            private set;
        }

        /// <summary>
        /// The user ID is added before the comment, so swapping these two lines would swap the
        /// parameter order.
        /// </summary>
        protected override void DoRequest()
        {
            this.AddParam(this.reqUserID);
            this.AddParam(this.reqCheerComment);

            base.DoRequest();
        }

        protected override bool AnalyzeResult()
        {
            base.AnalyzeResult();

            if (this.onlyCommonResponse)
            {
                return true;
            }

            // This reads the only value in the reply, which is the number of points gained.
            this.retAcquiredTP = (int)this.NextResultValue<long>(0);
            
            // The database is updated only after a full reply has been read. A common-only reply
            // returns before this line, so no points are added.
            this.ApplyDatabase();

            return true;
        }

        /// <summary>
        /// This method adds to the stored value rather than replacing it. For example, 120 stored
        /// points plus 10 acquired gives 130, and running the parse twice would add the 10 again.
        /// </summary>
        private void ApplyDatabase()
        {
            var userData = Database.Instance.user;
            userData.trainingPoint += this.retAcquiredTP;
        }

        /// <summary>
        /// Four friend return codes answer true here. Every other code falls through to the base
        /// decision.
        /// </summary>
        protected override bool IsExceptionFail()
        {
            switch (NetState.returnCode)
            {
                case NetConst.ReturnCode.FRIEND_SENDUSER_NOT_FOUND:
                case NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO:
				case NetConst.ReturnCode.FRIEND_COMMENT_MAX_OVER:
				case NetConst.ReturnCode.FRIEND_NOT:
					return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }

    /// <summary>
    /// Sends a single user ID to the withdrawal action and parses no result data.
    /// </summary>
    public class NetFriendWithdrawal
        : NetBase
    {
        /// <summary>
        /// Unlike RejectApply, this constructor defaults the target ID to 0, not -1.
        /// </summary>
        public NetFriendWithdrawal()
            : this(0)
        {
            // none.
        }

        public NetFriendWithdrawal(int _userID)
            : base("friend/withdrawal")
        {
            this.reqUserID = _userID;
        }

        public int reqUserID
        {
            get;
            set;
        }

        protected override void DoRequest()
        {
            this.AddParam(this.reqUserID);

            base.DoRequest();
        }

        /// <summary>
        /// Uses the same two return codes and the same fallback as RejectApply.
        /// </summary>
        protected override bool IsExceptionFail()
        {
            switch (NetState.returnCode)
            {
                case NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO:
                case NetConst.ReturnCode.FRIEND_NOT:
					return true;
                default:
                    return base.IsExceptionFail();
            }
        }
    }
}
