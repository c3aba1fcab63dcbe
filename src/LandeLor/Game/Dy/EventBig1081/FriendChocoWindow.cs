/*
 * Window listing the friends who filled chocolate, driven through FriendChocoWindowView. Opening
 * waits for setup, resets EndTransition, generates content and plays the entrance. Closing plays
 * the exit and clears. The only click it acts on is the close category, which records the next
 * destination in EndTransition and closes the window itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// チョコ詰めウィンドウ
	/// </summary>
	public class FriendChocoWindow : BaseWindow
	{
		[SerializeField]
		private FriendChocoWindowView m_myView;

		/// <summary>
		/// 終了トランジションを持っていく変数
		/// </summary>
		public UIAssetManager.Type EndTransition = UIAssetManager.Type.UNDEFINED;

		/// <summary>
		/// サーバーから受け取ったチョコを詰めたメンバーのリストを受け取る
		/// </summary>
		public List<NetFriendGetEffectFriendHist.datHistory> ChocoMemList { get; set; }

		/// <summary>
		/// この画面を開いた時の処理を実装
		/// </summary>
		/// 
		protected override IEnumerator Co_Open()
		{
			// 初期化待ち
			if (!m_myView.isReady)
			{
				m_myView.Setup(null);
				while (!m_myView.isReady)
				{ yield return null; }
			}

			//フレンド申請ウィンドウに戻る必要はないのでそのままでOK(endTransitionに渡す値はある)
			EndTransition = UIAssetManager.Type.UNDEFINED;

			// 生成処理を行う
			m_myView.Restart();
			while (m_myView.doRefreshing)
			{ yield return null; }

			// メイン画面登場演出
			m_myView.AppearMain();
			while (m_myView.isPlayTransition)
			{ yield return null; }
		}

		/// <summary>
		/// この画面を閉じた時の処理を実装
		/// </summary>
		protected override IEnumerator Co_Close()
		{
			// メイン退場演出
			m_myView.LeaveMain();
			while (m_myView.isPlayTransition)
			{ yield return null; }

			// 生成したものをクリアする
			m_myView.Clear();
			while (m_myView.doRefreshing)
			{ yield return null; }
		}

		/// <summary>
		/// カテゴリボタンを選択した時、又は「実行」ボタンを押した時に呼ばれる処理
		/// </summary>
		/// <param name="_index">指定したカテゴリ内のボタンインデックス</param>
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			switch (_cate)
			{
				// Index 0 selects the friend screen and any other index the event menu; other
				// categories fall through and leave the window open.
				case BaseMenuBtnParts.CategoryType.CloseWindow:
					switch (_index)
					{
						case 0:
							EndTransition = UIAssetManager.Type.EVENT_BIG_FRIEND;
							break;
						default:
							EndTransition = UIAssetManager.Type.EVENT_BIG_MENU;
							break;
					}
					CloseOwn();
					break;
			}
		}
	}
}
