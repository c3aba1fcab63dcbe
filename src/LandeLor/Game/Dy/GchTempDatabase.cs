/*
 * Keeps the gacha about to be run (execGachaData) and the number of draws (execNumberOfTimes), and
 * answers cost questions from them. A cost is found by matching execNumberOfTimes against the
 * count of each entry in costList. The holding compared with a cost depends on the cost item and
 * on isPay. When no gacha is stored, the getters fall back to defaults such as 0, false, MC_Mini
 * and item 1000001. The static IsEnoughHaveCost and GetGachaCostType accept any gacha data and
 * count, so callers can check buttons other than the selected one.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class GchTempDatabase
	{
		//本コストの単発・複数時の場合に値が入る
		public NetGachaData execGachaData = null;
		//今回の回数
		public int execNumberOfTimes = 0;

		//今回のガチャキャラの情報（GachaEquipCharacterIDの結果の保存用）
		public Dictionary<int, int> execCharIDs = new Dictionary<int,int>(); 

		public void Clear()
		{
			execGachaData = null;
			execNumberOfTimes = 0;
			execCharIDs.Clear();
		}

		//装備に属しているキャラクターを取得する
		public int GetGachaEquipCharacterID(int _equipID)
		{
			int charaID = -1;

			// IDs saved in execCharIDs take precedence; only equip IDs missing from it are looked
			// up in the character database.
			if (!execCharIDs.TryGetValue(_equipID, out charaID))
			{
				charaID = SingletonBehaviour<Database>.Instance.chara.GetGachaEquipCharacterID(_equipID);
			}
			
			return charaID;
		}

		//支払に使用する通貨タイプを取得する
		public CurrencyIcon.CurrencyType GetCostCurrency()
		{
			//支払アイテムがMCかを判断
			if (execGachaData != null)
			{
				// Item 1000001 maps to MC and any other item maps to Ticket_Mini; MC_Mini is
				// returned only when no gacha is stored.
				return execGachaData.costItemID == 1000001
							? CurrencyIcon.CurrencyType.MC
							: CurrencyIcon.CurrencyType.Ticket_Mini;
			}

			return CurrencyIcon.CurrencyType.MC_Mini;
		}

		//支払に使用するアイテムのIDを取得する
		public int GetCostCurrencyItemID()
		{
			if (execGachaData != null)
			{
				return execGachaData.costItemID;
			}

			return 1000001;
		}

		//有償を使用するか判定する
		public bool IsPayCost()
		{
			if (execGachaData != null)
			{
				return execGachaData.isPay;
			}

			return false;
		}

		/// <summary>
		/// Returns the same value as IsPayCost.
		/// </summary>
		public bool GetDrawType()
		{
			if (execGachaData != null)
			{
				return execGachaData.isPay;
			}

			return false;
		}

		//今回の支払アイテム数を取得する
		public int GetCost()
		{
			//回数に応じたアイテムの数を取得
			if (execGachaData != null)
			{
				for (int i = 0; i < execGachaData.costList.Count; i++)
				{
					// E.g. with entries for counts 1 and 10 and execNumberOfTimes 10, the cost of
					// the count-10 entry is returned; when no entry matches, the result is 0.
					if (execGachaData.costList[i].count == execNumberOfTimes)
					{
						return execGachaData.costList[i].cost;
					}
				}
			}

			return 0;
		}

		//今のアイテム所持数を取得する
		public int GetHaveCost()
		{
			if (execGachaData != null)
			{
				UserData udb = Database.Instance.user;
				
				// For item 1000001, a paid-only gacha counts only payMC while any other gacha
				// counts totalMC; every other item counts its owned quantity.
				if (execGachaData.costItemID == 1000001)
				{
					if (execGachaData.isPay)
					{
						return (int)udb.payMC;
					}
					else
					{
						return (int)udb.totalMC;
					}
				}
				else
				{
					return udb.GetOwnDataQuantity(execGachaData.costItemID);
				}
			}

			return 0;
		}

		//選択しているガチャで支払える状態化判定する
		public bool IsEnoughHaveCostSelectedGacha()
		{
			return IsEnoughHaveCost(execGachaData, execNumberOfTimes);
		}

		//指定したガチャボタンデータで支払える状態かを判定する
		public static bool IsEnoughHaveCost(NetGachaData _data, int _NumberOfTimes)
		{		
			if (_data != null)
			{
				NetGachaCostData costData = null;
				
				for (int i = 0; i < _data.costList.Count; ++i)
				{
					if (_data.costList[i].count == _NumberOfTimes)
					{
						costData = _data.costList[i];
						break;
					}
				}

				// Returns false when no entry matches the draw count, however large the balance.
				// E.g. a cost of 300 with isPay set and payMC 250 gives false whatever totalMC is.
				if (costData != null)
				{
					if (_data.costItemID == 1000001)
					{
						if (_data.isPay)
						{
							return costData.cost <= Database.Instance.user.payMC;
						}
						else
						{
							return costData.cost <= Database.Instance.user.totalMC;
						}
					}
					else
					{
						return costData.cost <= Database.Instance.user.GetOwnDataQuantity(_data.costItemID);
					}		
				}
			}

			return false;
		}


		//今のアイテムのコストタイプを取得する
		public GachaCostType GetGachaCostTypeSelectedGacha()
		{
			return GetGachaCostType(execGachaData, execNumberOfTimes);
		}

		//指定したガチャボタンデータコスト回数からのコストタイプを取得する
		public static GachaCostType GetGachaCostType(NetGachaData _data, int _NumberOfTimes)
		{	
			if (_data != null)
			{
				for (int i = 0; i < _data.costList.Count; ++i)
				{
					if (_data.costList[i].count == _NumberOfTimes)
					{
						return _data.costList[i].costType;
					}
				}
			}

			// Normal is returned when there is no data or when no entry matches the count.
			return GachaCostType.Normal;
		}
	}
}
