using System.Collections.Generic;

namespace LanbeTix
{
    /// <summary>
    /// The four Load overloads differ only in whether a failure callback and the args and argValue
    /// callback arguments are passed. Each returns a hash code that identifies the file, so callers
    /// match it to tell which load finished. isLoading turns false and progress resets to 0 once a
    /// load ends normally, so progress alone cannot tell a finished load from one not yet started.
    /// </summary>
    public interface ILoader
    {
        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <param name="path">読み込みたいファイルパス</param>
        /// <param name="successCallback">成功時のコールバック</param>
        /// <returns>ファイルを識別するためのハッシュコード．今読み込んだファイルが何なのか分かる．</returns>
        int Load(string path, FileLoadedPostProcess successCallback);

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <param name="path">読み込みたいファイルパス</param>
        /// <param name="successCallback">成功時のコールバック</param>
        /// <param name="args">コールバック関数に渡す引数</param>
        /// <param name="argValue">コールバック関数に渡す引数</param>
        /// <returns>ファイルを識別するためのハッシュコード．今読み込んだファイルが何なのか分かる．</returns>
        int Load(string path, FileLoadedPostProcess successCallback, Dictionary<string, string> args, int argValue);

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <param name="path">読み込みたいファイルパス</param>
        /// <param name="successCallback">成功時のコールバック</param>
        /// <param name="failedCallback">失敗時のコールバック</param>
        /// <returns>ファイルを識別するためのハッシュコード．今読み込んだファイルが何なのか分かる．</returns>
        int Load(string path, FileLoadedPostProcess successCallback, FileLoadedPostProcess failedCallback);

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <param name="path">読み込みたいファイルパス</param>
        /// <param name="successCallback">成功時のコールバック</param>
        /// <param name="failedCallback">失敗時のコールバック</param>
        /// <param name="args">コールバック関数に渡す引数</param>
        /// <param name="argValue">コールバック関数に渡す引数</param>
        /// <returns>ファイルを識別するためのハッシュコード．今読み込んだファイルが何なのか分かる．</returns>
        int Load(string path, FileLoadedPostProcess successCallback, FileLoadedPostProcess failedCallback, Dictionary<string, string> args, int argValue);

        /// <summary>
        /// ロード中かどうか
        /// ロードが正常に終了した時点でfalseになる
        /// </summary>
        bool isLoading { get; }

        /// <summary>
        /// 進捗度を返す．ロードが正常に終了した時点で0がセットされる
        /// </summary>
        float progress { get;}
    }
}
