namespace zaldarel.Geometry
{
	/// <summary>
	/// One of the six axis directions; Value 0 to 5 is Left, Right, Down, Up, Back, Forward.
	/// </summary>
	public readonly struct Direction90
	{
		public readonly int Value;
		public Direction90(int Value) => this.Value = Value;
		public static Direction90 Left => new Direction90(0);
		public static Direction90 Right => new Direction90(1);
		public static Direction90 Down => new Direction90(2);
		public static Direction90 Up => new Direction90(3);
		public static Direction90 Back => new Direction90(4);
		public static Direction90 Forward => new Direction90(5);
		/// <summary>
		/// The opposite direction: each pair differs only in the lowest bit.
		/// </summary>
		public static Direction90 operator -(Direction90 a) => new Direction90(a.Value ^ 1);
	}
}
