using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using SellaLor.Model.Agent;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;
using SellaLor.Model.Auth;
using System.Net.Http;
using SellaLor.Utils;
using System.Threading.Tasks;
using SellaLor.Exceptions;
using System.Net;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Net.Http.Formatting;

namespace SellaLor.Manager
{
  /// <summary>
  /// Thin wrapper over the Melletra onboarding and messaging endpoints. Every public operation
  /// comes as a token-taking async method, an async overload with a default token, and a blocking
  /// overload that waits on the async one.
  /// </summary>
  public class AgentsManager
  {

    /// <summary>
    /// Set once in the constructor and shared by every call; this class never creates or disposes
    /// it.
    /// </summary>
    private MelletraClient client;

    /// <summary>
    /// Internal so that instances are obtained through the client rather than built by callers.
    /// </summary>
    internal AgentsManager(
      MelletraClient client)
    {
      this.client = client;
    }


    /// <summary>
    /// Create an agent on the Melletra installation.
    /// </summary>
    /// <param name="name">Agent name.</param>
    /// <param name="type">Agent type identifier.</param>
    /// <param name="ownerId">Optional user ID of user to own agent.  If omitted, the agent will be owned by the authenticated principal.</param>
    /// <returns>The newly created agent.</returns>
    public async Task<Agent> CreateAsync(string name, string type, long ownerId = -1)
    {
      // A default CancellationToken can never be cancelled, so this overload runs to completion or
      // failure.
      return await CreateAsync(new CancellationToken(), name, type, ownerId);
    }

    /// <summary>
    /// Create an agent on the Melletra installation.
    /// </summary>
    /// <param name="name">Agent name.</param>
    /// <param name="type">Agent type identifier.</param>
    /// <param name="ownerId">Optional user ID of user to own agent.  If omitted, the agent will be owned by the authenticated principal.</param>
    /// <returns>The newly created agent.</returns>
    public Agent Create(string name, string type, long ownerId = -1)
    {
      // Blocks on .Result, so any failure arrives wrapped in an AggregateException rather than as
      // the original exception.
      return CreateAsync(new CancellationToken(), name, type, ownerId).Result;
    }


    /// <summary>
    /// Create an agent on the Melletra installation.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="name">Agent name.</param>
    /// <param name="type">Agent type identifier.</param>
    /// <param name="ownerId">Optional user ID of user to own agent.  If omitted, the agent will be owned by the authenticated principal.</param>
    /// <returns>The newly created agent.</returns>
    public async Task<Agent> CreateAsync(CancellationToken cancelToken, string name, string type, long ownerId = -1)
    {
      // An empty or null name falls back to the machine name, so several agents created on one
      // host share a name.
      if (string.IsNullOrEmpty(name))
        name = System.Environment.MachineName;

      client.RaiseRequestProgress("Creating Agent '{0}' of type '{1}'.", name, type);

      // Authentication is ensured before the request body is built, so a login failure stops the
      // call before host lookups or key creation.
      await client.EnsureAuthenticatedAsync(cancelToken);

      // IP address, local account and public key come from the calling process and host, not from
      // the arguments.
      var newAgent = new AgentCreateOrUpdateRequest()
      {
        Name = name,
        Type = type,
        IPAddress = GetLocalIPAddress(),
        LocalAccount = System.Security.Principal.WindowsIdentity.GetCurrent().Name,
        PublicKey = new RsaCryptography(client.Domain).PublicKey
      };

      // -1 is the "no owner" marker, so OwnerId is left unset and the server applies its default;
      // an explicit owner of -1 cannot be requested.
      if (ownerId != -1)
        newAgent.OwnerId = ownerId;

      return await client.PostAsync<Agent>(
        cancelToken,
        "/api/data/v1/onboard/agents",
        newAgent
        );
    }

    /// <summary>
    /// Deletes an agent from the Melletra installation.
    /// </summary>
    /// <param name="id">Agent ID.</param>
    public async Task DeleteAsync(long id)
    {
      await DeleteAsync(new CancellationToken(), id);
    }

    /// <summary>
    /// Deletes an agent from the Melletra installation.
    /// </summary>
    /// <param name="id">Agent ID.</param>
    public void Delete(long id)
    {
      // Wait() rethrows failures wrapped in an AggregateException.
      DeleteAsync(new CancellationToken(), id).Wait();
    }

