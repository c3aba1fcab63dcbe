/*
 * Shows a single damage popup in a PvP battle. Layout initialization finds the root and damage
 * nodes and caches UV rectangles for the hit-count labels and the critical and miss labels.
 * Co_Restart restarts every damage text and then records the damage node's transform and animation
 * type; SetPosition and SetDamage reuse that record, so Co_Restart must run before them. SetDamage
 * picks one text style, sets the hit and effect images, writes the number and starts the root
 * animation, which IsPlaying then polls until it ends.
 */
namespace LandeLor.Game.Dy.Pvp {
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;

	using LanbeTix;
	using LanbeTix.Gfx;

	public class GameDamageView : UIObject {
		/// <summary>
		/// One entry per DamageType, indexed by its integer value (White 0, Red 1, Critical 2,
		/// Recover 3); SetEnabled shows only the entry for the requested type.
		/// </summary>
		[UnityEngine.SerializeField] private List<ReplaceTextFont> m_rpltxtDamages;	//	ダメージ表示

		/// <summary>
		/// Set by SetDamage to the root's first child, and cleared by IsPlaying once that child
		/// stops animating.
		/// </summary>
		AbsoluteLayout mPlayingCheckLayout;
		private ViewBase	 mDamageViewBase;

		[UnityEngine.SerializeField] private RawImageEx m_uiHitImage = null;	//	ヒットは何回か
		[UnityEngine.SerializeField] private RawImageEx m_uiHitEffImage = null;	//	Critical or Evasion
		[UnityEngine.SerializeField] private RawImageEx m_uiBaseImage;

		private AbsoluteLayout m_damageAnime;	//	ダメージ表示

		private UnityEngine.Rect[] m_hitUVs = null;
		private UnityEngine.Rect[] m_hitEffUVs = null;
		private static string[] sHITEFFECT_TXT_TBL = { "buttle_critical", "buttle_miss" };

		private bool isPlaying {get;set;}

		/// <summary>
		/// Its value count sizes m_hitUVs, so index 0 holds the double-hit UV and index 1 the
		/// triple-hit UV.
		/// </summary>
		private enum HitType { DoubleHit=0, TripleHit }	

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs	= layout.FindViewByExId("root_pvp_btl_common_damage_layout_root") as AbsoluteLayout;
			m_damageAnime	= layout.FindViewByExId("root_pvp_btl_common_damage_damage") as AbsoluteLayout;

			mDamageViewBase = layout.FindViewByExId("root_pvp_btl_common_damage_damage");

