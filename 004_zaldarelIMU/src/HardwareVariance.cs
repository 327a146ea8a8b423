/*
 * Collects vectors from a call to Start until MaxCount samples are gathered, then returns their
 * variance once and stops collecting until Start is called again. Every other Update returns
 * default.
 */
using zaldarel.Geometry;
using zaldarel.Num;
using System;
using System.Collections.Generic;

namespace zaldarel.IMU
{
    public class HardwareVariance
    {
        public List<Vector<double>> Vector;
        public int MaxCount;
        public HardwareVariance(int MaxCount = 1000)
        {
            Vector = null;
            this.MaxCount = MaxCount;
        }
        public void Start()
        {
            Vector = new List<Geometry.Vector<double>>();
        }
        public Vector<double> Update(Vector<double> Vector)
        {
            if (this.Vector == null) return default(Vector<double>);
            this.Vector.Add(Vector);
            if (this.Vector.Count < MaxCount) return default(Vector<double>);
            var t = this.Vector.Variance();
            // Clearing the list ends the run, so later updates are ignored until the next Start.
            this.Vector = null;
            return t;
        }
    }
}
