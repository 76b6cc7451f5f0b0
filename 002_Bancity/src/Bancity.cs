/*
 * Bans whole cities by turning player IPs into a region string with an ip2region database and
 * keeping the banned city names in Bancity.txt. The bancity command gets a target's IPs, either
 * from the connected player or, if the player is offline, from the account's stored KnownIps, and
 * appends their cities as one comma-joined line. OnJoin looks up each joining player's city and
 * splits the ban file on newlines and commas. A match is disconnected unless the player's exact IP
 * appears in Bancity-whitelist.txt. Initialize must run first so that both text files exist before
 * OnJoin reads them.
 */
using System.Text;
using TerrariaApi.Server;
using Terraria;
using TShockAPI;
using TShockAPI.DB;
using Newtonsoft.Json;
using IP2Region.Net.XDB;
using OTAPI;
namespace Bancity
{
    [ApiVersion(2, 1)]
    public class Bancity : TerrariaPlugin
    {
        public override string Author => "Branevio";

        public override string Description => "禁封一个城市";

        public override string Name => "Bancity";

        public override Version Version => new Version(1, 2, 1, 0);

        public Bancity(Main game) : base(game)
        {
        }
        /// <summary>
        /// Registers the command under the bancity.add permission and the join hook, then creates
        /// both list files empty if they are absent, because OnJoin reads both with
        /// File.ReadAllText.
        /// </summary>
        public override void Initialize()
        {
            Commands.ChatCommands.Add(new Command("bancity.add", addcity, "bancity"));//添加封禁指令
            ServerApi.Hooks.ServerJoin.Register(this, this.OnJoin);//钩子判断玩家进服
            if (!File.Exists("Bancity.txt"))
            {
                FileStream fs = new FileStream("Bancity.txt", FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.Close();
                fs.Close();
            }
            if (!File.Exists("Bancity-whitelist.txt"))
            {
                FileStream fs = new FileStream("Bancity-whitelist.txt", FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.Close();
                fs.Close();
            }
        }
        /// <summary>
        /// Deregisters the same OnJoin handler so the server stops calling into the plugin once it
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool Disposing)//解除钩子
        {
            if (Disposing)
            {
                ServerApi.Hooks.ServerJoin.Deregister(this, this.OnJoin);
            }
            base.Dispose(Disposing);
        }
        private void addcity(CommandArgs args)
        {
            if (args.Parameters.Count == 0)
            {
                args.Player.SendInfoMessage("[c/1E90FF:封城]\n[c/ffd700:指令:/bancity <玩家> - 禁封玩家所在的城市]\n若要解封一个城市需要手动删除文件目录下Bancity.txt对应的城市");
                return;
            }
            var playerName = args.Parameters[0];
            // FindByNameOrID can return several matches; only the first one is used.
            var players = TSPlayer.FindByNameOrID(playerName);
            List<string> ipList = new List<string>();
            // With no online match, the name is looked up as an account, and its KnownIps JSON
            // array supplies every IP it holds.
            if (players.Count == 0)
            {
                //添加封禁离线玩家
                UserAccount account = TShock.UserAccounts.GetUserAccountByName(playerName);

                if (account != null)
                {
                    if (!string.IsNullOrEmpty(account.KnownIps))
                    {
                        ipList = JsonConvert.DeserializeObject<List<string>>(account.KnownIps);
                    }
                    else
                    {
                        args.Player.SendInfoMessage("现在无法封禁该玩家的城市，因为没有对该玩家IP的记录。");
                        return;
                    }
                }
                else
                {
                    args.Player.SendInfoMessage("无法封禁，目标玩家不存在！");
                    return;
                }
            }
            else
            {
                //添加封禁当前玩家
                ipList.Add(players[0].IP);
                // The player is kicked before the city lookup, so they are removed even if no city
                // is found.
                players[0].Disconnect("你所在的城市已被列入黑名单城市");//自动踢出
            }
            // Each IP's region string is split on '|' and its fourth field is taken as the city; a
            // null search result joins as empty text. For KnownIps resolving to X and Y, Area is
            // "X,Y", which OnJoin later splits back into separate entries.
            var Area = string.Join(",", ipList.Select(x => new Searcher(CachePolicy.Content, "ip2region.xdb").Search(x)?.Trim().Split("|")[3]));
            // Area is empty only when there is a single IP and it yields no city.
            if (Area == "")
            {
                Console.WriteLine($"[Bancity] IP数据库中没有该玩家的IP段");
                args.Player.SendInfoMessage(Area + $"[Bancity] IP数据库中没有该玩家的IP段");//其他情况统一使用该提示
            }
            else
            {
                args.Player.SendInfoMessage(Area + $"添加成功!");
                // The same relative "Bancity.txt" that Initialize creates and OnJoin reads.
                string filepath = @"Bancity.txt";
                // Recreates the file if it was deleted after Initialize; the writer below then
                // appends Area as a new line.
                if (!File.Exists(filepath))
                {
                    FileStream fs = File.Create(filepath);
                    fs.Close();
                    fs.Dispose();
                }
                using (StreamWriter writer = new StreamWriter(filepath, true))//写入城市IP段
                {
                    writer.WriteLine(Area);
                }
            }
        }
        private void OnJoin(JoinEventArgs args)
        {
            TSPlayer player = TShock.Players[args.Who];//获取玩家
            // args.Who indexes TShock.Players, and the city comes from the same fourth '|' field
            // that addcity uses.
            var Area = new Searcher(CachePolicy.Content, "ip2region.xdb").Search(player.IP).Trim().Split("|")[3];
            string baned = File.ReadAllText(@"Bancity.txt", Encoding.UTF8);//设置黑名单文件结构 城市IP段
            if (Area == "")
            {
                Console.WriteLine($"[Bancity] IP数据库中没有该玩家的IP段");
            }
            else
            {
                // Each line holds one or more cities joined by commas; Area must equal one of them,
                // as the player's IP must equal one in the whitelist.
                int bannedCityIndex = Array.IndexOf(baned.Split(new[] { '\n', ',' }, StringSplitOptions.TrimEntries), Area);
                if (bannedCityIndex != -1)
                {
                    string whiteip = File.ReadAllText(@"Bancity-whitelist.txt", Encoding.UTF8);//设置白名单文件结构 城市IP
                    // TrimEntries also strips the '\r' left by CRLF line endings, so hand-edited
                    // lines still compare exactly.
                    int whitelistIndex = Array.IndexOf(whiteip.Split(new[] { '\n', ',' }, StringSplitOptions.TrimEntries), player.IP);
                    if (whitelistIndex == -1)
                    {
                        // Sends a Disconnect packet carrying this reason text to the joining
                        // player.
                        player.SendData(PacketTypes.Disconnect, "你所在的城市已被列入黑名单城市，如果误封请联系服主添加白名单");
                    }
                    else
                    {
                        Console.WriteLine("白名单玩家，已允许加入");
                    }
                }
            }
        }
    }
}