			//	ヒットUVを取得。ダブルヒットとトリプルヒットのみ
			string txt = "buttle_{0}hit";
			StringBuilder sb = new StringBuilder(txt.Length + 8);
			m_hitUVs = new UnityEngine.Rect[System.Enum.GetNames(typeof(HitType)).Length];
			// With i + 2 the format gives "buttle_2hit" and "buttle_3hit", so index 0 is the
			// double hit; a name the UV manager lacks becomes an empty rectangle.
			for (int i = 0; i < m_hitUVs.Length; i++) {
				sb.Clear();
				sb.AppendFormat(txt, i + 2);
				var uvData = uvMan.GetUVData(sb.ToString());
				if (uvData == null) {
					m_hitUVs[i] = new UnityEngine.Rect(0, 0, 0, 0);
				} else {
					m_hitUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
			}

			//	ヒット効果表示のUVを取得
			m_hitEffUVs = new UnityEngine.Rect[2];
			// Indexes follow sHITEFFECT_TXT_TBL: 0 is the critical label and 1 the miss label.
			for (int i = 0; i < m_hitEffUVs.Length; i++) {
				var uvData = uvMan.GetUVData(sHITEFFECT_TXT_TBL[i].ToString());
				if (uvData == null) {
					m_hitEffUVs[i] = new UnityEngine.Rect(0, 0, 0, 0);
				} else {
					m_hitEffUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
			}
			return true;
		}

		public override IEnumerator Co_Restart() {
			AddRefreshCount();

			//	ここはリストでゆず。
			if (m_rpltxtDamages != null) {
				for (int i = 0; i < m_rpltxtDamages.Count; ++i) {
					// Each text restart is awaited before the next one starts, and the animation
					// record is taken only after all of them finish.
					yield return StartCoroutine(m_rpltxtDamages[i].Co_Restart());
				}
			}

			InitializeAnimation();

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear() {
			AddRefreshCount();
			//	ここはリストでゆず。
			if (m_rpltxtDamages != null) {
				for (int i = 0; i < m_rpltxtDamages.Count; ++i) {
					yield return StartCoroutine(m_rpltxtDamages[i].Co_Clear());
				}
			}
			SubRefreshCount();
		}

		//	予備動作として必ずこいつを打つ！
		ViewTransformData prevTransformData;
		ViewBase.EAnimType prevType;
		/// <summary>
		/// Records the damage node's transform and animation type; SetPosition reuses the colour
		/// and SetDamage restores the type, so both hold default values until Co_Restart has run.
		/// </summary>
		private void InitializeAnimation() {
			if(mDamageViewBase != null) {
				prevTransformData = mDamageViewBase.TransformData;
				prevType = mDamageViewBase.AnimType;
				mDamageViewBase.viewAnimation.SetBase(mDamageViewBase.TransformData);
			}
		}

		/// <summary>
		/// Switches to interpolation animation with base and target set to the same point, then
		/// starts and updates it at once so the popup moves to _pos with the recorded colour.
		/// </summary>
		public void SetPosition(UnityEngine.Vector2 _pos) {
			mDamageViewBase.AnimType = ViewBase.EAnimType.interpolationAnim;
			mDamageViewBase.viewAnimation.Base.Pos = _pos;
			mDamageViewBase.SetAnimTargetPos(_pos.x, _pos.y);
			mDamageViewBase.SetAnimTragetColor(prevTransformData.Col);
			mDamageViewBase.StartAnim(1);
			mDamageViewBase.UpdateAnim(1);
		}

		/// <summary>
		/// Returns true while the SetDamage animation runs; the first call after it stops clears
		/// the flag and reference, and later calls return false.
		/// </summary>
		public bool IsPlaying() {
			if(isPlaying) {
				if(mPlayingCheckLayout.IsPlaying() == false) {
					isPlaying = false;
					mPlayingCheckLayout = null;
				} else {
					return true;
				}
			}
			return false;
		}

		private void SetEnabled(DamageType _type) {
			for (int i = 0; i < m_rpltxtDamages.Count; i++) {
				if (i == (int)_type) {
					m_rpltxtDamages[i].uiText.enabled = true;
				} else {
					m_rpltxtDamages[i].uiText.enabled = false;
				}
			}

			if (null != m_uiBaseImage) {
				m_uiBaseImage.enabled = true;
			}
		}

		//	ダメージ側の表示を更新しアニメーションスタートさせる
		public void SetDamage(DamageType _type, int _damage, bool _isCritical, bool _isEvasion, int _attackCharaID, bool _isDoubleHit=false) {
			// The list must hold an entry at the index of _type; the whole update is skipped when
			// that entry is null.
			if (null != m_rpltxtDamages[(int)_type]) {
				SetEnabled(_type);
				mDamageViewBase.AnimType = prevType;

				// An _attackCharaID of -1 hides the hit-count image; otherwise the double-hit flag
				// selects the double-hit UV, and any other case hides the image.
				if (_attackCharaID != -1) {
					bool hitCount = false;
					if (null != m_uiHitImage) {
						m_uiHitImage.enabled = true;

						if (_isDoubleHit) {
							m_uiHitImage.uvRect = m_hitUVs[(int)HitType.DoubleHit];
						} else {
							if(hitCount) {	
								m_uiHitImage.uvRect = m_hitUVs[(int)HitType.TripleHit];
							}else {
								m_uiHitImage.enabled = false;
							}
						}
					}
				} else {
					m_uiHitImage.enabled = false;
				}

				//	エフェクト表示処理
				if (null != m_uiHitEffImage) {
					m_uiHitEffImage.enabled = true;
					if (_isCritical) {
						// Critical - 2 is 0, the critical label UV, and Critical - 1 is 1, the
						// miss label; critical wins when both flags are set.
						m_uiHitEffImage.uvRect = m_hitEffUVs[(int)DamageType.Critical-2];
					} else if (_isEvasion) {
						m_uiHitEffImage.uvRect = m_hitEffUVs[(int)DamageType.Critical-1];
					} else  {
						m_uiHitEffImage.enabled = false;
					}
				}
				//	ここでダメージ0表示をoffにする。

				if (0 > _damage) {    //ダメージ0表示の場合は、数値を表示しない。
					if (null != m_uiBaseImage) {
						m_uiBaseImage.enabled = false;
					}
					m_rpltxtDamages[(int)_type].uiText.enabled = false;
				} else {
					m_rpltxtDamages[(int)_type].uiText.text = _damage.ToString();
				}

				// The poll target is stored before the root animation starts.
				mPlayingCheckLayout = m_animInOutAbs[0] as AbsoluteLayout;
				m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

				isPlaying = true;
			}
		}

		public enum DamageType {
			White=0,
			Red,
			Critical,
			Recover,	// 回復
		}
	}
}
