// Stand-in for the Terraria server's world and player types: only what the plugins read and the
// host example sets. The world is empty but for the tiles that the host marks solid.
using System.Numerics;

namespace Terraria
{
    public class Main
    {
        public static Player[] player = new Player[256];
        public static int spawnTileX;
        public static int spawnTileY;
        public static int spawnTileRangeX;
        public static int spawnTileRangeY;
        public static HashSet<(int X, int Y)> solidTiles = new HashSet<(int X, int Y)>();

        // True when no solid tile lies from x1 to x2 and from y1 to y2, both ends included.
        public static bool CheckClear(int x1, int x2, int y1, int y2)
        {
            return !solidTiles.Any(tile => tile.X >= x1 && tile.X <= x2 && tile.Y >= y1 && tile.Y <= y2);
        }
    }

    public class Player
    {
        public Item[] inventory = Enumerable.Range(0, 58).Select(slot => new Item()).ToArray();
        public int selectedItem;
        public bool controlUseItem;
        // In pixels: 16 to a tile.
        public Vector2 position;
        public int whoAmI;
    }

    public class Item
    {
        public int type;
    }
}
