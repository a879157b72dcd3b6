// Stand-in for the Steam API (Steamworks.SteamApps): the ownership check answers unpaid; only a
// test sets it, through an internal member visible to the test assembly alone.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DXApp.Tests")]

namespace Steamworks
{
    /// <summary>
    /// Steam のアプリ情報（スタンドイン）
    /// </summary>
    public static class SteamApps
    {
        /// <summary>
        /// テストだけが設定する購入済みフラグ
        /// </summary>
        internal static bool IsSubscribedForTest { get; set; }

        /// <summary>
        /// 購入済みかどうか（テストが設定しない限り false）
        /// </summary>
        public static bool BIsSubscribed()
        {
            return IsSubscribedForTest;
        }
    }
}
