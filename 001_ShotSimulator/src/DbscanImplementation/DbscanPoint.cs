/*
 * Wraps one feature value for DBSCAN. Cluster id and point type start null and are filled in later
 * through the internal setters.
 */
using o0InfraredLocate.CALRAREX;
using System.Security.Principal;

namespace DbscanImplementation
{
    public class DbscanPoint<TF>:  IPixel<TF>
    {
        public TF Point => Feature;
        public TF Feature { get; internal set; }
        public int? ClusterId { get; internal set; }
        public PointType? PointType { get; internal set; }

        public DbscanPoint(TF feature)
        {
            Feature = feature;
            ClusterId = null;
            PointType = null;
        }
    }
}
