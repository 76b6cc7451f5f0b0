/*
 * Tests a plugin that bans a player on a game update when that player uses a listed held item
 * inside the world's spawn area, unless the area holds a solid tile. Each test gets a fresh
 * instance with cleared static slots and tiles, a spawn box of tiles 100 to 110 by 200 to 205, and
 * captured console output so the ban line can be checked.
 */
using System.Numerics;
using Terraria;
using TerrariaApi.Server;
using TShockAPI;

namespace Bancity.Tests
{
    public class BancityTests : IDisposable
    {
        private readonly Bancity plugin = new Bancity(new Main());
        private readonly StringWriter console = new StringWriter();

        public BancityTests()
        {
            Console.SetOut(console);
            Array.Clear(Main.player);
            Array.Clear(TShock.Players);
            Main.solidTiles.Clear();
            (Main.spawnTileX, Main.spawnTileY, Main.spawnTileRangeX, Main.spawnTileRangeY) = (100, 200, 10, 5);
            // Initialize registers the update hook and Dispose deregisters it, which the first
            // test relies on to show that updates stop.
            plugin.Initialize();
        }

        public void Dispose()
        {
            plugin.Dispose();
        }

        // A player in slot 0 holding the item at that tile, using it or not.
        private static void Join(int tileX, int tileY, int item = 2715, bool use = true)
        {
            TShock.Join(0, "griefer", "192.0.2.1");
            Player player = Main.player[0];
            player.selectedItem = 3;
            // The item goes into the selected slot, as that is the held item the plugin checks.
            player.inventory[3].type = item;
            player.controlUseItem = use;
            player.position = new Vector2(tileX * 16, tileY * 16);
        }

        [Fact]
        public void LoadedPluginUpdatesUntilDisposed()
        {
            Assert.Equal(("BancityPlugin", "A plugin that ban protected cities", new Version(1, 0, 0, 0)), (plugin.Name, plugin.Description, plugin.Version));
            Join(100, 200);
            ServerApi.Hooks.GameUpdate.Invoke(EventArgs.Empty);
            Assert.Null(Main.player[0]);

            plugin.Dispose();
            Join(100, 200);
            ServerApi.Hooks.GameUpdate.Invoke(EventArgs.Empty);
            Assert.NotNull(Main.player[0]);
        }

        [Fact]
        public void PlayerUsingListedItemInSpawnAreaIsBanned()
        {
            // Tile (110, 205) is the box's far corner, so both range ends are included, and item 4
            // is a second listed item.
            Join(110, 205, 4);
            ServerApi.Hooks.GameUpdate.Invoke(EventArgs.Empty);
            Assert.Null(Main.player[0]);
            Assert.Null(TShock.Players[0]);
            Assert.Contains("griefer banned by TerrariaGameMaster: ", console.ToString());
        }

        /// <summary>
        /// Item 5 is not listed, 2715 unused does nothing, and tiles 99, 111, 199 and 206 each lie
        /// one step outside the box.
        /// </summary>
        [Theory]
        [InlineData(105, 202, 5, true)]
        [InlineData(105, 202, 2715, false)]
        [InlineData(99, 202, 2715, true)]
        [InlineData(111, 202, 2715, true)]
        [InlineData(105, 199, 2715, true)]
        [InlineData(105, 206, 2715, true)]
        public void NoBanForUnlistedItemNoUseOrOutsideArea(int tileX, int tileY, int item, bool use)
        {
            Join(tileX, tileY, item, use);
            ServerApi.Hooks.GameUpdate.Invoke(EventArgs.Empty);
            Assert.NotNull(Main.player[0]);
        }

        [Fact]
        public void NoBanWhenSpawnAreaIsNotClear()
        {
            // A solid tile anywhere in the box, here its corner, stops the ban.
            Main.solidTiles.Add((110, 205));
            Join(105, 202);
            ServerApi.Hooks.GameUpdate.Invoke(EventArgs.Empty);
            Assert.NotNull(Main.player[0]);
        }
    }
}
