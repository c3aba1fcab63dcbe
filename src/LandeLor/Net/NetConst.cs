namespace LandeLor.Net
{
	/// <summary>
	/// The server's codes. A return code is 0 on success, else negative: -1AAEE, AA the area of the action
	/// (00 common, 01 player/auth, 02 user, 03 closet, 04 pvp, 05 store, 06 salary, 07 mission, 08 gacha, 09 campus,
	/// 10 explore, 11 friend, 12 exchange, 13 login bonus, 14 battle, 15 present, 28 event), EE the error.
	/// </summary>
	public class NetConst
	{
		/// <summary>リターンコード</summary>
		public enum ReturnCode
		{
			NO_ERROR = 0,								/*!< 正常終了 */
			SUCCESS = NO_ERROR,
			Success = NO_ERROR,
			OK = NO_ERROR,
			NONE = NO_ERROR,

			// 共通
			WRONG_VERSION = -10001,						/*!< バージョン違い（アプリ更新） */
			QA_VERSION = -10002,						/*!< 仮バージョン */
			SESSION_EXPIRED = -10003,					/*!< セッション有効期限切れ */
			PLAYER_UNAVAILABLE = -10004,				/*!< 利用不可 */
			DOUBLE_LOGIN = -10005,						/*!< 二重ログイン */
			RESET_REQUEST = -10006,						/*!< リセットリクエスト */
			CONNECTION_IP_NOT_PERMITTED = -10007,		/*!< リクエストを行ってきたＩＰアドレスのサイトアクセスが不許可 */
			INPUT_MST_DATA_INCONSISTENCY = -10008,		/*!< 入力マスタデータ不整合 */
			SEQID_MISMATCH = -10009,					/*!< シーケンスID不一致 */
			REQUEST_PARAMETER_ERROR = -10010,			/*!< リクエストパラメータエラー */

			// プレイヤ・認証
			PLAYER_NOT_FOUND = -10101,					/*!< プレイヤがこのサーバに存在しない場合 */
			ACCOUNT_SHIFT_DATA_NOT_FOUND = -10102,		/*!< 引き継ぎデータなし */
			ACCOUNT_SHIFT_MAIL_ERROR = -10103,			/*!< 引き継ぎメールエラー */

			// ユーザー
			USER_SHORT_JEWEL = -10201,					/*!< 利用可能石不足 */
			USER_SHORT_MC = -10202,						/*!< ＭＣポイント不足 */
			SHORT_TICKET = -10203,						/*!< チケット不足 */
			MAIL_NO_GOOD = -10204,						/*!< メールアドレス不正 */

			// クローゼット
			CLOSET_NOT_EQUIP = -10301,					/*!< クローゼット未登録装備品を装備しようとした場合エラー */
			CLOSET_NOT_EQUIP_INIT = -10302,				/*!< クローゼット未登録装備品を装備しようとした場合エラー */
			CLOSET_NOT_EQUIP_OTHER = -10303,			/*!< クローゼット未登録装備品を装備しようとした場合エラー */
			CLOSET_NOT_SHORTAGE = -10304,				/*!< 素材不足 */
			CLOSET_NOT_VERSIONUP = -10305,				/*!< バージョンアップ不可 */
			CLOSET_EQUIP_NOT_FOUND = -10306,			/*!< 装備品なし */
			CLOSET_CHARACTER_NOT_FOUND = -10307,		/*!< キャラクターなし */

			// バトル (Formation.Co_RequestBattleStart がこの値で受ける)
			BATTLE_START_NG = -11404,					/*!< 開始不可 (体力・スタートパック解放レベル) */
			BATTLE_OUT_PERIOD = -11405,					/*!< 期間外 */
			BATTLE_CONDITION_DOWN = -11408,				/*!< コンディション低下 */
			BATTLE_BATTLE_NOT_START = -11409,			/*!< バトル未開始 */

			// ストア
			STORE_PURCHASE_DEADLINE_OVER = -10501,		/*!< 購入期限切れ */
			STORE_AMOUNT_EXCEEDING_LIMIT = -10502,		/*!< 所持数が上限を超えた場合異常を返す */
			STORE_BIRTH_NOT_SET = -10503,				/*!< 誕生日が正しく設定されていない場合異常を返す */
			STORE_PURCHASE_PURCHASE_LIMIT_OVER = -10504,	/*!< 商品の購入上限オーバー */

			// 給料
			SALARY_NOT_ACHIEVED = -10601,				/*!< 未達成 */

			// ミッション
			MISSION_NOT_FOUND = -10701,					/*!< ミッションなし */
			MISSION_ALREADY_RECIEVED = -10702,			/*!< 受取済み */
			MISSION_EXPIRE = -10703,					/*!< 期限切れ */

			// ガチャ
			GACHA_OUT_PERIOD = -10801,					/*!< 期間外 */

			// キャンパス
			CAMPUS_NOT_ATTENDANCE = -10901,				/*!< 出席していない */
			CAMPUS_HIGH_FATIGUE = -10902,				/*!< 疲労度が高い */

			// 探索
			EXPLORE_OUT_PERIOD = -11001,				/*!< 期間外 */

			// フレンド
			FRIEND_ERROR_CHANGE_INFO = -11101,			/*!< 相手の状態が変わった */
			FRIEND_NOT = -11102,						/*!< フレンドでない */
			FRIEND_SENDUSER_NOT_FOUND = -11103,			/*!< 送信相手なし */
			FRIEND_COMMENT_MAX_OVER = -11104,			/*!< コメント数上限 */
			FRIEND_TRANSMISSION_NUM_MAX_OVER = -11105,	/*!< 申請数上限 */
			FRIEND_RECEPTION_NUM_MAX_OVER = -11106,		/*!< 受信数上限 */
			FRIEND_NUM_MAX_OVER = -11107,				/*!< フレンド数上限 */
			FRIEND_PARTNER_NUM_MAX_OVER = -11108,		/*!< 相手のフレンド数上限 */

			// 交換所
			EXCHANGE_SHOP_OUT_PERIOD = -11201,			/*!< 交換所期間外 */
			EXCHANGE_NOT_UNLOCK = -11202,				/*!< 未解放 */
			EXCHANGE_NUM_OVER = -11203,					/*!< 交換数上限 */
			EXCHANGE_SHORTAGE_ITEM = -11204,			/*!< アイテム不足 */
			EXCHANGE_OUT_PERIOD = -11205,				/*!< 交換期間外 */

			// ログインボーナス
			LOGIN_BONUS_NOT_FOUND = -11301,				/*!< ログインボーナスなし */

			// PvP
			PVP_BATTLE_DATA_NOT_FOUND = -10401,			/*!< 戦闘データなし */
			PVP_MATCH_NOT_FOUND = -10402,				/*!< 対戦相手なし */
			PVP_REWARD_NOT_PRIZE = -10403,				/*!< 報酬なし */
			PVP_BATTLE_END_WAIT_RESULT = -10404,		/*!< 結果待ち */

			// プレゼント
			PRESENT_NOT_FOUND = -11501,					/*!< プレゼントなし */

			// イベント
			EVENT_NOT_FOUND = -12801,					/*!< イベントなし */
			EVENT_OUT_PERIOD = -12802,					/*!< イベント外期間で不正なリクエストの場合エラー */
			EVENT_NONEED_RECOVER_AP = -12803,			/*!< AP回復不要 */
			EVENT_NOT_TREASURE = -12804,				/*!< 宝箱なし */
			EVENT_OVER_GET_ITEM = -12805,				/*!< 取得上限 */
			EVENT_NOT_ACTIVE_EVENT = -12806,			/*!< アクティブイベントなし */

			// クライアント
			CLIENT_ERROR = -99999,						/*!< 通信失敗（クライアント側のダミーレスポンスコード） */
		}

		/// <summary>バトル結果（battle/result の結果種別）</summary>
		public enum ResultType
		{
			Continue = 0,	/*!< コンティニュー */
			Win = 1,		/*!< 勝利 */
			Lose = 2,		/*!< 敗北 */
			Defeat = 3,		/*!< 全滅 */
		}

		/// <summary>PvP の一手ごとの勝敗（PvpResultType と同じ値）</summary>
		public enum ePvpSideResult
		{
			eC = 0,			/*!< 継続 */
			eW = 1,			/*!< 勝利 */
			eL = 2,			/*!< 敗北 */
			eD = 3,			/*!< 引き分け */
			eR = 4,			/*!< リタイア */
		}
	}
}
