/*
 * Bans players who use any item from a fixed list of item type numbers while standing inside the
 * rectangle that starts at the world's spawn tile and extends by the spawn range on each axis.
 * Initialize hooks Update into the server's game update event and Dispose unhooks it, so the scan
 * runs once per server update while the plugin is loaded. Each pass walks the player slots and
 * narrows by the area check, the held item, the use input and the player's tile position before
 * calling TShock's ban.
 */
using System;
using Terraria;
using TerrariaApi.Server;
using TShockAPI;

namespace Bancity
{
    /// <summary>
    /// Plugin entry class; the ApiVersion attribute declares the server API version it targets, and
    /// the overridden properties supply the metadata reported for it.
    /// </summary>
    [ApiVersion(2, 1)]
    public class Bancity : TerrariaPlugin
    {
        public override string Name
        {
            get { return "BancityPlugin"; }
        }

        public override string Author
        {
            get { return "–Ω–µ —É–∫–∞–∑–∞–Ω"; }
        }

        public override string Description
        {
            get { return "A plugin that ban protected cities"; }
        }

        public override Version Version
        {
            get { return new Version(1, 0, 0, 0); }
        }

        public Bancity(Main game) : base(game)
        {
        }
        /// <summary>
        /// Registration is tied to this instance so that Dispose can remove the same handler;
        /// without this call Update is never run.
        /// </summary>
        public override void Initialize()
        {
            ServerApi.Hooks.GameUpdate.Register(this, Update);
        }


