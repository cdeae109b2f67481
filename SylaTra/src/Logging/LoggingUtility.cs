namespace SylaTra.Logging
{
    using System.Threading;
    using System.Threading.Tasks;

    using Melletra.DotNetCore.Connections.Auth;
    using Melletra.DotNetCore.Connections.Client;
    using Melletra.DotNetCore.Connections.RemoteLogging;
    using SellaLor.Model.Agent;
    using SylaTra.Domain;

    /// <summary>
    /// Sends the add-in's usage logs (an export of one data type, an executed command) through the
    /// client of the instance they ran against.
    /// </summary>
    public static class LoggingUtility
    {
        public static Task LogExport(CancellationToken token, MelletraConnection connection, MitaLorClient client, string dataType, string instance)
        {
            return RemoteLogger.SendRemoteLog(RemoteLogger.ProcessIds.ExcelAdmin, AgentLog.LogLevel.Info, new ExcelAdminExportDataLog(dataType, instance), client);
        }

        public static Task LogCommand(MitaLorClient client, ContentCommand command)
        {
            return RemoteLogger.SendRemoteLog(RemoteLogger.ProcessIds.ExcelAdmin, AgentLog.LogLevel.Info, new ExcelAdminCommandsLog(command), client);
        }
    }
}
