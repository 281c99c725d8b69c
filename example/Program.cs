// Plays iikoFront: hands the plug-in the host's log and host (terminal, restaurant, department code), starts and stops it.
using System;
using Resto.Front.Api;

PluginContext.Log = new ConsoleLog();
// Without exactly three arguments the host has no terminal or restaurant, and the plug-in's start
// fails.
PluginContext.Operations = args.Length == 3
    ? new Host { Terminal = new Terminal { Name = args[0] }, Restaurant = new Restaurant { Name = args[1], DepartmentCode = args[2] } }
    : new Host();

using (new Plugin.EntryPoint())
    Console.ReadLine();
