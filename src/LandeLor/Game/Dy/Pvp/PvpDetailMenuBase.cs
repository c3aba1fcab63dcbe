/*
 * Base for the PvP detail menu screens. Callers pass in ranking data, a user list and an end-date
 * string through the setters, then call Rebuild to redraw. Rebuild runs the overridable Co_Rebuild
 * as a coroutine and holds isRefreshing_ true until it finishes. Each OnClick_ method forwards a
 * UI press to the matching Action property and does nothing when that property is unassigned.
 */
namespace LandeLor.Game.Dy.Pvp
{
	public class PvpDetailMenuBase : UIObject {
		public System.Action onClickBack { get; set; }
		public System.Action onClickGoEvent { get; set; }
		public System.Action onClickRanking { get; set; }
		public System.Action onClickFriendRanking { get; set; }		
		public System.Action onClickHistory { get; set; }
		public System.Action onClickGoShopPt { get; set; }
		public System.Action onClickWebManual { get; set; }
		public System.Action onClickWebRewardPoint { get; set; }
		public System.Action onClickWebRewardRank { get; set; }
		public System.Action onClickWebExchange { get; set; }

		protected LandeLor.Net.NetPvpGetRanking m_netRankingData;
		protected System.Collections.Generic.Dictionary<int, LandeLor.Net.NetPvpGetRanking> m_netRelationalRankingDatas;

		protected string m_endDataString = string.Empty;
		/// <summary>
		/// Owned by this object: it starts non-null and SetUserList refills it instead of replacing
		/// it, so subclasses can read Count without a null check.
		/// </summary>
		protected System.Collections.Generic.List<LandeLor.Net.NetPvpRankingUserData> m_userList = new System.Collections.Generic.List<Net.NetPvpRankingUserData>();

		public void SetDates(string endDataString) {
			this.m_endDataString = endDataString;
		}

		public void SetNetRankingData(LandeLor.Net.NetPvpGetRanking _data) {
			this.m_netRankingData = _data;
		}

		public void SetNetRelationalRankingData(System.Collections.Generic.Dictionary<int, LandeLor.Net.NetPvpGetRanking> _data) {
			// Only the dictionary reference is stored, so later changes made through the caller's
			// reference show up here too.
			this.m_netRelationalRankingDatas = _data;
		}
		
		public void SetUserList(System.Collections.Generic.List<LandeLor.Net.NetPvpRankingUserData> _dataList) {
			// Clearing first makes a null argument yield an empty list, and a repeated call
			// replaces the previous entries instead of appending to them.
			this.m_userList.Clear();
			if(_dataList != null) {
				this.m_userList.AddRange(_dataList);
			}
		}

		public void Rebuild() {
			// The work runs as a coroutine on this component, so this returns before the rebuild
			// is done and needs an active object to start it.
			this.StartCoroutine(this.Co_RebuildImp());
		}

		private System.Collections.IEnumerator Co_RebuildImp() {
			this.isRefreshing_ = true;
			// Waiting on the nested coroutine keeps isRefreshing_ true for the whole subclass
			// rebuild, not just its first frame.
			yield return this.StartCoroutine(this.Co_Rebuild());
			this.isRefreshing_ = false;
		}

		protected virtual System.Collections.IEnumerator Co_Rebuild() {
			// The default rebuild has nothing to draw and ends at once.
			yield break;
		}

		public void OnClick_Back() {
			// The null check lets a screen leave any button unwired; the handlers below all follow
			// the same pattern.
			if(this.onClickBack != null) {
				this.onClickBack();
			}
		}

		public void OnClick_GoEvent() {
			if(this.onClickGoEvent != null) {
				this.onClickGoEvent();
			}
		}
		
		public void OnClick_Ranking() {
			if(this.onClickRanking != null) {
				this.onClickRanking();
			}
		}
		
		public void OnClick_FriendRanking() {
			if(this.onClickFriendRanking != null) {
				this.onClickFriendRanking();
			}
		}
		
		public void OnClick_GoShopPt() {
			if(this.onClickGoShopPt != null) {
				this.onClickGoShopPt();
			}
		}

		public void OnClick_History() {
			if(this.onClickHistory != null) {
				this.onClickHistory();
			}
		}

		public void OnClick_WebManual() {
			if(this.onClickWebManual != null) {
				this.onClickWebManual();
			}
		}
		public void OnClick_WebRewardPoint() {
			if(this.onClickWebRewardPoint != null) {
				this.onClickWebRewardPoint();
			}
		}
		public void OnClick_WebRewardRank() {
			if(this.onClickWebRewardRank != null) {
				this.onClickWebRewardRank();
			}
		}
		public void OnClick_WebExchange() {
			if(this.onClickWebExchange != null) {
				this.onClickWebExchange();
			}
		}
	}
}
