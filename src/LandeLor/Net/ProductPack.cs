/*
 * Pack kinds with Normal at zero and Pass and StartDash at 1 and 2.
 */
namespace LandeLor.Net
{
    public enum ProductPack
    {
        //特殊パックにしか入らない。それ以外には、負の数を使うこと！！
        Normal = 0,
        Pass = 1,
        StartDash = 2,
    }
}
