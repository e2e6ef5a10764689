// The start: the Unity player's part, played on the stand-ins of stubs/.
using System;
using System.IO;
using Example;

// Reads the players' lines from standard input; the songs are under Data/Resources/Custom Songs.
var host = new Host(Console.Out, Path.GetFullPath(Directory.Exists("example/Data") ? "example/Data" : "Data"));
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim() == "")
        continue;
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    host.Do(line);
}
