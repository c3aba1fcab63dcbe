/*
 * Requests a school event with phase and check flags, then writes the generated event, battle ID,
 * meeting type and meeting members into the school database. Member values are read only when the
 * meeting type is not TYPE_IVENT, so how much of the result is consumed depends on that type.
 */
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetSchoolGetEvent : NetBase
	{
		public NetSchoolGetEvent(int addPhase = 0, int checkFlag = 0)
			: base("school/getEvent")
		{
			this.reqAddPhase = addPhase;
			this.reqCheckFlag = checkFlag;
		}

		public int reqAddPhase
		{
			private get;
			set;
		}

		public int reqCheckFlag
		{
			private get;
			set;
		}

		protected override void DoRequest()
		{
			this.AddParam(this.reqAddPhase);
			this.AddParam(this.reqCheckFlag);
			base.DoRequest();
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (onlyCommonResponse) { return true; }
			SchoolDatabase schoolDB = LanbeTix.SingletonBehaviour<Database>.Instance.school;


			schoolDB.eventGenerate = (int)this.NextResultValue<long>(0);
			schoolDB.eventBattleID = this.NextResultValue<string>(string.Empty);
			// A battle ID of "0" is stored as empty, so readers see an empty string instead of
			// "0".
			if (schoolDB.eventBattleID.Equals("0"))
			{
				schoolDB.eventBattleID = string.Empty;
			}
			schoolDB.meetingType = (DyConst.MeetingType)(int)this.NextResultValue<long>(0);
			// Cleared first so members from an earlier response never mix in; for TYPE_IVENT the
			// list stays empty.
			schoolDB.meetingMember.Clear();
			if (schoolDB.meetingType != DyConst.MeetingType.TYPE_IVENT)
			{
				// Two single IDs come first, then each array entry adds its first value, so the
				// list holds at least two IDs.
				schoolDB.meetingMember.Add((int)this.NextResultValue<long>(0));
				schoolDB.meetingMember.Add((int)this.NextResultValue<long>(0));
				var memberAry_ = NextResultArray();
				for (int i = 0; i < memberAry_.Count; ++i)
				{
					var member_ = this.GetArrayElement(memberAry_, i);
					var id_ = (int)this.GetElementValue<long>(member_, 0);
					schoolDB.meetingMember.Add(id_);
				}
			}
			return true;
		}
	}
}
