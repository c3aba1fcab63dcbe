/*
 * Controls one character slot in the PvP formation display: its icon, a three-layer HP gauge, an
 * attack effect, a finisher-ready logo and special-effect overlays. Layout initialization finds
 * the animated nodes and caches gauge UVs; Co_Restart resets per-battle state through
 * InitializeInner, and Co_Clear drops the overlay list and the icon image. Callers set
 * characterID, the HP values and gameSetting, then call UpdateDisplay to refresh the icon and
 * gauges. SetupSpEffectList, SetSpEffect and InitSpEffect manage the overlays, while the
 * attack-effect methods use the same start-then-poll pattern as the other battle views.
 */
namespace LandeLor.Game.Dy.Pvp {
	using System.Collections;
	using System.Collections.Generic;

	using LandeLor.Game.Common;
	using LanbeTix;
	using LanbeTix.Gfx;

	/// <summary> ゲーム進行画面制御クラス </summary>
	public class GameFormationItem : UIObject {
		[UnityEngine.SerializeField] private LoadImageIcon m_uiCharacterIcon ;	// キャラクター画像
		[UnityEngine.SerializeField] private List<AbsoluteLayout> m_uiSpEffectList;	//	必殺画面に出す画像
		[UnityEngine.SerializeField] private List<RawImageEx> m_uiBarImageList;
		//	HPゲージの、画像の数が違うので、別で設定
		private List<AbsoluteLayout> m_absHpBar;

		private AbsoluteLayout m_effectAnime;
		private AbsoluteLayout m_finisherReadyAnime;
		private AbsoluteLayout m_spEffectAnime;
		private AbsoluteLayout m_iconAnime;
		/// <summary>
		/// Set by PlayAttackEffect to the effect node's first child and polled by
		/// IsAttackEffectPlaying.
		/// </summary>
		AbsoluteLayout mAttackStartEffectCheckLayout;
		LayoutUGUIRuntime mRuntime;

		private ViewBase mViewBase;
		private ViewBase mIconViewBase;

		//	ロード時に取ってくる
		private UnityEngine.Rect[] mGauge1UVs;
		private UnityEngine.Rect[] mGauge2UVs;
		private UnityEngine.Rect[] mGauge3UVs;

		//	UVとか期用しているテキストより、どう呼び出すか何だよなぁ。
		//	きっと、テキストに合わせて、表記の揺れとか、みんなが触るかもしれないから、enum やなんかでつくったら、もうちょっと軽くなると思うんだよな
		//	汲み取るか、テキストに合わせるか。
		private static string[] cGAUGE_01_UV_STRING = { "buttle_gauge_1_a", "buttle_gauge_1_b", "buttle_gauge_1_c" };
		private static string[] cGAUGE_02_UV_STRING = { "buttle_gauge_2_a", "buttle_gauge_2_b", "buttle_gauge_2_c" };
		private static string[] cGAUGE_03_UV_STRING = { "buttle_gauge_3_a", "buttle_gauge_3_b", "buttle_gauge_3_c" };

		private bool m_isRebuilding = false;
		private bool m_isCharaIconSet = false;

		/// <summary>
		/// Used by SetSpEffect when gameSetting is null: the position of an effect ID in this table
		/// is the index of the overlay to show.
		/// </summary>
		private static int[] mSpEffectTbl = {
			10,11,
			20,21,
			30,31,
			40,41,
			50,51,
			60,61,
			70,
			80,
			90
		};
		private enum GaugeType { Green = 0, Orange, Red }

		public GameSetting gameSetting { get; set; }		//設定情報
		public bool isRebuilding {get{return m_isRebuilding;}}

		//	レイアウトを自動的に取る
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_pvp_btl_common_icon_layout_root") as AbsoluteLayout;

			m_absHpBar = new List<AbsoluteLayout>();
			m_absHpBar.Add(layout.FindViewByExId("sw_pvp_btl_common_gage_anim_01") as AbsoluteLayout);
			m_absHpBar.Add(layout.FindViewByExId("sw_pvp_btl_common_gage_anim_02") as AbsoluteLayout);
			m_absHpBar.Add(layout.FindViewByExId("sw_pvp_btl_common_gage_anim_03") as AbsoluteLayout);

