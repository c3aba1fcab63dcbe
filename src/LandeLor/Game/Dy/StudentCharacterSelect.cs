/*
 * A character selection menu that copies every character record from the database into a full
 * list, filters and sorts a second, applied list using keys stored in the school database, and
 * passes both lists to its view. Setup connects the view's click callbacks to this class. Start
 * then requests filter and sort condition data over the network. The entry transition fills the
 * lists, plays the main view's appear animation, waits for a rebuild, reselects the character
 * stored on the Student root menu, and then shows the sub view. Clicks either change the view's
 * selection or save that selection on the Student root and move to a detail menu, which also marks
 * the tips to be shown again on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>キャラクター選択.</summary>
	public class StudentCharacterSelect : MenuBase
	{
        /// <summary>Tipsの表示中フラグ.</summary>
		private bool		m_TipsShowFlag			= false;
        /// <summary>View.</summary>
		private StdChrSelView m_myView				= null;
        /// <summary>キャラクターデータリスト.</summary>
		private List<CharacterData>	m_charaDataList         = new List<CharacterData>();
        /// <summary>適用するキャラクターデータリスト.</summary>
		private List<CharacterData>	m_appliedCharaDataList  = new List<CharacterData>();

        /// <summary>View.</summary>
		private new StdChrSelView myView
		{
			get
			{
				// The cast is done on first access and then cached; if the cast gives null, it is
				// tried again on the next access.
				if (m_myView == null)
				{
					m_myView = m_menuView as StdChrSelView;
				}
				return(m_myView);
			}
		}

        /// <summary>設定.</summary>
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

            //-------------------------------------------------
            // コールバック
            myView.onClickSelect = this.OnClick_Select;
            myView.onClickSelectArrow = this.OnClick_SelectArrow;
            myView.onClickCrystal = this.OnClick_Crystal;
            myView.onClickEquip = this.OnClick_Equip;
            myView.onClickClothe = this.OnClick_Clothe;
            myView.onClickAlbum = this.OnClick_Album;
            myView.onClickProfile = this.OnClick_Profile;
            myView.onClickFilterSort = this.OnClick_CharaFilterSort;
        }

        /// <summary>開始.</summary>
		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());

            // ソートフィルタ情報の取得
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
        }

        /// <summary>遷移アニメ再生.</summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
            // ルート
            Student		myRoot	= TransitionManager.Get(UIAssetManager.Type.Student) as Student;
            // DB
            CharacterDatabase	cdb	= LanbeTix.SingletonBehaviour<Database>.Instance.chara;
            SchoolDatabase		sdb	= LanbeTix.SingletonBehaviour<Database>.Instance.school;
            // Both lists are cleared so that entering the menu again does not add characters a
            // second time.
            m_charaDataList.Clear();
            m_appliedCharaDataList.Clear();
            // The full list keeps database index order; only the applied list is filtered and
            // sorted.
            for (int i = 0; i < cdb.GetDataNum_(); i++)
            {
                m_charaDataList.Add(cdb.GetDataByIndex_(i));
            }

            // 保存されている値でフィルター＆ソート
            DataUtility.FilterDataList<CharacterData>(
                sdb.charaFilterKey,
                m_charaDataList,
                m_appliedCharaDataList);
            // Sorting happens after filtering and only touches the applied list, so the full list
            // given to the view stays unsorted.
            DataUtility.SortDataList<CharacterData>(
                sdb.charaSortKey,
                sdb.charaSortOrder,
                m_appliedCharaDataList);
            // The view gets the stored keys so its filter and sort controls show the saved
            // settings.
            myView.SetFilterSortKey(
                sdb.charaFilterKey,
                sdb.charaSortKey,
                sdb.charaSortOrder);
            myView.SetCharacterDataList(m_charaDataList);
            myView.SetApplyedCharacterDataList(m_appliedCharaDataList);

            CommonMenu2	comMenu	= DyScene.Instance.CommonMenu4Menu;
            comMenu.isEnableBackButton = true;
            comMenu.slideMgr.Appear(null);

		    // メインビュー表示
            myView.AppearMain();
		    // The rebuild waits until the main view's appear animation has finished.
		    while(myView.isPlayTransition)
		    {
			    yield return null;
		    }
            
            // The character is selected only after isRefreshing_ clears, so the selection acts on
            // the rebuilt list.
            myView.Rebuild();
            while(myView.isRefreshing_)
            {
			    yield return null;
            }
            // TryTransitionCharacterMenu stores this ID before leaving, so coming back from a
            // detail menu selects the same character again.
            myView.SelectCharacter(myRoot.selectedCharacterID, true);

            // サブビュー表示
            myView.AppearSub();
		    while(myView.isPlayTransition)
		    {
			    yield return null;
		    }

		    // The tips are hidden once the whole entry sequence, including the sub view animation,
		    // has finished.
		    Singleton<IndicatorController>.Instance.HideTips();
        }

        /// <summary>遷移アニメ再生.</summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			yield return StartCoroutine(base.ExecuteExitTransition());
		
		    // TryTransitionCharacterMenu is the only place that sets this flag, so tips come back
		    // only after a move to a detail menu; resetting the flag stops later exits from
		    // showing them again.
		    if(m_TipsShowFlag)
		    {
			    Singleton<IndicatorController>.Instance.ShowTips(-1);
			    m_TipsShowFlag = false;
		    }

            //ロードしたアニメーショントラックを解放
            DyScene.Instance.PlayerManager.UnloadAnimator(6);
        }

        /// <summary>編集したフィルターとソートを適用する.</summary>
        protected override IEnumerator Co_ApplyCharaFilterSort(
            DataConst.FilterKey _filterKey,
            DataConst.SortKey _sortKey,
            DataConst.SortOrder _sortOrder)
        {
            yield return StartCoroutine(base.Co_ApplyCharaFilterSort(_filterKey, _sortKey, _sortOrder));

            // Apply is turned off for index 1 while the list is filtered again and refreshed, and
            // it is turned back on only after isRefreshing_ clears, so a second apply cannot start
            // during the refresh.
            MenuTouchManager.Instance.SetEnableApply(1, false);
            // 選択しているフィルタとソートを引数の値で適用する
            DataUtility.FilterDataList<CharacterData>(
                _filterKey,
                m_charaDataList,
                m_appliedCharaDataList);
            // Filtering always starts from the full list, so changing filters never narrows an
            // earlier result.
            DataUtility.SortDataList<CharacterData>(
                _sortKey,
                _sortOrder,
                m_appliedCharaDataList);
            myView.SetApplyedCharacterDataList(m_appliedCharaDataList);
            myView.SetFilterSortKey(
                _filterKey,
                _sortKey,
                _sortOrder);

            // 反映を表示
            myView.RefreshList();
            while (myView.isRefreshing_)
            {
                yield return null;
            }
            MenuTouchManager.Instance.SetEnableApply(1, true);
        }

        /// <summary>キャラ詳細画面へ遷移するタイミングでの処理.</summary>
        protected override IEnumerator Co_CallbackComMenuTransitionMenu()
        {
            // キャラクモデルのロード中ならキャンセル
            myView.ForceKillLoadModelTask();

            // Any model load still running is stopped before the base transition runs.
            yield return StartCoroutine(base.Co_CallbackComMenuTransitionMenu());
        }

        //----------------------------------------------------------------------
        // コールバック

        /// <summary>キャラをクリックしたら.</summary>
		public void OnClick_Select(int characterID)
		{
            // A direct click passes false as the second argument, while an arrow click passes
            // true.
            myView.SelectCharacter(characterID, false);
        }
        /// <summary>キャラを矢印でクリックしたら.</summary>
		public void OnClick_SelectArrow(int characterID)
		{
            myView.SelectCharacter(characterID, true);
        }

        /// <summary>クリスタル変更.</summary>
		public void OnClick_Crystal()
		{
            // The transition runs only inside the callback passed to CheckCanAct for the selected
            // ID; nothing is passed as the third argument.
            DyUtility.CheckCanAct(
                myView.selectedCharacterID,
                delegate(){
                    TryTransitionCharacterMenu(UIAssetManager.Type.CrystalChange);
                },
                null);
		}

        /// <summary>装備変更.</summary>
		public void OnClick_Equip()
		{
            DyUtility.CheckCanAct(
                myView.selectedCharacterID,
                delegate(){
                    TryTransitionCharacterMenu(UIAssetManager.Type.EquipChange);
                },
                null);
		}

        /// <summary>服装変更.</summary>
		public void OnClick_Clothe()
		{
            DyUtility.CheckCanAct(
                myView.selectedCharacterID,
                delegate(){
                    TryTransitionCharacterMenu(UIAssetManager.Type.ClotheChange);
                },
                null);
		}

        /// <summary>アルバム.</summary>
		public void OnClick_Album()
		{
            // Album and Profile do not go through CheckCanAct, and they pass the selected ID to
            // the target menu as its only argument.
            TryTransitionCharacterMenu(UIAssetManager.Type.Album, new object[]{myView.selectedCharacterID});
        }

        /// <summary>プロフィール.</summary>
		public void OnClick_Profile()
		{
            TryTransitionCharacterMenu(UIAssetManager.Type.Profile, new object[]{myView.selectedCharacterID});
        }

        /// <summary>遷移.</summary>
		private bool TryTransitionCharacterMenu(UIAssetManager.Type menu, object[] args = null)
		{
            Student myRoot = TransitionManager.Get(UIAssetManager.Type.Student) as Student;
            // The selection is saved on the Student root, which ExecuteEntryTransition reads when
            // this menu is entered again.
            myRoot.selectedCharacterID = myView.selectedCharacterID;

		    // The player manager is deactivated before the menu transition starts.
		    DyScene.Instance.PlayerManager.SetActive(false);
		    // キャラクター詳細メニューへ
		    DyScene.Instance.MenuTransition(menu, true, args);

		    m_TipsShowFlag = true;
            
            // This method always returns true, and none of the callers here use the return value.
            return(true);
		}
	}
}
