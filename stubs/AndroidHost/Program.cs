// Stand-in of the device's user: starts the app (004's assembly) through the Android host stand-in, prints the first
// screen, then reads the host's commands one a line from standard input (stubs/Android Runtime/HostCommands.cs),
// printing each answer, until `quit` or the end of the input. The argument `offline` starts the device without a network;
// an argument holding "://" is a link the app is opened from (e.g. an invite link carrying ?auid=).
using System;
using System.Linq;
using Android.Runtime;

namespace AndroidHostExe
{
    static class Program
    {
        static void Main(string[] args)
        {
            AndroidHost.Online = !args.Contains("offline");
            AndroidHost.Start(typeof(ZalleTo.Droid.MainApplication).Assembly, link: args.FirstOrDefault(a => a.Contains("://")));
            Console.WriteLine(HostCommands.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine(HostCommands.Execute(line));
                Console.Out.Flush();
            }
        }
    }
}
