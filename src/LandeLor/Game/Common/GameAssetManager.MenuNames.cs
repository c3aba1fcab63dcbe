/*
 * Turns an ArgInfo into the relative asset path for each FileType. The loader hashes that path as
 * its cache key and resolves it against storage or the file server. Most builders put zero-padded
 * numbers from mainIndex, subIndex and sometimes args into a fixed folder pattern; others index
 * small name tables or ask another manager for a bundle name. Changing a pattern changes both the
 * file that is fetched and the hash callers get back, so stored copies and cached hashes under the
 * old path no longer match.
 */
using UnityEngine;
using LandeLor.Game.Dy;
using LanbeTix;


namespace LandeLor.Game.Common
{
	/// <summary>
	/// テスト用アセット管理クラス(シングルトンのまま実装はヤバいかも)
	/// </summary>
	public partial class GameAssetManager : SingletonBehaviour<GameAssetManager>
	{
		/// <summary>
		/// Cloth size letters, indexed by args[0] in the high-quality costume mesh path. Valid
		/// indices are 0 to 2.
		/// </summary>
		private static readonly string[] s_ClothSizeNameTable = new string[]{ "s", "m", "l" };

		/// <summary>
		/// Indexed by subIndex in MakePath_CharaAnim. With 13 entries, subIndex must be 0 to 12.
		/// </summary>
		private static readonly string[] mCharaAnimNames = new string[]{ "battle", "facial", "school", "team", "dressup", "gacha", "training", "menufacial", "gacha_top", "pvp_vs", "pvp_formation", "pvp_result", "team_edit" };

		/// <summary>
		/// Indexed by subIndex for medal and PvP class images. Valid indices are 0 to 2.
		/// </summary>
		private static readonly string[] mSizeNames = new string[]{ "s", "m", "l" };

		// クエストフォルダ名
		private static readonly string[] s_questTbl = new string[]{ "n", "d", "v", "t", "e", "p", "f", "u", "b", "c" };

		// ノーマルクエストチャプタ名toファイル名
		private static readonly string[] s_questNormalTbl = new string[]{ "ne", "n", "nh" };

		/// <summary>
		/// Adds level minus one, clamped to 0..2, to the base index. For example, base 1000 at
		/// level 5 gives 1002, and level 0 gives 1000.
		/// </summary>
		public static int MakeWeaponAssetIndex(int weapon_type_index, int level)
		{
			// レベルに応じて武器アセットが切り替わる(xxxxxx1 / xxxxxx2 / xxxxxx3)
			return weapon_type_index + Mathf.Clamp(level - 1, 0, 2);
		}

