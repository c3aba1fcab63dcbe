/*
 * Drives one on-screen text balloon that shows a character name, a line of text and an optional
 * voice icon. The balloon is anchored either to a world position projected through the main camera
 * or to a fixed screen position. SetTargetPos and SetScreenPos fill the pending DrawInfo. SetInfo
 * then does one of three things: starts the in animation at once, plays the out animation so the
 * balloon restarts, or swaps only the text. LateUpdate polls the root and font animations to move
 * through IDLE, IN, WAIT, CHANGE and OUT, promotes pending info to current, and repositions the
 * balloon on every frame that is not idle. InitializeFromLayout must have run first, because it
 * resolves every view and UV rect the other methods index into.
 */
namespace LandeLor.Game.Dy {
	/// <summary>
	/// モーションの吹き出し
	/// </summary>
	public class DyFukidashi : LanbeTix.Gfx.LayoutUGUIScriptBase {
		public enum eType {
			CIRCLE,
			EXPLODE,
			THINK,
			AGGRESSIVE,
			TIRED,
			UNREST,
		}
		public enum eSize {
			NORMAL,
			LONG,
			AUTO,
		}
		private enum eState {
			IDLE,
			IN,
			WAIT,
			CHANGE,
			OUT,
		}
		public enum eArrow {
			L1,
			L2,
			L3,
			R1,
			R2,
			R3,
			NUM,
			AUTO,
			NONE,
		}
		/// <summary>
		/// Sizes the per-type UV rect arrays, which hold one slot for each eType value.
		/// </summary>
		private static int TYPE_COUNT = LanbeTix.Utility.EnumCount<eType>();
		/// <summary>
		/// The subtraction drops AUTO, the last eSize value. SetInfo replaces AUTO with NORMAL or
		/// LONG before any size is stored, so only concrete sizes are ever used as indices.
		/// </summary>
		private static int SIZE_COUNT = LanbeTix.Utility.EnumCount<eSize>() - 1;
		/// <summary>
		/// GetAutoSize picks LONG when the text has more than 7 normal characters or more than 2
		/// lines.
		/// </summary>
		private const int NORMAL_MAX_LENGTH = 7;
		private const int NORMAL_MAX_LINE = 2;
		private const int ARROW_COUNT = 6;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text[] m_texts = null;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text[] m_names = null;
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx[]	m_texFuki01	= null;
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx[]	m_texFuki02	= null;
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.RawImageEx[]	m_texFukiYa	= null;
		private LanbeTix.Gfx.AbsoluteLayout m_absRoot = null;
		private LanbeTix.Gfx.AbsoluteLayout m_absSize = null;
		private LanbeTix.Gfx.AbsoluteLayout m_absFont = null;
		private LanbeTix.Gfx.AbsoluteLayout m_absArrow = null;
		/// <summary>
		/// One size table for each of the two font layouts (font_01 and font_02). UpdateUI switches
		/// both to the same size label.
		/// </summary>
		private LanbeTix.Gfx.AbsoluteLayout[]	m_absFontTable  = new LanbeTix.Gfx.AbsoluteLayout[2];
		/// <summary>
		/// Indexed by (int)eType and filled in InitializeFromLayout.
		/// </summary>
		private UnityEngine.Rect[] m_rectFuki01 = new UnityEngine.Rect[TYPE_COUNT];
		private UnityEngine.Rect[] m_rectFuki02 = new UnityEngine.Rect[TYPE_COUNT];
		private UnityEngine.Rect[] m_rectFukiYa = new UnityEngine.Rect[TYPE_COUNT];
		private LanbeTix.Gfx.ImageView[] m_voiceIcon = null;
		private UnityEngine.RectTransform m_transform = null;
		[UnityEngine.SerializeField]
		private float m_offsetFromHeadX = 1.5f;
		[UnityEngine.SerializeField]
		private float m_offsetFromHeadY = 0.2f;
		/// <summary>
		/// Copied, with Y negated, into each new request, so changing it only affects the next
		/// SetTargetPos or SetScreenPos call.
		/// </summary>
		private UnityEngine.Vector3 m_offset = UnityEngine.Vector3.zero;
		private UnityEngine.Quaternion m_rotate = UnityEngine.Quaternion.identity;
		/// <summary>
		/// Copied into each request. UpdateUI only consults it for screen-positioned balloons.
		/// </summary>
		private eArrow m_arrowSetting = eArrow.AUTO;
		/// <summary>
		/// When non-null, this replaces the database first-name lookup in SetInfo.
		/// </summary>
		private string m_directName = null;
		/// <summary>
		/// m_currentInfo describes what is on screen. m_nextInfo is the pending request, consumed
		/// by SetInfo or by LateUpdate once an animation ends.
		/// </summary>
		private DrawInfo m_currentInfo = new DrawInfo();
		private DrawInfo m_nextInfo = new DrawInfo();
		private eState m_state = eState.IDLE;
		/// <summary>
		/// Takes effect at the next SetTargetPos or SetScreenPos, not on the balloon already shown.
		/// </summary>
		public UnityEngine.Vector3	ScreenOffset {
			set {
				m_offset    = value;
			}
		}
		/// <summary>
		/// Like ScreenOffset, this is captured per request. DrawInfo.IsRestart treats a changed
		/// rotation as a restart.
		/// </summary>
		public UnityEngine.Quaternion	Rotate {
			set {
				m_rotate    = value;
			}
		}
		/// <summary>
		/// キャラクター名を指定
		/// </summary>
		public void	SetDirectName(string name) {
			// Read only in SetInfo. The shown name changes only when a fresh display starts
			// through Setting.
			m_directName    = name;
		}
		/// <summary>
		/// キャラクター名の指定をクリア
		/// </summary>
		public void	ClearDirectName() {
			m_directName    = null;
		}
		/// <summary>
		/// 矢印の指定方法を設定
		/// </summary>
		public void	SetArrow(eArrow arrow) {
			m_arrowSetting  = arrow;
		}

