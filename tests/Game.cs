// Runs the host in a load context of its own, so every test starts the game afresh, as a new app start would.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Tests
{
	public sealed class Game : IDisposable
	{
		static readonly string[] Own = { "Host", "Game", "UnityEngine", "Plugins", "Servers", "StbImageSharp", "StbImageWriteSharp" };

		sealed class Context : AssemblyLoadContext
		{
			public Context() : base(true) { }
			protected override Assembly Load(AssemblyName name)
			{
				if (Array.IndexOf(Own, name.Name) < 0) return null;
				return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}

		readonly Context context = new Context();
		readonly object session;
		readonly MethodInfo run;
		public readonly string Data;
		public readonly StringWriter Output = new StringWriter();

		public Game(params string[] args) : this(args, null) { }
		// A restart keeps the data folder of an earlier run.
		public Game(string[] args, string data)
		{
			Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			string[] all = new string[args.Length + 2];
			all[0] = "--data"; all[1] = Data;
			args.CopyTo(all, 2);
			Type t = context.LoadFromAssemblyName(new AssemblyName("Host")).GetType("Host.Session");
			session = Activator.CreateInstance(t, new object[] { all, (TextWriter)Output });
			run = t.GetMethod("Run");
		}

		// Runs the commands; what was printed meanwhile comes back.
		public string Run(string commands) { return (string)run.Invoke(session, new object[] { commands }); }

		public Type Type(string assembly, string name) { return context.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(name); }
		public object Field(string member) { return session.GetType().GetField(member).GetValue(session); }

		public string Prefs()
		{
			return Run("prefs");
		}

		public void Dispose()
		{
			((IDisposable)session).Dispose();
			context.Unload();
			try { Directory.Delete(Data, true); } catch (Exception) { }
		}
	}
}