    /// <summary>
    /// Deletes an agent from the Melletra installation.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="id">Agent ID.</param>
    public async Task DeleteAsync(CancellationToken cancelToken, long id)
    {
      client.RaiseRequestProgress("Deleting Agent '{0}'.", id);

      await client.EnsureAuthenticatedAsync(cancelToken);

      await client.DeleteAsync(cancelToken, string.Format("/api/data/v1/onboard/agents/{0}", id));
    }

    /// <summary>
    /// Deletes an agent job.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    public async Task DeleteJobAsync(long agentId, long jobId)
    {
      await DeleteJobAsync(new CancellationToken(), agentId, jobId);
    }

    /// <summary>
    /// Deletes an agent job.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    public void DeleteJob(long agentId, long jobId)
    {
      DeleteJobAsync(new CancellationToken(), agentId, jobId).Wait();
    }

    /// <summary>
    /// Deletes an agent job.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    public async Task DeleteJobAsync(CancellationToken cancelToken, long agentId, long jobId)
    {
      client.RaiseRequestProgress("Deleting Agent Job '{0}'.", jobId);

      await client.EnsureAuthenticatedAsync(cancelToken);

      await client.DeleteAsync(cancelToken, string.Format("/api/data/v1/onboard/agents/{0}/jobs/{1}", agentId, jobId));
    }

    /// <summary>
    /// Get a list of agents, optionally filtered.
    /// </summary>
    /// <param name="name">Name of agent to filter on.</param>
    /// <param name="type">Type of agent to filter on.</param>
    /// <returns>List of agents.</returns>
    public async Task<List<Agent>> GetAsync(string name = null, string type = null)
    {
      return await GetAsync(new CancellationToken(), name, type);
    }

    /// <summary>
    /// Get a list of agents, optionally filtered.
    /// </summary>
    /// <param name="name">Name of agent to filter on.</param>
    /// <param name="type">Type of agent to filter on.</param>
    /// <returns>List of agents.</returns>
    public List<Agent> Get(string name = null, string type = null)
    {
      return GetAsync(new CancellationToken(), name, type).Result;
    }

    /// <summary>
    /// Get a list of agents, optionally filtered.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="name">Name of agent to filter on.</param>
    /// <param name="type">Type of agent to filter on.</param>
    /// <returns>List of agents.</returns>
    public async Task<List<Agent>> GetAsync(CancellationToken cancelToken, string name = null, string type = null)
    {
      // This progress text mentions jobs although the request lists agents.
      client.RaiseRequestProgress("Requesting Agent Jobs from the Melletra server.");

      // Only non-empty filters are added, so null and "" both mean no filtering on that field.
      var parameters = new Dictionary<string, string>();

      if (!string.IsNullOrEmpty(name))
        parameters.Add("name", name);

      if (!string.IsNullOrEmpty(type))
        parameters.Add("type", type);

      await client.EnsureAuthenticatedAsync(cancelToken);

      return await client.GetAsync<List<Agent>>(
        cancelToken,
        "/api/data/v1/onboard/agents",
        parameters
        );
    }

    /// <summary>
    /// Get a specific agent by ID.
    /// </summary>
    /// <param name="id">Agent ID.</param>
    /// <returns>Agent.</returns>
    public async Task<Agent> GetAsync(long id)
    {
      return await GetAsync(new CancellationToken(), id);
    }

    /// <summary>
    /// Get a specific agent by ID.
    /// </summary>
    /// <param name="id">Agent ID.</param>
    /// <returns>Agent.</returns>
    public Agent Get(long id)
    {
      return GetAsync(new CancellationToken(), id).Result;
    }

    /// <summary>
    /// Get a specific agent by ID.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="id">Agent ID.</param>
    /// <returns>Agent.</returns>
    public async Task<Agent> GetAsync(CancellationToken cancelToken, long id)
    {
      // The progress text says job, but the ID passed here is an agent ID.
      client.RaiseRequestProgress("Requesting Agent Job '{0}' from the Melletra server.", id);

      await client.EnsureAuthenticatedAsync(cancelToken);

      return await client.GetAsync<Agent>(
        cancelToken,
        string.Format("/api/data/v1/onboard/agents/{0}", id)
        );
    }

    /// <summary>
    /// Send a notification to Melletra's server that the agent has started.  The Melletra server will return
    /// the list of jobs the agent is responsible for executing.
    /// </summary>
    /// <param name="agent">Agent.</param>
    public async Task<List<AgentJob>> StartAsync(Agent agent)
    {
      return await StartAsync(new CancellationToken(), agent);
    }