			m_effectAnime = layout.FindViewByExId("root_pvp_btl_common_icon_ef") as AbsoluteLayout;
			m_finisherReadyAnime = layout.FindViewByExId("root_pvp_btl_common_icon_hissatu") as AbsoluteLayout;
			// The finisher-ready logo starts hidden; SetFinisherReady switches it.
			m_finisherReadyAnime.enabled = false;
			m_spEffectAnime = layout.FindViewByExId("root_pvp_btl_common_icon_sp_ef") as AbsoluteLayout;
			if(m_spEffectAnime != null)m_spEffectAnime.enabled = false;
			m_iconAnime = layout.FindViewByExId("root_pvp_btl_common_icon_icon") as AbsoluteLayout;
			// Kept so SetupSpEffectList can look up overlay nodes in the layout later.
			mRuntime = GetComponent<LayoutUGUIRuntime>();

			mViewBase = layout.FindViewById("root_pvp_btl_common_icon_layout_root");

			//	ゲージのUVを取得しておくよ。
			mGauge1UVs = new UnityEngine.Rect[3];
			mGauge2UVs = new UnityEngine.Rect[3];
			mGauge3UVs = new UnityEngine.Rect[3];
			for (int i = 0; i < mGauge1UVs.Length; i++) {
				//	配列みたいなつかい方が出来ない。
				var uvData = uvMan.GetUVData(cGAUGE_01_UV_STRING[i]);
				if(uvData != null) {
					mGauge1UVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}else {
					mGauge1UVs[i] = new UnityEngine.Rect(0,0,0,0);
				}

				uvData = uvMan.GetUVData(cGAUGE_02_UV_STRING[i]);
				if(uvData != null) {
					mGauge2UVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}else {
					mGauge2UVs[i] = new UnityEngine.Rect(0,0,0,0);
				}

				uvData = uvMan.GetUVData(cGAUGE_03_UV_STRING[i]);
				if(uvData != null) {
					mGauge3UVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}else {
					mGauge3UVs[i] = new UnityEngine.Rect(0,0,0,0);
				}
			}

			//	必殺天候変化設定カラー用
			mIconViewBase = layout.FindViewByExId("root_pvp_btl_common_icon_icon");

			return true;
		}

