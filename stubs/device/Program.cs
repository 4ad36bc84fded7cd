// Stands in for the part of Android that starts an app: boots the device with the app's
// assembly and a data folder, then reads console commands from standard input.
using System;
using System.Reflection;
using HostDevice;

var data = "device-data";
for (int i = 0; i < args.Length - 1; i++)
    if (args[i] == "--data") data = args[i + 1];

Phone.Boot(Assembly.Load("SYDALIX"), data);
Console.Write(Shell.Screen());
Console.WriteLine();
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() == "quit") break;
    Console.WriteLine("> " + line);
    Console.Write(Shell.Execute(line));
    Console.WriteLine();
}