    /// <summary>
    /// Send a notification to Melletra's server that the agent has started.  The Melletra server will return
    /// the list of jobs the agent is responsible for executing.
    /// </summary>
    /// <param name="agent">Agent.</param>
    public List<AgentJob> Start(Agent agent)
    {
      return StartAsync(new CancellationToken(), agent).Result;
    }

    /// <summary>
    /// Send a notification to Melletra's server that the agent has started.  The Melletra server will return
    /// the list of jobs the agent is responsible for executing.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agent">Agent.</param>
    public async Task<List<AgentJob>> StartAsync(CancellationToken cancelToken, Agent agent)
    {
      client.RaiseRequestProgress("Reporting Agent Job '{0}' start.", agent.Name);

      await client.EnsureAuthenticatedAsync(cancelToken);

      // Only drivers and DSNs are sent; the server's reply supplies the jobs, and its Jobs list is
      // returned as is.
      var request = new AgentStartRequest()
      {
        Drivers = agent.Drivers,
        DSNs = agent.DSNs
      };

      // The response wrapper is unpacked here, so a missing Jobs field in the reply gives null
      // rather than an empty list.
      return (await client.PostAsync<AgentStartResponse>(
        cancelToken,
        string.Format("/api/data/v1/onboard/agents/{0}/start", agent.Id),
        request
        )).Jobs;
    }

    /// <summary>
    /// Create a new agent job with the given configuration.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="job">Agent job metadata.</param>
    /// <param name="config">(Optional) Arbitrary job configuration, typically a JSON or XML object.</param>
    /// <returns>The new agent job.</returns>
    public async Task<AgentJob> CreateAgentJobAsync(
      long agentId,
      AgentJob job,
      object config
      )
    {
      return await CreateAgentJobAsync(new CancellationToken(), agentId, job, config);
    }

    /// <summary>
    /// Create a new agent job with the given configuration.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="job">Agent job metadata.</param>
    /// <param name="config">(Optional) Arbitrary job configuration, typically a JSON or XML object.</param>
    /// <returns>The new agent job.</returns>
    public AgentJob CreateAgentJob(
      long agentId,
      AgentJob job,
      object config
      )
    {
      return CreateAgentJobAsync(new CancellationToken(), agentId, job, config).Result;
    }

    /// <summary>
    /// Create a new agent job with the given configuration.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="agentJob">Agent job metadata.</param>
    /// <param name="config">(Optional) Arbitrary job configuration, typically a JSON or XML object.</param>
    /// <returns>The new agent job.</returns>
    public async Task<AgentJob> CreateAgentJobAsync(
      CancellationToken cancellationToken,
      long agentId,
      AgentJob agentJob,
      object config
      )
    {
      client.RaiseRequestProgress("Creating Agent Job '{0}' on the Melletra server.", agentJob.Name);

      await client.EnsureAuthenticatedAsync(cancellationToken);

      var apiUrl = string.Format("/api/data/v1/onboard/agents/{0}/jobs", agentId);

      // The job metadata and its config are sent as two separate requests. If the config update
      // fails, the job already exists on the server without it.
      var jobResponse = await client.PostAsync<AgentJob>(cancellationToken, apiUrl, agentJob);

      // The agent ID is stamped onto the response locally, so later updates can build their URL
      // from it without depending on the server's reply.
      jobResponse.AgentId = agentId;

      await UpdateAgentJobConfigAsync(cancellationToken, agentId, jobResponse.Id, config);

      // The returned JobConfig is this client's serialization of the config, not a value read back
      // from the server. A null config becomes the string "null".
      jobResponse.JobConfig = JsonConvert.SerializeObject(config);

      return jobResponse;
    }

    /// <summary>
    /// Update an agent job.
    /// </summary>
    /// <param name="job">Agent job.</param>
    public async Task UpdateAgentJobAsync(AgentJob job)
    {
      await UpdateAgentJobAsync(new CancellationToken(), job);
    }

    /// <summary>
    /// Update an agent job.
    /// </summary>
    /// <param name="job">Agent job.</param>
    public void UpdateAgentJob(AgentJob job)
    {
      UpdateAgentJobAsync(new CancellationToken(), job).Wait();
    }

    /// <summary>
    /// Update an agent job.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="job">Agent job.</param>
    public async Task UpdateAgentJobAsync(CancellationToken cancellationToken, AgentJob job)
    {
      client.RaiseRequestProgress("Updating Agent Job '{0}' on the Melletra server.", job.Name);

      await client.EnsureAuthenticatedAsync(cancellationToken);

      // The URL is built from job.AgentId, so a job whose AgentId was never set targets the wrong
      // path.
      var apiUrl = string.Format(
        "/api/data/v1/onboard/agents/{0}/jobs/{1}",
        job.AgentId,
        job.Id
        );

      // The last argument is true here but false for schedule updates; its meaning is defined in
      // the client.
      await client.PutAsync(
        cancellationToken,
        apiUrl,
        job,
        true
        );
    }

