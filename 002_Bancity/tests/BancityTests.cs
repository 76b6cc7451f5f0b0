using TerrariaApi.Server;
using Terraria;
using TShockAPI;
using TShockAPI.DB;

namespace Bancity.Tests
{
    public class BancityTests : IDisposable
    {
        private readonly Bancity plugin = new Bancity(new Main());
        private readonly StringWriter console = new StringWriter();

        // As a server runs from its own folder, the working directory is the base directory.
        public BancityTests()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Both lists are removed so that Initialize creates them empty for each test.
            File.Delete("Bancity.txt");
            File.Delete("Bancity-whitelist.txt");
            Console.SetOut(console);
            Array.Clear(Main.player);
            Array.Clear(TShock.Players);
            // Initialize adds its command each time, so the list is emptied to keep that command
            // at index 0.
            Commands.ChatCommands.Clear();
            plugin.Initialize();
        }

        public void Dispose()
        {
            plugin.Dispose();
        }

        private static void Run(string text)
        {
            Commands.HandleCommand(TSPlayer.Server, text);
        }

        [Fact]
        public void InitializeAddsCommandJoinHookAndListsDisposeRemovesHook()
        {
            Assert.Equal(("bancity.add", "bancity"), (Commands.ChatCommands[0].Permission, Commands.ChatCommands[0].Names.Single()));
            Assert.Equal("", File.ReadAllText("Bancity.txt"));
            Assert.Equal("", File.ReadAllText("Bancity-whitelist.txt"));
            // This is written after Initialize, yet the join below obeys it, so the list is read
            // at join time.
            File.WriteAllText("Bancity.txt", "北京市\n");
            TShock.Join(0, "alice", "192.0.2.7");
            Assert.Null(TShock.Players[0]);

            plugin.Dispose();
            TShock.Join(0, "alice", "192.0.2.7");
            Assert.NotNull(TShock.Players[0]);
            // A second Initialize leaves an existing list as it is.
            plugin.Initialize();
            Assert.Equal("北京市\n", File.ReadAllText("Bancity.txt"));
        }

        [Fact]
        public void CommandWithoutArgumentAnswersHelp()
        {
            Run("/bancity");
            Assert.Contains("[to Server] [c/1E90FF:封城]", console.ToString());
        }

        [Fact]
        public void CommandOnOnlinePlayerDisconnectsAndListsCity()
        {
            TShock.Join(0, "alice", "198.51.100.20");
            Run("/bancity alice");
            Assert.Null(TShock.Players[0]);
            Assert.Contains("alice disconnected: 你所在的城市已被列入黑名单城市", console.ToString());
            Assert.Contains("上海市添加成功!", console.ToString());
            Assert.Equal("上海市" + Environment.NewLine, File.ReadAllText("Bancity.txt"));
        }

        [Fact]
        public void CommandOnPlayerWithoutCityListsNothing()
        {
            TShock.Join(0, "bob", "10.0.0.1");
            // The slot number finds the player just as the name does.
            Run("/bancity 0");
            Assert.Contains("[to Server] [Bancity] IP数据库中没有该玩家的IP段", console.ToString());
            Assert.Equal("", File.ReadAllText("Bancity.txt"));
        }

        [Fact]
        public void CommandOnOfflineAccountListsCitiesOfKnownIps()
        {
            TShock.UserAccounts.AddUserAccount(new UserAccount { Name = "carol", KnownIps = "[\"192.0.2.7\",\"203.0.113.9\"]" });
            Run("/bancity carol");
            // Cities from all known IPs go on one line, joined by commas.
            Assert.Contains("北京市,广州市添加成功!", console.ToString());
            Assert.Equal("北京市,广州市" + Environment.NewLine, File.ReadAllText("Bancity.txt"));
        }

        // A server run from another folder keeps its files there: the ban must reach the join check.
        [Fact]
        public void CommandFromOtherWorkingDirectoryBansCityForJoin()
        {
            plugin.Dispose();
            Commands.ChatCommands.Clear();
            string folder = Directory.CreateTempSubdirectory().FullName;
            // The database has to be in the new working directory too.
            File.Copy("ip2region.xdb", Path.Combine(folder, "ip2region.xdb"));
            Directory.SetCurrentDirectory(folder);
            plugin.Initialize();
            TShock.Join(0, "alice", "198.51.100.20");
            Run("/bancity alice");
            // This is a second address that the test expects to fall in alice's city.
            TShock.Join(1, "alice2", "198.51.100.7");
            Assert.Null(TShock.Players[1]);
            // The base directory is restored before the folder is deleted, because the other tests
            // expect it.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData("dave", "现在无法封禁该玩家的城市，因为没有对该玩家IP的记录。")]
        [InlineData("nobody", "无法封禁，目标玩家不存在！")]
        public void CommandOnAccountWithoutIpsOrNoAccountAnswers(string name, string answer)
        {
            // dave exists with no known IPs in both cases, and nobody has no account.
            TShock.UserAccounts.AddUserAccount(new UserAccount { Name = "dave" });
            Run("/bancity " + name);
            Assert.Contains(answer, console.ToString());
            Assert.Equal("", File.ReadAllText("Bancity.txt"));
        }

        // The second case lists the city among others and whitelists an IP that only starts with the player's.
        [Theory]
        [InlineData("广州市\n", "")]
        [InlineData("北京市,广州市\r\n", "203.0.113.95\n")]
        public void JoinFromListedCityDisconnects(string banned, string white)
        {
            // If the whitelist matched by prefix, erin would stay, so an entry must equal the
            // whole IP.
            File.WriteAllText("Bancity.txt", banned);
            File.WriteAllText("Bancity-whitelist.txt", white);
            TShock.Join(0, "erin", "203.0.113.9");
            Assert.Null(TShock.Players[0]);
            Assert.Contains("erin disconnected: 你所在的城市已被列入黑名单城市，如果误封请联系服主添加白名单", console.ToString());
        }

        // The last case lists a text that only holds the player's city, 北京市.
        [Theory]
        [InlineData("203.0.113.9", "白名单玩家，已允许加入", "广州市\n")]
        [InlineData("192.0.2.7", "", "广州市\n")]
        [InlineData("10.0.0.1", "[Bancity] IP数据库中没有该玩家的IP段", "广州市\n")]
        [InlineData("192.0.2.7", "", "北京市海淀区\n")]
        public void JoinOfWhitelistedUnlistedOrUnknownPlayerStays(string ip, string said, string banned)
        {
            // Cases: a whitelisted IP stays and is told so, an unlisted city stays, an IP missing
            // from the database stays, and a listed line that only contains the city does not
            // match it. An empty expected text always passes Contains.
            File.WriteAllText("Bancity.txt", banned);
            File.WriteAllText("Bancity-whitelist.txt", "203.0.113.9\n");
            TShock.Join(0, "frank", ip);
            Assert.NotNull(TShock.Players[0]);
            Assert.Contains(said, console.ToString());
        }
    }
}
