// Stand-in da biblioteca WindowsFirewallHelper (o NuGet não a serve aqui): só o que o instalador
// chama, com as regras do firewall guardadas em memória.
using System;
using System.Collections.Generic;

namespace WindowsFirewallHelper
{
    [Flags]
    public enum FirewallProfiles
    {
        Domain = 1,
        Private = 2,
        Public = 4
    }

    public enum FirewallAction
    {
        Allow
    }

    public enum FirewallProtocol
    {
        TCP
    }

    public interface IFirewallRule
    {
        string Name { get; }
    }

    public class FirewallManager
    {
        class RegraPorta : IFirewallRule
        {
            public string Name { get; set; }
        }

        public static FirewallManager Instance { get; } = new FirewallManager();

        public ICollection<IFirewallRule> Rules { get; } = new List<IFirewallRule>();

        public IFirewallRule CreatePortRule(FirewallProfiles profiles, string name, FirewallAction action, ushort port, FirewallProtocol protocol)
        {
            return new RegraPorta { Name = name };
        }
    }
}