    /// <summary>
    /// Update an agent job with the given configuration.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="config">Job configuration object.</param>
    public async Task UpdateAgentJobConfigAsync(
      long agentId,
      long jobId,
      object config
      )
    {
      await UpdateAgentJobConfigAsync(new CancellationToken(), agentId, jobId, config);
    }

    /// <summary>
    /// Update an agent job with the given configuration.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="config">Job configuration object.</param>
    public void UpdateAgentJobConfig(long agentId, long jobId, object config)
    {
      UpdateAgentJobConfigAsync(new CancellationToken(), agentId, jobId, config).Wait();
    }

    /// <summary>
    /// Update an agent job with the given configuration.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="config">Job configuration object.</param>
    public async Task UpdateAgentJobConfigAsync(
      CancellationToken cancellationToken,
      long agentId,
      long jobId,
      object config
      )
    {
      client.RaiseRequestProgress("Updating Agent Job '{0}' configuration on the Melletra server.", jobId);

      await client.EnsureAuthenticatedAsync(cancellationToken);

      var apiUrl = string.Format(
        "/api/data/v1/onboard/agents/{0}/jobs/{1}/config",
        agentId,
        jobId
        );

      await client.PutAsync(
        cancellationToken,
        apiUrl,
        config,
        true
        );
    }

    /// <summary>
    /// Deletes the given agent job schedule.  This will not cause the agent job to be deleted.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    public async Task DeleteAgentJobScheduleAsync(
      long agentId,
      long jobId
      )
    {
      await DeleteAgentJobScheduleAsync(new CancellationToken(), agentId, jobId);
    }

