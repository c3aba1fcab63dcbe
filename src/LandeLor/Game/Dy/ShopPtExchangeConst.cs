/*
 * Resolves the popup texts for the point exchange shop from the "point_exchange" message bank.
 * Each getter first builds a label specific to the event and sub type, for example event 12 and
 * sub 3 give "exchange_title_0012_03". If the bank has no such label, it uses the matching default
 * label. If the bank itself is not registered, it returns an empty string. Callers pass the result
 * to string.Format, so an empty result formats to an empty message.
 */
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ポイント交換ショップの共通情報
	/// </summary>
	public class ShopPtConst
	{
		// BANK名
		public const string BANK_NAME = "point_exchange";

		// ポイント交換：タイトルメッセージのLABEL
		public const string EXCHANGE_TITLE_DEFAULT = "exchange_title_default";
		// ポイント交換：選択メッセージのLABEL
		public const string EXCHANGE_SELECT_DEFAULT = "exchange_select_default";
		// ポイント交換：確認メッセージのLABEL
		public const string EXCHANGE_CONFIRM_DEFAULT = "exchange_confirm_default";
		// ポイント交換：結果メッセージのLABEL
		public const string EXCHANGE_RESULT_DEFAULT = "exchange_result_default";
		// ポイント交換：アイテム不足メッセージのLABEL
		public const string WARNING_SHORT_COST_DEFAULT = "warning_short_cost_default";

		/// <summary>
		/// ポイント交換：タイトルメッセージのLABEL(書式指定)
		/// </summary>
		public const string EXCHANGE_TITLE_FORMAT = "exchange_title_{0:D4}_{1:D2}";
		/// <summary>
		/// ポイント交換：選択メッセージのLABEL
		/// </summary>
		public const string EXCHANGE_SELECT_FORMAT = "exchange_select_{0:D4}_{1:D2}";
		/// <summary>
		/// ポイント交換：確認メッセージのLABEL
		/// </summary>
		public const string EXCHANGE_CONFIRM_FORMAT = "exchange_confirm_{0:D4}_{1:D2}";
		/// <summary>
		/// ポイント交換：結果メッセージのLABEL
		/// </summary>
		public const string EXCHANGE_RESULT_FORMAT = "exchange_result_{0:D4}_{1:D2}";
		/// <summary>
		/// ポイント交換：アイテム不足メッセージのLABEL
		/// </summary>
		public const string WARNING_SHORT_COST_FORMAT = "warning_short_cost_{0:D4}_{1:D2}";

		/// <summary>
		/// BANKの取得.
		/// </summary>
		private static bool TryGetBank(out MessageBank _bank)
		{
			// Set to null first so the out parameter is null whenever false is returned.
			_bank = null;
			if (MessageManager.Instance.IsExistBank(BANK_NAME)) {
				_bank = MessageManager.Instance.GetBank(BANK_NAME);
				return true;
			}
			return false;
		}

		/// <summary>
		/// ポイント交換：タイトルメッセージの取得.
		/// </summary>
		public static string GetTitleText(int _eventID, int _subID)
		{
			MessageBank msgBank = null;

			if (TryGetBank(out msgBank)) {
				//	書式変換.
				string label = string.Format(EXCHANGE_TITLE_FORMAT, _eventID, _subID);
				//	指定ラベルがなければデフォルトラベルを使うよ.
				if (!msgBank.IsExist(label)) {
					label = EXCHANGE_TITLE_DEFAULT;
				}
				return msgBank.GetMessageByLabel(label);
			}
			return string.Empty;
		}

		/// <summary>
		/// ポイント交換：選択メッセージの取得.
		/// </summary>
		public static string GetSelectText(int _eventID, int _subID)
		{
			MessageBank msgBank = null;

			if (TryGetBank(out msgBank)) {
				//	書式変換.
				string label = string.Format(EXCHANGE_SELECT_FORMAT, _eventID, _subID);
				//	指定ラベルがなければデフォルトラベルを使うよ.
				if (!msgBank.IsExist(label)) {
					label = EXCHANGE_SELECT_DEFAULT;
				}
				return msgBank.GetMessageByLabel(label);
			}
			return string.Empty;
		}

		/// <summary>
		/// ポイント交換：確認メッセージの取得.
		/// </summary>
		public static string GetConfirmText(int _eventID, int _subID)
		{
			MessageBank msgBank = null;

			if (TryGetBank(out msgBank)) {
				//	書式変換.
				string label = string.Format(EXCHANGE_CONFIRM_FORMAT, _eventID, _subID);
				//	指定ラベルがなければデフォルトラベルを使うよ.
				if (!msgBank.IsExist(label)) {
					label = EXCHANGE_CONFIRM_DEFAULT;
				}
				return msgBank.GetMessageByLabel(label);
			}
			return string.Empty;
		}

		/// <summary>
		/// ポイント交換：結果メッセージの取得.
		/// </summary>
		public static string GetResultText(int _eventID, int _subID)
		{
			MessageBank msgBank = null;

			if (TryGetBank(out msgBank)) {
				//	書式変換.
				string label = string.Format(EXCHANGE_RESULT_FORMAT, _eventID, _subID);
				//	指定ラベルがなければデフォルトラベルを使うよ.
				if (!msgBank.IsExist(label)) {
					label = EXCHANGE_RESULT_DEFAULT;
				}
				return msgBank.GetMessageByLabel(label);
			}
			return string.Empty;
		}

		/// <summary>
		/// ポイント交換：アイテム不足メッセージの取得.
		/// </summary>
		public static string GetWarningShortCostText(int _eventID, int _subID)
		{
			// Its text is formatted by the caller with one argument, the cost item name.
			MessageBank msgBank = null;

			if (TryGetBank(out msgBank)) {
				//	書式変換.
				string label = string.Format(WARNING_SHORT_COST_FORMAT, _eventID, _subID);
				//	指定ラベルがなければデフォルトラベルを使うよ.
				if (!msgBank.IsExist(label)) {
					label = WARNING_SHORT_COST_DEFAULT;
				}
				return msgBank.GetMessageByLabel(label);
			}
			return string.Empty;
		}
	}
}
