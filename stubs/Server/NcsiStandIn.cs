// Stand-in for Microsoft's connectivity check (www.msftncsi.com) that AENetworkTesting probes, served by
// GameServerStandIn:
//   ncsi.txt                    -> "Microsoft NCSI"
namespace Stubs.Server
{
    public sealed class NcsiStandIn
    {
        public NcsiStandIn(GameServerStandIn server)
        {
            server.MapText("ncsi.txt", p => "Microsoft NCSI");
        }
    }
}
