// The host's part: builds the scene and plays the VR input read from standard input.
using System;

Host host = new Host();
string line;
while ((line = Console.ReadLine()) != null)
{
    string command = line.Split('#')[0].Trim();
    if (command.Length == 0) continue;
    Console.WriteLine("> " + command);
    try
    {
        string output = host.Run(command);
        if (output.Length > 0) Console.Write(output);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
