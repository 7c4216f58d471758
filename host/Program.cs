// The host program: what Unity and the project's scenes and settings would have done. It starts the stand-in servers,
// registers the scenes, prefabs and placeholder assets, loads the first scene and reads commands, one a line.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextReader input = Console.In;
			if (args.Length > 0 && !args[args.Length - 1].StartsWith("--") && File.Exists(args[args.Length - 1])
				&& (args.Length == 1 || !args[args.Length - 2].StartsWith("--")))
			{
				input = new StreamReader(args[args.Length - 1]);
				Array.Resize(ref args, args.Length - 1);
			}
			using (Session session = new Session(args, Console.Out))
			{
				string line;
				while ((line = input.ReadLine()) != null)
					if (!session.Execute(line)) break;
			}
			return 0;
		}
	}
}