		/// <summary>
		/// Zero pivot and anchors make the anchoredPosition written by UpdateUI an offset from the
		/// parent's lower-left corner.
		/// </summary>
		private void Start() {
			m_transform = transform as UnityEngine.RectTransform;
			var size            = m_transform.sizeDelta = UnityEngine.Vector2.zero;
			var pivot           = m_transform.pivot     = UnityEngine.Vector2.zero;
			m_transform.anchorMax = m_transform.anchorMin   = pivot;
			m_transform.rotation    = UnityEngine.Quaternion.identity;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override bool	InitializeFromLayout(
			LanbeTix.Gfx.Layout layout,
			LanbeTix.Gfx.TexUVListManager uvMan
		) {
			m_absRoot		= layout.FindViewByExId("root_m_fuki_fuki") as LanbeTix.Gfx.AbsoluteLayout;

			// サイズ
			m_absSize	= layout.FindViewByExId("swtbl_m_fuki_01_atari_size") as LanbeTix.Gfx.AbsoluteLayout;

			// 矢印
			m_absArrow	= layout.FindViewByExId("swtbl_m_fuki_01_ya_01") as LanbeTix.Gfx.AbsoluteLayout;

			// The font layouts are looked up under the parent of the size table, not in the whole
			// layout; the first lookup here is the _01 layout that the loop below also visits.
			var absParent	= m_absSize.Parent as LanbeTix.Gfx.AbsoluteLayout;
			m_absFont	= absParent.FindViewByExId("sw_m_fuki_anm_font_01") as LanbeTix.Gfx.AbsoluteLayout;

			// UI表示用テキスト
			for (int i = 0; i < 2; ++i) {
				var absText = absParent.FindViewByExId(string.Format("sw_m_fuki_anm_font_{0:D2}", i + 1)) as LanbeTix.Gfx.AbsoluteLayout;
				m_absFontTable[i]   = absText.FindViewByExId("swtbl_txt_dummy_1") as LanbeTix.Gfx.AbsoluteLayout;
			}

			// テクスチャ設定
			for (int i = 0; i < TYPE_COUNT; ++i) {
				// Names use the type index plus one, so CIRCLE (0) reads m_fuki_1_01, m_fuki_1_02
				// and m_fuki_1_ya.
				var uvData  = uvMan.GetUVData(string.Format("m_fuki_{0}_01", i + 1));
				m_rectFuki01[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);

				uvData  = uvMan.GetUVData(string.Format("m_fuki_{0}_02", i + 1));
				m_rectFuki02[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);

				uvData  = uvMan.GetUVData(string.Format("m_fuki_{0}_ya", i + 1));
				m_rectFukiYa[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			// 声アイコン
			m_voiceIcon = new LanbeTix.Gfx.ImageView[SIZE_COUNT];
			for (int i = 0; i < SIZE_COUNT; ++i) {
				// One icon per concrete size, for example sw_m_fuki_01_voice_ic for NORMAL. All
				// icons start hidden.
				m_voiceIcon[i]  = layout.FindViewByExId(string.Format("sw_m_fuki_{0:D2}_voice_ic", i + 1)) as LanbeTix.Gfx.ImageView;
				m_voiceIcon[i].enabled  = false;
			}

			// 参照
			OnEnable();

			return	true;
		}

		/// <summary>
		/// Every enable drops both infos and returns to IDLE, so a balloon re-enabled mid-animation
		/// shows nothing until new content arrives.
		/// </summary>
		private void	OnEnable() {
			// 初期状態に 
			if (m_absRoot != null) {
				m_absRoot.StartSiblingAnimGoStop("st_wait");
			}
			m_currentInfo.Clear();
			m_nextInfo.Clear();
			m_state = eState.IDLE;
		}

		private void	LateUpdate() {
			var cameraMain  = UnityEngine.Camera.main;
			if (cameraMain == null) return;

			// When neither info is visible, no state advances and the balloon is not repositioned.
			if (m_absRoot == null || (!m_currentInfo.IsVisible && !m_nextInfo.IsVisible)) {
				return;
			}

			// 状態による更新
			if (m_state == eState.IN) {
				// ウィンドウの出現終了を状態
				if (!m_absRoot.IsPlaying()) {
					// 駆動を開始
					// ループを開始する
					m_absRoot.StartSiblingAnimGoStop(GetRootAnimLabel("st_stop", m_currentInfo.Type));

					// WAIT has no transition of its own; it leaves only through SetInfo or Clear.
					m_state = eState.WAIT;
				}
			}
			else if (m_state == eState.OUT) {
				// ウィンドウの消去終了を待つ
				if (!m_absRoot.IsPlaying()) {
					// If a request arrived while the out animation played (through IsRestart), it
					// is promoted here and the in animation starts.
					if (m_nextInfo.IsVisible) {
						// 次のモーション情報がされている場合は、描画用情報を
						// 次のモーションへ切り替えて、吹き出しを再開しする
						m_currentInfo.Copy(m_nextInfo);
						m_nextInfo.Clear();
						Setting(m_currentInfo);

						// 駆動を開始
						m_absRoot.StartSiblingAnimGoStop(GetRootAnimLabel("go_in", m_currentInfo.Type),
							GetRootAnimLabel("st_in", m_currentInfo.Type));

						m_absFont.StartSiblingAnimGoStop("st_wait");

						m_state = eState.IN;
					}
					else {
						// Nothing pending, for example after Clear emptied m_nextInfo, so the
						// balloon goes idle.
						m_currentInfo.Clear();

						m_absRoot.StartSiblingAnimGoStop("st_wait");

						m_state = eState.IDLE;
					}
				}
			}
			else if (m_state == eState.CHANGE) {
				// フォントの内容切り替えを終わり
				if (!m_absFont.IsPlaying()) {
					// 待機アニメーション
					m_absFont.StartSiblingAnimGoStop("st_wait");

					// 内容を切り替え
					m_currentInfo.Text      = m_nextInfo.Text;
					m_currentInfo.IsVoiceIcon   = m_nextInfo.IsVoiceIcon;
					m_nextInfo.Clear();
					// The new text is moved into slot 0 (toggle 0) once the swap animation ends,
					// so the resting layout shows it.
					SetMainText(m_currentInfo.Text, m_currentInfo.Size, 0);
					SetVoiceIcon(m_currentInfo.IsVoiceIcon, m_currentInfo.Size);

					m_state = eState.WAIT;
				}
			}

			if (m_state != eState.IDLE) {
				// 描画位置等の更新
				UpdateUI(cameraMain, m_currentInfo);
			}
		}

		/// <summary>
		/// テキストの設定
		/// </summary>
		private void	SetMainText(string text, eSize size, int toggle) {
			// Example: toggle 1, LONG (1) and SIZE_COUNT 2 give index 3, the incoming-text slot
			// for the long layout.
			int index	= toggle * SIZE_COUNT + (int)size;
			m_texts[index].text    = text;
		}

		/// <summary>
		/// 名前の設定
		/// </summary>
		private void	SetNameText(string text, eSize size) {
			// Size is already resolved here, so AUTO never reaches this index.
			int index   = (int)size;
			m_names[index].text = text;
		}

		/// <summary>
		/// 声アイコンの表示状態設定
		/// </summary>
		/// <param name="on"></param>
		private void	SetVoiceIcon(bool on, eSize size) {
			int index   = (int)size;
			m_voiceIcon[index].enabled  = on;
		}

		/// <summary>
		/// Writes the name, the main text slot 0 and the voice icon for the info's size, then
		/// retextures every balloon image with the UV rects of the info's type.
		/// </summary>
		private void	Setting(DrawInfo info) {
			// テキストの変更
			SetNameText(info.Name, info.Size);
			SetMainText(info.Text, info.Size, 0);
			SetVoiceIcon(info.IsVoiceIcon, info.Size);

			// 内容表示のセット
			for (int i = 0; i < m_texFuki01.Length; ++i) {
				m_texFuki01[i].uvRect   = m_rectFuki01[(int)info.Type];
			}
			for (int i = 0; i < m_texFuki02.Length; ++i) {
				m_texFuki02[i].uvRect   = m_rectFuki02[(int)info.Type];
			}
			for (int i = 0; i < m_texFukiYa.Length; ++i) {
				m_texFukiYa[i].uvRect   = m_rectFukiYa[(int)info.Type];
			}

		}

		/// <summary>
		/// ターゲット位置を指定
		/// </summary>
		public void	SetTargetPos(eType type, eSize size, int chara, UnityEngine.Vector3 targetPos, bool isInScreen, string text, bool isVoiceIcon) {
			// World-anchored placement. isInScreen turns on edge clamping in UpdateUI.
			SetInfo(type, size, chara, targetPos, isInScreen, false, text, isVoiceIcon);
		}

		/// <summary>
		/// 画面位置を指定
		/// </summary>
		public void SetScreenPos(eType type, eSize size, int chara, UnityEngine.Vector3 targetPos, string text, bool isVoiceIcon) {
			// Screen placement uses coordinates with Y measured from the top, flipped in UpdateUI,
			// and is never clamped.
			SetInfo(type, size, chara, targetPos, false, true, text, isVoiceIcon);
		}

		private void	SetInfo(eType type, eSize size, int chara, UnityEngine.Vector3 targetPos, bool isInScreen, bool isScreen, string text, bool isVoiceIcon) {
			m_nextInfo.TargetPos    = targetPos;
			m_nextInfo.OffsetPos    = m_offset;
			// UpdateUI adds this Y offset in the world path and subtracts it in the screen path.
			m_nextInfo.OffsetPos.y	*= -1.0f;
			m_nextInfo.Rotate       = m_rotate;
			m_nextInfo.Chara        = chara;
			m_nextInfo.Type         = type;
			m_nextInfo.Arrow        = m_arrowSetting;
			m_nextInfo.IsVoiceIcon  = isVoiceIcon;

			// 自動サイズ指定なら文字数にあわせて
			if (size == eSize.AUTO) {
				m_nextInfo.Size     = GetAutoSize(text);
			}
			else {
				m_nextInfo.Size     = size;
			}

			// テキスト
			m_nextInfo.Text     = text;

			// アニメ中に名前を変更できないので、情報のみ更新
			if (m_directName != null) {
				m_nextInfo.Name     = m_directName;
			}
			else {
				var db  = LanbeTix.SingletonBehaviour<Common.Database>.Instance.chara;
				// The chara index selects the name. A negative chara in the screen path also hides
				// the arrow.
				m_nextInfo.Name = db.GetFirstName(chara);
			}

			// 画面位置
			m_nextInfo.IsInScreen   = isInScreen;
			m_nextInfo.IsScreen     = isScreen;

			// 前回の設定が表示されていない場合は新規でモーションを表示
			if (!m_currentInfo.IsVisible || m_state == eState.OUT) {

				m_currentInfo.Copy(m_nextInfo);
				Setting(m_currentInfo);

				// 駆動を開始
				m_absRoot.StartSiblingAnimGoStop(GetRootAnimLabel("go_in", m_currentInfo.Type),
					GetRootAnimLabel("st_in", m_currentInfo.Type));

				m_absFont.StartSiblingAnimGoStop("st_wait");

				m_state = eState.IN;
			}
			else if (m_currentInfo.IsRestart(m_nextInfo)) {
				// 再度表示が必要な状態の場合前の状態を消すアニメを再生
				// 再開判定は、キャラの情報とタイプ
				m_absRoot.StartSiblingAnimGoStop(GetRootAnimLabel("go_out", m_currentInfo.Type),
					GetRootAnimLabel("st_out", m_currentInfo.Type));

				m_state = eState.OUT;
			}
			else {
				// モーションの内容が変更した場合はテキストのみ切り替え
				// テキストアニメを再生開始
				m_absFont.StartSiblingAnimGoStop("go_act_01");

				// 内容を切り替え
				SetMainText(m_nextInfo.Text, m_currentInfo.Size, 1);

				m_state = eState.CHANGE;
			}
		}

		/// <summary>
		/// isImmediate hides the balloon at once. Otherwise the out animation plays, and LateUpdate
		/// goes idle afterwards.
		/// </summary>
		public void	Clear(bool isImmediate) {
			// 表示が必要な場合は終了アニメーションを再生
			if (m_currentInfo.IsVisible) {
				if (isImmediate) {
					m_absRoot.StartSiblingAnimGoStop("st_wait");
					m_state = eState.IDLE;
					m_currentInfo.Clear();
				}
				else {
					m_absRoot.StartSiblingAnimGoStop(GetRootAnimLabel("go_out", m_currentInfo.Type),
						GetRootAnimLabel("st_out", m_currentInfo.Type));

					m_state = eState.OUT;
				}
			}
			// Emptying the pending info makes the OUT branch in LateUpdate go idle instead of
			// showing a queued request.
			m_nextInfo.Clear();
		}

		/// <summary>
		/// UIの描画情報の更新
		/// </summary>
		private void	UpdateUI(UnityEngine.Camera camera, DrawInfo info) {
			var width   = LanbeTix.SystemManager.BaseScreenSize.x;
			var height  = LanbeTix.SystemManager.BaseScreenSize.y;
			var viewPos = UnityEngine.Vector3.zero;
			eArrow arrow        = eArrow.L1;
			bool isVisibleArrow = true;
			if (!info.IsScreen) {
				// 対象位置が基準
				var worldPos    = info.TargetPos;
				var headViewPos = camera.WorldToViewportPoint(worldPos);

				// 吹き出しを表示する位置に変換
				worldPos.y      += m_offsetFromHeadY;
				// Projecting both the head point and the lifted point lets the horizontal shift
				// scale with how large the lift appears on screen.
				viewPos = camera.WorldToViewportPoint(worldPos);
				// 指定したオフセット量にそろえる
				float offsetX	= (viewPos.y - headViewPos.y) * m_offsetFromHeadX;
				if (viewPos.x < 0.5f) {
					// 指定したオフセット量を左に
					viewPos.x   += offsetX;
					arrow   = eArrow.L1;
				}
				else {
					// 指定したオフセット量を右に
					viewPos.x   -= offsetX;
					arrow   = eArrow.R1;
				}

				// オフセットを参照して矢印を再取得
				viewPos.x   += info.OffsetPos.x / width;
				viewPos.y   += info.OffsetPos.y / height;
				arrow   = GetArrow(viewPos.x, arrow);

				// Converts the viewport fraction to base-screen units. For example, x 0.25 on a
				// 1280-wide base gives 320.
				viewPos.x   *= width;
				viewPos.y   *= height;
			}
			else {
				// TargetPos is already in screen units here, so dividing by width gives the
				// fraction GetArrow expects.
				if (info.Chara >= 0 && info.Arrow == eArrow.AUTO) {
					// キャラクター表示の場合は左右の矢印のパターン
					arrow   = GetArrow(info.TargetPos.x / width, eArrow.AUTO);
				}
				else {
					if (info.Chara < 0 || info.Arrow == eArrow.NONE) {
						// 思考吹き出し向けには矢印を非表示
						arrow   = eArrow.L3;
						isVisibleArrow  = false;
					}
					else {
						arrow   = info.Arrow;
					}
				}

				viewPos.x   = info.TargetPos.x + info.OffsetPos.x;
				viewPos.y   = height - (info.TargetPos.y + info.OffsetPos.y);	// スクリーン座標とゲーム上のY軸が逆なので反転
			}

			// 吹き出しサイズを更新
			m_absSize.StartSiblingAnimGoStop(string.Format("{0:D2}_{1}", (int)info.Size + 1, arrow.ToString()));

			// 文字のサイズを更新
			var fontLabel   = string.Format("{0:D2}", (int)info.Size + 1);
			for (int i = 0; i < 2; ++i) {
				m_absFontTable[i].StartSiblingAnimGoStop(fontLabel);
			}

			// 左右と上が画面端に来ないよう補正
			if (info.IsInScreen) {
				// スケールを考慮した大きさ
				float	scaleWidth	= m_absSize.Width * m_absSize.ScaleX;
				float	scaleHeight	= m_absSize.Height * m_absSize.ScaleY;

				// 座標位置を補正
				float	halfWidth   = scaleWidth * 0.5f - (m_absSize.X + m_absSize.MoveX);
				float	remainWidth = scaleWidth - halfWidth;
				if (viewPos.x < halfWidth) {
					viewPos.x   = halfWidth;
				}
				else if (viewPos.x > width - remainWidth) {
					viewPos.x   = width - remainWidth;
				}
				if (viewPos.y > height - scaleHeight) {
					viewPos.y   = height - scaleHeight;
					isVisibleArrow  = false;
				}
				else if (viewPos.y < 0.0f) {
					viewPos.y   = 0.0f;
				}
			}

			m_absArrow.enabled  = isVisibleArrow;

			// 位置を反映
			m_transform.anchoredPosition  = viewPos;
			m_transform.rotation          = info.Rotate;
		}

		/// <summary>
		/// 左右の矢印のパターンから矢印を取得
		/// </summary>
		private eArrow	GetArrow(float posX, eArrow baseValue) {
			if (baseValue == eArrow.AUTO) {
				// デフォルトの矢印の位置を設定
				if (posX < 0.5f) {
					baseValue   = eArrow.L1;
				}
				else {
					baseValue   = eArrow.R1;
				}
			}

			// 画面の左右比で矢印を変更
			int value = UnityEngine.Mathf.RoundToInt(posX * 5.0f);
			if (baseValue == eArrow.L1) {
				value	= UnityEngine.Mathf.Clamp(value, 0, 2);
			}
			else {
				value	= UnityEngine.Mathf.Clamp(value, 3, 5);
			}
			return	(eArrow)value;
		}

		/// <summary>
		/// 自動サイズを割り出す
		/// </summary>
		private eSize	GetAutoSize(string text) {
			int normalCount, lineCount;
			// Only the two counts from the helper decide the size. For example, 8 characters on
			// one line give LONG, and 6 characters on 2 lines give NORMAL.
			DyUtility.GetCharCountRichText(text, out normalCount, out lineCount);

			if (normalCount > NORMAL_MAX_LENGTH || lineCount > NORMAL_MAX_LINE) {
				return	eSize.LONG;
			}

			return	eSize.NORMAL;
		}

		private string GetRootAnimLabel(string baseName, eType type) {
			// Example: ("go_in", THINK) returns "go_in_03".
			int val = (int)type + 1;
			string label = baseName + "_" + val.ToString("D2");
			return label;
		}

		/// <summary>
		/// 描画情報
		/// </summary>
		private class DrawInfo {
			/// <summary>
			/// Visibility is Chara &gt; -2, so a chara of -1, which UpdateUI draws without an
			/// arrow, still counts as shown.
			/// </summary>
			private const int CHARA_CLEAR	= -2;

			public UnityEngine.Vector3	TargetPos;
			public UnityEngine.Vector3	OffsetPos;
			public UnityEngine.Quaternion	Rotate;
			public int		Chara	= CHARA_CLEAR;
			public eType	Type;
			public eSize	Size;
			public eArrow	Arrow;
			public string	Text;
			public string	Name;
			public bool		IsInScreen;
			public bool		IsScreen;
			public bool		IsVoiceIcon;

			/// <summary>
			/// Copies field by field, so the current and pending instances stay separate objects.
			/// </summary>
			public void	Copy(DrawInfo info) {
				TargetPos	= info.TargetPos;
				OffsetPos	= info.OffsetPos;
				Rotate      = info.Rotate;

				Chara		= info.Chara;
				Type		= info.Type;
				Size		= info.Size;
				Arrow		= info.Arrow;

				Text		= info.Text;
				Name		= info.Name;

				IsInScreen	= info.IsInScreen;
				IsScreen	= info.IsScreen;
				IsVoiceIcon	= info.IsVoiceIcon;
			}

			/// <returns>true:内容再開が必要, false:テキストと声アイコン切り替わるだけ</returns>
			public bool	IsRestart(DrawInfo nextInfo) {
				bool result
					= nextInfo.Chara	!= Chara ||
					nextInfo.Type		!= Type ||
					nextInfo.Size		!= Size ||
					nextInfo.IsScreen   != IsScreen ||
					(nextInfo.IsScreen && nextInfo.Arrow != Arrow);	// 画面位置の場合は矢印の更新を検出
				// Unity's Vector3 and Quaternion inequality use approximate comparison. Any moved
				// target therefore forces a restart.
				result  = result || nextInfo.OffsetPos  != OffsetPos;
				result  = result || nextInfo.TargetPos  != TargetPos;
				result  = result || nextInfo.Rotate     != Rotate;

				return	result;
			}

			public void	Clear() {
				// Other fields keep stale values. SetInfo and Copy overwrite every field before
				// the next use.
				Chara	= CHARA_CLEAR;
			}
			/// <summary>
			/// 表示してるかどうか
			/// </summary>
			public bool	IsVisible { get { return Chara > CHARA_CLEAR; } }
		}
	}
}
