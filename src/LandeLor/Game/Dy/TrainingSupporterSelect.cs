/*
 * Drives the training step where the player picks a support character and a support item before
 * training starts. Setup hooks up the view's click callbacks once the view is ready. The entry
 * transition builds a filtered, sorted candidate list from tempDatabase, pushes the training data
 * into the view, waits for its refresh, then preselects the first candidate. Clicks open a support
 * popup, toggle an item, or offer the shop for an item the player does not own. The start button
 * copies the view's selections back into tempDatabase before moving to the result menu.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections;
	using System.Collections.Generic;
	using LandeLor.Game.Common;
	using LandeLor.Game.Menu;

	/// <summary>
	/// トレーニング(サポートキャラクター選択)：TrainingSupporterSelect.
	/// </summary>
	public class TrainingSupporterSelect : TrainingChild
	{
		private TrnSprtSelView m_myView = null;

		/// <summary>サポート候補リスト.</summary>
		private List<CharacterData> m_supportCandidateList = new List<CharacterData>();

		/// <summary>
		/// 自分のビューの取得.
		/// </summary>
		private TrnSprtSelView myView
		{
			get
			{
				// The cast runs on first access. If m_menuView is not a TrnSprtSelView, the cast
				// yields null, the field stays null and the cast is retried on every access.
				if (null == m_myView)
				{
					m_myView = m_menuView as TrnSprtSelView;
				}

				return m_myView;
			}
		}

		/// <summary>
		/// セットアップ処理を実行.
		/// </summary>
		/// <returns>コルーチン.</returns>
		protected override IEnumerator ExecuteSetup()
		{
			// The costume flag is copied into the view before Setup so the view is built with the
			// stored setting; OnClick_StartTraining copies it back.
			myView.IsValidSupportItemCostume = tempDatabase.IsValidSupportItemCostume;
			myView.Setup();

			// Callbacks are attached only after the view reports ready, so no handler runs against
			// a view that is still being set up.
			while (!myView.isReady)
			{
				yield return null;
			}

			myView.onClickSupportCharacter = this.OnClick_SupportCharacter;
			myView.onClickItem = this.OnClick_Item;
			myView.onClickCure = this.OnClick_Cure;
			myView.onClickStartTraining = this.OnClick_StartTraining;
		}

		/// <summary>
		/// 導入演出実行.
		/// </summary>
		/// <returns>コルーチン.</returns>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// サポート候補キャラを作成
			CreateSupportCandidateList();

			// 戻るボタンを有効に
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			// The shared common menu's back button is pointed at this screen's OnClick_Back before
			// the menu slides in.
			comMenu.onClickBack = OnClick_Back;

			// 決定ボタン
			myView.SetImpossibleDecideButton(tempDatabase.IsHaveCrystalMax() || tempDatabase.IsNotEnoughCost() || !tempDatabase.IsConditionOK());

			comMenu.slideMgr.Appear();

			// トレーニング演出
			myView.AppearMain();
			// Data is applied only after the main appear animation ends; the sub appear further
			// down waits the same way.
			while (myView.isPlayTransition)
			{
				yield return null;
			}

			// 以下、データをビューに適用
			myView.SetTrainingCharacterID(tempDatabase.trainingCharacterID);
			myView.SetCharacterDataList(tempDatabase.characterList);
			myView.SetCharacterTrainingData(tempDatabase.GetSelectedCharacterTrainingData());
			myView.SetTrainingData(tempDatabase.GetSelectedTrainingData());
			// After Rebuild the coroutine polls isRefreshing_ each frame, so the preselection
			// below runs only once the view has finished refreshing.
			myView.Rebuild();

			// 変更リクエスト待機
			while (myView.isRefreshing_)
			{
				yield return null;
			}

			// サポートキャラを選択
			myView.SelectSupportCharacter(this.GetBestSupportCharacterID(), 1 < m_supportCandidateList.Count);

			// サブ表示演出
			myView.AppearSub();

			while (myView.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>
		/// COMメニュー : メニュー遷移要求コールバック.
		/// </summary>
		/// <returns>コルーチン.</returns>
		protected override IEnumerator Co_CallbackComMenuTransitionMenu()
		{
			// ロードモデルが残っていると、表示位置がずれてしまうタスクが発生するため、トレーニングビュー破棄前に、強制停止する。
			myView.ForceKillLoadModelTask();

			// 親の処理実行
			yield return StartCoroutine(base.Co_CallbackComMenuTransitionMenu());
		}

		/// <summary>
		/// サポート候補作成.
		/// </summary>
		private void CreateSupportCandidateList()
		{
			// トレーニング適用キャラクター取得
			int trainigCharaID = tempDatabase.trainingCharacterID;
			int trainigID = tempDatabase.trainingID;
			// The list is rebuilt from scratch on every entry, so the candidates reflect the
			// current characterList and training character.
			m_supportCandidateList.Clear();
			m_supportCandidateList.AddRange(tempDatabase.characterList);

			// サポートに付けられないキャラ追加
			List<CharacterData> hideList = new List<CharacterData>();
			for (int i = 0; i < m_supportCandidateList.Count; i++)
			{
				CharacterData charaData = m_supportCandidateList[i];
				// A character is dropped if it is the one being trained, is not in attendance, or
				// has isApraxiaCondition set.
				if (charaData.id == trainigCharaID || !charaData.IsAttendance || charaData.isApraxiaCondition)
				{
					hideList.Add(charaData);
				}
			}

			// 抜けリストにあるキャラをすべて抜く
			for (int i = 0; i < hideList.Count; i++)
			{
				// Removal happens in a second pass because removing inside the first loop would
				// shift later entries down and skip the entry after each removal.
				m_supportCandidateList.Remove(hideList[i]);
			}

			hideList.Clear();

			// 親密度に応じて並び替え
			m_supportCandidateList.Sort((_x, _y) =>
			{
				// Sorts ascending by GetFriendlyLevel toward the training character, then by the
				// int value of GetTrainingGoodBad, then by id. For example, levels 3 and 1 give 2,
				// so the level-1 character sorts first; index 0 is what GetBestSupportCharacterID
				// returns.
				int iRet = _x.GetFriendlyLevel(trainigCharaID) - _y.GetFriendlyLevel(trainigCharaID);
				if (0 == iRet)
				{
					iRet = (int)DyUtility.GetTrainingGoodBad(trainigID, _x.id) - (int)DyUtility.GetTrainingGoodBad(trainigID, _y.id);
					if (0 == iRet)
					{
						iRet = _x.id - _y.id;
					}
				}

				return iRet;
			});
		}

		/// <summary>
		/// 最良のサポートキャラクターIDを取得.
		/// </summary>
		/// <returns>キャラクターID.</returns>
		private int GetBestSupportCharacterID()
		{
			// Returns the first sorted candidate's id, or -1 when every character was filtered
			// out.
			if (0 < m_supportCandidateList.Count)
			{
				return m_supportCandidateList[0].id;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// 治療成功後処理.
		/// </summary>
		/// <param name="_characterID">キャラクターID[治療に成功したキャラクターID].</param>
		/// <returns>コルーチン.</returns>
		protected override IEnumerator Co_SuccessCure(int _characterID)
		{
			// 基本情報を再取得
			myView.RefreshBaseInfo();

			// The decide button is re-evaluated only after the base info refresh finishes, using
			// the same three checks as the entry transition.
			while (myView.isRefreshing_)
			{
				yield return null;
			}

			myView.SetImpossibleDecideButton(tempDatabase.IsHaveCrystalMax() || tempDatabase.IsNotEnoughCost() || !tempDatabase.IsConditionOK());
		}

		/// <summary>
		/// サポートキャラクターボタン押下時の処理.
		/// </summary>
		private void OnClick_SupportCharacter()
		{
			// The popup opens over this screen. Its config is filled in the open callback, and
			// closing it applies whatever selectCharacterID the popup holds.
			LandeLor.Game.Common.WindowManager.Instance.OpenOver(UIAssetManager.Type.TrainingSupportPopup, (window) =>
			{
				TrainingSupporterPopup ctrlWindow = window as TrainingSupporterPopup;

				// チュートリアル対応
				if (LandeLor.Game.Common.TutorialManager.IsValid)
				{
					ctrlWindow.SetAttachObj(TransitionManager.front);
				}

				// サポート選択画面用データ設定
				ctrlWindow.config.Clear();
				ctrlWindow.config.trainingID = tempDatabase.trainingID;
				ctrlWindow.config.charaDataList = tempDatabase.characterList;
				ctrlWindow.config.trainingCharaData = tempDatabase.GetSelectedCharacterData();
				ctrlWindow.config.supportCharaID = myView.selectedSupportCharacterID;
				ctrlWindow.onClosed = () =>
				{
					// The handler unhooks itself before acting, so it runs once per opening.
					ctrlWindow.onClosed = null;

					myView.SelectSupportCharacter(ctrlWindow.selectCharacterID, 1 < m_supportCandidateList.Count);
				};
			});
		}

		/// <summary>
		/// サポートアイテムボタン押下時の処理.
		/// </summary>
		/// <param name="_itemID">アイテムID.</param>
		private void OnClick_Item(int _itemID)
		{
			int selectID = _itemID;
			UserData udb = Database.Instance.user;
			bool isHave = 0 < udb.GetOwnDataQuantity(_itemID);
			// Clicking the item that is already selected, or one the player does not own, clears
			// the selection to -1; any other owned item becomes selected. For example, with item 7
			// selected, clicking 7 again gives -1.
			if (myView.selectedSupportItemID == _itemID || !isHave)
			{
				if (!isHave)
				{
					bool isOK = false;

					// アイテムを持っていない場合
					string message = "{0}を持っていません。\n購買部で購入しますか？";
					message = string.Format(message, DyUtility.GetItemName(_itemID));

					// システムポップ
					PopupWindow sysPop = GameManager.Instance.systemPopup;
					sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
					sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
					sysPop.SetupText(string.Empty, message, string.Empty);
					sysPop.SetupHaveNumber(_itemID, udb.GetOwnDataQuantity(_itemID));

					sysPop.onClick = (_idx) =>
					{
						sysPop.onClick = null;
						// Index 1 is treated as yes, matching the No/Yes order passed to
						// SetupButtonText.
						isOK = (_idx == 1);
					};

					// isOK is shared by both handlers: the click records the choice, and the close
					// handler reads it and opens the shop only on yes.
					sysPop.onClosed = () =>
					{
						sysPop.onClosed = null;
						
						if (isOK)
						{
							// 「はい」の場合
							ExecShop(_itemID);
						}
					};

					sysPop.Open();
				}

				// The selection is cleared at once even when the shop is offered; ExecShop selects
				// the item only if it is owned when the shop closes.
				selectID = -1;
			}

			myView.SelectSupportItem(selectID);
		}

		/// <summary>
		/// 決定ボタン.
		/// </summary>
		private void OnClick_StartTraining()
		{
			// 選択されているものを保存
			tempDatabase.supportCharacterID = myView.selectedSupportCharacterID;
			tempDatabase.supportItemID = myView.selectedSupportItemID;
			tempDatabase.IsValidSupportItemCostume = myView.IsValidSupportItemCostume;
			// Selections are copied into tempDatabase before SavePref, so the saved values match
			// the view at the moment of the decision.
			tempDatabase.SavePref();

			MenuSerifDatabase.PlayMenuVoice(tempDatabase.trainingCharacterID, 117);

			// 結果画面に行く
			DyScene.Instance.MenuTransition(UIAssetManager.Type.TrainingResult);
		}

		/// <summary>
		/// ショップ.
		/// </summary>
		/// <param name="_itemID">アイテムID.</param>
		private void ExecShop(int _itemID)
		{
			UserData udb = Database.Instance.user;
			ShpInternalView.TabType defaultTab = ShpInternalView.TabType.MC;
			// Only item 5000002 opens the shop on the MC tab; every other item opens it on the
			// Jewel tab.
			if (_itemID != 5000002)
			{
				defaultTab = ShpInternalView.TabType.Jewel;
			}

			// ショップ画面をオープンし、アイテム購入処理を実行する
			LandeLor.Game.Common.WindowManager.Instance.OpenOver(UIAssetManager.Type.ShopWindow, (window) =>
			{
				ShopWindow ctrlWindow = window as ShopWindow;
				ctrlWindow.SetDefaultTab(defaultTab);
				ctrlWindow.onClosed = () =>
				{
					ctrlWindow.onClosed = null;

					// On shop close the item list is refreshed, and the item is selected if the
					// user now owns at least one.
					myView.RefreshSupportItems();
					if (0 < udb.GetOwnDataQuantity(_itemID))
					{
						// 購入していたら選択しておく
						myView.SelectSupportItem(_itemID);
					}
				};
			});
		}
	}
}
