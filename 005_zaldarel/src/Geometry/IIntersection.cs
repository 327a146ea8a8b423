namespace zaldarel.Geometry
{
	/// <summary>
	/// What an Intersect gives back: a point (Vector) or a shared part (Line).
	/// </summary>
	public interface IIntersection
	{
	}
}
