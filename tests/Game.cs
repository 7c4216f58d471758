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
			Data = data ?? NewData();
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
		// A static field of one of the game's classes.
		public object Static(string type, string field) { return Type("Game", type).GetField(field).GetValue(null); }

		// The content server answers every request with an error while this is set.
		public void ContentRefusing(bool refusing)
		{
			object content = Field("Content");
			content.GetType().GetField("Refusing").SetValue(content, refusing);
		}

		public static string NewData() { return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")); }

		public void Dispose()
		{
			((IDisposable)session).Dispose();
			context.Unload();
			try { Directory.Delete(Data, true); } catch (Exception) { }
		}
	}
}
