// Part of the Unity stand-in: the player. It does what Unity does for the built game: it builds
// the boot scene, runs the player loop and turns typed lines into pointer input (see PlayerHost).
using System;

namespace StandIn.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new PlayerHost(Console.Out);
            host.Boot();
            Console.WriteLine("Commands: show | click NAME | slide NAME VALUE | drag NAME TARGET | wait SECONDS | quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!host.Execute(line))
                {
                    break;
                }
            }
            return 0;
        }
    }
}
