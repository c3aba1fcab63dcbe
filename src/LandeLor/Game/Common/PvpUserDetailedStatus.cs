/*
 * Extends the basic arena user record with battle, AP, class, medal and rank counters, and fixes
 * the local player's identity. Clear and CopyTo run the base versions first and then handle the
 * added counters. PvpOwnDetailedStatus reads userID and nickName from Database.Instance.user,
 * reports not being an NPC and a formation id of -1, and ignores assignments to these. Clearing or
 * copying into it therefore leaves them unchanged.
 */
using System;
using System.Collections.Generic;
using LandeLor.Net;

namespace LandeLor.Game.Common
{
	public class PvpUserDetailedStatus : PvpUserStatus
	{
		public PvpUserDetailedStatus()
		{
		}

		/// <summary>
		/// クラスを昇格できる状態かどうか
		/// </summary>
		/// <value>
		/// True : クラスを昇格できる
		/// False : クラスを昇格できない
		/// </value>
		public bool canPromotedClass
		{
			// Promotion is possible from every class except Top and Palace.
			get{ return (classType != PvpClassType.Top && classType != PvpClassType.Palace); }
		}

		//メンバの初期化
		public override void Clear()
		{
			// The base constructor calls this override, so the added counters are reset as soon as
			// any instance is built.
			base.Clear();

			latestBattleDate = 0;
			latestBattleResult = 0;
			crntAp = 0;
			maxAp = 0;
			maxAutoRecoveryAp = 0;
			crntApRecoveryTime = 0;
			allApRecoveryTime = 0;
			crntBattleCount = 0;
			crntWinCount = 0;
			restBattleCount = 0;
			restWinCount = 0;
			needBattleCount = 0;
			needWinCount = 0;
			classType = PvpClassType.Beginner;
			nextClass = 0;
			totalWinCount = 0;
			haveMedal = 0;
			haveGoldMedal = 0;
			rank = 0;
		}

		//メンバのコピー
		public void CopyTo(PvpUserDetailedStatus _to)
		{
			// Base fields are copied first. When _to is a PvpOwnDetailedStatus, its fixed identity
			// properties ignore the copied values.
			base.CopyTo(_to);

			_to.latestBattleDate = this.latestBattleDate;
			_to.latestBattleResult = this.latestBattleResult;
			_to.crntAp = this.crntAp;
			_to.maxAp = this.maxAp;
			_to.maxAutoRecoveryAp = this.maxAutoRecoveryAp;
			_to.crntApRecoveryTime = this.crntApRecoveryTime;
			_to.allApRecoveryTime = this.allApRecoveryTime;
			_to.crntBattleCount = this.crntBattleCount;
			_to.crntWinCount = this.crntWinCount;
			_to.restBattleCount = this.restBattleCount;
			_to.restWinCount = this.restWinCount;
			_to.needBattleCount = this.needBattleCount;
			_to.needWinCount = this.needWinCount;
			_to.classType = this.classType;
			_to.nextClass = this.nextClass;
			_to.totalWinCount = this.totalWinCount;
			_to.haveMedal = this.haveMedal;
			_to.haveGoldMedal = this.haveGoldMedal;
			_to.rank = this.rank;
		}

		//=========================================================================
		// メンバ:初期化
		//=========================================================================

		public Int64 latestBattleDate = 0;
		public Int32 latestBattleResult = 0;
		public Int32 crntAp = 0;
		public Int32 maxAp = 0;
		public Int32 maxAutoRecoveryAp = 0;

		public Int64 crntApRecoveryTime = 0;
		public Int64 allApRecoveryTime = 0;

		public Int32 crntBattleCount = 0;
		public Int32 crntWinCount = 0;
		public Int32 restBattleCount = 0;
		public Int32 restWinCount = 0;
		public Int32 needBattleCount = 0;
		public Int32 needWinCount = 0;

		public PvpClassType classType = PvpClassType.Beginner;
		public Int32 nextClass = 0;
		public Int32 totalWinCount = 0;
		public Int32 haveMedal = 0;
		public Int32 haveGoldMedal = 0;

		public Int32 rank = 0;
	}

	/// <summary>
	/// アリーナTOPに表示される自身のデータ値をセットして使う
	/// </summary>
	public class PvpOwnDetailedStatus : PvpUserDetailedStatus
	{
		public PvpOwnDetailedStatus()
		{}

		//=========================================================================
		// メンバ:初期化
		//=========================================================================
		public override bool isNPC { get{ return false; } set{} }
		/// <summary>
		/// Read from the user database on every access, so it follows the current user without
		/// storing a copy.
		/// </summary>
		public override Int32 userID { get{ return Database.Instance.user.userID; } set{} }
		public override String nickName { get{ return Database.Instance.user.nickname; } set{} }
		public override Int32 formationDataID { get{ return -1; } set{} }
	}
}
