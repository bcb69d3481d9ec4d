/*
 * Builds the scene, then runs each input line as a Host command until input ends, echoing
 * redirected lines.
 */
using System;

public static class Program
{
	public static void Main()
	{
		Host.Build();
		Console.WriteLine("Jump rope is running (320x480, pixels from the bottom left). Commands: screen | tap X Y | wait S | rope");
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			Host.Run(line);
		}
	}
}
