/*
 * Sorts classified DBSCAN points into one result. Core and border points go into the list for
 * their cluster id, noise points go into the noise list, and points with a null type are dropped.
 */
namespace DbscanImplementation.ResultBuilding
{
    public class DbscanResultBuilder<TF>
    {
        public DbscanResult<TF> Result { get; private set; }

        public DbscanResultBuilder()
        {
            Result = new DbscanResult<TF>();
        }

        public void Process(DbscanPoint<TF> point)
        {
            // The cluster list is created before the type is checked, so a noise point that
            // carries a cluster id still leaves an empty list under that id.
            if (point.ClusterId != null && !Result.Clusters.ContainsKey(point.ClusterId.Value))
            {
                Result.Clusters.Add(point.ClusterId.Value, new System.Collections.Generic.List<DbscanPoint<TF>>());
            }

            switch (point)
            {
                case var p when p?.PointType == PointType.Core:
                    // Core and border points must carry a cluster id, because a null id throws
                    // here.
                    Result.Clusters[p.ClusterId.Value].Add(p);
                    return;
                case var p when p?.PointType == PointType.Border:
                    Result.Clusters[p.ClusterId.Value].Add(p);
                    return;
                case var p when p?.PointType == PointType.Noise:
                    Result.Noise.Add(p);
                    return;
            }
        }
    }
}
