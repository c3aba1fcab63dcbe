/*
 * Shows one base character and all other characters, ordered by their friendship level toward that
 * base character. Co_Open sets up the view and wires its callbacks once, then waits for network
 * traffic to finish and sends a character-relation request. After that it selects the base
 * character, either the one given through SetBaseCharaID or ID 0. OnClick_Chara rebuilds and
 * pushes the list each time a character is picked. Co_Close plays the transitions in reverse order
 * and resets the base ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メンバー確認画面　交友レベルウィンドウ
	/// </summary>
	public class FriendshipWindow : WindowBase
	{
		[SerializeField]
		private FriendshipWindowView m_myView = null;

		/// <summary>
		/// -1 means no base character was given; Co_Open then falls back to ID 0, and Co_Close
		/// writes -1 back.
		/// </summary>
		private int m_baseCharaID = -1;
		/// <summary>
		/// Reused buffer that OnClick_Chara clears and refills each time, then passes to the view.
		/// </summary>
		private List<CharacterData> m_tempDataList = new List<CharacterData>();

		/// <summary>
		/// レイアウトから値を取得して初期化する
		/// </summary>
		/// <param name="layout">レイアウト</param>
		/// <param name="uvMan">レイアウトに使用するテクスチャUVマネージャ</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			return base.InitializeFromLayout(layout, uvMan);
		}

		/// <summary>
		/// Takes effect only if called before the window opens, since Co_Open reads the value once.
		/// </summary>
		public void SetBaseCharaID(int _id)
		{
			m_baseCharaID = _id;
		}

		public Action onClickClose{ get; set; }

		protected override IEnumerator Co_Open()
		{
			Singleton<IndicatorController>.Instance.Show();
			// Setup runs only while the view is not ready, so the callbacks are attached once,
			// after setup finishes.
			if(!m_myView.isReady)
			{
				m_myView.Setup(null);
				while(!m_myView.isReady){ yield return null; }
				m_myView.onClickChara = OnClick_Chara;
				m_myView.onClickClose = OnClick_Close;
			}
			m_myView.Restart();
			while(m_myView.doRefreshing){ yield return null; }

			// Waits for any request already in flight before issuing the relation request.
			while(!SingletonBehaviour<Net.NetController>.Instance.isCompleted)
			{
				yield return null;
			}

			// 通信（無しで下位コルーチンの実行すると起動時処理が機能しない不具合対応）
			yield return StartCoroutine(SingletonBehaviour<Net.NetController>.Instance.CoroutineRequest(new Net.NetClosetGetCharacterRelation()));

			int id = m_baseCharaID;
			if(id == -1)
			{
				id = 0;
			}
			// Runs before AppearMain so that the view already holds data when it becomes visible.
			OnClick_Chara(id);

			Singleton<IndicatorController>.Instance.Hide();
			// The main part fully appears before the sub part starts.
			m_myView.AppearMain();
			while(m_myView.isPlayTransition){ yield return null; }
			m_myView.AppearSub();
			while(m_myView.isPlayTransition){ yield return null; }
		}
		
		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveSub();
			while(m_myView.isPlayTransition){ yield return null; }
			m_myView.LeaveMain();
			while(m_myView.isPlayTransition){ yield return null; }
			m_myView.Clear();
			while(m_myView.doRefreshing){ yield return null; }

			// Clearing the ID makes a later open without SetBaseCharaID start from character 0.
			m_baseCharaID = -1;
		}

		// セットアップとして表示させたキャラのデータをセットする（左）
		// リストにその他キャラをいれて友好コメントを表示するのに使用する
		public void OnClick_Chara(int _charaID)
		{
			var database = SingletonBehaviour<Database>.Instance.chara;
			CharacterData baseData = database.GetData_(_charaID);
			m_tempDataList.Clear();

			// 仕分け
			for(int i = 0; i < database.GetDataNum_(); ++i)
			{
				var ccd = database.GetDataByIndex_(i);
				if(ccd.id == _charaID)
				{
					continue;
				}
				m_tempDataList.Add(ccd);
			}

			// 交友レベル順にソート
			m_tempDataList.Sort(delegate(CharacterData _x, CharacterData _y) { 
				// 比較先条件			
				int xfriendlyLevel = _x.GetFriendlyLevel(baseData.id);
				int yfriendlyLevel = _y.GetFriendlyLevel(baseData.id);		

				//比較 
				return yfriendlyLevel-xfriendlyLevel;
			});

			// データをそのままビューにぶり込む
			m_myView.SetBaseCharaData(baseData);
			m_myView.SetCharaDataList(m_tempDataList);
			m_myView.Refresh();
		}

		/// <summary>
		/// The external callback runs before CloseOwn starts the close sequence.
		/// </summary>
		public void OnClick_Close()
		{
			if(onClickClose != null)
			{
				onClickClose();
			}
			CloseOwn();
		}
	}
}
