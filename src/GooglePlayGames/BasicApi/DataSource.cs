/*
 * Choice of data source for reads; ReadCacheOrNetwork is zero, so it is what an unset DataSource
 * field or default(DataSource) holds.
 */
using System.Linq;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Describes the source (cache or network) where the data came from.
    /// If the source is the cache and the age of the data exceeds the TTL,
    /// asynchronously calling ReadNetworkOnly is recommended.
    /// </summary>
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly,
    }
}
