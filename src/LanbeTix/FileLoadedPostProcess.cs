namespace LanbeTix
{
    /// <summary>
    /// ファイルがメモリに読み込まれた時点で呼び出されるコールバック関数
    /// もし外部からのファイルを読み込む処理があれば、このコールバック関数の使用がおすすめ
    /// </summary>
    /// <param name="fro">読み込んだファイルの情報</param>
    /// <returns>TrueならLoad関数に対して、メモリに格納に成功した時の処理をさせる。Falseなら失敗した時の処理</returns>
    public delegate bool FileLoadedPostProcess (FileResultObject fro);
}
