// The start: `dotnet run --project host [-- FILE] [--save DIR] [--server URL] [--facebook-user ID]
// [--google-play] [--platform NAME] [--quality N] [--data DIR] [--verbose]`. Boots the game, prints what it loaded, then runs the
// commands of FILE (or of standard input), one a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Returns 1 if boot throws a CommandError or any command line fails, else 0; a failing line is
    /// printed and counted but the lines after it still run.
    /// </summary>
    public static int Main(string[] args)
    {
        // Environment variables give the first values, and the argument loop below runs afterwards
        // and overrides them; an unset GAME_SERVER_URL falls back to HostSettings' own default.
        var settings = new HostSettings
        {
            dataPath = HostSettings.FindDataPath(),
            savePath = Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "monster-truck-game"),
            serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? new HostSettings().serverUrl,
            facebookUser = Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER"),
        };
        string file = null;
        // An option with a value takes the next argument through ++i, so the loop skips that
        // argument; any other argument is taken as the command file, and the last one wins.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": settings.dataPath = args[++i]; break;
                case "--save": settings.savePath = args[++i]; break;
                case "--server": settings.serverUrl = args[++i]; break;
                case "--facebook-user": settings.facebookUser = args[++i]; break;
                case "--google-play": settings.googlePlaySignedIn = true; break;
                case "--platform": settings.platform = Enum.Parse<RuntimePlatform>(args[++i], true); break;
                case "--quality": settings.quality = int.Parse(args[++i]); break;
                case "--verbose": settings.verbose = true; break;
                default: file = args[i]; break;
            }
        }

        var host = new GameHost(settings, Console.Out);
        // Checked before Boot, so Report can say whether the profile already existed ("loaded") or
        // not ("created").
        bool hadProfile = File.Exists(settings.savePath + OBRIFEN.PlayerProfilerManager.profileFolder + "default");
        try
        {
            host.Boot();
            // After Boot's first frame, one more second of game time runs, so the report shows the
            // state one second into the game.
            Engine.RunSeconds(1f);
        }
        catch (CommandError e)
        {
            Console.WriteLine("error: " + e.Message);
            return 1;
        }
        Report(host, hadProfile);

        TextReader input = file != null ? new StreamReader(file) : Console.In;
        string line;
        int failures = 0;
        // The quit flag is tested before each read, so no line after a quit command is read.
        while (!host.commands.quit && (line = input.ReadLine()) != null)
        {
            try { host.commands.Execute(line); }
            catch (CommandError e) { Console.WriteLine("error: " + e.Message); failures++; }
        }
        return failures > 0 ? 1 : 0;
    }

    static void Report(GameHost host, bool hadProfile)
    {
        Console.WriteLine("data: " + host.settings.dataPath);
        foreach (var t in host.tables) Console.WriteLine("table " + t.Key + ": " + t.Value + " rows");
        MonsterProfileManager pm = Singleton<MonsterProfileManager>.Instance;
        // If there is no manager or no active profile, only "profile: none" is printed, and the
        // economy and menu lines are skipped.
        if (pm == null || pm.activeProfile == null)
        {
            Console.WriteLine("profile: none");
            return;
        }
        OBRIFEN.PlayerProfile p = pm.activeProfile;
        Console.WriteLine("profile " + (hadProfile ? "loaded" : "created") + ": " + OBRIFEN.PlayerProfilerManager.GetPath(p.fileName));
        // An empty selected vehicle name prints as "none".
        Console.WriteLine("cash " + p.economy.Cash + ", gold " + p.economy.PremiumCash + ", fuel " + p.economy.currentFuel
            + ", level " + p.playerProgression.level + ", xp " + p.playerProgression.xp
            + ", bike " + (p.vehicleDatabase.selectedVehicleName.Length > 0 ? p.vehicleDatabase.selectedVehicleName : "none"));
        MenuMainScript menu = Singleton<MenuMainScript>.Instance;
        if (menu != null) Console.WriteLine("menu: " + menu.menuState);
    }
}
