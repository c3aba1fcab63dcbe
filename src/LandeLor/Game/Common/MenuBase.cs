/*
 * Base class for menu screens on top of TransitionRoot. Each Execute* coroutine drives the
 * optional UIObject view through setup, restart, clear and appear/leave animations, and polls its
 * isReady, doRefreshing and isPlayTransition flags frame by frame before finishing. Co_RequestNet
 * wraps a request so that exception callbacks the caller did not handle go to the overridable
 * Co_CatchNetExceptionError, and it records the outcome in isLatestRequestNetSuccess. The menu
 * registers with the common menu's transition callback only while it is the current menu. It also
 * provides shared flows for character cure popups, character filter/sort, and skill or training
 * detail popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// メニュー(遷移画面)の基底.
	/// TransitionRoot の Execute* の流れに、通信・通信例外・回復・絞り込み並び替えの共通処理を加える.
	/// </summary>
	public class MenuBase : TransitionRoot
	{
		/// <summary>
		/// メニューの表示物(ビュー).
		/// </summary>
		[SerializeField]
		protected UIObject m_menuView = null;

		/// <summary>
		/// レイアウトの準備完了通知(ILayoutUGUIPaste を付けたメニュー). ビューが未設定なら配下の UIObject をビューにする.
		/// </summary>
		public virtual bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// Falls back to the first UIObject among the children, inactive ones included, so a
			// menu with no serialized view still gets one. Always returns true.
			if (m_menuView == null)
			{
				m_menuView = GetComponentInChildren<UIObject>(true);
			}
			return true;
		}

		/// <summary>
		/// 生成時のセットアップ: ビューのセットアップ完了を待つ(派生メニューはこの後ビューのコールバックを設定する).
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// With no view, every Execute* step completes at once.
			if (m_menuView != null)
			{
				m_menuView.Setup(null);
				while (!m_menuView.isReady)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// メニュー開始: ビューをリスタートする(一覧の初期化など).
		/// </summary>
		protected override IEnumerator ExecuteStart()
		{
			if (m_menuView != null)
			{
				m_menuView.Restart();
				// Restart can span several frames, and doRefreshing holds this step until the
				// refresh ends.
				while (m_menuView.doRefreshing)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// メニュー終了: ビューをクリアする.
		/// </summary>
		protected override IEnumerator ExecuteEnd()
		{
			if (m_menuView != null)
			{
				m_menuView.Clear();
				while (m_menuView.doRefreshing)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// 遷移準備: ビューのセットアップ完了を待つ.
		/// </summary>
		protected override IEnumerator ExecutePreTransition()
		{
			if (m_menuView != null)
			{
				// Same wait as ExecuteSetup, run again before the entry transition.
				m_menuView.Setup(null);
				while (!m_menuView.isReady)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// 入場遷移: ビューを表示する.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			if (m_menuView != null)
			{
				// The main and sub parts play one after the other. isPlayTransition is polled
				// after each part, so the sub part starts only when the main part has finished.
				m_menuView.AppearMain();
				while (m_menuView.isPlayTransition)
				{
					yield return null;
				}
				m_menuView.AppearSub();
				while (m_menuView.isPlayTransition)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// 退場遷移: ビューを消す.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			if (m_menuView != null)
			{
				// Exit mirrors entry: the sub part leaves first, then the main part.
				m_menuView.LeaveSub();
				while (m_menuView.isPlayTransition)
				{
					yield return null;
				}
				m_menuView.LeaveMain();
				while (m_menuView.isPlayTransition)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// 直前の通信(Co_RequestNet)が成功したかどうか.
		/// 例外処理(Co_CatchNetExceptionError)の後もこの通信の結果 (例外処理が行った別の通信ではない. 同じ通信のリトライが成功したら true).
		/// </summary>
		public bool isLatestRequestNetSuccess { get; protected set; }

		/// <summary>
		/// 通信する. 共通例外エラーは Co_CatchNetExceptionError で処理する.
		/// </summary>
		/// <param name="_net">通信</param>
		protected IEnumerator Co_RequestNet(NetBase _net)
		{
			// Reset before the request, so anything reading the flag while the request runs sees
			// false.
			isLatestRequestNetSuccess = false;

			bool isException = false;
			// The caller's own exception callback is captured. If one exists, the wrapper passes
			// the failure to it and isException stays false, so Co_CatchNetExceptionError is
			// skipped.
			System.Action<LanbeTix.Net.UrlRequest> callerCallback = _net.exceptionFailCallback;
			_net.exceptionFailCallback = (request) =>
			{
				if (callerCallback != null)
				{
					callerCallback(request);
					return;
				}
				isException = true;
			};

			// Runs the request through NetController until it finishes. The wrapper callback may
			// set isException during this time.
			yield return StartCoroutine(NetController.Instance.CoroutineRequest(_net));

			if (isException)
			{
				// Only failures that no caller callback handled reach the overridable handler,
				// with the raw return code cast to NetConst.ReturnCode.
				yield return StartCoroutine(Co_CatchNetExceptionError((NetConst.ReturnCode)_net.returnCode, _net));
			}

			// クライアントデータ更新の通知 (タイトルへ戻る) も失敗.
			isLatestRequestNetSuccess = (_net.returnCode == (long)NetConst.ReturnCode.NO_ERROR) && !NetState.isUpdateClientDataVersion;
		}

		/// <summary>
		/// 通信例外エラーの処理. 通信の完了を待ってローディング表示を消す.
		/// 継承先は base を呼んだ後、リターンコードごとの処理を行う.
		/// </summary>
		/// <param name="_returnCode">リターンコード</param>
		/// <param name="_net">通信(無い場合はnull)</param>
		protected virtual IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net = null)
		{
			// Polls NetController every frame, so the loading indicator is hidden only once no
			// request is still running.
			while (!NetController.Instance.isCompleted)
			{
				yield return null;
			}

			Singleton<IndicatorController>.Instance.Hide();

			Debug.LogWarning(string.Format("{0}: net exception {1}", name, _returnCode));
		}

		/// <summary>
		/// 共通メニューからメニュー遷移する時に呼ばれる(CommonMenu.callbackOnClickTransition).
		/// 継承先は読み込み中のモデル等を止めてから base を呼ぶ. 基底は通信の完了を待つ.
		/// </summary>
		protected virtual IEnumerator Co_CallbackComMenuTransitionMenu()
		{
			while (!NetController.Instance.isCompleted)
			{
				yield return null;
			}
		}

		/// <summary>
		/// 有効化時: 現在のメニューになったら共通メニューの遷移コールバックに登録する.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			// Registration runs as a coroutine because it has to wait for IsReady first.
			StartCoroutine(Co_RegisterComMenuCallback());
		}

		/// <summary>
		/// 無効化時: 共通メニューの遷移コールバックから外す.
		/// </summary>
		protected override void OnDisable()
		{
			CommonMenu comMenu = (DyScene.Instance != null) ? DyScene.Instance.CommonMenu : null;
			// Clears the callback only if it still points at this menu's handler, so a menu that
			// registered later keeps its own. The comparison works because two delegates for the
			// same method on the same target compare equal.
			if (comMenu != null && comMenu.callbackOnClickTransition == (System.Func<IEnumerator>)Co_CallbackComMenuTransitionMenu)
			{
				comMenu.callbackOnClickTransition = null;
			}
			base.OnDisable();
		}

		private IEnumerator Co_RegisterComMenuCallback()
		{
			while (!IsReady)
			{
				yield return null;
			}
			CommonMenu comMenu = (DyScene.Instance != null) ? DyScene.Instance.CommonMenu : null;
			// Registers only when this menu is the current one (crnt), so a menu enabled in the
			// background does not take the common menu's transition callback.
			if (comMenu != null && crnt == this)
			{
				comMenu.callbackOnClickTransition = Co_CallbackComMenuTransitionMenu;
			}
		}

		/// <summary>
		/// キャラの体調回復.
		/// </summary>
		/// <param name="_characterID">キャラID</param>
		public void OnClick_Cure(int _characterID)
		{
			// A single ID is wrapped in an array with _isMulti false, which later selects the
			// single-ID Co_SuccessCure overload.
			StartCoroutine(Co_Cure(new int[] { _characterID }, false));
		}

		/// <summary>
		/// 複数キャラの体調回復.
		/// </summary>
		/// <param name="_characterIDs">キャラIDリスト</param>
		public void OnClick_Cure(int[] _characterIDs)
		{
			StartCoroutine(Co_Cure(_characterIDs, true));
		}

		/// <summary>
		/// 体調回復ポップアップを開き、成功したら Co_SuccessCure を呼ぶ.
		/// </summary>
		private IEnumerator Co_Cure(int[] _characterIDs, bool _isMulti)
		{
			// The popup is added as a component on this menu's GameObject and destroyed after it
			// closes, so each cure gets a fresh popup.
			RecoverPopupWindow recoverPopup = gameObject.AddComponent<RecoverPopupWindow>();
			// RecoverTeam is used for the multi-character call and RecoverOnly for the single one.
			recoverPopup.mRecoverType = _isMulti ? RecoverPopupWindow.RecoverType.RecoverTeam : RecoverPopupWindow.RecoverType.RecoverOnly;
			recoverPopup.mCharactorIDList = new List<int>(_characterIDs);
			recoverPopup.Open();

			while (recoverPopup.mVisible)
			{
				yield return null;
			}

			// 体調回復の成功はウィンドウの doRefresh で知らされる(isSuccess は AP 回復・戦闘再開用).
			bool isSuccess = recoverPopup.doRefresh;
			Destroy(recoverPopup);

			if (!isSuccess)
			{
				yield break;
			}

			// The overload is chosen by the flag, not the array length, so OnClick_Cure(int[])
			// with one ID still uses the array overload.
			if (_isMulti)
			{
				yield return StartCoroutine(Co_SuccessCure(_characterIDs));
			}
			else
			{
				yield return StartCoroutine(Co_SuccessCure(_characterIDs[0]));
			}
		}

		/// <summary>
		/// キャラの体調回復に成功した時の処理.
		/// </summary>
		/// <param name="_characterID">キャラID</param>
		protected virtual IEnumerator Co_SuccessCure(int _characterID)
		{
			// By default, success only reloads the character condition list from the server
			// through Co_RequestNet. Overrides can refresh their own display as well.
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
		}

		/// <summary>
		/// 複数キャラの体調回復に成功した時の処理.
		/// </summary>
		/// <param name="_characterIDs">キャラIDリスト</param>
		protected virtual IEnumerator Co_SuccessCure(int[] _characterIDs)
		{
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
		}

		/// <summary>
		/// キャラ一覧の絞り込み・並び替えポップアップを開く.
		/// </summary>
		public void OnClick_CharaFilterSort()
		{
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			// configStatus is a static member shared by every caller, so it is cleared before
			// being filled for the character list.
			CmnSortListPopupMenu.configStatus.Clear();
			CmnSortListPopupMenu.configStatus.useType = CmnSortListPopup.UseType.Sort1;
			CmnSortListPopupMenu.configStatus.sortKeys.AddRange(DataConst.CHARA_SORT_KEYS);
			// The defaults are the last filter, sort key and order stored in the school database,
			// so the popup reopens with the previous choice.
			CmnSortListPopupMenu.configStatus.defaultFilterKey = sdb.charaFilterKey;
			CmnSortListPopupMenu.configStatus.defaultSortKey = sdb.charaSortKey;
			CmnSortListPopupMenu.configStatus.defaultSortOrder = sdb.charaSortOrder;
			// The OK callback starts Co_ApplyCharaFilterSort on this menu, so the override of
			// whichever menu opened the popup applies the selection.
			CmnSortListPopupMenu.configStatus.onClickOk = (CmnSortListPopupMenu _popup) =>
			{
				StartCoroutine(Co_ApplyCharaFilterSort(_popup.selectedFilterKey, _popup.selectedSortKey, _popup.selectedSortOrder));
			};
			DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.CmnSortListPopup, null, true);
		}

		/// <summary>
		/// キャラ一覧の絞り込み・並び替えを適用する. 基底は選んだキーを操作履歴に保存する.
		/// 継承先は base を呼んだ後に一覧を並べ替える.
		/// </summary>
		protected virtual IEnumerator Co_ApplyCharaFilterSort(DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder)
		{
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			// The stored keys are saved through SaveOperationInfo and become the popup's defaults
			// the next time OnClick_CharaFilterSort runs.
			sdb.charaFilterKey = _filterKey;
			sdb.charaSortKey = _sortKey;
			sdb.charaSortOrder = _sortOrder;
			sdb.SaveOperationInfo();
			yield break;
		}

		/// <summary>
		/// スキル詳細のポップアップを開く.
		/// </summary>
		/// <param name="_skillID">スキルID</param>
		/// <param name="_skillLv">スキルレベル</param>
		public void OnClick_DetailSkill(int _skillID, int _skillLv)
		{
			OpenDetailPopup(DyUtility.GetSkillName(_skillID, false), DyUtility.GetSkillDesc(_skillID, _skillLv, false));
		}

		/// <summary>
		/// 特訓詳細のポップアップを開く.
		/// </summary>
		/// <param name="_trainingID">特訓ID</param>
		/// <param name="_trainingLv">特訓レベル</param>
		public void OnClick_DetailTraining(int _trainingID, int _trainingLv)
		{
			string body = string.Empty;
			// Without the "training" message bank, the body stays empty and only the title is
			// shown. The key pads the ID to four digits: ID 12 gives training_desc_0012, and the
			// level fills the message's first placeholder.
			if (Singleton<MessageManager>.Instance.IsExistBank("training"))
			{
				body = string.Format(Singleton<MessageManager>.Instance.GetMessage("training", "training_desc_" + _trainingID.ToString("D4")), _trainingLv);
			}
			OpenDetailPopup(DyUtility.GetTrainingName(_trainingID), body);
		}

		/// <summary>
		/// タイトルと本文のポップアップを開く. 閉じるまでメニューのタッチを無効にする.
		/// </summary>
		private void OpenDetailPopup(string _title, string _body)
		{
			// Menu touch is turned off here and back on in onClosed with the same first argument,
			// so input stays blocked while the popup is open.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			// The system popup is shared, so onClosed clears itself on close and does not fire
			// again for the next use of the popup.
			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
			popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
			popup.SetupText(_title, _body);
			popup.onClosed = () =>
			{
				popup.onClosed = null;
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			};
			popup.Open();
		}

		/// <summary>
		/// 戻るボタン. 前の画面に戻る.
		/// </summary>
		public virtual void OnClick_Back()
		{
			// Goes back through DyScene's previous-transition call. This is virtual so menus can
			// add their own handling.
			DyScene.Instance.PrevTransition(true);
		}
	}
}
