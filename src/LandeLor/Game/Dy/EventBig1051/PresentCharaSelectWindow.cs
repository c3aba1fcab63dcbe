/*
 * Window for choosing the character who makes a present. On open it readies the view, resets the
 * result to -1 and rebuilds CharaList from characters marked in attendance, then restarts and
 * shows the view. A character button stores its index as the chosen id and closes the window.
 * Cancel stores -1 and closes, so SelectCharaId stays -1 unless a character was picked during this
 * opening. Difficulty data is passed in through SetXmasCharInfos and exposed unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1051 {
	/// <summary>
	/// サンタさん管理プレゼント制作のキャラ選択ウィンドウ.
	/// </summary>
	public class PresentCharaSelectWindow : BaseWindow {
		//!<	ウィンドウビュー.
		[SerializeField]
		private PresentCharaSelectWindowView	m_myView;

		// キャラリスト.
		public List< CharacterData > CharaList {
			get;
			protected set;
		}

		// 処理結果のキャラID.
		private int m_select_chara_id = -1;
		public int SelectCharaId {
			get {
				return m_select_chara_id;
			}
		}

		private Dictionary< int, NetEventGetXmasInfo.datXmasChara > m_xmasCharaInfoDic = null;
		public Dictionary< int, NetEventGetXmasInfo.datXmasChara > XmasCharaInfoDic {
			get {
				return m_xmasCharaInfoDic;
			}
		}

		//!<	プレゼント制作難易度情報を設定.
		public void SetXmasCharInfos( Dictionary<int, NetEventGetXmasInfo.datXmasChara> _infoDic ) {
			// Keeps the reference as given rather than copying the dictionary.
			m_xmasCharaInfoDic = _infoDic;
		}

		/// <summary>
		/// ウィンドウ起動時.
		/// </summary>
		protected override IEnumerator Co_Open() {
			// Viewセットアップ.
			if( !m_myView.isReady ) {
				m_myView.Setup();
				while( !m_myView.isReady ) {
					yield return null;
				}
			}
			// Reset on every open so a previous choice does not carry over.
			m_select_chara_id = -1;
			// 出勤しているキャラのリストを取得.
			CharaList= new List<CharacterData>();
			CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
			for (int i = 0; i < cdb.GetDataNum_(); i++) {
				CharacterData charaData = cdb.GetDataByIndex_(i);
				
				if( charaData.IsAttendance == true ) {
					CharaList.Add(charaData);
				}
			}
			
			m_myView.Restart();
			while( m_myView.doRefreshing ) {
				yield return null;
			}
			
			m_myView.AppearMain();
			while( m_myView.isPlayTransition ) {
				yield return null;
			}
		}

		protected override IEnumerator Co_Close() {
			m_myView.LeaveMain();
			while( m_myView.isPlayTransition ) {
				yield return null;
			}
			m_myView.Clear();
			while( m_myView.doRefreshing ) {
				yield return null;
			}
		}
		
		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index ) {
			switch (_cate) {
			case BaseMenuBtnParts.CategoryType.PrsSelChara:
				// The button index is taken as the character id itself, not as a position in
				// CharaList.
				m_select_chara_id = _index;
				CloseOwn();
				break;
			case BaseMenuBtnParts.CategoryType.PrsSelCancel:
				m_select_chara_id = -1;
				CloseOwn();
				break;
			// Other categories leave the window open and the result unchanged.
			default:
				break;
			}
		}
	}
}
