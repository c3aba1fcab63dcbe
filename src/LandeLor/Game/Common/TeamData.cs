/*
 * Stores one team formation: five position slots of character IDs where -1 means empty, an idle
 * motion per slot, a leader slot, a guest slot, a name, a background and a release flag. Accessors
 * check the slot index and return -1, 0 or false when it is out of range. CopyTo copies every
 * field into an existing instance, and Equals compares formations field by field.
 */
using System;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// チームデータクラス
	/// </summary>
	[Serializable]
	public class TeamData
	{
		/// <summary>
		/// チーム番号
		/// </summary>
		public int no;

		/// <summary>
		/// 解放フラグ
		/// </summary>
		public int releaseFlag;

		/// <summary>
		/// 背景ID
		/// </summary>
		public int backgroundID;

		/// <summary>
		/// リーダーのポジション
		/// </summary>
		public int leaderPosition = 2;

		/// <summary>
		/// ゲストのポジション
		/// </summary>
		public int guestPosition = -1;

		/// <summary>
		/// ポジションごとのキャラクターID
		/// </summary>
		private int[] positions = new int[] { -1, -1, -1, -1, -1 };

		/// <summary>
		/// チーム名
		/// </summary>
		public string teamName = string.Empty;

		/// <summary>
		/// ポジションごとのアイドルモーション
		/// </summary>
		private int[] motions = new int[5];

		/// <summary>
		/// 初期化する。
		/// </summary>
		public void Reset()
		{
			// Restores the defaults for leader, guest, slots and motions; no, teamName,
			// backgroundID and releaseFlag keep their values.
			this.leaderPosition = 2;
			this.guestPosition = -1;
			for (int i = 0; i < this.positions.Length; ++i)
			{
				this.positions[i] = -1;
			}
			for (int i = 0; i < this.motions.Length; ++i)
			{
				this.motions[i] = 0;
			}
		}

 
        /// <summary>
        /// Equals
        /// </summary>
        public override bool Equals( object obj )
		{
			// The comparison covers no, leaderPosition, every slot, every motion, teamName,
			// backgroundID and releaseFlag; guestPosition is not part of it.
			if ( ( null == obj) || GetType() != obj.GetType() ) return false;

			TeamData target = obj as TeamData;
			if ( target.no != this.no ) return false;
			if ( target.leaderPosition != this.leaderPosition ) return false;
			for ( int i=0; i<this.positions.Length; ++i )
			{
				if ( target.positions[i] != this.positions[i] ) return false;
			}
			for ( int i=0; i<this.motions.Length; ++i )
			{
				if ( target.motions[i] != this.motions[i] ) return false;
			}
			if ( !( target.teamName.Equals(this.teamName))  ) return false;
			if ( target.backgroundID != this.backgroundID ) return false;
			if ( target.releaseFlag != this.releaseFlag ) return false;

			return true;
		}

        /// <summary>
        /// Hashes only no, which stays consistent with Equals because teams that compare equal
        /// always share the same no.
        /// </summary>
        public override int GetHashCode() { return no; }


        /// <summary>
        /// CopyTo
        /// </summary>
        public void CopyTo(TeamData to)
		{
			to.no = this.no;
			to.leaderPosition = this.leaderPosition;
			to.guestPosition = this.guestPosition;
			// Array.CopyTo writes element by element into the target's own arrays, so the two
			// teams do not share arrays afterwards.
			this.positions.CopyTo( to.positions, 0);
			this.motions.CopyTo( to.motions, 0);
			to.teamName = this.teamName;
			to.backgroundID = this.backgroundID;
			to.releaseFlag = this.releaseFlag;

			return;
		}

		/// <summary>
		/// 編成数を取得する。
		/// </summary>
		public int GetPositionNum()
		{
			return this.positions.Length;
		}

		/// <summary>
		/// 指定番目のポジションに設定されたキャラクターのデータベースIDを取得する。
		/// </summary>
		public int GetCharacterID(int position)
		{
			if (0 <= position && position < this.positions.Length)
			{
				return this.positions[position];
			}

			return -1;
		}

		/// <summary>
		/// 指定されたキャラクターのポジションを取得する。
		/// </summary>
		public int GetPositionForCharacterID(int _charaID)
		{
			// Returns the first slot holding the ID. It also returns 0 when the ID is -1 or not
			// present, so the result cannot tell slot 0 apart from a miss.
			var ret = 0;

			if(_charaID != -1)
			{
				for (int i = 0; i < this.positions.Length; ++i)
				{
					if(_charaID == this.positions[i])
					{
						ret = i;
						break;
					}
				}
			}

			return ret;
		}



		/// <summary>
		/// 指定番目のポジションのキャラクター設定。
		/// </summary>
		public bool SetCharacterID(int position, int charaID)
		{
			if (0 <= position && position < this.positions.Length)
			{
				this.positions[position] = charaID;

				return true;
			}

			return false;
		}

		/// <summary>
		/// 指定ポジションのアイドルモーションを取得する。
		/// </summary>
		public int GetMotionID(int _position)
		{
			if (0 <= _position && _position < this.motions.Length)
			{
				return this.motions[_position];
			}

			return 0;
		}


		/// <summary>
		/// 指定ポジションのアイドルモーションを設定する。
		/// </summary>
		public bool SetMotionID(int _position, int _motionID)
		{
			if (0 <= _position && _position < this.motions.Length)
			{
				this.motions[_position] = _motionID;

				return true;
			}

			return false;
		}

		/// <summary>
		/// ヘルパー編成中かを取得する。
		/// </summary>
		public bool IsJoinGuest()
		{
			// Any guestPosition other than -1 counts as a guest in the formation.
			return !(this.guestPosition == -1);
		}

		/// <summary>
		/// 指定されたキャラがリーダーかを取得する。
		/// </summary>
		public bool IsLeader(int charaID)
		{
			// leaderPosition is used directly as the array index and must lie within 0..4; the
			// default 2 selects the middle slot.
			return (this.positions[this.leaderPosition] == charaID);
		}
	}
}
