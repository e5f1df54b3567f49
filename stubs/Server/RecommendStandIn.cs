// Stand-in for the maker's recommend-game feed (RecommendGameManager), served by GameServerStandIn:
//   recommend/more_android.json  -> {"RecommendApps":[{Id (package name), Name, IconUrl, Icon346x200Url, Weight}]}
//   recommend/<id>.png, recommend/<id>346x200.png -> the app's icon and banner (the game's bundled Recommend images)
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Stubs.Server
{
    public sealed class RecommendStandIn
    {
        /// <summary>Package name, display name and weight (percent) of each app on the list.</summary>
        public static readonly (string Id, string Name, int Weight)[] Apps =
        {
            ("com.example.coinmania", "Coin Mania", 50),
            ("com.example.jewelquest", "Jewel Quest", 30),
            ("com.example.fishparty", "Fish Party", 20),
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
            string images = Path.Combine(AppContext.BaseDirectory, "Recommend");
            foreach (var a in Apps)
            {
                server.MapFile("recommend/" + a.Id + ".png", Path.Combine(images, "luckyfishing.png"));
                server.MapFile("recommend/" + a.Id + "346x200.png", Path.Combine(images, "luckyfishing346x200.png"));
            }
        }
    }
}
