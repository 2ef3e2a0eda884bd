using System;

/// <summary>
/// Reads commands from standard input, one a line, and prints what each shows. The first argument,
/// if given, is the data folder (else GAME_DATA_DIR, else the engine's default).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var host = new GameHost(args.Length > 0 ? args[0] : null);
        string line;
        while (!host.Finished && (line = Console.ReadLine()) != null)
        {
            string output = host.Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }
}
