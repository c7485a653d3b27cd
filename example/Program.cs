// The start: plays the engine's part for the game scene. It reads commands from standard input,
// one a line (see README.md), and after each prints what the screen would show. The first argument,
// Android or iPhone, makes the mouse commands arrive as touches.
using System;
using UnityEngine;

RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
if (args.Length > 0 && args[0].Equals("Android", StringComparison.OrdinalIgnoreCase))
	platform = RuntimePlatform.Android;
else if (args.Length > 0 && args[0].Equals("iPhone", StringComparison.OrdinalIgnoreCase))
	platform = RuntimePlatform.IPhonePlayer;

GameScene scene = GameScene.Build(platform);
Console.Write(scene.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
	Console.WriteLine("> " + line);
	if (!scene.Do(line))
		Console.WriteLine("unknown command: " + line);
	Console.Write(scene.Screen());
}
