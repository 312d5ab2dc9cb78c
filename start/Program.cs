using System;
using KForce;
using UnityEngine.StandIn;

/// <summary>
/// Starts the program: builds the scene, then runs the engine's loop with the console.
/// Options: --headset (the headset build), --plates FILE (the K-Force recording to play).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int plates = Array.IndexOf(args, "--plates");
        if (plates >= 0 && plates + 1 < args.Length)
            KForcePlates.RecordingPath = args[plates + 1];

        Engine.Reset();
        Scene.Build(Array.IndexOf(args, "--headset") >= 0);
        Engine.Run(Console.In);
    }
}
