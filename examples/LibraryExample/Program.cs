// The library example: the start of the library jobs, the public calls of the SDK (006),
// Connections (001), Rendering (002) and Utility (004) that the add-in never makes.
// It builds the connection and the client the way the add-in does (a MelletraConnection, 001's
// ClientProvider with MitaLorAuthProvider, a MitaLorClient), runs one job on the inputs given and
// prints what came back. Run it against the service's stand-in (scripts/start.sh --servers-only).
// Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]   (the JOB names: README)
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;

namespace LibraryExample
{
    internal static class Program
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private static MelletraConnection _connection;
        private static MitaLorClient _client;

        /// <summary>
        /// Runs the job whose method is named JOB (any case) with the inputs after it; a failed call
        /// prints the library's own error and exits with 1.
        /// </summary>
        private static int Main(string[] args)
        {
            MethodInfo job = args.Length < 4 ? null : typeof(Program).GetMethod(args[3], BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (job == null || job.ReturnType != typeof(Task) || job.Name == nameof(Main))
            {
                Console.Error.WriteLine("Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]");
                return 2;
            }

            _connection = new MelletraConnection { Domain = args[0], Username = args[1], Password = args[2] };
            using (_client = new ClientProvider(MitaLorAuthProvider.Instance).CreateClient(_connection))
            {
                try
                {
                    ((Task)job.Invoke(null, new object[] { args.Skip(4).ToArray() })).GetAwaiter().GetResult();
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Error: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
                    return 1;
                }
            }
        }

        // ---- jobs: one short method each, named as the README lists them ----
    }
}
