using System;
using Lannetra.Components.AVVApprovement;

namespace Host
{
	/// <summary>
	/// avv &lt;state|approve|delete|request|show&gt; &lt;url&gt; [user]: creates the AVV approval component as the
	/// host does, pushes the service page URL, calls the one method and prints what it returns.
	/// Product name and user come from Host.exe.config (context help manager), the data path from
	/// the registry.
	/// </summary>
	internal static class Avv
	{
		public static int Run(string[] args)
		{
			var avv = new AVVApprovement();
			if (args.Length > 2)
			{
				avv.UserName = args[2];
			}
			avv.PushUrl(args[1]);
			switch (args[0])
			{
				case "state": Console.WriteLine(avv.GetApprovalState2()); return 0;
				case "approve": Console.WriteLine(avv.SetApproval()); return 0;
				case "delete": avv.DeleteApproval(); return 0;
				case "request": Console.WriteLine(avv.RequestApproval()); return 0;
				case "show": avv.ShowCurrentAvvContract(); return 0;
			}
			Console.Error.WriteLine("Aufruf: Host.exe avv <state|approve|delete|request|show> <url> [user]");
			return 2;
		}
	}
}
