/*
 * Draws the defence tower's life as a vertical bar with an icon and animates damage. Setup fixes
 * the full life and the shake origin. Subtract retargets a tween whose countdown mTime is advanced
 * by UpdateInner in both normal and paused updates. Each step moves life from mStart toward mEnd,
 * resizes the bar and shakes the gauge until mTime reaches 0. SetupAssetBundle fills the icon
 * sprites from loaded objects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using LandeLor.Core;
using LandeLor.Game.Common;
using static LanbeTix.Math.Tween;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 防衛タワーのLifeゲージ
	/// </summary>
	public class ShUIDefenceGauge : PausableBehaviour
	{
		[System.Serializable]
		public class IconInfo
		{
			public Sprite m_sprite;             // アイコン画像
			/// <summary>
			/// Minimum life percentage (0 to 100) for this icon. Entries are tried in order and the
			/// first one met wins, so list them from high to low.
			/// </summary>
			public int m_enduranceRate;         // 耐久力割合によるセットアップ条件
		}

		#region [SerializeField値]

		[SerializeField]
		private IconInfo[] m_iconTable;
		[SerializeField]
		Image			m_icon;
		[SerializeField]
		Image			m_lifeBar;		// ゲージ
		[SerializeField]
		Image			m_lifeBase;		// 背景

		[SerializeField]
		float			m_changeTime;   // 変化にかける時間
		[SerializeField]
		EasingFunc		m_changeFunc;   // 変化に使う補間関数

		[SerializeField]
		float			m_shakeIntencity;   // シェイクの強度
		[SerializeField]
		EasingFunc		m_shakeFunc;        // シェイクに使う補間関数

		#endregion

		#region [プロパティ]

		public float life { get; private set; }
		public float initialLife { get; private set; }
		public float lifeRate
		{
			get
			{
				// Avoids division by zero before Setup has given a positive initial life.
				if ( 0.0f >= initialLife )
				{
					return 0.0f;
				}

				return this.life / initialLife;
			}
		}

		#endregion

		#region [private変数]

		private float mInitialBarHeight;
		private float mTime;
		private float mStart;
		private float mEnd;
		private Vector3 mOriginPosition;

		#endregion


		#region [公開メソッド]

		protected override void PausableAwake()
		{
			// ゲージの初期の高さを保持
			if ( null != m_lifeBar )
			{
				// Height at full life; UpdateLifeBar scales it by lifeRate.
				this.mInitialBarHeight = m_lifeBar.rectTransform.sizeDelta.y;
			}
		}

		protected override void PausableUpdate()
		{
			this.UpdateInner();
		}

		protected override void PausableInPause()
		{
			this.UpdateInner();
		}

		private void UpdateInner()
		{
			if ( 0.0f >= this.mTime )
			{
				return;
			}

			this.mTime -= ShTimeBehaviour.deltaTime;
			if ( 0.0f > this.mTime )
			{
				this.mTime = 0;
			}

			// rate rises from 0 to 1 as mTime counts down: with m_changeTime 0.5 and mTime 0.125,
			// rate is 0.75.
			float rate = 1.0f - this.mTime / this.m_changeTime;

			this.life = Tween.Evaluate( this.m_changeFunc, this.mStart, this.mEnd, rate );
			this.UpdateLifeBar();
			this.Shake( rate );
		}

		/// <summary>
		/// シェイク演出のUpdate
		/// </summary>
		/// <param name="t"></param>
		private void Shake( float t )
		{
			float intencity = Tween.Evaluate( m_shakeFunc, m_shakeIntencity, 0.0f, t );
			// A random point in a circle of the eased radius, re-rolled every frame around the
			// mOriginPosition captured in Setup.
			Vector3 shake = UnityEngine.Random.insideUnitCircle * intencity;
			this.transform.localPosition = mOriginPosition + shake;
		}

		void UpdateLifeBar()
		{
			float lenH = this.mInitialBarHeight * this.lifeRate;
			this.m_lifeBar.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, lenH );
		}

		void SetupIcon( float _life )
        {
			if (0 >= m_iconTable.Length)
            {
				return;
            }
			if( null == m_icon )
			{
				return;
			}
			// The percentage is truncated and clamped: life 45.9 of 100 gives 45, and with
			// thresholds 70, 30 and 0 the 30 entry is chosen.
			int lifeRate = (int)( _life / this.initialLife * 100 );
			lifeRate = Mathf.Clamp( lifeRate, 0, 100);
			
			for( int i=0; i<m_iconTable.Length; i++ )
            {
				IconInfo info = m_iconTable[i];
				if( null == info )
				{
					continue;
				}
				if (lifeRate >= info.m_enduranceRate)
                {
					m_icon.sprite = info.m_sprite;
					
					m_icon.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal	, m_icon.sprite.rect.width );
					m_icon.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical		, m_icon.sprite.rect.height );
					break;
				}
			}
		}

		/// <summary>
		/// ライフゲージの表示非表示設定
		/// </summary>
		/// <param name="_displayed">表示非表示</param>
		public void SetDisplay( bool _displayed )
		{
			this.gameObject.SetActive( _displayed );
		}

		/// <summary>
		/// 現在値の直接設定
		/// </summary>
		/// <param name="_initialLife">基礎値</param>
		public void Setup( float _initialLife )
		{
			this.initialLife	= _initialLife;
			this.life			= _initialLife;
			this.mTime			= 0.0f;
			// The current position becomes the rest point that Shake offsets from.
			mOriginPosition		= this.transform.localPosition;

			SetupIcon( this.life );
			this.UpdateLifeBar();
		}

		/// <summary>
		/// ライフ減算
		/// </summary>
		/// <param name="_delta"></param>
		public void Subtract( float _delta )
		{
			// 変化を実行中か?
			if ( this.IsPlaying() )
			{
				// 再生中の場合は目標値に達した分を補正して再設定
				float diff = this.life - this.mEnd;
				// mEnd plus diff equals the current life, so the new tween starts where the bar is
				// now. The target drops from the old target, so pending damage is kept: life 80
				// heading to 70, then Subtract 10, gives mStart 80 and mEnd 60.
				this.mStart = this.mEnd + diff;
				this.mEnd = this.mEnd - _delta;
			}
			else
			{
				// 再生中でなければ普通に再生
				this.mStart = this.life;
				this.mEnd = this.life - _delta;
			}

			this.mTime = this.m_changeTime;

			// Clamping keeps damage beyond the remaining life at an empty bar, and stops negative
			// deltas from overfilling it.
			this.mEnd = Mathf.Clamp( this.mEnd, 0.0f, this.initialLife );

			// The icon switches to the target's band at once, before the bar finishes moving.
			SetupIcon(this.mEnd);
		}

		/// <summary>
		/// ライフ変更機能が動作中かどうかを返します
		/// </summary>
		/// <returns></returns>
		public bool IsPlaying()
		{
			if ( 0.0f >= this.mTime )
			{
				return false;
			}


			return true;
		}

		/// <summary>
		/// アセットバンドル用のリソースを参照設定する
		/// </summary>
		/// <param name="objlist">アセットバンドルから取得したオブジェクト群</param>
		public void SetupAssetBundle( UnityEngine.Object[] objlist )
		{
			var icon1 = this.FindAssetObject<Sprite>( objlist, "pg_hp_tower_icon1" );
			var icon2 = this.FindAssetObject<Sprite>( objlist, "pg_hp_tower_icon2" );
			var icon3 = this.FindAssetObject<Sprite>( objlist, "pg_hp_tower_icon3" );

			// Needs at least three table entries; a name that is not found leaves that sprite
			// null.
			m_iconTable[0].m_sprite = icon1;
			m_iconTable[1].m_sprite = icon2;
			m_iconTable[2].m_sprite = icon3;
		}

		/// <summary>
		/// オブジェクト群から検索してオブジェクトを返す
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="objlist"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private T FindAssetObject<T>( UnityEngine.Object[] objlist, string name )
		where T : UnityEngine.Object
        {
			for( int i = 0; i < objlist.Length; i++ )
            {
				if( objlist[i].name == name )
                {
					// The first exact name match wins; an object of another type throws on the
					// cast, and null is returned when nothing matches.
					return (T)(System.Object)objlist[i];
                }
            }

			return null;
        }

		#endregion
	}
}
