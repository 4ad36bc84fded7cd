// Stands in for the part of Android that starts an app: boots the device with the app's
// assembly and a data folder, then reads console commands from standard input. What the app
// writes to the console goes to standard error, as Android sends it to the log.
using System;
using System.IO;
using System.Reflection;
using HostDevice;

var data = "device-data";
for (int i = 0; i < args.Length - 1; i++)
    if (args[i] == "--data") data = args[i + 1];

var screen = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
Console.SetOut(Console.Error);
Phone.Boot(Assembly.Load("SYDALIX"), data);
screen.WriteLine(Shell.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() == "quit") break;
    screen.WriteLine("> " + line);
    screen.WriteLine(Shell.Execute(line));
}
