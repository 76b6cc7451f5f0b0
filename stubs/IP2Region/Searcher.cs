// Replacement for the IP2Region.Net lookup: searches the plain-text rows of its own ip2region.xdb,
// "startIp|endIp|country|region|province|city|isp", for the range that holds an IPv4 address.
using System.Buffers.Binary;
using System.Net;

namespace IP2Region.Net.XDB
{
    public enum CachePolicy
    {
        Content
    }

    public class Searcher
    {
        private readonly string[] rows;

        // Content: the whole file is read once, here; lines starting with # are comments.
        public Searcher(CachePolicy cachePolicy, string dbPath)
        {
            rows = File.ReadAllLines(dbPath).Where(line => !line.StartsWith("#")).ToArray();
        }

        // The region text "country|region|province|city|isp" of the row that holds the address, or
        // null when no row does.
        public string Search(string ipStr)
        {
            uint ip = ToNumber(ipStr);
            foreach (string row in rows)
            {
                string[] fields = row.Split('|', 3);
                if (ToNumber(fields[0]) <= ip && ip <= ToNumber(fields[1]))
                    return fields[2];
            }
            return null;
        }

        private static uint ToNumber(string ip)
        {
            return BinaryPrimitives.ReadUInt32BigEndian(IPAddress.Parse(ip).GetAddressBytes());
        }
    }
}
