/*
 * Base class for every game HTTP action in this namespace. A subclass passes its action path to
 * the constructor and may add request parameters before calling base.DoRequest, which sets the
 * root URL and the failure and timeout callbacks on the shared UrlRequestManager. When a response
 * arrives, AnalyzeResult reads the six common fields by sequential integer keys into NetState,
 * then ResultEvent fires at most one callback. After that, the subclass reads its own payload with
 * the same cursor. Because of this order, callbacks run before any subclass fields are filled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;


namespace LandeLor.Net{
	public abstract class NetBase : UrlRequestRawAction
	{
		/** 戻り値解析位置 */
		private long mAnalyzeKey;

		/** コンストラクタ */
		protected NetBase(string action) : base(action) {
			// Stays -1 until a response has been analysed.
			returnCode = -1;

			Initialize(null);
		}
		/// <summary>
		/// Raw return code of this request. NetState.returnCode holds the same value as an enum,
		/// shared across requests.
		/// </summary>
		public long returnCode { get; private set; }

		/** 結果辞書 */
		protected Dictionary<object, object> result{ get{ return resultData as Dictionary<object, object>; } }

		/** 共通レスポンスのみ判定 */
		protected bool onlyCommonResponse{ get{ return result.Count <= 6; } }

		/** キーペア格納 */
		protected static byte[] publicKey { get; private set; }

		/** キーペア格納 */
		protected static byte[] privateKey { get; private set; }

		/** 暗号処理用 */
		protected static CipherRsa rsa { get; private set; }

		/** キーペア読み込み（設定またはリソースから） */
		static NetBase()
		{
			// Runs once, before the first NetBase is constructed or its static members are used.
			// The keys are shared by all requests.
			publicKey = AppEnv.GetRsaPublicKey();
			privateKey = AppEnv.GetRsaPrivateKey();
			rsa = new CipherRsa(privateKey);
		}

		/** タイムアウトコールバック */
		public Action<UrlRequest> timeOutCallback{ get; set; }

		/** 通信失敗コールバック */
		public Action<UrlRequest> failedCallback{ get; set; }

		/** 例外エラーコールバック */
		public Action<UrlRequest> exceptionFailCallback{ get; set; }

		/** メンテナンス中コールバック */
		public Action maintenanceCallback{ get; set; }

		/** 提供終了コールバック */
		public Action serviceEndCallback{ get; set; }

		/** アプリ更新コールバック */
		public Action appUpdateCallback{ get; set; }

		/** 仮バージョンコールバック */
		public Action qaVersionCallback{ get; set; }

		/** サーバ利用不可コールバック */
		public Action unavailableCallback{ get; set; }

		/** セッション有効期限切れコールバック */
		public Action sessionExpiredCallback{ get; set; }

		/** 二重ログインコールバック */
		public Action doubleLoginCallback{ get; set; }

		/** クライアント側の保持DB更新コールバック */
		public Action clientDataVersionCallback{ get; set; }

		/** リセットリクエストコールバック */
		public Action resetRequestCallback{ get; set; }

		/** 異常通知コールバック */
		public Action abnormalCodeCallback{ get; set; }

		/**＜Ｈ＞ｔｔｐリクエストパラメータセット */
		protected override void DoRequest()
		{
			// URL生成
			LanbeTix.Net.UrlRequestManager.Instance.SetRootPath(LanbeTix.Net.UrlRequestManager.BufferId.URL, AppEnv.GetActionRootUrl());

			// Registers only the failure and timeout handlers with the manager. The remaining
			// callbacks are dispatched by ResultEvent.
			LanbeTix.Net.UrlRequestManager.Instance.SetCallback(LanbeTix.Net.UrlRequestManager.BufferId.URL, 
				this.failedCallback,
				this.timeOutCallback,
				null);
			base.DoRequest();
		}

		/** 通信エラー発生時の処理 */
		protected override bool DoFailure()
		{
			// Sends transport failures through the same ResultEvent dispatch, which takes the
			// isFailed branch first.
			base.DoFailure();
			ResultEvent();
			return true;
		}

		/** ＪＳＯＮ解析 */
		protected override bool AnalyzeResult()
		{
			// result解析準備.
			mAnalyzeKey = 0;
			// Common fields are read in fixed order: key 0 return code, 1 server version, 2
			// service mode, 3 service text, 4 server time, 5 client data version. A missing code
			// becomes -1.
			this.returnCode		= NextResultValue(-1L);				// return_code

			NetState.returnCode = (NetConst.ReturnCode)this.returnCode;

			NetState.serverVersion		= NextResultValue("0.0.0");		// version string.
			NetState.serviceMode		= NextResultValue(0L);			// サービス提供状態フラグ値.
			NetState.serviceText		= NextResultValue(string.Empty);// テキストコード.
			{
				// Zero, or a missing value, leaves the stored server time untouched. A positive
				// value is paired with the current local Unix time.
				NetState.serverTime		= NextResultValue(0L);			// サーバの時刻	nullなら根拠ないので検査しない.
				if(0 < NetState.serverTime){
					// サーバ時間を設定.
					LandeLor.Game.Common.TimeUtility.Instance.latestServerTime = NetState.serverTime;
					LandeLor.Game.Common.TimeUtility.Instance.startTime = Utility.GetCurrentUnixTime();
				}
			}
			{
				// -1 marks an absent version, so only values of 0 or more overwrite
				// NetState.clientDataVersion.
				var tmp_cdv		= NextResultValue(-1L);			// クライアント側の保持DBバージョン.
				if(0 <= tmp_cdv){
					// クライアント側の保持DBバージョンを更新.
					NetState.clientDataVersion = tmp_cdv;
				}
			}

			// Ｒｅｓｕｌｔ　Ｅｖｅｎｔ　発令.
			ResultEvent();
			return true;
		}

		/// <summary>
		/// Checks run in priority order and stop at the first match: transport failure, timeout,
		/// maintenance, service end, non-success return code, then client data version change. A
		/// null callback is skipped, but its branch still returns. For example, SESSION_EXPIRED
		/// during maintenance fires only maintenanceCallback.
		/// </summary>
		private void ResultEvent()
		{
			//--------------
			// コールバック
			//--------------
			// 通信失敗確認
			if(this.isFailed){
				// Overwrites the shared return code, so later readers see a client-side error
				// instead of the previous response's code.
				NetState.returnCode = NetConst.ReturnCode.CLIENT_ERROR;	// ダミーレスポンスコード
				if(failedCallback != null){
					failedCallback(this);
				}
				return;
			}
			// 通信タイムアウト確認
			if(IsTimeOut()){
				// Marks this request as failed. The return code is left as it was.
				Failed();
				// エラーコードの変更は行わない
				if(timeOutCallback != null){
					timeOutCallback(this);
				}
				return;
			}

			// メンテナンス・提供終了
			if(NetState.IsServiceMaintenance()){
				if(maintenanceCallback != null){
					maintenanceCallback();
				}
				return;
			}
			if(NetState.IsServiceEnd()){
				if(serviceEndCallback != null){
					serviceEndCallback();
				}
				return;
			}

			// リターンコード判定.
			if(NetState.returnCode != NetConst.ReturnCode.NO_ERROR){
				// Version codes are matched directly. The rest go through the virtual Is* queries,
				// so subclasses can widen them. A code matching none of them falls to
				// failedCallback.
				if(NetState.returnCode == NetConst.ReturnCode.WRONG_VERSION){
					// バージョン違い
					if(appUpdateCallback != null){
						appUpdateCallback();
					}
				}else if(NetState.returnCode == NetConst.ReturnCode.QA_VERSION){
					// 仮バージョン
					if(qaVersionCallback != null){
						qaVersionCallback();
					}
				}else if(IsUnavailableFail()){
					if(unavailableCallback != null){
						unavailableCallback();
					}
				}else if(IsSessionExpired()){
					if(sessionExpiredCallback != null){
						sessionExpiredCallback();
					}
				}else if(IsDoubleLogin()){
					if(doubleLoginCallback != null){
						doubleLoginCallback();
					}
				}else if(IsResetRequest()){
					if(resetRequestCallback != null){
						resetRequestCallback();
					}
				}else if(IsAbnormalCode()){
					if(abnormalCodeCallback != null){
						abnormalCodeCallback();
					}
				}else if(IsExceptionFail()){
					// 一般エラー配信
					if(exceptionFailCallback != null){
						exceptionFailCallback(this);
					}
				}else{
					// ＮＧ配信
					this.Failed();
					if(failedCallback != null){
						failedCallback(this);
					}
				}
				return;
			}

			// サーバ側で保有するクライアント有効データの更新が発生した
			if(IsClientDataVerion()){
				if(clientDataVersionCallback != null){
					clientDataVersionCallback();
				}
				return;
			}
		}

		/** セッション切れクエリ */
		protected virtual bool IsSessionExpired()
		{
			switch(NetState.returnCode)
			{
			// セッション切れ判定
			case NetConst.ReturnCode.SESSION_EXPIRED:       /*!< セッション有効期限切れ */
				return true;
			}
			return false;
		}

		/** 利用可能クエリ */
		protected virtual bool IsUnavailableFail()
		{
			switch(NetState.returnCode)
			{
			// 利用可能配信
			case NetConst.ReturnCode.PLAYER_UNAVAILABLE:    /*!< 利用不可 */
				return true;
			}
			return false;
		}

		/** 二重ログインクエリ */
		protected virtual bool IsDoubleLogin()
		{
			switch(NetState.returnCode)
			{
			// 二重ログイン配信
			case NetConst.ReturnCode.DOUBLE_LOGIN:          /*!< 二重ログイン */
				return true;
			}
			return false;
		}

		/** クライアントデータ有効クエリ */
		protected virtual bool IsClientDataVerion()
		{
			// データの有効をパケットより検出したとき.
			return NetState.isUpdateClientDataVersion;
		}

		/** リセットリクエストクエリ */
		protected virtual bool IsResetRequest()
		{
			// リセットリクエスト判定
			switch(NetState.returnCode)
			{
			case NetConst.ReturnCode.RESET_REQUEST:         /*!< リセットリクエスト */
				return true;
			}
			return false;
		}

		/** 異常通知クエリ */
		protected virtual bool IsAbnormalCode()
		{
			// 異常
			switch(NetState.returnCode)
			{
			case NetConst.ReturnCode.CONNECTION_IP_NOT_PERMITTED:          /*!< リクエストを行ってきたＩＰアドレスのサイトアクセスが不許可 */
			case NetConst.ReturnCode.INPUT_MST_DATA_INCONSISTENCY:         /*!< 入力マスタデータ不整合 */
			case NetConst.ReturnCode.SEQID_MISMATCH:                       /*!< シーケンスID不一致 */
			case NetConst.ReturnCode.REQUEST_PARAMETER_ERROR:              /*!< リクエストパラメータエラー */
				return true;
			}
			return false;
		}

		/* 派生メソッド */
		/** 一般エラー判定設定用仮想関数 */
		protected virtual bool IsExceptionFail()
		{
			// Subclasses add their own codes to this set and then fall back to this base list.
			switch(NetState.returnCode)
			{
			case NetConst.ReturnCode.CLOSET_NOT_EQUIP_INIT:					/*!< クローゼット未登録装備品を装備しようとした場合エラー */
			case NetConst.ReturnCode.CLOSET_NOT_EQUIP_OTHER:				/*!< クローゼット未登録装備品を装備しようとした場合エラー */
			case NetConst.ReturnCode.STORE_AMOUNT_EXCEEDING_LIMIT:			/*!< 所持数が上限を超えた場合異常を返す */
			case NetConst.ReturnCode.STORE_BIRTH_NOT_SET:					/*!< 誕生日が正しく設定されていない場合異常を返す */
			case NetConst.ReturnCode.USER_SHORT_JEWEL:						/*!< 利用可能石不足 */
			case NetConst.ReturnCode.USER_SHORT_MC:							/*!< ＭＣポイント不足 */
			case NetConst.ReturnCode.EVENT_OUT_PERIOD:						/*!< イベント外期間で不正なリクエストの場合エラー */
			case NetConst.ReturnCode.CLOSET_NOT_EQUIP:						/*!< クローゼット未登録装備品を装備しようとした場合エラー */
			case NetConst.ReturnCode.PLAYER_NOT_FOUND:						/*!< プレイヤがこのサーバに存在しない場合 */
				return true;
			}
			return false;
		}

		//------------------
		// リザルト解析基底
		//------------------
		/** 配列要素追加 */
		protected List<object> AddArray()
		{
			// Creates an empty list, adds it as a request parameter, and returns it for the caller
			// to fill.
			var param = new List<object>();
			AddParam(param);
			return param;
		}
		/** 配列要素追加 */
		protected List<object> AddArrayElement(List<object> list)
		{
			var param = new List<object>();
			list.Add(param);
			return param;
		}
		/** 戻り値を順番にアクセスして取得する（初期値は必須）*/
		protected T NextResultValue<T>(T defaultValue)
		{
			// The key is boxed as long to match the dictionary's keys. A missing or null value
			// yields defaultValue. A present value is cast to T, so T must match the stored type,
			// such as long.
			T value	= defaultValue;
			{
				object wf;
				if( result.TryGetValue((object)mAnalyzeKey, out wf) && wf != null){
					value = (T)wf;
				}
			}
			++mAnalyzeKey;
			return value;
		}
		/** 戻り値を順番にアクセスして取得する（得られないときは型の初期値）*/
		protected T NextResultValue<T>()
		{
			return NextResultValue(default(T));
		}
		/** 配列 */
		protected Dictionary<object, object> NextResultArray()
		{
			// Returns null when the key is missing.
			var arrIn = NextResultValue<Dictionary<object, object>>(null);
			return arrIn;
		}
		/** 配列要素を取得する */
		protected Dictionary<object, object> GetArrayElement(Dictionary<object, object> array, int index)
		{
			// The array is a dictionary keyed by boxed long indices. A missing index throws
			// KeyNotFoundException.
			Dictionary<object, object> elem = (Dictionary<object, object>)(array[(object)(long)index]);
			return elem;
		}

		/** 配列要素の値を取得する */
		protected T GetElementValue<T>(Dictionary<object, object> elem, int index)
		{
			T value	= (T)(elem[(object)(long)index]);
			return value;
		}

		/** 配列要素の値を取得する：得られないときは初期値 */
		protected T GetElementValue<T>(Dictionary<object, object> elem, int index, T defaultValue)
		{
			T value	= defaultValue;
			// Treats the keys as dense from 0 to Count-1. With 7 entries, index 7 returns
			// defaultValue, as does a null value.
			if(elem.Count <= index || elem[(object)(long)index] == null){ return value; }	// ＮＧ素通り
			value	= (T)(elem[(object)(long)index]);
			return value;
		}

		/** ＯＳ種別を取得する */
		protected int GetOS()
		{
			// Always returns 2, whatever the device.
			return 2;
		}

		/** 端末の言語種別 */
		protected int GetLanguage()
		{
			// English and English_UK map to 2. Japanese and every other language map to 1.
			switch(Platform.GetLanguage()){
			case LanbeTix.SystemConst.Language.English:
			case LanbeTix.SystemConst.Language.English_UK:
				return 2;
			case LanbeTix.SystemConst.Language.Japanese:
			default:
				return 1;
			}
		}

		/** デバッグログ出力 */
		[System.Diagnostics.Conditional("GAME_DEBUG")]
		private void Log(string str)
		{
		}

	}
}
