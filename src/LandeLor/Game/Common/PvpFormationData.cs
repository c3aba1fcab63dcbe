/*
 * Keeps a formation as a map from grid positions to character ids, plus a leader id, with lookups
 * by packed position, by column and row, or by character. PvpPosition packs a slot into one number
 * whose ones digit is the column and tens digit the row, and compares by that number. Every lookup
 * scans the map entries rather than using the hash. SwapMemberByPos moves members by rewriting the
 * position objects already held as keys.
 */
using System;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
	public class PvpPosition
	{
		//=========================================================================
		// メンバ:初期化
		//=========================================================================
		public Int32 value = 0;

		/// <summary>
		/// The ones digit is the column and the tens digit is the row: value 23 gives x 3 and y 2.
		/// </summary>
		public Int32 x { get { return value % 10; } }
		public Int32 y { get { return value / 10; } }

		public override Boolean Equals(Object obj)
		{
			if (obj == null || GetType() != obj.GetType()) {
				return false;
			}

			PvpPosition p = (PvpPosition)obj;
			if (p.value != value) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// The hash is the packed value, so positions that are Equal also hash alike.
		/// </summary>
		public override Int32 GetHashCode()
		{
			return value;
		}
	}

	public class PvpFormationData
	{
		//-----------------------------------------------------------
		// プロパティ
		//-----------------------------------------------------------
		public Int32 leaderCharaID { get; set; }
		public PvpPosition leaderPosition { get { return GetPosData(leaderCharaID); } }
		public Dictionary<PvpPosition, Int32> members { get; private set; }

		/// <summary>
		/// 指定された番号にキャラクターが存在するかどうか
		/// </summary>
		/// <returns>
		/// True : 指定された番号にキャラクターがいる
		/// False : 指定された番号にキャラクターがいない
		/// </returns>
		public Boolean IsExistByPos(Int32 _posValue)
		{
			// Relies on -1 as the empty marker from GetCharaID, so a member stored with id -1
			// reads as absent.
			return (GetCharaID(_posValue) != -1);
		}

		/// <summary>
		/// メンバーを追加
		/// </summary>
		public void AddMember(Int32 _posValue, Int32 _charaID)
		{
			PvpPosition pos = new PvpPosition();
			pos.value = _posValue;
			// Dictionary.Add throws if a position with the same value is already a key.
			members.Add(pos, _charaID);
		}

		/// <summary>
		/// ポジション（番号）で指定されたメンバーのポジションを入れ替える
		/// </summary>
		public void SwapMemberByPos(Int32 _srcPos, Int32 _dstPos)
		{
			// Either slot may be empty; if only the source is occupied, its member moves to the
			// destination. The leader follows because leaderPosition is looked up by character id.
			PvpPosition srcPos = GetPosDataByPos(_srcPos);
			PvpPosition dstPos = GetPosDataByPos(_dstPos);
			if (srcPos != null)
			{
				srcPos.value = _dstPos;
			}
			if (dstPos != null)
			{
				dstPos.value = _srcPos;
			}
		}

		/// <summary>
		/// キャラクターのポジションデータを取得
		/// </summary>
		/// <returns>
		/// null : 無い
		/// ！null : ある
		/// </returns>
		public PvpPosition GetPosData(Int32 _charaID)
		{
			foreach(KeyValuePair<PvpPosition, Int32> member in members) {
				if (member.Value == _charaID) {
					return member.Key;
				}
			}

			return null;
		}

		/// <summary>
		/// ポジションデータを取得
		/// </summary>
		/// <returns>
		/// null : 無い
		/// ！null : ある
		/// </returns>
		public PvpPosition GetPosDataByPos(Int32 _srcPos)
		{
			foreach(KeyValuePair<PvpPosition, Int32> member in members) {
				if (member.Key.value == _srcPos) {
					return member.Key;
				}
			}

			return null;
		}

		/// <summary>
		/// 指定された番号に存在するキャラクターのIDを取得する
		/// </summary>
		/// <returns>
		/// -1 : キャラクターが存在しない
		/// -1以上 : キャラクターが存在する
		/// </returns>
		public Int32 GetCharaID(Int32 _posValue)
		{
			foreach(KeyValuePair<PvpPosition, Int32> member in members) {
				if (member.Key.value == _posValue) {
					return member.Value;
				}
			}

			return -1;
		}

		public Int32 GetCharaID(Int32 _x, Int32 _y)
		{
			foreach(KeyValuePair<PvpPosition, Int32> member in members) {
				if (member.Key.x == _x
				&& member.Key.y == _y
				) {
					return member.Value;
				}
			}

			return -1;
		}

		/// <summary>
		/// メンバーをすべて消去
		/// </summary>
		public void Clear()
		{
			// -1 marks no leader, so leaderPosition and leader lookups give null after a clear.
			leaderCharaID = -1;
			members.Clear();
		}
		
		/// <summary>
		/// フォーメーションデータを他のデータへコピー
		/// </summary>
		public void CopyTo(PvpFormationData _to)
		{
			_to.Clear();
			_to.leaderCharaID = leaderCharaID;
			foreach (KeyValuePair<PvpPosition, Int32> member in members)
			{
				// AddMember builds fresh position objects, so later swaps on this formation leave
				// the copy's keys untouched.
				_to.AddMember(member.Key.value, member.Value);
			}
		}

		//-----------------------------------------------------------
		// コンストラクタ
		//-----------------------------------------------------------
		public PvpFormationData()
		{
			members = new Dictionary<PvpPosition, Int32>();

			Clear();
		}
	}
}