    /// <summary>
    /// Deletes the given agent job schedule.  This will not cause the agent job to be deleted.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    public void DeleteAgentJobSchedule(
      long agentId,
      long jobId
      )
    {
      DeleteAgentJobScheduleAsync(new CancellationToken(), agentId, jobId).Wait();
    }

    /// <summary>
    /// Deletes the given agent job schedule.  This will not cause the agent job to be deleted.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    public async Task DeleteAgentJobScheduleAsync(
      CancellationToken cancellationToken,
      long agentId,
      long jobId
      )
    {
      client.RaiseRequestProgress("Updating Agent Job '{0}' schedule on the Melletra server.", jobId);

      await client.EnsureAuthenticatedAsync(cancellationToken);

      // This path has no leading slash, unlike most others in this class; how it resolves depends
      // on the client's base address.
      var apiUrl = string.Format(
        "api/data/v1/onboard/agents/{0}/jobs/{1}/schedule",
        agentId,
        jobId
        );

      // Only the schedule resource is removed; the job itself stays.
      await client.DeleteAsync(
        cancellationToken,
        apiUrl
        );
    }

    /// <summary>
    /// Updates the schedule for the given agent job.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="schedule">New agent job schedule.</param>
    public async Task UpdateAgentJobScheduleAsync(
      long agentId,
      long jobId,
      AgentJobSchedule schedule
      )
    {
      await UpdateAgentJobScheduleAsync(new CancellationToken(), agentId, jobId, schedule);
    }

    /// <summary>
    /// Updates the schedule for the given agent job.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="schedule">New agent job schedule.</param>
    public void UpdateAgentJobSchedule(
      long agentId,
      long jobId,
      AgentJobSchedule schedule
      )
    {
      UpdateAgentJobScheduleAsync(new CancellationToken(), agentId, jobId, schedule).Wait();
    }

    /// <summary>
    /// Updates the schedule for the given agent job.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="schedule">New agent job schedule.</param>
    public async Task UpdateAgentJobScheduleAsync(
      CancellationToken cancellationToken,
      long agentId,
      long jobId,
      AgentJobSchedule schedule
      )
    {
      client.RaiseRequestProgress("Updating Agent Job '{0}' schedule on the Melletra server.", jobId);

      await client.EnsureAuthenticatedAsync(cancellationToken);

      var apiUrl = string.Format(
        "api/data/v1/onboard/agents/{0}/jobs/{1}/schedule",
        agentId,
        jobId
        );

      await client.PutAsync(
        cancellationToken,
        apiUrl,
        schedule,
        false
        );
    }

    /// <summary>
    /// Get a list of the given agent's jobs.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <returns>List of agent jobs.</returns>
    public async Task<List<AgentJob>> GetAgentJobsAsync(long agentId)
    {
      return await GetAgentJobsAsync(new CancellationToken(), agentId);
    }

    /// <summary>
    /// Get a list of the given agent's jobs.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <returns>List of agent jobs.</returns>
    public List<AgentJob> GetAgentJobs(long agentId)
    {
      return GetAgentJobsAsync(new CancellationToken(), agentId).Result;
    }

    /// <summary>
    /// Get a list of the given agent's jobs.
    /// </summary>
    /// <returns>List of agent jobs.</returns>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID</param>
    public async Task<List<AgentJob>> GetAgentJobsAsync(CancellationToken cancelToken, long agentId)
    {
      client.RaiseRequestProgress("Requesting Agent '{0}' Jobs.", agentId);

      await client.EnsureAuthenticatedAsync(cancelToken);

      return await client.GetAsync<List<AgentJob>>(
        cancelToken,
        String.Format("/api/data/v1/onboard/agents/{0}/jobs", agentId)
        );
    }

    /// <summary>
    /// Get the job with the given name.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobName">Job name.</param>
    /// <returns>Job if found, null otherwise.</returns>
    public async Task<AgentJob> GetJobByNameAsync(long agentId, string jobName)
    {
      return await GetJobByNameAsync(new CancellationToken(), agentId, jobName);
    }

    /// <summary>
    /// Get the job with the given name.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobName">Job name.</param>
    /// <returns>Job if found, null otherwise.</returns>
    public AgentJob GetJobByName(long agentId, string jobName)
    {
      return GetJobByNameAsync(new CancellationToken(), agentId, jobName).Result;
    }

    /// <summary>
    /// Get the job with the given name.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobName">Job name.</param>
    /// <returns>Job if found, null otherwise.</returns>
    public async Task<AgentJob> GetJobByNameAsync(CancellationToken cancelToken, long agentId, string jobName)
    {
      client.RaiseRequestProgress("Requesting Agent '{0}' Job '{1}'", agentId, jobName);

      var apiUrl = String.Format("/api/data/v1/onboard/agents/{0}/jobs", agentId);

      // The name filter is applied by the server; when several jobs match, the first one returned
      // is used.
      var paramList = new Dictionary<string, string>() {
        { "name", jobName }
      };

      await client.EnsureAuthenticatedAsync(cancelToken);

      var jobs = await client.GetAsync<AgentJob[]>(
        cancelToken,
        apiUrl,
        paramList
        );

      // An empty result gives null. A null array from the server would throw here.
      return jobs.Length < 1 ? null : jobs.First();
    }

    /// <summary>
    /// Get a specific agent job.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <returns>Agent job.</returns>
    public async Task<AgentJob> GetAgentJobAsync(long agentId, long jobId)
    {
      return await GetAgentJobAsync(new CancellationToken(), agentId, jobId);
    }

    /// <summary>
    /// Get a specific agent job.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <returns>Agent job.</returns>
    public async Task<AgentJob> GetAgentJobAsync(CancellationToken cancelToken, long agentId, long jobId)
    {
      client.RaiseRequestProgress("Requesting Agent '{0}' Jobs '{1}'.", agentId, jobId);

      await client.EnsureAuthenticatedAsync(cancelToken);

      var job = await client.GetAsync<AgentJob>(
        cancelToken,
        String.Format("/api/data/v1/onboard/agents/{0}/jobs/{1}", agentId, jobId)
        );

      // When the job record comes back without config, it is fetched from the config endpoint and
      // copied in. This means one extra request per such job.
      if (string.IsNullOrEmpty(job.JobConfig))
      {
        var config = await GetConfigAsync(cancelToken, agentId, jobId);
        job.ConfigType = config.ConfigType;
        job.JobConfig = config.JobConfig;
      }

      return job;
    }

    /// <summary>
    /// Get configuration for an agent job.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <returns>Job configuration and its content type.</returns>
    public async Task<AgentJobConfig> GetConfigAsync(CancellationToken cancelToken, long agentId, long jobId)
    {
      // If the config is neither a JSON object nor a string, such as an array or null, the result
      // comes back with both fields unset.
      var result = new AgentJobConfig();

      await client.EnsureAuthenticatedAsync(cancelToken);

      var config = await client.GetAsync<object>(
        cancelToken,
        String.Format("/api/data/v1/onboard/agents/{0}/jobs/{1}/config", agentId, jobId)
        );

      // A JSON object body is reported as JSON. A bare string body is treated as XML text.
      if (config is JObject)
      {
        result.ConfigType = "application/json";
        result.JobConfig = config.ToString();
      }
      else if (config is string)
      {
        result.ConfigType = "text/xml";
        result.JobConfig = (string)config;
      }

      return result;
    }

    /// <summary>
    /// Get a set of job execution records for a given agent job.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="limit">Maximum number of execution records to include in the response.  Defaults to 10.</param>
    /// <returns>Execution history.</returns>
    public async Task<AgentJobExecution> GetJobExecutionHistoryAsync(long agentId, long jobId, long limit = 10)
    {
      return await GetJobExecutionHistoryAsync(new CancellationToken(), agentId, jobId, limit);
    }

    /// <summary>
    /// Get a set of job execution records for a given agent job.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="limit">Maximum number of execution records to include in the response.  Defaults to 10.</param>
    /// <returns>Execution history.</returns>
    public AgentJobExecution GetJobExecutionHistory(long agentId, long jobId, long limit = 10)
    {
      return GetJobExecutionHistoryAsync(new CancellationToken(), agentId, jobId, limit).Result;
    }

    /// <summary>
    /// Get a set of job execution records for a given agent job.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="jobId">Agent job ID.</param>
    /// <param name="limit">Maximum number of execution records to include in the response.  Defaults to 10.</param>
    /// <returns>Execution history.</returns>
    public async Task<AgentJobExecution> GetJobExecutionHistoryAsync(CancellationToken cancelToken, long agentId, long jobId, long limit = 10)
    {
      client.RaiseRequestProgress("Requesting Agent '{0}' execution history.", agentId);

      await client.EnsureAuthenticatedAsync(cancelToken);

      // The limit goes into the query string as text, so 10 becomes "limit=10"; the server decides
      // how to treat zero or negative values.
      var paramList = new Dictionary<string, string>() {
        { "limit", limit.ToString() }
      };

      var history = await client.GetAsync<AgentJobExecution>(
        cancelToken,
        String.Format("api/data/v1/onboard/agents/{0}/jobs/{1}/executions", agentId, jobId),
        paramList
        );

      return history;
    }

    /// <summary>
    /// Update the given agent's metadata.
    /// </summary>
    /// <param name="agent">Agent.</param>
    public async Task UpdateAsync(Agent agent)
    {
      await UpdateAsync(new CancellationToken(), agent);
    }

    /// <summary>
    /// Update the given agent's metadata.
    /// </summary>
    /// <param name="agent">Agent.</param>
    public void Update(Agent agent)
    {
      UpdateAsync(new CancellationToken(), agent).Wait();
    }

    /// <summary>
    /// Update the given agent's metadata.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agent">Agent.</param>
    public async Task UpdateAsync(CancellationToken cancelToken, Agent agent)
    {
      client.RaiseRequestProgress("Updating Agent '{0}' on the Melletra server.", agent.Name);

      await client.EnsureAuthenticatedAsync(cancelToken);

      // Only these metadata fields are sent. The agent's drivers, DSNs and jobs are not sent by
      // this call.
      await client.PutAsync<Agent>(
        cancelToken,
        string.Format("/api/data/v1/onboard/agents/{0}", agent.Id),
        new AgentCreateOrUpdateRequest
        {
          Name = agent.Name,
          Type = agent.Type,
          OwnerId = agent.OwnerId,
          IPAddress = agent.IPAddress,
          LocalAccount = agent.LocalAccount,
          PublicKey = agent.PublicKey
        });
    }

    /// <summary>
    /// Report execution status for a given agent and job.
    /// </summary>
    /// <param name='agentId'>Agent ID.</param>
    /// <param name='jobId'>Agent job ID.</param>
    /// <param name='execution'>Execution.</param>
    public async Task SendExecutionStatusAsync(long agentId, long jobId, AgentExecution execution)
    {
      await SendExecutionStatusAsync(new CancellationToken(), agentId, jobId, execution);
    }

    /// <summary>
    /// Report execution status for a given agent and job.
    /// </summary>
    /// <param name='agentId'>Agent ID.</param>
    /// <param name='jobId'>Agent job ID.</param>
    /// <param name='execution'>Execution.</param>
    public void SendExecutionStatus(long agentId, long jobId, AgentExecution execution)
    {
      SendExecutionStatusAsync(new CancellationToken(), agentId, jobId, execution).Wait();
    }

    /// <summary>
    /// Report execution status for a given agent and job.
    /// </summary>
    /// <param name='cancelToken'>Cancellation token.</param>
    /// <param name='agentId'>Agent ID.</param>
    /// <param name='jobId'>Agent job ID.</param>
    /// <param name='execution'>Execution.</param>
    public async Task SendExecutionStatusAsync(
      CancellationToken cancelToken,
      long agentId,
      long jobId,
      AgentExecution execution
      )
    {
      client.RaiseRequestProgress("Reporting Agent '{0}' execution status.", agentId);

      var apiUrl = String.Format(
        "api/data/v1/onboard/agents/{0}/jobs/{1}/executions",
        agentId,
        jobId
        );

      await client.EnsureAuthenticatedAsync(cancelToken);

      await client.PostAsync(cancelToken, apiUrl, execution);
    }

    /// <summary>
    /// Send a notification bundle to the specified list of recipients.
    /// </summary>
    /// <param name="recipientList">List of recipient user IDs.</param>
    /// <param name="notification">Message for recipients.</param>
    public async Task SendJobsDisabledNotificationAsync(List<string> recipientList, AgentJobsDisabledNotification notification)
    {
      await SendJobsDisabledNotificationAsync(new CancellationToken(), recipientList, notification);
    }

    /// <summary>
    /// Send a notification bundle to the specified list of recipients.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="recipientList">List of recipient user IDs.</param>
    /// <param name="notification">Message for recipients.</param>
    public async Task SendJobsDisabledNotificationAsync(
      CancellationToken cancelToken,
      List<string> recipientList,
      AgentJobsDisabledNotification notification
      )
    {
      // Recipients are joined into one comma-separated value, so ["12","34"] becomes "12,34". An
      // empty list gives an empty recipients parameter, and a null list throws.
      var recipientString = string.Join(",", recipientList);

      client.RaiseRequestProgress("Reporting Agent jobs disabled for recipients '{0}'.", recipientString);

      // string.Join over a single string splits it into characters and joins them with commas,
      // which turns "12,34" into "1,2,,,3,4". EscapeUriString then leaves commas unescaped.
      var apiUrl = String.Format(
        "api/social/v3/messages/melletraWrapperNew:workbenchJobsDisabled/send?recipients={0}&melletraOnly=false",
        Uri.EscapeUriString(string.Join(",", recipientString))
        );

      await client.EnsureAuthenticatedAsync(cancelToken);

      await client.PostAsync(cancelToken, apiUrl, notification);
    }

    /// <summary>
    /// Report to Melletra the status of the provided execution.
    /// </summary>
    /// <param name="recipientList">List of recipient user IDs.</param>
    /// <param name="notification">Execution notification.</param>
    public async Task SendJobErrorNotification(List<string> recipientList, AgentExecutionNotification notification)
    {
      await SendJobErrorNotification(new CancellationToken(), recipientList, notification);
    }

    /// <summary>
    /// Report to Melletra the status of the provided execution.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="recipientList">List of recipient user IDs.</param>
    /// <param name="notification">Execution notification.</param>
    public async Task SendJobErrorNotification(
      CancellationToken cancelToken,
      List<string> recipientList,
      AgentExecutionNotification notification
      )
    {
      var recipientString = string.Join(",", recipientList);

      client.RaiseRequestProgress("Reporting Agent execution error for recipients '{0}'.", recipientString);

      // The recipient value goes through the same character-level Join as the disabled-jobs notice
      // before it is escaped.
      var apiUrl = String.Format(
        "api/social/v3/messages/melletraWrapperNew:workbenchExecutionError/send?recipients={0}&melletraOnly=false",
        Uri.EscapeUriString(string.Join(",", recipientString))
        );

      await client.EnsureAuthenticatedAsync(cancelToken);

      await client.PostAsync(cancelToken, apiUrl, notification);
    }

    /// <summary>
    /// Report to Melletra that a job execution has successfully completed. dataNotChanged indicates
    /// to Melletra that, had change-only ingestion behavior specified, no data would be published to
    /// the datastream.
    /// </summary>
    /// <param name="recipientList">List of recipient user IDs.</param>
    /// <param name="notification">Execution notification.</param>
    /// <param name="dataNotChanged">True indicates no data was published to the datastream due to change-only ingestion behavior; False otherwise.</param>
    public async Task SendJobSuccessNotification(List<string> recipientList, AgentExecutionNotification notification, bool dataNotChanged)
    {
      await SendJobSuccessNotification(new CancellationToken(), recipientList, notification, dataNotChanged);
    }

    /// <summary>
    /// Report to Melletra that a job execution has successfully completed. dataNotChanged indicates
    /// to Melletra that, had change-only ingestion behavior specified, no data would be published to
    /// the datastream.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="recipientList">List of recipient user IDs.</param>
    /// <param name="notification">Execution notification.</param>
    /// <param name="dataNotChanged">True indicates no data was published to the datastream due to change-only ingestion behavior; False otherwise.</param>
    public async Task SendJobSuccessNotification(
      CancellationToken cancelToken,
      List<string> recipientList,
      AgentExecutionNotification notification,
      bool dataNotChanged
      )
    {
      var recipientString = string.Join(",", recipientList);

      client.RaiseRequestProgress("Reporting Agent execution success for recipients '{0}'.", recipientString);

      // The message template name gets a "NoRows" suffix when no data changed, which picks a
      // different server-side template. Here the recipients are escaped directly, without the
      // extra Join.
      var apiUrl = String.Format(
        "api/social/v3/messages/melletraWrapperNew:workbenchExecutionSuccess{1}/send?recipients={0}&melletraOnly=false",
        Uri.EscapeUriString(recipientString),
        dataNotChanged ? "NoRows" : String.Empty
        );

      await client.EnsureAuthenticatedAsync(cancelToken);

      await client.PostAsync(cancelToken, apiUrl, notification);
    }

    /// <summary>
    /// Send a log message to Melletra's server to be summarized for analytic purposes.
    /// </summary>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="logLevel">Log level.</param>
    /// <param name="log">Log message body.</param>
    public async Task SendAgentLog(long agentId, AgentLog.LogLevel logLevel, AgentLog log)
    {
      await SendAgentLog(new CancellationToken(), agentId, logLevel, log);
    }

    /// <summary>
    /// Send a log message to Melletra's server to be summarized for analytic purposes.
    /// </summary>
    /// <param name="cancelToken">Cancellation token.</param>
    /// <param name="agentId">Agent ID.</param>
    /// <param name="logLevel">Log level.</param>
    /// <param name="log">Log message body.</param>
    public async Task SendAgentLog(CancellationToken cancelToken, long agentId, AgentLog.LogLevel logLevel, AgentLog log)
    {
      // The log level's enum name becomes a path segment, so renaming an enum member changes the
      // endpoint that is called.
      var url = String.Format(
        "/api/data/v1/onboard/agents/{0}/logs/{1}",
        agentId,
        logLevel.ToString()
        );

      await client.EnsureAuthenticatedAsync(cancelToken);

      await client.PostAsync(cancelToken, url, log);
    }

    /// <summary>
    /// Probes Melletra's server to see if this agent is running a build greater than the minimum credentialed build.
    /// </summary>
    /// <param name="agentIds">Agent IDs.</param>
    /// <returns>True if this agent can be scheduled to update.</returns>
    public Task<bool> ShouldAutoUpdate(long[] agentIds)
    {
      // This returns the inner task directly, without awaiting it, so exceptions surface when the
      // caller awaits.
      return ShouldAutoUpdate(new CancellationToken(), agentIds);
    }

    /// <summary>
    /// Probes Melletra's server to see if this agent is running a build greater than the minimum credentialed build.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <param name="agentIds">Agent IDs.</param>
    /// <returns>True if this agent can be scheduled to update.</returns>
    public async Task<bool> ShouldAutoUpdate(CancellationToken cancellationToken, long[] agentIds)
    {
      await client.EnsureAuthenticatedAsync(cancellationToken);

      // The server's reply is deserialized straight into a bool, so a body that is not a JSON
      // boolean makes the call fail.
      return await client.PostAsync<bool>(
        cancellationToken,
        "/api/data/v1/onboard/agents/shouldAutoUpdate",
        agentIds
        );
    }

    /// <summary>
    /// Get the IP address for the host computer.
    /// </summary>
    /// <returns>The first IPv4 address of the host, or "?" if none is found.</returns>
    private string GetLocalIPAddress()
    {
      string ipAddress = "?";

      // Only the first IPv4 address in DNS order is used. Hosts with only IPv6 addresses report
      // "?", and a failed DNS lookup throws.
      foreach (var item in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
      {
        if (item.AddressFamily == AddressFamily.InterNetwork)
        {
          ipAddress = item.ToString();

          break;
        }
      }

      return ipAddress;
    }

  }

}
