// Stand-in plumbing for the outside packages (Rewired, Steamworks, SpriteTile): the host's reset clears their state.
namespace UnityStandIn
{
    internal static class OutsidePackages
    {
        internal static void Reset()
        {
            Rewired.ReInput.Reset();
            Steamworks.SteamAPI.Reset();
            SpriteTile.Tile.Reset();
        }
    }
}
