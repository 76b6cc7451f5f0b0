// Host example: does the server's part for one built plugin assembly, loads it, constructs and
// initializes its plugin, then drives it with typed lines until "quit" or the end of input.
using System.Numerics;
using System.Reflection;
using Terraria;
using TerrariaApi.Server;
using TShockAPI;
using TShockAPI.DB;

// The path is made absolute before the working directory changes, or a relative path would then
// resolve from the new one.
string path = Path.GetFullPath(args[0]);
// As for a server run from its own folder, the plugin's relative file paths then resolve to the
// host's base directory.
Directory.SetCurrentDirectory(AppContext.BaseDirectory);
Type type = Assembly.LoadFrom(path).GetTypes().First(t => t.IsSubclassOf(typeof(TerrariaPlugin)));
// The plugin type needs a public constructor that takes Main.
var plugin = (TerrariaPlugin)Activator.CreateInstance(type, new Main());
plugin.Initialize();
Console.WriteLine($"Loaded {plugin.Name} {plugin.Version} by {plugin.Author}: {plugin.Description}");
string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    int[] numbers = words.Skip(1).Select(word => int.TryParse(word, out int number) ? number : 0).ToArray();
    if (line.StartsWith("/"))
    {
        if (!Commands.HandleCommand(TSPlayer.Server, line))
            Console.WriteLine($"No plugin added the command {words[0]}");
    }
    else if (words.Length == 5 && words[0] == "spawn")
        (Main.spawnTileX, Main.spawnTileY, Main.spawnTileRangeX, Main.spawnTileRangeY) = (numbers[0], numbers[1], numbers[2], numbers[3]);
    else if (words.Length == 3 && words[0] == "tile")
        Main.solidTiles.Add((numbers[0], numbers[1]));
    else if (words.Length == 4 && words[0] == "join")
        TShock.Join(numbers[0], words[2], words[3]);
    else if (words.Length >= 2 && words[0] == "account")
        TShock.UserAccounts.AddUserAccount(new UserAccount { Name = words[1], KnownIps = words.Length == 2 ? "" : "[\"" + string.Join("\",\"", words.Skip(2)) + "\"]" });
    else if (words.Length == 1 && words[0] == "update")
        ServerApi.Hooks.GameUpdate.Invoke(EventArgs.Empty);
    else if (words.Length == 6 && words[0] == "player")
    {
        Player player = Main.player[numbers[0]];
        if (player == null)
        {
            Console.WriteLine($"No player in slot {numbers[0]}");
            continue;
        }
        // After the slot come the item type, the pixel x and y, and 1 to use the item.
        player.inventory[player.selectedItem].type = numbers[1];
        player.position = new Vector2(numbers[2], numbers[3]);
        player.controlUseItem = numbers[4] == 1;
    }
    else
        Console.WriteLine($"Unknown line: {line}");
}
plugin.Dispose();
