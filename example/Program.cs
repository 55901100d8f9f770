using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Build();
        Host.Play();
        Host.Run(1f);
        Player.Run();
        Environment.Exit(0);
    }
}