		/// <summary>
		/// バトル背景
		/// </summary>
		private static string MakePath_BgBattle(ArgInfo ai)
		{
			// {0:D4} pads to at least four digits, so mainIndex 12 gives bg_battle/0012. Larger
			// numbers are not truncated.
			return string.Format("bg_battle/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// 放課後スクール背景メッシュ
		/// </summary>
		private static string MakePath_BgSchoolMesh(ArgInfo ai)
		{
			return string.Format("bg_school_mesh/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// 放課後スクール背景テクスチャ
		/// </summary>
		private static string MakePath_BgSchoolTex(ArgInfo ai)
		{
			// Example: mainIndex 3 and subIndex 15 give bg_school_tex/0003_0015.
			return string.Format("bg_school_tex/{0:D4}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// 放課後スクール背景2D
		/// </summary>
		private static string MakePath_BgSchool2D(ArgInfo ai)
		{
			return string.Format("bg_2d/{0:D4}", ai.mainIndex);
		}


		/// <summary>
		/// キャラクター個人アセット
		/// </summary>
		private string MakePath_CharaPersonalTex(ArgInfo ai)
		{
			return string.Format("chara/h/fa/ch{0:D4}_f", ai.mainIndex);
		}

		/// <summary>
		/// キャラクター被りモノ
		/// </summary>
		private string MakePath_CharaHead(ArgInfo ai)
		{
			// Only the quality folder differs between the branches. Any quality other than High
			// goes to the l folder.
			return (ai.quality == AssetQuality.High) ?
				string.Format("chara/h/hd/ch{0:D4}_h{1:D4}", ai.mainIndex, ai.subIndex) :
					string.Format("chara/l/hd/ch{0:D4}_h{1:D4}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// コスチュームメッシュ
		/// </summary>
		private string MakePath_CharaCostumeMesh(ArgInfo ai)
		{
			// High quality reads args[0] as a cloth size index and args[1] as a plain number, so
			// it needs both; low quality ignores args. Example: mainIndex 3, subIndex 12 and args
			// {1, 2} give chara/h/csm/ch0003_c0012_m_2.
			return (ai.quality == AssetQuality.High) ?
				string.Format("chara/h/csm/ch{0:D4}_c{1:D4}_{2}_{3}", ai.mainIndex, ai.subIndex, s_ClothSizeNameTable[ai.args[0]], ai.args[1]) :
					string.Format("chara/l/csm/ch{0:D4}_c{1:D4}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// コスチュームテクスチャ
		/// </summary>
		private string MakePath_CharaCostumeTex(ArgInfo ai)
		{
			// Both branches read args[0] as a two-digit level, so args must be non-null here even
			// for low quality.
			return (ai.quality == AssetQuality.High) ?
				string.Format("chara/h/cst/ch{0:D4}_c{1:D4}_lv{2:D2}", ai.mainIndex, ai.subIndex, ai.args[0]) :
					string.Format("chara/l/cst/ch{0:D4}_c{1:D4}_lv{2:D2}", ai.mainIndex, ai.subIndex, ai.args[0]);
		}
		/// <summary>
		/// 汎用イベント
		/// </summary>
		private string MakePath_CharaEvent(ArgInfo ai)
		{
			return string.Format("chara_event/ce{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// バトル用キャラクタークリ用追加アニメ
		/// </summary>
		private string MakePath_CharaAnim(ArgInfo ai)
		{
			// Example: mainIndex 5 and subIndex 1 give charaanim/ch0005_facial.
			return string.Format("charaanim/ch{0:D4}_{1}", ai.mainIndex, mCharaAnimNames[ai.subIndex]);
		}

		/// <summary>
		/// バトル用キャラクターカットイン
		/// </summary>
		private string MakePath_BattleCharaCutScene(ArgInfo ai)
		{
			return string.Format("cutscene/ch{0:D4}_spsh_{1:D2}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// 武器切り替えのスペシャルシーン
		/// </summary>
		private string MakePath_BattleCutWeaponSPSH(ArgInfo ai)
		{
			return string.Format("cutscene/spsh/{0:D2}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// 武器
		/// </summary>
		private string MakePath_Weapon(ArgInfo ai)
		{
			return string.Format("weapon/we{0:D4}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// フライユニット
		/// </summary>
		private string MakePath_FlyUnit(ArgInfo ai)
		{
			return string.Format("flyunit/fu{0:D4}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// イベント
		/// </summary>
		private string MakePath_Event(ArgInfo ai, string folder)
		{
			// A negative subIndex selects the plain form; zero or more adds a character suffix.
			// Example: folder normaltalk, mainIndex 123 and subIndex 7 give
			// event/normaltalk/00000123_ch0007. Load(atype, index) passes subindex 0, so it
			// produces the _ch0000 form, not the plain one.
			if (ai.subIndex < 0)
			{
				return string.Format("event/{0}/{1:D8}", folder, ai.mainIndex);
			}
			else
			{
				return string.Format("event/{0}/{1:D8}_ch{2:D4}", folder, ai.mainIndex, ai.subIndex);
			}
		}

		/// <summary>
		/// ノーマルトーク
		/// </summary>
		private string MakePath_EventNormalTalk(ArgInfo ai)
		{
			return MakePath_Event(ai, "normaltalk");
		}

		/// <summary>
		/// スペシャルイベント
		/// </summary>
		private string MakePath_EventSpecial(ArgInfo ai)
		{
			return MakePath_Event(ai, "specialevent");
		}

		/// <summary>
		/// 出会い
		/// </summary>
		private string MakePath_EventMeeting(ArgInfo ai)
		{
			return MakePath_Event(ai, "meeting");
		}

		/// <summary>
		/// シングルコミュ
		/// </summary>
		private string MakePath_EventCommuSingle(ArgInfo ai)
		{
			return MakePath_Event(ai, "commusingle");
		}

		/// <summary>
		/// マルチコミュ
		/// </summary>
		private string MakePath_EventCommuMulti(ArgInfo ai)
		{
			return MakePath_Event(ai, "commumulti");
		}

		/// <summary>
		/// ショートイベント
		/// </summary>
		private string MakePath_EventShortEvent(ArgInfo ai)
		{
			return MakePath_Event(ai, "shortevent");
		}

		/// <summary>
		/// イベントモデル
		/// </summary>
		private string MakePath_EventModel(ArgInfo ai)
		{
			return string.Format("event_model/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// わちゃパピエフェクト(スクール)
		/// </summary>
		private string MakePath_SchoolFx(ArgInfo ai)
		{
			// The bundle name comes from DyFxManager for the given effect index.
			return string.Format("school_fx/{0}", DyFxManager.GetAssetBundleName(ai.mainIndex));
		}

		/// <summary>
		/// ノーマルトーク(スクール)
		/// </summary>
		private string MakePath_SchoolItem(ArgInfo ai)
		{
			return string.Format("school_item/{0}", DyEventItemManager.GetAssetBundleName(ai.mainIndex));
		}

		/// <summary>
		/// プロフィールアイコン
		/// </summary>
		private string MakePath_TexMenuProfile(ArgInfo ai)
		{
			return string.Format("texture/profile/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// アルバム共通キャラアイコン
		/// </summary>
		private string MakePath_TexMenuAlbum(ArgInfo ai)
		{
			return string.Format("texture/album/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// キャラクター入手情報画像
		/// </summary>
		private string MakePath_TexMenuCharaPack(ArgInfo ai)
		{
			return string.Format("texture/character_pack/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// 武器アイコン画像
		/// </summary>
		private string MakePath_TexMenuWeapon(ArgInfo ai)
		{
			// A seven-digit id plus a two-digit level from subIndex. For example, 1234567 at level
			// 3 gives texture/equipment/weapon/1234567_lv03.
			return string.Format("texture/equipment/weapon/{0:D7}_lv{1:D2}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// コスチュームアイコン画像
		/// </summary>
		private string MakePath_TexMenuCostume(ArgInfo ai)
		{
			return string.Format("texture/equipment/costume/{0:D7}_lv{1:D2}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// アクセサリーアイコン画像
		/// </summary>
		private string MakePath_TexMenuAccessory(ArgInfo ai)
		{
			return string.Format("texture/equipment/accessory/{0:D7}", ai.mainIndex);
		}

		/// <summary>
		/// ウイングアイコン画像
		/// </summary>
		private string MakePath_TexMenuWing(ArgInfo ai)
		{
			return string.Format("texture/equipment/wing/{0:D7}", ai.mainIndex);
		}

		/// <summary>
		/// 衣装箱アイコン画像
		/// </summary>
		private string MakePath_TexMenuClosetCostume(ArgInfo ai)
		{
			return string.Format("texture/equipment/closet_costume/{0:D7}_lv{1:D2}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// アクセサリ箱アイコン画像
		/// </summary>
		private string MakePath_TexMenuClosetAccessory(ArgInfo ai)
		{
			return string.Format("texture/equipment/closet_accessory/{0:D7}", ai.mainIndex);
		}

		/// <summary>
		/// ガチャ情報画像(各キャラクター1枚)
		/// </summary>
		private string MakePath_TexMenuGacha(ArgInfo ai)
		{
			return string.Format("texture/gacha/{0:D4}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		/// <summary>
		/// ガチャ情報画像
		/// </summary>
		private string MakePath_TexMenuGachaChara(ArgInfo ai)
		{
			return string.Format("texture/gacha_chara/{0:D4}", ai.mainIndex);
		}
		/// <summary>
		/// ガチャ情報タイトル画像
		/// </summary>
		private string MakePath_TexMenuGachaTitle(ArgInfo ai)
		{
			return string.Format("texture/gacha_title/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// トレーニング[入手方法]
		/// </summary>
		private string MakePath_TexMenuTraining(ArgInfo ai)
		{
			return string.Format("texture/training/{0:D4}", ai.mainIndex);
		}

		/// <summary>
		/// UIレイアウト
		/// </summary>
		private string MakePath_Layout(ArgInfo ai)
		{
			// mainIndex is cast to UIAssetManager.AssetBundle. LayoutTexture below uses the same
			// name with a _tex suffix, so both bundles of one layout use the same index.
			return string.Format("layout/{0}", UIAssetManager.GetAssetBundleName((UIAssetManager.AssetBundle)ai.mainIndex));
		}

		/// <summary>
		/// UIレイアウトのテクスチャ
		/// </summary>
		private string MakePath_LayoutTexture(ArgInfo ai)
		{
			return string.Format("layout/{0}_tex", UIAssetManager.GetAssetBundleName((UIAssetManager.AssetBundle)ai.mainIndex));
		}

		/// <summary>
		/// バナーレイアウト
		/// </summary>
		private string MakePath_BannerLayout(ArgInfo ai)
		{
			// Not padded: mainIndex 7 gives layout_banner/7, unlike most builders here.
			return string.Format("layout_banner/{0}", ai.mainIndex);
		}

		// データベース
		private string MakePath_Database(ArgInfo ai)
		{
			// Ignores every argument, so each Database request maps to the same path and cache
			// key.
			return "database/database_00000000";
		}

		// プレイヤー弾
		private string MakePath_PlayerBullet(ArgInfo ai)
		{
			return string.Format("bullet/{0:D2}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		// キャラクター攻撃演出(攻撃・スペシャル)
		private string MakePath_BattleCutScene(ArgInfo ai)
		{
			// Needs args with at least one entry; the short Load overloads pass null.
			return string.Format("cutscene/{0:D4}_{1:D4}_{2:D2}", ai.mainIndex, ai.subIndex, ai.args[0]);
		}

		// バトル用敵キャラクター
		private string MakePath_BattleEnemy(ArgInfo ai)
		{
			// args[0] becomes the third, four-digit part, so args must have at least one entry.
			return string.Format("enemy/{0:D2}_{1:D4}_{2:D4}", ai.mainIndex, ai.subIndex, ai.args[0]);
		}

		// バトル用敵キャラクター用子アセット
		private string MakePath_EnemyChildAsset(ArgInfo ai)
		{
			return string.Format("enemy/ea_00_{0:D4}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		// OpenEventリストア情報
		private string MakePath_OpenEventSettingAsset(ArgInfo ai)
		{
			return string.Format("open_event_setting/id_{0:D4}", ai.mainIndex);
		}

		// メインメニュー壁紙
		private string MakePath_TexMenuWallpaper(ArgInfo ai)
		{
			// Wallpaper, motion, exchange shop and formation background paths use the number
			// without padding.
			return string.Format("texture/wallpaper/{0}", ai.mainIndex);
		}

		// モーション広場
		private string MakePath_TexMenuMotion(ArgInfo ai)
		{
			return string.Format("texture/motion/{0}", ai.mainIndex);
		}

		// イベント詳細のBG
		private string MakePath_TexMenuEventDetailBG(ArgInfo ai)
		{
			return string.Format("texture/ev_det_bg/ev_det_bg_{0:D4}", ai.mainIndex);
		}

		// イベントタイトルのBG
		private string MakePath_TexMenuEventDetailTitle(ArgInfo ai)
		{
			return string.Format("texture/ev_det_top/ev_det_top_{0:D4}", ai.mainIndex);
		}

		// ハイスコア報酬リストのタイトル画像
		private string MakePath_TexMenuEventDetailHighScoreReward(ArgInfo ai)
		{
			return string.Format("texture/ev_btlsimu/reward_{0:D4}", ai.mainIndex);
		}

		// 困ったときのFAQ画像
		private string MakePath_TexMenuTips(ArgInfo ai)
		{
			return string.Format("texture/tips/{0:D4}", ai.mainIndex);
		}

		private string MakePath_TexMenuShopMCPanel(ArgInfo ai)
		{
			return string.Format("texture/saleset_shop_mc/mc_saleset_{0:D4}", ai.mainIndex);
		}

		private string MakePath_TexMenuShopMCButton(ArgInfo ai)
		{
			return string.Format("texture/com_m_saleset/com_m_saleset_{0:D4}", ai.mainIndex);
		}

		// 称号メダル
		private string MakePath_TexMenuTitle(ArgInfo ai)
		{
			// Example: mainIndex 8 and subIndex 2 give texture/medal_pack/0008_l.
			return string.Format("texture/medal_pack/{0:D4}_{1}", ai.mainIndex, mSizeNames[ai.subIndex]);
		}
		// 記録達成画像
		private string MakePath_TexMenuRecord(ArgInfo ai)
		{
			return string.Format("texture/ev_senseki_bnr/ev_senseki_bnr_{0:D4}", ai.mainIndex);
		}

		// 私服購入画面のif情報画像
		private string MakePath_TexMenuPvpClass(ArgInfo ai)
		{
			return string.Format("texture/pvp_class_pack/{0:D4}_{1}", ai.mainIndex, mSizeNames[ai.subIndex]);
		}

		// 交換ショップの時間制限画像
		private string MakePath_TexMenuExchangeShop(ArgInfo ai)
		{
			return string.Format("texture/shop_pt_ev_btn/shop_pt_ev_btn_{0}", ai.mainIndex);
		}

		// 大型イベートのバックグラウンド
		private string MakePath_TexMenuBigEventBg(ArgInfo ai)
		{
			// The main index is not padded, and subIndex is padded to three digits: 4 and 1 give
			// texture/big_event_bg/big_event_bg_4_001.
			return string.Format("texture/big_event_bg/big_event_bg_{0}_{1:D3}", ai.mainIndex, ai.subIndex);
		}

		private string MakePath_TexMenuMenuBg(ArgInfo ai)
		{
			// Padded to eight digits.
			return string.Format("texture/menu_bg/{0:D8}", ai.mainIndex);
		}

		// 編成編集画面背景
		private string MakePath_TexMenuFormEditBG(ArgInfo ai)
		{
			return string.Format("texture/formation_show_bg/formation_show_bg_{0}", ai.mainIndex);
		}

		// 編成編集画面背景ボタン
		private string MakePath_TexMenuFormEditBGButton(ArgInfo ai)
		{
			return string.Format("texture/formation_show_bg_button/formation_show_bg_button_{0}", ai.mainIndex);
		}

		private string MakePath_TexBattle(ArgInfo ai)
		{
			return string.Format("texture/battle/battle_{0:D4}", ai.mainIndex);
		}

		// クエスト情報
		private string MakePath_Quest(ArgInfo ai)
		{
			// mainIndex picks the folder letter from s_questTbl (0 to 9) and also chooses the
			// format below.
			string typePath = s_questTbl[ai.mainIndex];
			string path;
			switch (ai.mainIndex)
			{
				// Case 0 takes its prefix from s_questNormalTbl by args[4], so it needs five args.
				// Example: args {1, 2, 3, 4, 0} give quest/n/ne_01_002_0003_04.
				case 0:	path = string.Format("quest/{0}/{1}_{2:D2}_{3:D3}_{4:D4}_{5:D2}", typePath, s_questNormalTbl[ai.args[4]], ai.args[0], ai.args[1], ai.args[2], ai.args[3]); break;
                // Other types repeat the folder letter as the prefix and use four args. Example:
                // mainIndex 1 with {2, 3, 4, 5} gives quest/d/d_02_003_0004_05.
                default: path = string.Format("quest/{0}/{0}_{1:D2}_{2:D3}_{3:D4}_{4:D2}", typePath, ai.args[0], ai.args[1], ai.args[2], ai.args[3]); break;
			}
			return (path);
		}

		// セリフ
		private string MakePath_Message(ArgInfo ai)
		{
			// The sheet file name comes from MessageLoader, with the index cast to its sheet enum.
			return string.Format("message/{0}", MessageLoader.GetFileName((MessageLoader.eSheet)ai.mainIndex));
		}

		// アイテムアイコン画像
		private string MakePath_TexMenuItem(ArgInfo ai)
		{
			return string.Format("texture/item/{0:D7}", ai.mainIndex);
		}

		// 素材アイコン画像
		private string MakePath_TexMenuMaterial(ArgInfo ai)
		{
			return string.Format("texture/material/{0:D7}", ai.mainIndex);
		}

		// クリスタルアイコン画像
		private string MakePath_TexMenuCrystal(ArgInfo ai)
		{
			return string.Format("texture/crystal/{0:D7}", ai.mainIndex);
		}

		// クエストタイトル画像
		private string MakePath_TexMenuQuestTitle(ArgInfo ai)
		{
			return string.Format("texture/quest_title/{0:D4}_{1:D2}", ai.mainIndex, ai.subIndex);
		}

		// クエストボタン画像
		private string MakePath_TexMenuQuestButton(ArgInfo ai)
		{
			// Shares s_questTbl with MakePath_Quest, so mainIndex has the same 0 to 9 range.
			// subIndex gives the four-digit number.
			string typePath = s_questTbl[ai.mainIndex];
			string path = string.Format("texture/quest_button/{0}_{1:D4}", typePath, ai.subIndex);
			return (path);
		}
		// アルバム画像
		private string MakePath_TexMenuAlbumEntry(ArgInfo ai)
		{
			return string.Format("texture/album_entry/{0:D4}", ai.mainIndex);
		}
		// ローディング画面用キャラクター画像
		private string MakePath_TexMenuLoadingChara(ArgInfo ai)
		{
			return string.Format("texture/loading_chara/{0:D4}", ai.mainIndex);
		}

		// 場所名テンプレート画像
		private string MakePath_TexMenuPlaceName(ArgInfo ai)
		{
			return string.Format("texture/place_name/plc_{0:D4}", ai.mainIndex);
		}

		// メインメニュー情報
		private string MakePath_MenuSettingAsset(ArgInfo ai)
		{
			// The path uses the enum member's name. An index with no defined member makes ToString
			// return the number instead.
			DyConst.eMenuAssetBundleIndex index = (DyConst.eMenuAssetBundleIndex)ai.mainIndex;
			return string.Format("menu_setting/{0}", index.ToString());
		}
		// UGUI用ImageFont
		private string MakePath_UGuiImgFont(ArgInfo ai)
		{
			// Same naming rule as the menu setting path: member name, or the number if no member
			// is defined for it.
			UGuiImgFontAssetManager.eImgFontSet index = (UGuiImgFontAssetManager.eImgFontSet)ai.mainIndex;
			return string.Format("ugui_imgfont/{0}", index.ToString());
		}

		// PvP編成 グリッド表示用画像
		private string MakePath_PvpFormationGrid(ArgInfo ai)
		{
			// Example: mainIndex 1 and subIndex 20 give pvp_formation_grid/01_0020.
			return string.Format("pvp_formation_grid/{0:D2}_{1:D4}", ai.mainIndex, ai.subIndex);
		}

		// PvP編成 範囲表示用画像
		private string MakePath_PvpFormationRange(ArgInfo ai)
		{
			return string.Format("pvp_formation_range/{0:D4}", ai.mainIndex);
		}

	}
}
