// Stand-in for the DBSCAN library's DbscanAlgorithm (DbscanImplementation): density-based clustering. A point
// with at least minimumPoints points (itself included) within epsilon of it, by the metric given, is a core
// point; a cluster grows from a core point through the neighbourhoods of its core points; a non-core point
// reached that way is a border point of that cluster, any other point is noise. Clusters are numbered from 1 in
// the order of the input. The run is announced to the publisher (none by default) by ComputeStarted and
// ComputeFinished with one id.
using System;
using System.Collections.Generic;
using System.Linq;
using DbscanImplementation.Eventing;
using DbscanImplementation.ResultBuilding;

namespace DbscanImplementation
{
    public class DbscanAlgorithm<TF>
    {
        private readonly Func<TF, TF, double> metricFunc;
        private readonly IDbscanEventPublisher publisher;

        public DbscanAlgorithm(Func<TF, TF, double> metricFunc, IDbscanEventPublisher publisher = null)
        {
            this.metricFunc = metricFunc;
            this.publisher = publisher ?? new EmptyDbscanEventPublisher();
        }

        public DbscanResult<TF> ComputeClusterDbscan(TF[] allPoints, double epsilon, int minimumPoints)
        {
            Guid computeId = Guid.NewGuid();
            publisher.Publish(new ComputeStarted(computeId));

            DbscanPoint<TF>[] points = allPoints.Select(p => new DbscanPoint<TF>(p)).ToArray();
            int clusterId = 0;
            foreach (DbscanPoint<TF> point in points)
            {
                if (point.PointType != null) continue;
                List<DbscanPoint<TF>> neighbours = RegionQuery(points, point, epsilon);
                if (neighbours.Count < minimumPoints)
                {
                    point.PointType = PointType.Noise;
                    continue;
                }
                clusterId++;
                point.ClusterId = clusterId;
                point.PointType = PointType.Core;
                ExpandCluster(points, neighbours, clusterId, epsilon, minimumPoints);
            }

            DbscanResultBuilder<TF> builder = new DbscanResultBuilder<TF>();
            foreach (DbscanPoint<TF> point in points) builder.Process(point);

            publisher.Publish(new ComputeFinished(computeId));
            return builder.Result;
        }

        private void ExpandCluster(DbscanPoint<TF>[] points, List<DbscanPoint<TF>> seeds, int clusterId, double epsilon, int minimumPoints)
        {
            Queue<DbscanPoint<TF>> queue = new Queue<DbscanPoint<TF>>(seeds);
            while (queue.Count > 0)
            {
                DbscanPoint<TF> point = queue.Dequeue();
                if (point.PointType == PointType.Noise)
                {
                    point.PointType = PointType.Border;
                    point.ClusterId = clusterId;
                }
                if (point.PointType != null) continue;

                point.ClusterId = clusterId;
                List<DbscanPoint<TF>> neighbours = RegionQuery(points, point, epsilon);
                if (neighbours.Count < minimumPoints)
                {
                    point.PointType = PointType.Border;
                    continue;
                }
                point.PointType = PointType.Core;
                foreach (DbscanPoint<TF> n in neighbours) queue.Enqueue(n);
            }
        }

        private List<DbscanPoint<TF>> RegionQuery(DbscanPoint<TF>[] points, DbscanPoint<TF> center, double epsilon)
        {
            return points.Where(p => metricFunc(center.Feature, p.Feature) <= epsilon).ToList();
        }
    }
}
