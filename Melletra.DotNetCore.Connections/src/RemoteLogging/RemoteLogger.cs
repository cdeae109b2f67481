using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Client;
using SellaLor.Model.Agent;

namespace Melletra.DotNetCore.Connections.RemoteLogging
{
    /// <summary>
    /// Sends a RemoteLog to the service's agent log endpoint, with the process id in place of the
    /// agent id.
    /// </summary>
    public static class RemoteLogger
    {
        public enum ProcessIds
        {
            Connections = 1,
            ExcelAdmin = 2
        }

        public static async Task SendRemoteLog(ProcessIds processId, AgentLog.LogLevel logLevel, RemoteLog log, MitaLorClient client)
        {
            await client.EnsureAuthCall(() => client.Agents.SendAgentLog((long)processId, logLevel, log));
        }
    }
}
