using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Evsavik.Common;

namespace Evsavik.Tests
{
    /// <summary>
    /// The web service stand-in (stubs/Server), started once in this process on a free port of
    /// 127.0.0.1, with the app's server setting pointed at it.
    /// </summary>
    public static class StandInServer
    {
        public static readonly string Url;

        static StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // A local, not Url: the server's thread must not wait for this static constructor.
            string url = "http://127.0.0.1:" + port;
            Url = url + "/";

            new Thread(() => Evsavik.StandInServer.Program.Main(new[] { "--urls", url })) { IsBackground = true }.Start();
            using (var client = new HttpClient())
            {
                for (int i = 0; i < 600; i++)
                {
                    try
                    {
                        client.GetAsync(Url + ".well-known/openid-configuration").Result.EnsureSuccessStatusCode();
                        break;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            AppConstants.ServerOverride = Url;
        }

        public static void Start()
        {
        }
    }
}