        /// <summary>
        /// Runs on every game update and ignores its args; all state it reads comes from the static
        /// Main fields and from each player's inventory, controls and position.
        /// </summary>
        private void Update(EventArgs args)
        {
            foreach (Player player in Main.player)
            {
                // Unused slots in Main.player may be null, and skipping them keeps the property
                // reads below from throwing.
                if (player == null)
                    continue;
                // The rectangle passed here spans from the spawn tile to spawn plus the spawn
                // range on each axis and depends only on world values, so its result is the same
                // for every player in one pass; when it is false, no player is checked at all.
                if (Main.CheckClear(Main.spawnTileX, Main.spawnTileX + Main.spawnTileRangeX, Main.spawnTileY, Main.spawnTileY + Main.spawnTileRangeY))
                {   
                    // selectedItem indexes the inventory slot the player is currently holding, so
                    // this is the item a use would act on.
                    Item GetHeldItem = player.inventory[player.selectedItem];
                    // The held item's type is matched against a fixed list of numbers; changing
                    // which items trigger a ban means editing this expression, and any type not
                    // listed is ignored however it is used.
                    if (GetHeldItem.type == 4 || GetHeldItem.type == 6 || GetHeldItem.type == 7 || GetHeldItem.type == 8 || GetHeldItem.type == 9 || GetHeldItem.type == 10 || GetHeldItem.type == 11
                        || GetHeldItem.type == 12 || GetHeldItem.type == 15 || GetHeldItem.type == 29 || GetHeldItem.type == 30 || GetHeldItem.type == 31 || GetHeldItem.type == 40 || GetHeldItem.type == 41
                        || GetHeldItem.type == 64 || GetHeldItem.type == 95 || GetHeldItem.type == 114 || GetHeldItem.type == 118 || GetHeldItem.type == 177 || GetHeldItem.type == 221 || GetHeldItem.type == 222
                        || GetHeldItem.type == 456 || GetHeldItem.type == 458 || GetHeldItem.type == 459 || GetHeldItem.type == 460 || GetHeldItem.type == 461 || GetHeldItem.type == 462 || GetHeldItem.type == 475
                        || GetHeldItem.type == 475 || GetHeldItem.type == 476 || GetHeldItem.type == 522 || GetHeldItem.type == 528 || GetHeldItem.type == 531 || GetHeldItem.type == 534 || GetHeldItem.type == 536
                        || GetHeldItem.type == 537 || GetHeldItem.type == 548 || GetHeldItem.type == 666 || GetHeldItem.type == 762 || GetHeldItem.type == 787 || GetHeldItem.type == 788 || GetHeldItem.type == 870
                        || GetHeldItem.type == 1133 || GetHeldItem.type == 1264 || GetHeldItem.type == 1291 || GetHeldItem.type == 1300 || GetHeldItem.type == 1304 || GetHeldItem.type == 1318 || GetHeldItem.type == 1319
                        || GetHeldItem.type == 1320 || GetHeldItem.type == 1321 || GetHeldItem.type == 1376 || GetHeldItem.type == 1515 || GetHeldItem.type == 1516 || GetHeldItem.type == 1517 || GetHeldItem.type == 1518
                        || GetHeldItem.type == 1519 || GetHeldItem.type == 1570 || GetHeldItem.type == 1571 || GetHeldItem.type == 1572 || GetHeldItem.type == 1744 || GetHeldItem.type == 1746 || GetHeldItem.type == 1749
                        || GetHeldItem.type == 1750 || GetHeldItem.type == 1751 || GetHeldItem.type == 1752 || GetHeldItem.type == 1753 || GetHeldItem.type == 1754 || GetHeldItem.type == 1756 || GetHeldItem.type == 1757
                        || GetHeldItem.type == 1800 || GetHeldItem.type == 1801 || GetHeldItem.type == 1802 || GetHeldItem.type == 1807 || GetHeldItem.type == 1808 || GetHeldItem.type == 1809 || GetHeldItem.type == 1810
                        || GetHeldItem.type == 1814 || GetHeldItem.type == 1815 || GetHeldItem.type == 1816 || GetHeldItem.type == 1817 || GetHeldItem.type == 1818 || GetHeldItem.type == 1827 || GetHeldItem.type == 1828
                        || GetHeldItem.type == 1831 || GetHeldItem.type == 1843 || GetHeldItem.type == 1844 || GetHeldItem.type == 1846 || GetHeldItem.type == 1847 || GetHeldItem.type == 1848 || GetHeldItem.type == 1849
                        || GetHeldItem.type == 1850 || GetHeldItem.type == 1887 || GetHeldItem.type == 1913 || GetHeldItem.type == 1914 || GetHeldItem.type == 1916 || GetHeldItem.type == 1918 || GetHeldItem.type == 1927
                        || GetHeldItem.type == 1953 || GetHeldItem.type == 1948 || GetHeldItem.type == 2102 || GetHeldItem.type == 2103 || GetHeldItem.type == 2104 || GetHeldItem.type == 2107 || GetHeldItem.type == 2108
                        || GetHeldItem.type == 2109 || GetHeldItem.type == 2119 || GetHeldItem.type == 2118 || GetHeldItem.type == 2120 || GetHeldItem.type == 2178 || GetHeldItem.type == 2182 || GetHeldItem.type == 2189
                        || GetHeldItem.type == 2190 || GetHeldItem.type == 2223 || GetHeldItem.type == 2224 || GetHeldItem.type == 2234 || GetHeldItem.type == 2239 || GetHeldItem.type == 2274 || GetHeldItem.type == 2285
                        || GetHeldItem.type == 2305 || GetHeldItem.type == 2322 || GetHeldItem.type == 2327 || GetHeldItem.type == 2335 || GetHeldItem.type == 2346 || GetHeldItem.type == 2347
                        || GetHeldItem.type == 2348 || GetHeldItem.type == 2349 || GetHeldItem.type == 2354 || GetHeldItem.type == 2355 || GetHeldItem.type == 2358 || GetHeldItem.type == 2359 || GetHeldItem.type == 2360
                        || GetHeldItem.type == 2361 || GetHeldItem.type == 2363 || GetHeldItem.type == 2364 || GetHeldItem.type == 2365 || GetHeldItem.type == 2366 || GetHeldItem.type == 2367 || GetHeldItem.type == 2368
                        || GetHeldItem.type == 2369 || GetHeldItem.type == 2461 || GetHeldItem.type == 2460 || GetHeldItem.type == 2459 || GetHeldItem.type == 2467 || GetHeldItem.type == 2505 || GetHeldItem.type == 2506
                        || GetHeldItem.type == 2507 || GetHeldItem.type == 2508 || GetHeldItem.type == 2534 || GetHeldItem.type == 2540 || GetHeldItem.type == 2651 || GetHeldItem.type == 2652 || GetHeldItem.type == 2661
                        || GetHeldItem.type == 2694 || GetHeldItem.type == 2715)
                    {
                        // The ban needs the use input to be active, so only holding a listed item
                        // inside the area does not trigger it.
                        if (player.controlUseItem)
                        {
                            // Position is in pixels and is divided by 16 to give tiles; for
                            // example, X 67,520 gives tile 4,220, and with spawn tile 4,200 the
                            // offset of 20 passes if it lies between 0 and the X range, with the
                            // same test on Y, so a player left of or above the spawn tile fails.
                            // TShock.Players is indexed by the same slot number as Main.player, so
                            // whoAmI selects the matching TShock player for the ban, which passes
                            // a fixed reason and a fixed second string.
                            if(((player.position.X / 16 - Main.spawnTileX) >=0 && (player.position.X / 16 - Main.spawnTileX <= Main.spawnTileRangeX)) && ((player.position.Y / 16 - Main.spawnTileY >= 0) && 
                                (player.position.Y / 16 - Main.spawnTileY <= Main.spawnTileRangeY)))
                            TShock.Players[player.whoAmI].Ban("–ü–æ–ø—ã—Ç–∫–∞ —É–±–∏–π—Å—Ç–≤–∞ NPC –≤ –ª–æ–∫–∞—Ü–∏–∏ –∑–∞—â–∏—Ç—ã —Å–ø–∞–≤–Ω–∞.","TerrariaGameMaster");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes the hook registered in Initialize so that Update no longer runs once the plugin
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            ServerApi.Hooks.GameUpdate.Deregister(this, Update);
            base.Dispose(true);
        }
    }
}
