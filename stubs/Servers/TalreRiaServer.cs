// Stand-in for the game's web service at http://talreria.example/Zoom.svc/ (the server that the
// TalreRiaClient posts to). It answers the one call the game makes, POST Zoom.svc/telemetry with a
// DataContractSerializer XML TelemetryRequest, with the XML int the client reads back: the number
// of entries it was sent. Nothing is kept. Start(port) listens on 127.0.0.1:port; the game keeps its
// URL and reaches it through http_proxy=http://127.0.0.1:port (see LoopbackHttpServer).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServers
{
    public static class TalreRiaServer
    {
        const string Host = "talreria.example";

        public static void Start(int port)
        {
            LoopbackHttpServer.AddRoute(port, Host, "/Zoom.svc/", Handle);
        }

        public static void Stop()
        {
            LoopbackHttpServer.RemoveRoute(Host);
        }

        static HttpAnswer Handle(string method, Uri url, byte[] body)
        {
            if (method != "POST" || !url.AbsolutePath.TrimEnd('/').EndsWith("/Zoom.svc/telemetry", StringComparison.OrdinalIgnoreCase))
                return null;

            var request = XDocument.Load(new MemoryStream(body));
            var count = request.Descendants().Count(e => e.Name.LocalName == "TelemetryEntry");
            return HttpAnswer.Text("text/xml; charset=utf-8",
                new XElement(XName.Get("int", "http://schemas.microsoft.com/2003/10/Serialization/"), count).ToString());
        }
    }
}
