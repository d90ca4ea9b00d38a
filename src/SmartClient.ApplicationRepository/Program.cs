using System;

using Mono.Unix;
using Mono.Unix.Native;

namespace PrideMex.ApplicationRepository
{
	/// <summary>
	/// The program's start: runs the repository until the process is asked to stop (Ctrl-C or SIGTERM).
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			UnixSignal[] stopSignals = { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) };

			int rc = RepositoryController.Instance.Start(args);
			UnixSignal.WaitAny(stopSignals);
			RepositoryController.Instance.Stop();
			return rc;
		}
	}
}
