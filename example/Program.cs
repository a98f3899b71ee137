using System;

/// <summary>
/// 起動: plays stage 4 or 5 from commands typed one a line, until the input ends.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1 || (args[0] != "4" && args[0] != "5"))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- 4|5");
            return 2;
        }
        var scene = new StageScene(int.Parse(args[0]));
        Console.WriteLine(scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(scene.Do(line));
        }
        return 0;
    }
}
