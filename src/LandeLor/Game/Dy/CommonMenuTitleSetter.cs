/*
 * Shows a title caption and a pedestal for the current screen by setting the UV rects of two raw
 * images. InitializeFromLayout builds one rect per Title member and one per BG member from texture
 * entries named title_NN and titlebase_NN. Later SetTitle calls map a screen type, plus optional
 * enhance arguments, to a Title, map that Title to a BG, and index both tables. Until
 * initialization fills the tables, or while either image is unset, SetTitle does nothing.
 */
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CommonMenuTitleSetter : UIObject
	{
		#region Definition enum

		/// <summary>
		/// Each member's value is both its index in m_titleUVs and the NN in its texture name, so
		/// Strategy = 1 reads title_01 and HelloweenEnhanceWeapon = 24 reads title_24; inserting a
		/// member shifts every later texture.
		/// </summary>
		public enum Title
		{
			None = 0,
			Strategy,
			Formation,
			EnhanceCostume,
			Equipment,
			Crystal,
			Student,
			Closet,
			Shop,
			MCShop,
			ItemList,
			PresentBox,
			Friend,
			CheerComment,
			UserProfile,
			Config,
			Gacha,
			Terms,
			Playback,
			Entry,
			Training,
			EnhanceWeapon,
			PointExchange,

			//ハロウィンイベント
			HelloweenEnhanceCostume,
			HelloweenEnhanceWeapon,
		}

		/// <summary>
		/// Same numbering rule: _08 has value 8 and reads titlebase_08, giving nine slots, 0 to 8.
		/// </summary>
		public enum BG
		{
			None = 0,
			_01,
			_02,
			_03,
			_04,
			_05,
			_06,
			_07,
			_08,
		}

		#endregion Definition enum

		#region Field

		// ハロウィンイベント強化の種別
		private const int HalloweenEnhanceType = 1021;

		[UnityEngine.SerializeField]
		private RawImageEx m_uiTitleBG;
		
		[UnityEngine.SerializeField]
		private RawImageEx m_uiTitle;

		/// <summary>
		/// Indexed by (int)BG, one slot per member.
		/// </summary>
		private UnityEngine.Rect[] m_bgUVs;

		/// <summary>
		/// Indexed by (int)Title, one slot per member.
		/// </summary>
		private UnityEngine.Rect[] m_titleUVs;

		#endregion Field

		#region Method

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// 初期化
			base.InitializeFromLayout(layout, uvMan);

			// UVアニメのための準備
			var sb = new System.Text.StringBuilder(20);

			// タイトルテロップ
			m_titleUVs = new UnityEngine.Rect[(int)System.Enum.GetNames(typeof(Title)).Length];
			// D2 pads to two digits, so i = 5 builds title_05; None at index 0 reads title_00.
			for (int i = 0; i < m_titleUVs.Length; i++)
			{
				sb.Clear();
				sb.AppendFormat("title_{0:D2}", i);
				TexUVData texUVData = uvMan.GetUVData(sb.ToString());
				// A missing texture entry gets a zero-size rect, so that title draws nothing
				// instead of failing.
				if (texUVData != null)
					m_titleUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUVData);
				else
					m_titleUVs[i] = new UnityEngine.Rect(0, 0, 0, 0);
			}

			// 台座
			m_bgUVs = new UnityEngine.Rect[(int)System.Enum.GetNames(typeof(BG)).Length];
			// Built the same way as the title table, with names titlebase_00 to titlebase_08.
			for (int i = 0; i < m_bgUVs.Length; i++)
			{
				sb.Clear();
				sb.AppendFormat("titlebase_{0:D2}", i);
				TexUVData texUVData = uvMan.GetUVData(sb.ToString());
				if (texUVData != null)
					m_bgUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUVData);
				else
					m_bgUVs[i] = new UnityEngine.Rect(0, 0, 0, 0);
			}

			// なし
			SetTitle(Title.None, BG.None);
			// Both tables are built and the display is reset to None before this returns.
			return true;
		}

		// 表示を切り替える
		public void SetTitle(UIAssetManager.Type _menu, int[] _args = null)
		{
			// タイトル・台座の取得
			Title title = GetTitle(_menu, _args);
			// The pedestal depends only on the chosen title.
			BG BG = GetBG(title);

			// 設定
			SetTitle(title, BG);
		}

		// 表示を切り替える (強化画面: 強化対象 0:衣装 1:武器 を指定、通常強化)
		public void SetTitle(UIAssetManager.Type _menu, int _target)
		{
			// The second element 0 is not HalloweenEnhanceType, so this is always normal
			// enhancement; for example, _target 1 on Type.Enhance gives EnhanceWeapon and BG._02.
			SetTitle(_menu, new int[] { _target, 0 });
		}

		// 表示を切り替える
		public void SetTitle(Title _title, BG _bg)
		{
			// Returns early while either image or either table is unset.
			if (m_uiTitle == null) return;
			if (m_uiTitleBG == null) return;
			if (m_titleUVs == null) return;
			if (m_bgUVs == null) return;

			// _title and _bg must be defined members, since each array has exactly one slot per
			// member.
			m_uiTitle.uvRect = m_titleUVs[(int)_title];
			m_uiTitleBG.uvRect = m_bgUVs[(int)_bg];
		}

		// 対象メニュー取得の補助
		private Title GetTitle(UIAssetManager.Type menu, int[] _args)
		{
			// Screens listed with no title and any unlisted type both give None, which GetBG turns
			// into BG.None.
			switch (menu)
			{
				//--------------------------------------------------------------

				case UIAssetManager.Type.StageSelect:
				case UIAssetManager.Type.Profile:
				case UIAssetManager.Type.QuestSelect:
				case UIAssetManager.Type.WorldSelect:
				case UIAssetManager.Type.FriendSelect:
					// 何もなし
					return Title.None;

				//--------------------------------------------------------------

				case UIAssetManager.Type.StrategySelect:
					return Title.Strategy;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Formation2:
					return Title.Formation;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Enhance:
				case UIAssetManager.Type.EnhanceSelect:
				case UIAssetManager.Type.EnhanceConfirm:
				case UIAssetManager.Type.EnhanceResult:
					// Expects _args as [target, enhanceType]; with null or fewer than two
					// elements, it stays None. Target 0 is costume and any other value is weapon:
					// [0, HalloweenEnhanceType] gives HelloweenEnhanceCostume and BG._06.
					Title enhanceTitle = Title.None;
					// 強化画面の時は、強化対象を指す引数が有るはず
					if (_args != null && 2 <= _args.Length)
					{
						int target = _args[0];
						int enhanceType = _args[1];
						switch (enhanceType)
						{
							// ハロウィンイベント強化
							case HalloweenEnhanceType:
								{
									// ハロウィンイベント
									if (target == 0)
									{
										enhanceTitle = Title.HelloweenEnhanceCostume;
									}
									else
									{
										enhanceTitle = Title.HelloweenEnhanceWeapon;
									}

									break;
								}

							// Any enhanceType other than HalloweenEnhanceType is treated as normal
							// enhancement.
							default:
								{
									// 通常強化
									if (target == 0)
									{
										enhanceTitle = Title.EnhanceCostume;
									}
									else
									{
										enhanceTitle = Title.EnhanceWeapon;
									}
									break;
								}
						}
					}
					return enhanceTitle;

				//--------------------------------------------------------------

				case UIAssetManager.Type.EquipChange:
					return Title.Equipment;

				//--------------------------------------------------------------

				case UIAssetManager.Type.CrystalChange:
					return Title.Crystal;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Student:
				case UIAssetManager.Type.StudentCharacterSelect:
				case UIAssetManager.Type.Salary:
				case UIAssetManager.Type.SalaryDirection:
				case UIAssetManager.Type.SalaryConfirm:
				case UIAssetManager.Type.SalaryDetail:
				case UIAssetManager.Type.MemberList:
				case UIAssetManager.Type.MemberConfirm:
				case UIAssetManager.Type.MemberComment:
				case UIAssetManager.Type.Album:
				case UIAssetManager.Type.AlbumList:
				case UIAssetManager.Type.AlbumEpisode:
				case UIAssetManager.Type.AlbumResult:
					return Title.Student;

				//--------------------------------------------------------------

				case UIAssetManager.Type.TrainingRoot:
				case UIAssetManager.Type.TrainingCharacterSelect:
				case UIAssetManager.Type.TrainingSelect:
				case UIAssetManager.Type.TrainingSupportSelect:
				case UIAssetManager.Type.TrainingResult:
					return Title.Training;

				//--------------------------------------------------------------

				case UIAssetManager.Type.ClotheChange:
					return Title.Closet;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Shop:
					return Title.Shop;

				//--------------------------------------------------------------

				case UIAssetManager.Type.ShopMC:
				case UIAssetManager.Type.ShopMCConfirmAge:
					return Title.MCShop;

				//--------------------------------------------------------------

				case UIAssetManager.Type.ShopPtExchange:
				case UIAssetManager.Type.ShopPtTop:
					return Title.PointExchange;

				//--------------------------------------------------------------

				case UIAssetManager.Type.ItemList:
					return Title.ItemList;

				//--------------------------------------------------------------

				case UIAssetManager.Type.PresentBox:
					return Title.PresentBox;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Friend:
					return Title.Friend;

				//--------------------------------------------------------------

				case UIAssetManager.Type.CheerComment:
					return Title.CheerComment;

				//--------------------------------------------------------------

				case UIAssetManager.Type.UserProfile:
					return Title.UserProfile;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Config:
					return Title.Config;

				//--------------------------------------------------------------

				case UIAssetManager.Type.TermsList:
					return Title.Terms;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Playback:
				case UIAssetManager.Type.PlaybackPlay:
					return Title.Playback;

				//--------------------------------------------------------------

				case UIAssetManager.Type.Entry:
					return Title.Entry;

				default:
					// 何もなし
					return Title.None;
			}
		}

		// 背景取得の補助
		private BG GetBG(Title title)
		{
			// None, Gacha and any unlisted title give BG.None, and _05 is never returned here;
			// GetTitle never produces Gacha, so it only appears through SetTitle(Title, BG).
			switch (title)
			{
				case Title.Equipment:
				case Title.Student:
				case Title.Closet:
					return BG._01;

				case Title.Strategy:
				case Title.Formation:
				case Title.EnhanceCostume:
				case Title.EnhanceWeapon:
					return BG._02;

				case Title.Shop:
				case Title.MCShop:
				case Title.ItemList:
				case Title.PresentBox:
				case Title.Friend:
				case Title.CheerComment:
				case Title.UserProfile:
				case Title.Config:
				case Title.Terms:
				case Title.Playback:
				case Title.Entry:
				case Title.PointExchange:
					// Training alone uses _03, while this larger group of screens shares _04.
					return BG._04;

				case Title.Training:
					return BG._03;
				
				case Title.HelloweenEnhanceCostume:
					return BG._06;

				case Title.HelloweenEnhanceWeapon:
					return BG._07;

				case Title.Crystal:
					return BG._08;


				default:
					// 何もなし
					return BG.None;
			}
		}

		#endregion Method
	}
}
