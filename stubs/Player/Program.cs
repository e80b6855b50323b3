// The Player: starts the game and reads commands from standard input, one a line (see Session).
using System;
using System.IO;

namespace Hamugora.Player
{
    public static class Program
    {
        public static int Main(string[] i_args)
        {
            bool fresh = Array.IndexOf(i_args, "--fresh") >= 0;
            if (fresh)
            {
                // an empty save: in $HAMUGORA_DATA when set (so the next launch can go on from it), else in a new folder
                string folder = Environment.GetEnvironmentVariable("HAMUGORA_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "hamugora-" + Guid.NewGuid().ToString("N"));
                    Environment.SetEnvironmentVariable("HAMUGORA_DATA", folder);
                }
                Directory.CreateDirectory(folder);
                File.Delete(Path.Combine(folder, "PlayerPrefs.txt"));
                Console.WriteLine("Save folder: " + folder);
            }

            var session = new Session(Console.WriteLine);
            session.Start();

            int commands = 0;
            string line;
            while (!session.Quit && (line = Console.In.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                ++commands;
                Console.WriteLine("> " + line.Trim());
                session.Command(line);
            }
            if (!session.Quit)
            {
                if (commands == 0)
                {
                    session.RunUntilQuit();
                }
                else
                {
                    session.Command("quit");
                }
            }
            return 0;
        }
    }
}
