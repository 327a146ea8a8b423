// Stand-in for the DBSCAN library's PointType (DbscanImplementation): what the clustering made of a point.
namespace DbscanImplementation
{
    public enum PointType
    {
        Noise,
        Core,
        Border,
    }
}
