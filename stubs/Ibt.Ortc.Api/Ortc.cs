// Stand-in for Ibt.Ortc.Api, the Realtime (ORTC) client library. The real library loads its client
// factory as a plug-in from a directory; this one has its one client built in and reads no directory.
using Ibt.Ortc.Api.Extensibility;

namespace Ibt.Ortc.Api
{
    public class Ortc
    {
        public Ortc(string pluginsDirectory)
        {
        }

        public OrtcFactory LoadOrtcFactory(string name)
        {
            return new OrtcFactory();
        }
    }

    public class OrtcFactory
    {
        public OrtcClient CreateClient()
        {
            return new OrtcClient();
        }
    }
}
