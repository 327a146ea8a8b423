namespace zaldarel.Geometry2D.Float
{
	/// <summary>
	/// A closed outline whose winding can be turned around.
	/// </summary>
	public interface IPolygon
	{
		IPolygon Reversed { get; }
	}
}
