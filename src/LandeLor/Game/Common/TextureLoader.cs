/*
 * Caches texture resources keyed by type, main index and sub index, and loads them one at a time
 * through GameAssetManager. Load finds or creates the shared TexResInfo, queues it if it is
 * neither loaded nor loading, and returns a new handle. Update issues the first queued load
 * whenever the asset manager is idle, and Co_FinishLoad sorts the returned objects into that info.
 * When the last handle is disposed, TexResInfo.Release calls Unload, which drops the entry from
 * the map and queues its asset id for unloading on the next Update.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// [テクスチャ]読み込みクラス
    /// </summary>
    public class TextureLoader : LanbeTix.SingletonBehaviour<TextureLoader>
    {
        //================================================================
        /// 列挙対
        //================================================================
        public enum TextureType
        {
            Illegal = 1,
            Tips = 0,
            Character = 1,              //キャラクター
            Weapon,                     //武器
            Costume,                    //衣装
            Accesory,                   //アクセ
            Wing,                       //ウィング
            ClosetCostume,              //洋服
            ClosetAccessory,            //アクセ
            Profile,                    //プロフィールカード
            Album,                      //思い出アルバム
            GachaComeOn,                   //ガチャ画面（キーキャラコメント）
            GachaBG,                    //ガチャ画面（背景テクスチャ）
            GachaTitle,                 //ガチャ画面（タイトル）
            Training,                   //キャラクターステ画面
            Item,                       //アイテム表示
            Material,                   //マテリアル
            Crystal,                    //クリスタル
            QuestTitle,                 //クエストタイトル
            QuestButton,                //クエスト
            AlbumEntry,                 //アルバムエントリーバナー
            LoadingChara,               //ロードキャラ
            PlaceName,                  //クエスト場所名
            EventDetailBG,              //イベント詳細画面背景
            EventDetailTitle,           //イベント詳細画面タイトルロゴ
            EventDetailHighScoreReward, //イベント詳細画面ハイスコア報酬
            ShopMCPanel,                //ショップMC専用テクスチャ
            ShopMCButton,               //ショップMC専用ボタンテクスチャ
            Title,                      //タイトルロゴなど
            RecordEventImage,           //記録覚醒リストお題専用画像
            PvpClass,                   //PVPプレイヤー階級表示
            ExchangeShop,               //交換所専用表示
            BigEventBg,                 //ハウスイベント専用背景
            MenuBg,                     //ハウスEXレイヤー背景
            TeamEditBG,                 //チーム編成UI
            TeamEditBGButton,           //チーム編成UIのボタン
            Wallpaper,					//壁紙
            Motion,						//モーション
        }

        //キャラ
        public enum CharaPackType
        {
            Icon,
            IDIcon,
            IconMini,
            IconMiniOn,
            IconMiniOff,
        }

        public enum PachType
        {
            S,
            M,
            L,
        }

        //================================================================
        /// メンバ変数
        //================================================================
        private Dictionary<TextureType, GameAssetManager.FileType> m_convertDic;
        /// <summary>
        /// Three-level map from type to mainIndex to subIndex to info; one info is shared by every
        /// handle with the same key.
        /// </summary>
        private Dictionary<TextureType, Dictionary<int, Dictionary<int, TexResInfo>>> m_resourceMap = new Dictionary<TextureType, Dictionary<int, Dictionary<int, TexResInfo>>>();

        /// <summary>
        /// The info whose load is in flight, at most one at a time. It is cleared by Co_FinishLoad
        /// or when the info is unregistered.
        /// </summary>
        private TexResInfo m_loadingResInfo = null;

        /// <summary>
        /// Infos still to load, in request order; Load keeps it free of duplicates.
        /// </summary>
        private List<TexResInfo> m_loadWaitingList = new List<TexResInfo>();
        /// <summary>
        /// Asset ids from Unload, released at the start of the next Update.
        /// </summary>
        private List<int> m_unloadWaitingList = new List<int>();

        //================================================================
        /// Unityオーバーライド
        //================================================================
        protected override void Awake()
        {
            base.Awake();

            // Update looks up the asset file type here for every load it issues, so each
            // TextureType passed to Load needs an entry.
            m_convertDic = new Dictionary<TextureType, GameAssetManager.FileType>();
            m_convertDic.Add(TextureType.Tips, GameAssetManager.FileType.Tex_Manu_Tips);
            m_convertDic.Add(TextureType.Illegal, GameAssetManager.FileType.Tex_Menu_CharaPack);
            m_convertDic.Add(TextureType.Weapon, GameAssetManager.FileType.Tex_Menu_Weapon);
            m_convertDic.Add(TextureType.Costume, GameAssetManager.FileType.Tex_Menu_Costume);
            m_convertDic.Add(TextureType.Accesory, GameAssetManager.FileType.Tex_Menu_Accessory);
            m_convertDic.Add(TextureType.Wing, GameAssetManager.FileType.Tex_Menu_Wing);
            m_convertDic.Add(TextureType.ClosetCostume, GameAssetManager.FileType.Tex_Menu_ClosetCostume);
            m_convertDic.Add(TextureType.ClosetAccessory, GameAssetManager.FileType.Tex_Menu_ClosetAccessory);
            m_convertDic.Add(TextureType.Profile, GameAssetManager.FileType.Tex_Menu_Profile);
            m_convertDic.Add(TextureType.Album, GameAssetManager.FileType.Tex_Menu_Album);
            m_convertDic.Add(TextureType.GachaComeOn, GameAssetManager.FileType.Tex_Menu_Gacha);
            m_convertDic.Add(TextureType.GachaBG, GameAssetManager.FileType.Tex_Menu_GachaChara);
            m_convertDic.Add(TextureType.GachaTitle, GameAssetManager.FileType.Tex_Menu_GachaTitle);
            m_convertDic.Add(TextureType.Training, GameAssetManager.FileType.Tex_Menu_Training);
            m_convertDic.Add(TextureType.Item, GameAssetManager.FileType.Tex_Menu_Item);
            m_convertDic.Add(TextureType.Material, GameAssetManager.FileType.Tex_Menu_Material);
            m_convertDic.Add(TextureType.Crystal, GameAssetManager.FileType.Tex_Menu_Crystal);
            m_convertDic.Add(TextureType.QuestTitle, GameAssetManager.FileType.Tex_Menu_QuestTitle);
            m_convertDic.Add(TextureType.QuestButton, GameAssetManager.FileType.Tex_Menu_QuestButton);
            m_convertDic.Add(TextureType.AlbumEntry, GameAssetManager.FileType.Tex_Menu_AlbumEntry);
            m_convertDic.Add(TextureType.LoadingChara, GameAssetManager.FileType.Tex_Menu_LoadingChara);
            m_convertDic.Add(TextureType.PlaceName, GameAssetManager.FileType.Tex_Menu_PlaceName);
            m_convertDic.Add(TextureType.EventDetailBG, GameAssetManager.FileType.Tex_Menu_EventDetailBG);
            m_convertDic.Add(TextureType.EventDetailTitle, GameAssetManager.FileType.Tex_Menu_EventDetailTitle);
            m_convertDic.Add(TextureType.EventDetailHighScoreReward, GameAssetManager.FileType.Tex_Menu_EventDetailHighScoreReward);
            m_convertDic.Add(TextureType.ShopMCPanel, GameAssetManager.FileType.Tex_Menu_ShopMCPanel);
            m_convertDic.Add(TextureType.ShopMCButton, GameAssetManager.FileType.Tex_Menu_ShopMCButton);
            m_convertDic.Add(TextureType.Title, GameAssetManager.FileType.Tex_Menu_Title);
            m_convertDic.Add(TextureType.RecordEventImage, GameAssetManager.FileType.Tex_Menu_Record);
            m_convertDic.Add(TextureType.PvpClass, GameAssetManager.FileType.Tex_Menu_PvpClass);
            m_convertDic.Add(TextureType.ExchangeShop, GameAssetManager.FileType.Tex_Menu_ExchangeShop);
            m_convertDic.Add(TextureType.BigEventBg, GameAssetManager.FileType.Tex_Menu_BigEventBg);
            m_convertDic.Add(TextureType.MenuBg, GameAssetManager.FileType.Tex_Menu_MenuBg);
            m_convertDic.Add(TextureType.TeamEditBG, GameAssetManager.FileType.Tex_Menu_FormEditBG);
            m_convertDic.Add(TextureType.TeamEditBGButton, GameAssetManager.FileType.Tex_Menu_FormEditBGButton);
            m_convertDic.Add(TextureType.Wallpaper, GameAssetManager.FileType.Tex_Menu_Wallpaper);
            m_convertDic.Add(TextureType.Motion, GameAssetManager.FileType.Tex_Menu_Motion);
        }

        private void Update()
        {
            // Pending unloads are flushed first each frame, before any new load starts, and the
            // list is then emptied.
            for (int i = 0; i < m_unloadWaitingList.Count; ++i)
            {
                GameAssetManager.Instance.Unload(m_unloadWaitingList[i], true);
            }
            m_unloadWaitingList.Clear();

            // A new load starts only while the asset manager is idle, which serialises loads to at
            // most one issued per frame.
            if (!GameAssetManager.Instance.isLoading)
            {
                if (0 < m_loadWaitingList.Count)
                {
                    // Always the oldest entry, so loads run in request order apart from the
                    // entries Cancel removes.
                    var info = m_loadWaitingList[0];

                    m_loadingResInfo = info;
                    m_loadingResInfo.isLoading = true;

                    // The completion callback is set before Load so it is in place when the asset
                    // manager finishes; the returned id is stored for the later unload.
                    GameAssetManager.Instance.loadedCallback = Co_FinishLoad;
                    m_loadingResInfo.hashCode = GameAssetManager.Instance.Load(m_convertDic[m_loadingResInfo.type], m_loadingResInfo.mainIndex, m_loadingResInfo.subIndex);

                    // Removed only after the load is issued. The info is already marked loading,
                    // so Load will not queue it again meanwhile.
                    m_loadWaitingList.Remove(info);
                }
            }
        }



        //================================================================
        //! ロード中ゲッター
        //================================================================
        public bool isLoading
        {
            get
            {
                // Stays true until the queue is empty and the last in-flight load has completed or
                // been unregistered.
                if (m_loadingResInfo != null || m_loadWaitingList.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        //ロード：[テクスチャ]
        public TexHandle Load(TextureType type, int mainIndex)
        {
            // Shorthand for sub index 0.
            return Load(type, mainIndex, 0);
        }

        //ロード：[テクスチャ]
        public TexHandle Load(TextureType type, int mainIndex, int subIndex)
        {
            // Accessory and wing indices are rebuilt through DyConst.GetItemID from the item type
            // and (mainIndex % 4) + 1, which is 3 for mainIndex 10. The cache key uses the rebuilt
            // index, so inputs that map to the same id share one info.
            if (type == TextureType.Accesory || type == TextureType.Wing)
            {
                mainIndex = DyConst.GetItemID(DyConst.GetItemType(mainIndex), (mainIndex % 4) + 1);
            }

            TexResInfo resInfo = FindResourceInfo(type, mainIndex, subIndex);
            if (resInfo == null)
            {
                resInfo = RegistResourceInfo(type, mainIndex, subIndex);
            }

            // An info that is already loaded, in flight or queued is not queued again, so repeated
            // loads of one key share one asset load.
            if (!resInfo.isLoaded && !resInfo.isLoading && !m_loadWaitingList.Contains(resInfo))
            {
                m_loadWaitingList.Add(resInfo);
            }

            // Each call returns a new handle holding its own reference; the caller owns it and
            // gives the reference back with Dispose.
            TexHandle handle = new TexHandle(resInfo);

            return handle;
        }

        //アンロード
        public void Unload(TexResInfo resInfo)
        {
            if (resInfo == null)
            {
                return;
            }

            // The entry is dropped from the map, the queue and the in-flight slot, so a later Load
            // of the same key creates a fresh info. The asset id is released on the next Update.
            UnregistResourceInfo(resInfo);
            m_unloadWaitingList.Add(resInfo.hashCode);
        }

        //================================================================
        //! 現在オブジェクトの読み込みキャンセル
        //================================================================
        public void Cancel()
        {
            // Walks backward so removing an item does not skip the next one. Tips loads stay
            // queued, and the in-flight load is left to finish.
            for (int i = m_loadWaitingList.Count - 1; i >= 0; --i)
            {
                var info = m_loadWaitingList[i];
                if (info.type != TextureType.Tips)
                {
                    m_loadWaitingList.Remove(info);
                }
            }
        }



        //================================================================
        /// プライベートメソッド
        //================================================================
        //リソース情報検索
        private TexResInfo FindResourceInfo(TextureType _type, int _mainIndex, int _subIndex)
        {
            // Returns null when any level of the map lacks the key.
            TexResInfo resInfo = null;

            Dictionary<int, Dictionary<int, TexResInfo>> mainIndexDic = null;
            if (m_resourceMap.TryGetValue(_type, out mainIndexDic))
            {
                Dictionary<int, TexResInfo> subIndexDic = null;
                if (mainIndexDic.TryGetValue(_mainIndex, out subIndexDic))
                {
                    subIndexDic.TryGetValue(_subIndex, out resInfo);
                }
            }

            return resInfo;
        }

        //リソース情報登録
        private TexResInfo RegistResourceInfo(TextureType _type, int _mainIndex, int _subIndex)
        {
            TexResInfo resInfo = null;

            Dictionary<int, Dictionary<int, TexResInfo>> mainIndexDic = null;
            // Creates any missing level on the way down, so after this call the key always
            // resolves to an info; an existing info is returned unchanged.
            if (!m_resourceMap.TryGetValue(_type, out mainIndexDic))
            {
                mainIndexDic = new Dictionary<int, Dictionary<int, TexResInfo>>();
                m_resourceMap.Add(_type, mainIndexDic);
            }

            Dictionary<int, TexResInfo> subIndexDic = null;
            if (!mainIndexDic.TryGetValue(_mainIndex, out subIndexDic))
            {
                subIndexDic = new Dictionary<int, TexResInfo>();
                mainIndexDic.Add(_mainIndex, subIndexDic);
            }

            if (!subIndexDic.TryGetValue(_subIndex, out resInfo))
            {
                // New infos start unloaded with zero references; the handle that Load creates adds
                // the first one.
                resInfo = new TexResInfo();
                resInfo.type = _type;
                resInfo.mainIndex = _mainIndex;
                resInfo.subIndex = _subIndex;
                subIndexDic.Add(_subIndex, resInfo);
            }

            return resInfo;
        }

        //リソース情報登録解除
        private bool UnregistResourceInfo(TexResInfo _resInfo)
        {
            Dictionary<int, Dictionary<int, TexResInfo>> mainDic = null;
            if (m_resourceMap.TryGetValue(_resInfo.type, out mainDic))
            {
                Dictionary<int, TexResInfo> subDic = null;
                if (mainDic.TryGetValue(_resInfo.mainIndex, out subDic))
                {
                    // The queue and the in-flight slot are touched only when the key's entry was
                    // actually removed from the map.
                    if (subDic.Remove(_resInfo.subIndex))
                    {
                        // Clearing the in-flight slot makes Co_FinishLoad ignore the objects when
                        // this load completes.
                        if (m_loadingResInfo == _resInfo)
                        {
                            m_loadingResInfo = null;
                        }

                        if (m_loadWaitingList.Contains(_resInfo))
                        {
                            m_loadWaitingList.Remove(_resInfo);
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        //================================================================
        //! コルーチン
        //================================================================
        //ロード処理終了時
        private IEnumerator Co_FinishLoad(UnityEngine.Object[] objs)
        {
            // Objects are stored only while an info is still in flight; otherwise the whole result
            // is ignored.
            if (m_loadingResInfo != null)
            {
                for (int i = 0; i < objs.Length; ++i)
                {
                    var obj = objs[i];

                    if (obj is TextAsset)
                    {
                        var data = obj as TextAsset;
                        if (m_loadingResInfo.uvMgr == null)
                        {
                            m_loadingResInfo.uvMgr = new TexUVListManager();
                        }
                        // Every TextAsset adds its bytes to one UV list manager, which is created
                        // on first use.
                        m_loadingResInfo.uvMgr.Add(data.bytes, null);
                    }
                    else if (obj is Texture)
                    {
                        // Textures and materials are sorted by name suffix; names that match none
                        // of the checked suffixes are ignored.
                        if (obj.name.EndsWith("_add"))
                        {
                            m_loadingResInfo.textureAdd = (Texture)obj;
                        }
                        else if (obj.name.EndsWith("_base"))
                        {
                            // _base is the main texture and is also kept as textureBsse.
                            m_loadingResInfo.texture = (Texture)obj;
                            m_loadingResInfo.textureBsse = (Texture)obj;
                        }
                        else if (obj.name.EndsWith("_mask"))
                        {
                            m_loadingResInfo.textureMask = (Texture)obj;
                        }
                    }
                    else if (obj is Material)
                    {
                        if (obj.name.EndsWith("_add"))
                        {
                            m_loadingResInfo.matAdd = (Material)obj;
                        }
                        else if (obj.name.EndsWith("_mul"))
                        {
                            m_loadingResInfo.matMul = (Material)obj;
                        }
                    }
                }

                // Freeing the in-flight slot lets isLoading turn false once the queue is empty.
                m_loadingResInfo.isLoaded = true;
                m_loadingResInfo.isLoading = false;
                m_loadingResInfo = null;
            }

            yield break;
        }
    }
}
