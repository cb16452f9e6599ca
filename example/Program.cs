// The start: builds the game's scene on the engine stand-in, runs its frames in step with the
// clock, and passes on the player's commands, one a line from standard input (see README).
//     dotnet run --project example -- [--server HOST:PORT] [--data DIR]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

string server = "127.0.0.1:7777", data = "data";
for (int i = 0; i + 1 < args.Length; i += 2)
	if (args[i] == "--server")
		server = args[i + 1];
	else if (args[i] == "--data")
		data = args[i + 1];
string[] address = server.Split(':');
Scene scene = new Scene(address[0], int.Parse(address[1]), Path.GetFullPath(data));

BlockingCollection<string> lines = new BlockingCollection<string>();
new Thread(() =>
{
	for (string line; (line = Console.ReadLine()) != null;)
		lines.Add(line);
	lines.CompleteAdding();
}) { IsBackground = true }.Start();

Stopwatch clock = Stopwatch.StartNew();
float resume = 0;
while (!Host.QuitRequested && !(lines.IsCompleted && Time.time >= resume))
{
	Thread.Sleep(10);
	Host.Frame((float)clock.Elapsed.TotalSeconds - Time.time);
	// A wait holds back the commands after it while the game runs on.
	while (Time.time >= resume && lines.TryTake(out string line))
		try
		{
			resume = Time.time + scene.Do(line);
		}
		catch (Exception e)
		{
			Console.WriteLine("error: " + (e.InnerException ?? e).Message);
		}
}
