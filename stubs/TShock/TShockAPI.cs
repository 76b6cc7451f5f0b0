// Stand-in for TShock's players, chat commands and user accounts. Messages, disconnects and bans
// are printed to the console, and a player who is disconnected or banned leaves both slot arrays.
using Terraria;
using TerrariaApi.Server;
using TShockAPI.DB;

namespace TShockAPI
{
    public static class TShock
    {
        public static TSPlayer[] Players = new TSPlayer[Main.player.Length];
        public static UserAccountManager UserAccounts = new UserAccountManager();

        // Host side: a player comes into the same slot of both arrays, then the join hook runs.
        public static void Join(int slot, string name, string ip)
        {
            Main.player[slot] = new Player { whoAmI = slot };
            Players[slot] = new TSPlayer(name) { Index = slot, IP = ip };
            ServerApi.Hooks.ServerJoin.Invoke(new JoinEventArgs { Who = slot });
        }
    }

    public class TSPlayer
    {
        // The server console, which runs the typed commands.
        public static readonly TSPlayer Server = new TSPlayer("Server");

        public string Name;
        public string IP;
        public int Index;

        public TSPlayer(string name)
        {
            Name = name;
        }

        // The online players whose slot number or name is the search text.
        public static List<TSPlayer> FindByNameOrID(string search)
        {
            return TShock.Players.Where((player, slot) => player != null && (player.Name == search || slot.ToString() == search)).ToList();
        }

        public void SendInfoMessage(string msg)
        {
            Console.WriteLine($"[to {Name}] {msg}");
        }

        public void SendData(PacketTypes msgType, string text)
        {
            if (msgType == PacketTypes.Disconnect)
                Disconnect(text);
        }

        public void Disconnect(string reason)
        {
            Console.WriteLine($"{Name} disconnected: {reason}");
            Leave();
        }

        public void Ban(string reason, string adminUserName)
        {
            Console.WriteLine($"{Name} banned by {adminUserName}: {reason}");
            Leave();
        }

        private void Leave()
        {
            Main.player[Index] = null;
            TShock.Players[Index] = null;
        }
    }

    public delegate void CommandDelegate(CommandArgs args);

    public class Command
    {
        public readonly string Permission;
        public readonly CommandDelegate CommandDelegate;
        public readonly string[] Names;

        public Command(string permission, CommandDelegate cmd, params string[] names)
        {
            Permission = permission;
            CommandDelegate = cmd;
            Names = names;
        }
    }

    public class CommandArgs
    {
        public List<string> Parameters;
        public TSPlayer Player;
    }

    public static class Commands
    {
        public static List<Command> ChatCommands = new List<Command>();

        // Host side: runs a typed "/name args" line as the player; false when no plugin added it.
        public static bool HandleCommand(TSPlayer player, string text)
        {
            var words = text.TrimStart('/').Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            var command = ChatCommands.Find(c => words.Count > 0 && c.Names.Contains(words[0]));
            if (command == null)
                return false;
            command.CommandDelegate(new CommandArgs { Parameters = words.Skip(1).ToList(), Player = player });
            return true;
        }
    }
}

namespace TShockAPI.DB
{
    public class UserAccount
    {
        public string Name;
        // The JSON list of the IPs that the account has used; empty when none is known.
        public string KnownIps = "";
    }

    public class UserAccountManager
    {
        private readonly List<UserAccount> accounts = new List<UserAccount>();

        public void AddUserAccount(UserAccount account)
        {
            accounts.Add(account);
        }

        // Null when there is no such account.
        public UserAccount GetUserAccountByName(string name)
        {
            return accounts.Find(account => account.Name == name);
        }
    }
}
