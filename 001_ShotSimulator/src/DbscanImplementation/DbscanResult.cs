/*
 * Holds DBSCAN output: clustered points keyed by cluster id, plus a separate noise list. Both
 * start empty and are filled by the result builder.
 */
using System.Collections.Generic;
using System.Security.Principal;

namespace DbscanImplementation
{
    public class DbscanResult<TFeature>
    {
        public Dictionary<int,List<DbscanPoint<TFeature>>> Clusters { get; private set; }
        public List<DbscanPoint<TFeature>> Noise { get; private set; }

        public DbscanResult()
        {
            Noise = new List<DbscanPoint<TFeature>>();
            Clusters = new Dictionary<int, List<DbscanPoint<TFeature>>>();
        }
    }
}
