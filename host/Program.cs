// The start: does the Unity player's part for the game's scripts (filled in with the game's data
// and core objects once the scripts build).
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Engine.RunFrames(1);
        System.Console.WriteLine("started");
        return 0;
    }
}
