// Stand-in for the maker's recommend-game feed (RecommendGameManager), served by GameServerStandIn:
//   recommend/more_android.json  -> {"RecommendApps":[{Id (package name), Name, IconUrl, Icon346x200Url, Weight}]}
//   recommend/<id>.png, recommend/<id>346x200.png -> the app's icon and banner: small PNGs drawn here in the app's colour
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;

namespace Stubs.Server
{
    public sealed class RecommendStandIn
    {
        /// <summary>Package name, display name, weight (percent) and colour of each app on the list.</summary>
        public static readonly (string Id, string Name, int Weight, byte R, byte G, byte B)[] Apps =
        {
            ("com.example.coinmania", "Coin Mania", 50, 230, 180, 30),
            ("com.example.jewelquest", "Jewel Quest", 30, 200, 40, 90),
            ("com.example.fishparty", "Fish Party", 20, 40, 150, 220),
        };

        public RecommendStandIn(GameServerStandIn server)
        {
            server.MapText("recommend/more_android.json", p => JsonSerializer.Serialize(new
            {
                RecommendApps = Apps.Select(a => new
                {
                    a.Id, a.Name, a.Weight,
                    IconUrl = server.BaseUri + "recommend/" + a.Id + ".png",
                    Icon346x200Url = server.BaseUri + "recommend/" + a.Id + "346x200.png",
                })
            }));
            foreach (var a in Apps)
            {
                server.Routes["recommend/" + a.Id + ".png"] = p => Png(72, 72, a.R, a.G, a.B);
                server.Routes["recommend/" + a.Id + "346x200.png"] = p => Png(346, 200, a.R, a.G, a.B);
            }
        }

        /// <summary>An RGB PNG filled with the colour inside a 4-pixel white frame.</summary>
        static byte[] Png(int w, int h, byte r, byte g, byte b)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < h; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < w; x++)
                    {
                        bool frame = x < 4 || y < 4 || x >= w - 4 || y >= h - 4;
                        z.WriteByte(frame ? (byte)255 : r); z.WriteByte(frame ? (byte)255 : g); z.WriteByte(frame ? (byte)255 : b);
                    }
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length)); s.Write(body); s.Write(BigEndian((int)~crc));
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
