using SellaLor.Model.Agent;

namespace Melletra.DotNetCore.Connections.RemoteLogging
{
    /// <summary>
    /// Base of the add-ins' usage logs; subclasses add their own JSON fields.
    /// </summary>
    public class RemoteLog : AgentLog
    {
        public RemoteLog()
        {
            Type = LogType.Application;
        }
    }
}
