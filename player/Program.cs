// Starts the game: builds the main scene and runs frames in real time at
// Application.targetFrameRate until the game quits. --seconds N quits after N seconds; --autoplay
// switches the auto-player on and --advertise the advertisement scroller.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        double seconds = 0;
        int at = Array.IndexOf(args, "--seconds");
        if (at >= 0 && at + 1 < args.Length) seconds = double.Parse(args[at + 1], System.Globalization.CultureInfo.InvariantCulture);

        Scene.Build(autoplay: Array.IndexOf(args, "--autoplay") >= 0, advertise: Array.IndexOf(args, "--advertise") >= 0);
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!EngineHost.HasQuit)
        {
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double wait = last + 1.0 / rate - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            double now = clock.Elapsed.TotalSeconds;
            EngineHost.Step((float)(now - last));
            last = now;
            if (seconds > 0 && now >= seconds) Application.Quit();
        }
        return 0;
    }
}
