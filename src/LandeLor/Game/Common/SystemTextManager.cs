/*
 * Keeps key/value text downloaded as a two-column CSV from the file server and serves lookups by
 * key. Create attaches the component to a root object and records it as Instance. Load clears the
 * table and starts a download whose rows are added once it arrives, with isLoading true until
 * then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.CSV;

namespace LandeLor.Game.Common
{
    //============================================================================================================================
    /// システムテキストバンク管理クラス
    //============================================================================================================================
    public class SystemTextManager : MonoBehaviour
    {
        private static SystemTextManager mInstance = null;
        public static SystemTextManager Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// True from Load until the coroutine finishes; lookups made in the meantime see an empty
        /// table.
        /// </summary>
        public bool isLoading { get; private set; }

        //システムテキストバンク用辞書
        private Dictionary<string, string> mTextDic;



        //================================================================
        /// ゲームオブジェクト追加処理
        //================================================================
        public static void Create(GameObject root)
        {
            mInstance = root.AddComponent<SystemTextManager>();
        }

        void Awake()
        {
            mTextDic = new Dictionary<string, string>();
        }

        //================================================================
        /// 辞書から指定のキーのテキストを取得
        //================================================================
        public string GetValue(string key)
        {
            // Missing keys, including every key while a load is pending, return an empty string
            // instead of throwing.
            if (mTextDic.ContainsKey(key))
            {
                return mTextDic[key];
            }
            return string.Empty;
        }

        //================================================================
        /// ロード
        //================================================================
        public void Load(int version)
        {
            this.isLoading = true;
            this.mTextDic.Clear();
            StartCoroutine(Co_Load(version));
        }
        private IEnumerator Co_Load(int version)
        {
            // The version is zero-padded to eight digits, so version 123 requests
            // system_text_00000123.
            string path = string.Format("system/text/system_text_{0:D8}", version);
            path = AppEnv.GetFileServerPath(path);
            bool exec = true;
            do
            {
                using (WWW www = new WWW(path))
                {
                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        // continue jumps to the while test with exec still true, so a failed
                        // request is repeated with a new WWW until one succeeds.
                        continue;
                    }

                    CsvReader.encodeType = CsvReader.EncodeType.UTF8;

                    ArrayList table = CsvReader.LoadCsvFromBytes(www.bytes);

                    // A null parse result still ends the loop, leaving the table empty.
                    if (table != null)
                    {
                        for (int i = 0; i < table.Count; ++i)
                        {
                            ArrayList record = (ArrayList)table[i];
                            // Only two-column rows become entries. Keys must be unique, because
                            // Dictionary.Add throws on a duplicate.
                            if (record.Count == 2)
                            {
                                mTextDic.Add((string)record[0], (string)record[1]);
                            }
                        }
                    }

                    exec = false;
                }
            }
            while (exec);

            this.isLoading = false;
        }
    }
}
