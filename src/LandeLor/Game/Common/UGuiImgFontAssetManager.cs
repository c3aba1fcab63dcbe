#if !DISABLE_IMGFONT
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LanbeTix;

namespace LandeLor.Game.Common
{
	public class UGuiImgFontAssetManager : SingletonBehaviour<UGuiImgFontAssetManager>
	{
		//外字定義を追加する場合はここに記載
		static readonly extChara[] extCharaList = new extChara[]{
			new extChara("pt",33870),	//ぽいんと
			new extChara("out",36989),	//アウト
			new extChara("max",25898),	//ＭＡＸ
			new extChara("up",36943),	//だめ↑
			new extChara("down",36944),	//だめ↓
			new extChara("EndDummy",0)
		};

		public enum eImgFontSet {
			//タイトル：イベントメインHUD
			event_common_font,
			//バトルハードコード
			pvp_battle_damage1_font,
			pvp_battle_damage2_font,
			//ユニット・ガチャ・クエスト画面の共通
			common_font,
			pvp_common_font,
			//最後に表示アセットの最大数を格納する
			Num,
			//未使用
			None = -1
		};

		public class TexUVData
		{
			public string name;
			public float u;
			public float v;
			public float width;
			public float height;
			public int iX;
			public int iY;
			public int iWidth;
			public int iHeight;
		}

		public struct extChara
		{
			public string strExt;
			public int ExtCharaNo;
			public extChara(string _s,int _c)
			{
				strExt = _s;
				ExtCharaNo = _c;
			}
		}

		public class loadAssets
		{
			readonly List<Object> settingObjList;
			UGuiImgFontSetting m_imgfont_setting;
			public loadAssets( Object[] _objlist , int _loadHash )
			{
				settingObjList = new List<Object>(_objlist);
				loadHash = _loadHash;
			}
			public int loadHash
			{
				get;
				set;
			}
			public UGuiImgFontSetting uGuiFontSetting
			{
				get
				{
					if(null == m_imgfont_setting)
					{
						foreach(var settinf_objs in settingObjList)
						{
							if(settinf_objs.name.CompareTo("FontSetting") == 0)
							{
								m_imgfont_setting = settinf_objs as UGuiImgFontSetting;
								break;
							}
						}
					}
					return m_imgfont_setting;
				}
			}
			public Object GetAssetObject(string _name)
			{
				foreach(var setting_obj in settingObjList)
				{
					if(setting_obj.name.CompareTo(_name) == 0)
					{
						return setting_obj;
					}
				}
				return null;
			}
		}
		static Dictionary<string, int> fontCharacter;
		Dictionary<eImgFontSet,loadAssets> m_imgFontSettings = new Dictionary<eImgFontSet, loadAssets>();
		bool m_b_woking = false;
		UnityEngine.Object[] m_loaded_objects = null;

		#region interface
		//==================================================================
		public static void CreateManager(Transform _parent)
		{
			GameObject obj = new GameObject("UGuiImgFontAssetManager");
			obj.transform.SetParent(_parent);
			obj.AddComponent<UGuiImgFontAssetManager>();
		}
		//==================================================================
		#region static
		public static int GetCharaNo(string _strIdentifier)
		{
			int r_No=0;
			switch(_strIdentifier)
			{
				case "00":
					r_No = 48;	//'0'
					break;

				case "01":
					r_No = 49;	//'1'
					break;

				case "02":
					r_No = 50;	//'2'
					break;

				case "03":
					r_No = 51;	//'3'
					break;

				case "04":
					r_No = 52;	//'4'
					break;

				case "05":
					r_No = 53;	//'5'
					break;

				case "06":
					r_No = 54;	//'6'
					break;

				case "07":
					r_No = 55;	//'7'
					break;

				case "08":
					r_No = 56;	//'8'
					break;

				case "09":
					r_No = 57;	//'9'
					break;

				case "space":
					r_No = 32;	//' '
					break;

				case "rank":
					r_No = 20301;	//'位'
					break;

				default:
				{
					for(int i=0;i < extCharaList.Length; i++)
					{
						if(_strIdentifier.CompareTo(extCharaList[i].strExt) == 0)
						{
							r_No = extCharaList[i].ExtCharaNo;
							break;
						}
					}
					break;
				}
			}
			return r_No;
		}

		public static extChara GetExtCharaInfo(string _strIdentifier)
		{
			for(int i=0;i < extCharaList.Length; i++)
			{
				if(_strIdentifier.CompareTo(extCharaList[i].strExt) == 0)
				{
					return extCharaList[i];
				}
			}

			return extCharaList[extCharaList.Length-1];
		}
		#endregion
		//==================================================================
		#region public
		//==================================================================
		public void LoadStart(eImgFontSet _e_font , UnityEngine.Events.UnityAction<UGuiImgFontSetting> _end_callback = null)
		{
			StartCoroutine(co_loadstart(_e_font,_end_callback));
		}
		//==================================================================
		//開放
		//==================================================================
		public void Release()
		{
			foreach(var kv in m_imgFontSettings)
			{
				//ロード中にシーンが切り替わる可能性を考慮してそのままリリースする（強制でUnloadする）
				GameAssetManager.Instance.Unload(kv.Value.loadHash, true);
			}
			m_imgFontSettings.Clear();
		}
		//==================================================================
		//ロード済みかの確認
		//==================================================================
		public bool IsLoaded(eImgFontSet _e_font)
		{
			return m_imgFontSettings.ContainsKey(_e_font);
		}
		//==================================================================
		#endregion
		//==================================================================
		#region private
		IEnumerator co_loadstart(eImgFontSet _e_font , UnityEngine.Events.UnityAction<UGuiImgFontSetting> _end_callback)
		{
			if(!IsLoaded(_e_font)) {
				//ロード終了チェック
				while(GameAssetManager.Instance.isLoading || m_b_woking)
					yield return null;

				if(!IsLoaded(_e_font)) {

				//作業中を設定
				m_b_woking = true;

				//ロード開始
				GameAssetManager.Instance.loadedCallback = Co_LoadedSettings;
				m_loaded_objects = null;
				var hash = GameAssetManager.Instance.Load(GameAssetManager.FileType.UGuiImgFont,(int)_e_font);

				//ロード終了チェック
				while(GameAssetManager.Instance.isLoading)
					yield return null;

				if(m_loaded_objects != null)
				{
					m_imgFontSettings.Add(_e_font,new loadAssets(m_loaded_objects,hash));
				}
				}
			}

			if(_end_callback != null)
				_end_callback(IsLoaded(_e_font) ? m_imgFontSettings[_e_font].uGuiFontSetting : null);

			//終了設定
			m_b_woking = false;
		}

		IEnumerator Co_LoadedSettings( Object[] objlist )
		{
			m_loaded_objects = objlist;
			yield return null;
		}
		#endregion
		//==================================================================
		#endregion
	}
}
#endif
