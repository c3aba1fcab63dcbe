/*
 * Shows the pot-ingredient box window. The caller passes the costs, the held-ingredient count, the
 * box to open and the server's treasure and get-item lists through the setters, then calls
 * Refresh. Co_Refresh updates the message, the remaining-count image and the held coin count, and
 * picks which of the five boxes to open. It plays each chosen box button's on animation with the
 * matching ingredient image and waits for them, then plays either the hide animation or the
 * completion-reward movie. Boxes opened since the last Co_Restart are remembered in
 * m_openedBoxIds, so a later complete-all refresh opens only the rest. InitializeFromLayout must
 * run first, because it gathers the UV rects and result movies that Co_Refresh indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
    /// <summary>
    /// UIオブジェクト：鍋ウィンドウ.
    /// </summary>
    public class NabeWindowView : UIObject
    {
		/// <summary>保有MC表示.</summary>
		[SerializeField] private ManualNumberDigit m_uiHaveMC;

		/// <summary>所持しているマジックコインのTEXT(合計数).</summary>
		[SerializeField] private Text m_uiMessage;

		/// <summary>
		/// Box to open on the next refresh. A value of 1 to 5 opens that one box, 6 opens all
		/// remaining boxes, and any other value opens none.
		/// </summary>
		private int m_openBoxID;
		private int m_costMC;
		private int m_costCompleteMC;
		/// <summary>
		/// Held ingredient count. Below 4 it switches the message text and shows the get-all area.
		/// </summary>
		private int m_haveNabeGu;

		/// <summary>鍋具画像リスト.</summary>
		[SerializeField] private List<RawImageEx> m_imgNabeGuList;
		/// <summary>
		/// Ingredient image rects, indexed by Const.ToIndex of the ingredient item id. Index 0 also
		/// serves items not in the enum.
		/// </summary>
		private List<Rect> m_uvsNabeGuList = new List<Rect>();

		/// <summary>
		/// Always five entries after InitializeFromLayout, with an empty Rect for any missing
		/// texture, so positions stay fixed for the remaining-count lookup.
		/// </summary>
		private List<Rect> m_uvsRemNumList = new List<Rect>();
		[SerializeField] private List<NabeWindowBtnParts> m_selectBtns;

		[SerializeField] private RawImageEx m_imgRemGuNum;
		private AbsoluteLayout m_absLytRemGetRoot;

		/// <summary>
		/// Completion movies in layout order. Missing ones are skipped, so the list can be shorter
		/// than 20 and its indices shift.
		/// </summary>
		private List<AbsoluteLayout> m_absLytListResult = new List<AbsoluteLayout>();

		/// <summary>完了タイプ.</summary>
		private LandeLor.Net.NetGetTreasure.eCompleteType m_eCompleteType;

		private OpenEventSoundSetting m_soundSetting;

        //	以下、演出の為に取っておく.

        /// <summary>開封済ボックスIDリスト.</summary>
        private List<int> m_openedBoxIds = new List<int>();
		/// <summary>宝箱アイテムリスト.</summary>
		private List<LandeLor.Net.NetTreasureItemData> m_treasureItemList = new List<LandeLor.Net.NetTreasureItemData>();
		/// <summary>GETアイテムリスト.</summary>
		public List<LandeLor.Net.NetGetItemData> m_getItemList = new List<LandeLor.Net.NetGetItemData>();


		/// <summary>閉じるの処理.</summary>
		public Action onClickClose { get; set; }
		/// <summary>マジックコイン充填の処理.</summary>
		public Action onClickShopMC { get; set; }
		/// <summary>選択の処理.</summary>
		public Action<int> onClickBox { get; set; }


        /// <summary>
        /// レイアウトからビューを初期化.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
			StringBuilder sb = new StringBuilder();

            base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_nabe_list") as AbsoluteLayout;

			m_absLytRemGetRoot = layout.FindViewByExId("root_1_nabe_02_btn_get_all") as AbsoluteLayout;

            m_uvsNabeGuList.Clear();

            // Stops at the first missing "gu_NN" entry, so 20 is only a cap.
            for (int i = 0; i < 20; i++)
            {
				sb.Clear();
				sb.AppendFormat("gu_{0:D2}", i + 1);

                TexUVData uData = uvMan.GetUVData(sb.ToString());
                if (uData != null)
                {
                    m_uvsNabeGuList.Add(uData.MakeUnityUVRect());
                }
                else
                {
                    break;
                }
            }

            m_uvsRemNumList.Clear();

            for (int i = 0; i < 5; i++)
			{
				sb.Clear();
				sb.AppendFormat("btn_num_{0:D2}", i + 1);

				TexUVData uData = uvMan.GetUVData(sb.ToString());

				if (uData != null)
				{
					m_uvsRemNumList.Add(uData.MakeUnityUVRect());
				}
				else
				{
					m_uvsRemNumList.Add(new Rect());
				}
			}


			m_absLytListResult.Clear();

			// Unlike the ingredient loop above, this loop does not stop at a gap; it skips it and
			// keeps scanning.
			for ( int i = 0; i < 20; i++)
			{
				sb.Clear();
				sb.AppendFormat("root_1_nabe_mov_{0:D2}", (i + 1));

				ViewBase vb = layout.FindViewByExId(sb.ToString());
				if ( vb != null )
				{
					m_absLytListResult.Add(vb as AbsoluteLayout);
				}
			}


            return true;
        }


		/// <summary>
		/// リスタート
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// Forgets boxes opened in the previous session. This decides what a complete-all
			// refresh treats as unopened.
			m_openedBoxIds.Clear();

			//メッセージ.
			if ( m_uiMessage != null )
			{
				m_uiMessage.text = string.Empty;
			}

			//メイン演出.
			if ( m_animInOutAbs != null )
			{
				m_animInOutAbs.StartSiblingAnimDefault();
			}


			if ( m_absLytListResult != null )
			{
				for ( int i = 0; i < m_absLytListResult.Count; i++ )
				{
					m_absLytListResult[i].enabled = false;
				}
			}


			//ボタニコ.
			for (int i = 0; i < m_selectBtns.Count; i++)
			{
				// Button index i stands for box id i + 1, matching the iBoxId - 1 lookup in
				// Co_Refresh.
				m_selectBtns[i].BtnIndex = i;

				m_selectBtns[i].ForceOffIdle();
                m_selectBtns[i].SetEnableTouch(true);
            }

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			m_soundSetting = null;

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// 効果音設定の設定.
		/// </summary>
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		/// <summary>
		/// コスト設定.
		/// </summary>
		public void SetCostMC(int _cost, int _cost_complete)
		{
			m_costMC = _cost;
			m_costCompleteMC = _cost_complete;
		}

		/// <summary>
		/// 保持鍋具数設定.
		/// </summary>
		public void SetHaveNabegu(int _num)
		{
			m_haveNabeGu = _num;
		}

		/// <summary>
		/// オープンBOXID設定.
		/// </summary>
		public void SetOpenBoxID(int _id)
		{
			m_openBoxID = _id;
		}

		/// <summary>
		/// 宝箱数の設定.
		/// </summary>
		public void SetTreasureData(List<LandeLor.Net.NetTreasureItemData> _treasureList, List<LandeLor.Net.NetGetItemData> _getList, LandeLor.Net.NetGetTreasure.eCompleteType _e)
		{
			m_treasureItemList.Clear();
			m_getItemList.Clear();

			// A null list leaves the matching copy empty instead of failing.
			if (_treasureList != null)
			{
				m_treasureItemList.AddRange(_treasureList);
			}

			if (_getList != null)
			{
				m_getItemList.AddRange(_getList);
			}

			m_eCompleteType = _e;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void Refresh()
		{
			// Does not wait for the refresh. isRefreshing_ stays true until the coroutine reaches
			// its end.
			StartCoroutine(Co_Refresh());
		}

		/// <summary>
		/// 更新.
		/// </summary>
		private IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			//メッセージ.
			if (m_uiMessage != null)
			{
				// The format arguments {0} and {1} receive m_costMC and m_costCompleteMC.
				string strMsgId = m_haveNabeGu < 4 ? "info_nabegu_usemc" : "info_nabegu_usemc_single";
				m_uiMessage.text = Singleton<MessageManager>.Instance.GetMessage("big_event_1071", strMsgId);
				m_uiMessage.text = string.Format(m_uiMessage.text, m_costMC, m_costCompleteMC);
			}

			//取得リストは保持鍋具4未満の間で見えるようになる.
			m_absLytRemGetRoot.enabled = (m_haveNabeGu < 4);

			//残りの鍋具UVを設定.
			if ( m_haveNabeGu > 0 && m_haveNabeGu < 5 )
			{
				// Maps a held count of 1..4 to rect index 3..0: holding 1 picks index 3 and
				// holding 4 picks index 0. Any other count leaves the image unchanged.
				m_imgRemGuNum.uvRect = m_uvsRemNumList[ (5 - m_haveNabeGu) - 1 ];
			}

			//保有数更新.
			RefreshHaveCost();

			//演出開始.

			//未開封を算出して該当ボタニコをON.
			int openBoxCount = 0;

			List<int> openBoxIds = new List<int>();

			// Counts treasures already marked as taken. The count is used only to choose the
			// closing animation at the end.
			for ( int i = 0; i < m_treasureItemList.Count; i++ )
			{
				if ( m_treasureItemList[i].isGet )
				{
					openBoxCount++;
				}
			}

			//個数解放なら一つにつけて決め打ち.
			if (m_openBoxID > 0 && m_openBoxID < 6 )
			{
				openBoxIds.Add(m_openBoxID);
				m_openedBoxIds.Add(m_openBoxID);
			}
			//コンプリート報酬なら未開封を算出して全部.
			else if ( m_openBoxID == 6 )
			{
				//取得数に応じて残り開封数を判別.
				int remNum = m_getItemList.Count;

				//開封前ボックスID一覧.
				List<int> tmpBoxIds = new List<int>();

				//とりあえず1~5のID追加.
				for (int i = 1; i < 6; i++)
				{
					tmpBoxIds.Add(i);
				}

				//開封済を省く.
				for ( int i = 0; i < m_openedBoxIds.Count; i++ )
				{
					// Remove drops only the first match, and ids never repeat in this list.
					tmpBoxIds.Remove(m_openedBoxIds[i]);
				}

				//ランダムに並びかえ.
				for ( int i = 0; i < tmpBoxIds.Count - 1; i++ )
				{
					int itm1 = tmpBoxIds[i];
					// Draws from Count - 1 values and shifts any value at or above i up by one, so
					// the swap partner is any position except i. With ids {2, 4, 5} and i = 0, rnd
					// 1 becomes 2, which swaps 2 and 5.
					int rnd = UnityEngine.Random.Range(0, tmpBoxIds.Count - 1);
					rnd = (rnd < i) ? rnd : (rnd + 1);

					tmpBoxIds[i] = tmpBoxIds[rnd];
					tmpBoxIds[rnd] = itm1;
				}

				//取得アイテム分の開封値を追加.
				for ( int i = 0; i < remNum; i++ )
				{
					// Takes the first remNum shuffled ids. This requires remNum to be no more than
					// the number of unopened ids left.
					openBoxIds.Add(tmpBoxIds[i]);
					m_openedBoxIds.Add(tmpBoxIds[i]);
				}
			}

			if ( openBoxIds.Count > 0 )
			{
				//SE再生する
				if (m_soundSetting != null)
				{
					OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_NabeGuGet");
					if (settingData != null)
					{
						OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
					}
				}
			}

			for ( int i = 0; i < openBoxIds.Count; i++ )
			{
				int iBoxId = openBoxIds[i];

				//対応する箱のボタニコを再生.
				NabeWindowBtnParts btn = m_selectBtns[iBoxId - 1];
				btn.ExtPlayOnAnim();
                btn.SetEnableTouch(false);

				//鍋具画像UVを差し替える.
				int uvId = 0;
				// The i-th get item pairs with the i-th opened box. In the single-box case that is
				// the first get item.
				int itmId = m_getItemList[i].itemID;
				if ( System.Enum.IsDefined(typeof(Const.eNabeguItemID), itmId) )
				{
					// Items outside Const.eNabeguItemID fall back to rect 0.
					uvId = Const.ToIndex((Const.eNabeguItemID)itmId);
				}
				m_imgNabeGuList[iBoxId - 1].uvRect = m_uvsNabeGuList[uvId];
			}


			if ( openBoxIds.Count > 0 )
			{
				//ボタニコの再生完了を待つ.
				bool bBtnAnimCheck = false;

				// Rescans all buttons after each frame in which one was still playing. The loop
				// ends only on a full pass with none playing.
				while (!bBtnAnimCheck)
				{
					bBtnAnimCheck = true;

					for (int i = 0; i < m_selectBtns.Count; i++)
					{
						if (m_selectBtns[i].IsExtPlayOnAnim())
						{
							bBtnAnimCheck = false;

							yield return null;
							break;
						}
					}
				}
			}


			//完了報酬なしで開けた宝箱が1つなら非表示演出.
			if ( m_eCompleteType == LandeLor.Net.NetGetTreasure.eCompleteType.OFF && openBoxCount == 1 )
			{
				if (m_animInOutAbs != null)
				{
					// With no completion reward and exactly one taken treasure, the list plays its
					// hide animation.
					m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL);

					yield return null;

					while (m_animInOutAbs.IsPlaying())
					{
						yield return null;
					}
				}
			}
			//完了報酬が来る場合は完了報酬演出を行う.
			else if ( m_eCompleteType != LandeLor.Net.NetGetTreasure.eCompleteType.OFF )
			{
				if (m_animInOutAbs != null)
				{
					m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL);

					yield return null;

					while (m_animInOutAbs.IsPlaying())
					{
						yield return null;
					}


					//SE再生する
					if (m_soundSetting != null)
					{
						OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_NabeGuComp");
						if (settingData != null)
						{
							OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
						}
					}


					//完了報酬演出.
					int iAnim = (int) m_eCompleteType - 1;
					AbsoluteLayout movAbsLayout = m_absLytListResult[iAnim];
					movAbsLayout.enabled = true;
					movAbsLayout.StartAllAnimGoStop("go_in_02");

					yield return null;

					// Waits on the movie's first child rather than on the movie itself.
					while ( movAbsLayout[0].IsPlaying() )
					{
						yield return null;
					}
				}
			}

			isRefreshing_ = false;

			yield break;
		}


		/// <summary>
		/// 保有数更新.
		/// </summary>
		public void RefreshHaveCost()
		{
			//プロフィールにしれっと入ってる.
			if ( m_uiHaveMC != null )
			{
				UserData userData = Database.Instance.user;
				// Shows the user's total magic coins, cast to int.
				m_uiHaveMC.SetNumber( (int) userData.totalMC, false );
			}
		}
        
        
        /// <summary>
        /// 終了
        /// </summary>
        protected override IEnumerator Co_LeaveMain()
        {
            AddTransitionCount();
            
            if ( m_animInOutAbs != null )
            {
				// Without a completion reward, plays the show animation first, which brings back a
				// list that Co_Refresh may have hidden, before the whole layout goes out.
				if ( m_eCompleteType == LandeLor.Net.NetGetTreasure.eCompleteType.OFF )
				{
					m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL);

					yield return null;

					while (m_animInOutAbs.IsPlaying())
					{
						yield return null;
					}
				}

                m_layoutRuntime.Layout.Root.StartAllAnimGoStop("go_out_02");

                yield return null;

                while ( m_animInOutAbs.IsPlaying() )
                {
                    yield return null;
                }
            }
            
            SubTransitionCount();
        }
    };
} // end namespace LandeLor.Game.Dy.EventBig1071
