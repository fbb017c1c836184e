// Stand-in for the NuGet package Xam.Plugin.Connectivity (not served here): only the members this app calls.
namespace Plugin.Connectivity.Abstractions
{
    using System;
    using System.Collections.Generic;

    public interface IConnectivity
    {
        /// <summary>
        /// Kinds of the connections that are up now.
        /// </summary>
        IEnumerable<ConnectionType> ConnectionTypes { get; }

        /// <summary>
        /// Speeds in bits per second of the connections that are up now.
        /// </summary>
        IEnumerable<UInt64> Bandwidths { get; }
    }
}
