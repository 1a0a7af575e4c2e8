using System;
using UnityEngine;

// Does the engine's part: loads "Main", then plays typed lines until the input ends or the game quits.
Host.Load();
Console.WriteLine(Host.Status());
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    var report = Host.Play(line);
    if (report != null) { Console.WriteLine(report); }
    Console.WriteLine(Host.Status());
}