		public override IEnumerator Co_Restart() {
			AddRefreshCount();
			// isRebuilding reads true only while InitializeInner runs, since nothing yields
			// between the two assignments.
			m_isRebuilding = true;
			InitializeInner();
			m_isRebuilding = false;
			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear() {
			AddRefreshCount();
			if (m_uiSpEffectList != null) {
				// Only the references are dropped; SetupSpEffectList must run again before
				// SetSpEffect can show anything.
				m_uiSpEffectList.Clear();
			}
			if (null != m_uiCharacterIcon){
				m_uiCharacterIcon.RemoveImage();
			}
			SubRefreshCount();
			yield break;
		}

		public int characterID { get; set; }
		public int team { get; set; }
		public int initHp { get; set; }
		public int nowHp { get; set; }
		public int prevHp { get; set; }
		public bool isAttack { get; set; }
		public UnityEngine.RectTransform parent { get; set; }
		private bool isDefeat { get; set; }

		public bool GetEnabled() {
			return gameObject.activeSelf;
		}

		public void SetEnabled(bool enable) {
			gameObject.SetActive(enable);
		}

		/// <summary>
		/// Resets the slot: HP values to 0, team and characterID to -1, defeat and attack-effect
		/// flags off, root animations stopped, icon in the school's selectable colour on its first
		/// frame, finisher logo looping but hidden, and gauges visible again.
		/// </summary>
		private void InitializeInner() {
			prevHp = 0;
			nowHp = 0;
			initHp = 0;
			team = -1;
			characterID = -1;
			isDefeat = false;
			isAttackEffectPlaying = false;

			m_animInOutAbs.StopAllAnim();
			SchoolDatabase schoolDb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			mIconViewBase.Col = schoolDb.selectableColor;
			m_iconAnime.StartSiblingAnimGoStop(0, 0);
			if(m_finisherReadyAnime != null) {
				m_finisherReadyAnime.StartAllAnimLoop("logo_");
				m_finisherReadyAnime.enabled = false;
			}
			SetGaugeEnabled(true);

			m_isCharaIconSet = false;
		}

		/// <summary>
		/// Looks up as many overlay nodes as gameSetting.finisherEffectList has entries, or as
		/// PvpActiveSkillType has values when gameSetting is null, named from
		/// "sw_pvp_btl_sp_ef_list_ef_01" upward; nodes not found are stored as null and skipped.
		/// gameSetting must be assigned before this call.
		/// </summary>
		public void SetupSpEffectList() {
			if (m_uiSpEffectList == null) {
				m_uiSpEffectList = new List<AbsoluteLayout>();
			}
			m_uiSpEffectList.Clear();
			if (null != gameSetting) {

				for (int i = 0; i < gameSetting.finisherEffectList.Count; i++) {
					m_uiSpEffectList.Add(mRuntime.Layout.FindViewByExId(string.Format("sw_pvp_btl_sp_ef_list_ef_{0:D2}", i + 1)) as AbsoluteLayout);
				}
			} else {
				for (int i = 0; i < System.Enum.GetNames(typeof(PvpConst.PvpActiveSkillType)).Length; i++) {
					m_uiSpEffectList.Add(mRuntime.Layout.FindViewByExId(string.Format("sw_pvp_btl_sp_ef_list_ef_{0:D2}", i + 1)) as AbsoluteLayout);
				}
			}

			for (int i = 0; i < m_uiSpEffectList.Count; i++) {
				if (null != m_uiSpEffectList[i]) {
					m_uiSpEffectList[i].StartAllAnimLoop("lo_go");
				}
			}

			InitSpEffect();
		}

		private void SetGaugeEnabled(bool sw) {
			if (m_absHpBar != null) {
				for(int i=0;i<m_absHpBar.Count;i++) {
					m_absHpBar[i].enabled = sw;
				}
			}
		}

		public void InitializeTurn() {
			InitSpEffect();
		}


		/// <summary>
		/// Returns the root view's position, or the zero vector when the root was not found.
		/// </summary>
		public UnityEngine.Vector2 GetPosition() {
			if(mViewBase != null) {
				return mViewBase.TransformData.Pos;
			}
			return new UnityEngine.Vector2(0,0);
		}

		public void SetRotation(float _rot) {
			if(mViewBase != null) {
				mViewBase.TransformData.Rot = _rot;
			}
		}

		private bool isAttackEffectPlaying {get;set;}
		/// <summary>
		/// Jumps the attack effect to its end label and clears the polling state so
		/// PlayAttackEffect can start again.
		/// </summary>
		public void SkipAttackEffect() {
			if(m_effectAnime != null) {
				m_effectAnime.StartAllAnimGoStop(ViewBase.ANIMLABEL_OUT_END, ViewBase.ANIMLABEL_OUT_END);
			}
			isAttackEffectPlaying = false;
			mAttackStartEffectCheckLayout = null;
		}

		public bool IsAttackEffectPlaying() {
			if(isAttackEffectPlaying) {
				if(mAttackStartEffectCheckLayout.IsPlaying() == false) {
					isAttackEffectPlaying = false;
					mAttackStartEffectCheckLayout = null;
				}else {
					return true;
				}
			}
			return false;
		}

		public void PlayAttackEffect() {
			// Ignored while an effect is still flagged as playing, so a second call cannot restart
			// it midway; only IsAttackEffectPlaying or SkipAttackEffect clear the flag.
			if(m_effectAnime != null && isAttackEffectPlaying == false) {
				m_effectAnime.StartAllAnimGoStop(ViewBase.ANIMLABEL_IN_START, ViewBase.ANIMLABEL_OUT_END);
				mAttackStartEffectCheckLayout = m_effectAnime[0] as AbsoluteLayout;
				isAttackEffectPlaying = true;
			}
		}

		public void SetFinisherReady(bool sw) {
			if(m_finisherReadyAnime != null) {

				m_finisherReadyAnime.enabled = sw;
			}
		}

		public void InitSpEffect() {
			if(m_uiSpEffectList != null) {
				for (int i = 0; i < m_uiSpEffectList.Count; i++) {
					if (null != m_uiSpEffectList[i]) {
						m_uiSpEffectList[i].enabled = false;
					}
				}
			}
			if(m_spEffectAnime != null) {
				m_spEffectAnime.enabled = false;
			}
		}

		/// <summary>
		/// Finds the position of _effectID in gameSetting.finisherEffectList, or in mSpEffectTbl
		/// when gameSetting is null, and shows the overlay at that index plus the shared effect
		/// node; e.g. with the table, ID 21 sits at index 3, so the fourth overlay is shown.
		/// Unknown IDs or positions past the list show nothing, and overlays already shown stay on
		/// until InitSpEffect.
		/// </summary>
		public void SetSpEffect(int _effectID) {
			if (m_uiSpEffectList == null) {
				return;
			}
			int sw = -1;
			if (null != gameSetting) {
				for (int i = 0; i < gameSetting.finisherEffectList.Count; i++) {
					if (_effectID == gameSetting.finisherEffectList[i]) {
						sw = i;
						break;
					}
				}
			} else {
				for (int i = 0; i < mSpEffectTbl.Length; i++) {
					if (_effectID == mSpEffectTbl[i]) {
						sw = i;
						break;
					}
				}
			}
			if (sw >= 0 && sw < m_uiSpEffectList.Count && m_uiSpEffectList[sw] != null) {
				m_uiSpEffectList[sw].enabled = true;
				if(m_spEffectAnime != null) {
					m_spEffectAnime.enabled = true;
				}
			}
		}

		public bool IsDefeated() {
			return isDefeat;
		}

		public void SetDefeat() {
			// Acts once per reset: it switches the icon to the dimmed colour and its second frame,
			// and later calls do nothing until InitializeInner clears isDefeat.
			if(mIconViewBase != null && isDefeat == false) {
				SchoolDatabase schoolDb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
				mIconViewBase.Col = schoolDb.dimmedColor;
				m_iconAnime.StartSiblingAnimGoStop(1,1);
				isDefeat = true;
			}
		}

		/// <summary>
		/// initHp must be non-zero, or the percentage division throws DivideByZeroException.
		/// </summary>
		public void UpdateDisplay() {
			if (null != m_uiCharacterIcon) {
				m_uiCharacterIcon.SetCharacterImage(TextureLoader.CharaPackType.IconMini,characterID);
			}
			if (m_absHpBar != null && m_absHpBar.Count > 0) {
				int value = 100;
				int prevValue = 100;
				// Integer percentages: nowHp 30 of initHp 200 gives 15; nowHp 1 of 400 gives 0,
				// which the next step raises to 1 so a living unit keeps a visible sliver.
				value = nowHp * 100 / initHp;
				prevValue = prevHp * 100 / initHp;
				if (nowHp > 0 && value <= 0) {
					value = 1;
				}
				int gaugeType = (int)GaugeType.Green;
				// The red layer is always shown and animates from the previous percentage to the
				// new one, trailing the damage.
				m_absHpBar[(int)GaugeType.Red].enabled = true;
				if (null != gameSetting) {
					// Green at or above hpBarGreenPer, orange below; e.g. with a threshold of 50,
					// a value of 40 shows orange. With gameSetting null the gauge stays green.
					if (value >= gameSetting.hpBarGreenPer) {
						m_absHpBar[(int)GaugeType.Orange].enabled = false;
						m_absHpBar[(int)GaugeType.Green].enabled = true;
						gaugeType = (int)GaugeType.Green;
					} else {
						m_absHpBar[(int)GaugeType.Orange].enabled = true;
						m_absHpBar[(int)GaugeType.Green].enabled = false;
						gaugeType = (int)GaugeType.Orange;
					}

				} else {
					m_absHpBar[(int)GaugeType.Orange].enabled = false;
					m_absHpBar[(int)GaugeType.Green].enabled = true;
					gaugeType = (int)GaugeType.Green;
				}

				// The same value for start and stop makes the colour layer jump straight to the
				// new percentage.
				m_absHpBar[gaugeType].StartAllAnimGoStop(value, value);
				m_absHpBar[(int)GaugeType.Red].StartAllAnimGoStop(prevValue, value);

				//HPバーを、演出する。

				if (0 >= nowHp) {
					SetGaugeEnabled(false);
				}
				// Stored so the next call animates the red layer from this value.
				prevHp = nowHp;
			}
		}
	}
}
