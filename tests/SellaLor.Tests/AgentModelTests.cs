using System.Linq;
using SellaLor.Model.Agent;
using Xunit;

namespace SellaLor.Tests
{
    /// <summary>
    /// The rules of the agent job reports: an execution's error codes and messages
    /// fill one entry, and a notification keeps only real error texts.
    /// </summary>
    public class AgentModelTests
    {
        [Fact]
        public void AnExecutionKeepsOneErrorWithDefaults()
        {
            var run = new AgentExecution();
            run.SetErrorMessage("");
            run.SetErrorCode(null);
            run.SetErrorMessage("source unreachable");
            var error = run.ErrorDetail.Single();
            Assert.Equal("source unreachable", error.Message);
            Assert.Equal("-1", error.ErrorCode);

            var other = new AgentExecution();
            other.SetErrorCode("E42");
            other.SetErrorMessage(null);
            Assert.Equal("Unknown error", other.ErrorDetail.Single().Message);
            Assert.Equal("E42", other.ErrorDetail.Single().ErrorCode);
        }

        [Fact]
        public void ANotificationSkipsEmptyErrorMessages()
        {
            var notification = new AgentExecutionNotification();
            notification.AddErrorMessage(null);
            notification.AddErrorMessage("");
            notification.AddErrorMessage("timeout");
            Assert.Equal(new[] { "timeout" }, notification.Parameters.ErrorMessages);
        }
    }
}
