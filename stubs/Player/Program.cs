// The start (stubs/Player): plays the engine's part and no more. It registers the placeholder prefabs and the
// scenes, loads "First", runs the loop and reads typed commands from standard input until the game quits.
using System;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Host.Echo = Console.Out;
        World.Register();
        Host.LoadScene("First");
        Host.Step();
        Console.Write(Commands.Screen());
        Console.WriteLine(Commands.Help);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(Commands.Run(line));
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Commands.Help); // a word or a number is missing: said as an unknown command is
            }
        }
        PlayerPrefs.Save(); // the engine writes the prefs when the game ends
        return 0;
    }
}
