// Stand-in for SpriteTile (a tile-map renderer): SpriteTile.Tile records the camera, level, collider tag and
// layer, and tile material it is given, and whether the level was erased; it builds and draws nothing.
using UnityEngine;

namespace SpriteTile
{
    public static class Tile
    {
        internal static Camera s_Camera;
        internal static TextAsset s_Level;
        internal static string s_ColliderTag;
        internal static int s_ColliderLayer;
        internal static Material s_Material;
        internal static int s_Erasures;

        internal static void Reset()
        {
            s_Camera = null;
            s_Level = null;
            s_ColliderTag = null;
            s_ColliderLayer = 0;
            s_Material = null;
            s_Erasures = 0;
        }

        public static void SetCamera() { s_Camera = Camera.main; }
        public static void LoadLevel(TextAsset level) { s_Level = level; }
        public static void SetColliderTag(string tag) { s_ColliderTag = tag; }
        public static void SetColliderLayer(int layer) { s_ColliderLayer = layer; }
        public static void SetTileMaterial(Material material) { s_Material = material; }

        public static void EraseLevel()
        {
            s_Level = null;
            s_Erasures++;
        }
    }
}
