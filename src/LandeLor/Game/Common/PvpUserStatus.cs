/*
 * Holds a user's shared arena identity: NPC flag, id, class, rate, nickname and formation id. The
 * properties are virtual so subclasses can fix their values. Clear runs from the constructor, so a
 * new instance has formationDataID -1 and an empty name.
 */
using System;

namespace LandeLor.Game.Common
{
	public class PvpUserStatus
	{
		//-----------------------------------------------------------
		public PvpUserStatus()
		{
			Clear();
		}

		//=========================================================================
		// メンバ:初期化
		//=========================================================================
		public virtual bool isNPC { get; set; }
		public virtual Int32 userID { get; set; }
		public Int32 pvpClass = 0;
		public Int32 rate = 0;
		public virtual String nickName { get; set; }
		public virtual Int32 formationDataID { get; set; }

		//メンバの初期化
		public virtual void Clear()
		{
			isNPC = false;
			userID = 0;
			pvpClass = 0;
			rate = 0;
			nickName = String.Empty;
			formationDataID = -1;
		}

		//メンバのコピー
		public void CopyTo(PvpUserStatus _to)
		{
			_to.isNPC = this.isNPC;
			_to.userID = this.userID;
			_to.pvpClass = this.pvpClass;
			_to.rate = this.rate;
			_to.nickName = this.nickName;
			_to.formationDataID = this.formationDataID;
		}
	}
}
