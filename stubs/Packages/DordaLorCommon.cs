// Stand-in for the DordaLorCommon namespace, which the game's files name in using lines only.
namespace DordaLorCommon
{
    internal static class Namespace { }
}
