// Stands in for the game's REST server: the console start. Runs GameServer on 127.0.0.1 until
// Ctrl+C (or the process is ended), printing each request it answers.
//   dotnet run --project stubs/server -- --port 5080 [--game ID] [--key APIKEY]
//       [--token-lifetime SECONDS] [--leaderboard NAME[:low|:high]]...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string gameId = GameServer.DefaultGameId;
            string apiKey = GameServer.DefaultApiKey;
            GameServer server = new GameServer();
            List<string> boards = new List<string>();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string a = args[i];
                    string v = i + 1 < args.Length ? args[i + 1] : null;
                    if (v == null) throw new ArgumentException(a + " needs a value");
                    i++;
                    switch (a)
                    {
                        case "--port": port = int.Parse(v, CultureInfo.InvariantCulture); break;
                        case "--game": gameId = v; break;
                        case "--key": apiKey = v; break;
                        case "--token-lifetime": server.TokenLifetime = TimeSpan.FromSeconds(double.Parse(v, CultureInfo.InvariantCulture)); break;
                        case "--leaderboard": boards.Add(v); break;
                        default: throw new ArgumentException("unknown option " + a);
                    }
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: --port N [--game ID] [--key APIKEY] [--token-lifetime SECONDS] [--leaderboard NAME[:low|:high]]...");
                return 2;
            }

            server.AddGame(gameId, apiKey);
            server.AddStandardLeaderboards(gameId);
            foreach (string b in boards)
            {
                int colon = b.LastIndexOf(':');
                string name = colon < 0 ? b : b.Substring(0, colon);
                bool low = colon >= 0 && b.Substring(colon + 1) == "low";
                server.AddLeaderboard(gameId, name, low);
            }
            server.RequestHandled += line => Console.WriteLine(line);
            server.MailSent += mail => Console.WriteLine("mail (" + mail.Kind + ") to " + mail.To + ": " + mail.Link);

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();

            server.Start(port);
            Console.WriteLine("game server stand-in on " + server.Url + " (game " + gameId + ", token lifetime " + server.TokenLifetime.TotalSeconds + " s)");
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
