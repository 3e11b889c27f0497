using System;
using UnityEngine;

/// <summary>
/// The program's start: loads the Title scene, then reads commands from standard input, one a line,
/// until quit or the end of the input. Quitting destroys every object, as an app's quit does.
/// </summary>
public static class Program {
    public static int Main(string[] args) {
        var host = new GameHost(Console.Out);
        host.Start();
        string line;
        while (!host.Quit && (line = Console.In.ReadLine()) != null) host.Run(line);
        host.Stop();
        return 0;
    }
}
