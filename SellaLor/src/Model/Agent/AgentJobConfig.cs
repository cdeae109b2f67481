/*
 * Plain pair of config type and config text, with no JSON mapping attributes.
 */
namespace SellaLor.Model.Agent
{
    public class AgentJobConfig
    {
        public string ConfigType { get; set; }
        public string JobConfig { get; set; }
    }
}
