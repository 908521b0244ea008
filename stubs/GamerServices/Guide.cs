// Stand-in for XNA's Guide: only the purchase check the game calls. There is no store here,
// so the game always runs as a trial; only a test's own call sets it to paid.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// True while the game has not been bought.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;
    }
}
