// Stand-in for the Unity player's host: a console that starts the game and reads the player's commands from stdin.
using System;
using System.Text;

namespace HotFixPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            Console.InputEncoding = new UTF8Encoding(false);
            var player = GamePlayer.Start();
            Console.WriteLine(string.Join("\n", player.Screen()));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                string output;
                try
                {
                    output = player.Execute(line);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    continue;
                }
                if (output == null)
                    break;
                Console.WriteLine(output);
                Console.Out.Flush();
            }
            return 0;
        }
    }
}
