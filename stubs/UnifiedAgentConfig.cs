// Stand-in for the Torritix client framework, the maker's agent host, which can't be had here:
// only the settings that the sub agent gives it.
using System;
using System.Collections.Generic;

namespace Torritix.UnifiedAgent.Common
{
    /// <summary>
    /// Settings of a framework agent
    /// </summary>
    public class UnifiedAgentConfig
    {
        public UnifiedAgentConfig(Guid uniqueAgentGuid, Guid userProcessMutexGuid)
        {
            UniqueAgentGuid = uniqueAgentGuid;
            UserProcessMutexGuid = userProcessMutexGuid;
        }

        public Guid UniqueAgentGuid { get; }

        public Guid UserProcessMutexGuid { get; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string ServiceName { get; set; }

        public string[] PluginWildcards { get; set; }

        public bool AllowUnelevatedExecution { get; set; }

        public List<Guid> PluginsToPublish { get; set; }

        public string LogPrefixName { get; set; }

        public string[] ValidCertificateHashes { get; set; }
    }
}
