// API server stand-in, a stand-in for the real server, which cannot be had here:
// `dotnet run --project stubs/Api -- --port 5080` serves the seed on 127.0.0.1 until killed.
using GalraVoApi;

int port = 5080;
int index = Array.IndexOf(args, "--port");
if (index >= 0 && index + 1 < args.Length)
    port = int.Parse(args[index + 1]);

using ApiServer server = ApiServer.Start(port);
Console.WriteLine("API stand-in on " + server.BaseUrl);
server.WaitForShutdown();
