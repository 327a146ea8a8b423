/*
 * Measures the dynamic time warping cost between two point sequences by posing the alignment as a
 * problem for an external dynamic programming solver. States are index pairs, with A indexing
 * Track and B indexing Record. Search starts at the last pair and moves toward B = 0, and each
 * step costs the distance of the pair it lands on. Distance adds the start pair's own distance to
 * the path cost the solver returns. A band around the length difference limits the steps that
 * lower A.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel
{
    public static class TrajectorySimilarity
    {
        public static float DynamicTimeWarping<Point>(IEnumerable<Point> Track, IEnumerable<Point> Record, Func<Point, Point, float> Distance) => new DynamicTimeWarpingProblem<Point>(Track, Record, Distance).Distance;
        public class DynamicTimeWarpingProblem<Point> : AI.DynamicProgramming.Problem<DynamicTimeWarpingProblem<Point>.State>
        {
            IEnumerable<Point> Track, Record;
            Func<State, float> DistanceFunc;
            int LengthDifference;
            int Boundary;
            /// <summary>
            /// Returns true when the state lies inside the band, meaning |A - B - LengthDifference|
            /// &lt; Boundary. For example, lengths 10 and 8 give LengthDifference 2, so with
            /// Boundary 5, A-B must lie in -2..6.
            /// </summary>
            private bool StateOutOfBoundary(State state) => Math.Abs(state.A - state.B - LengthDifference) < Boundary;
            public readonly struct State
            {
                public readonly int A, B, HashCode;
                /// <summary>
                /// Combines the two indices as (527+A)*31+B, computed once because the struct is
                /// readonly.
                /// </summary>
                public State(int A, int B) { this.A = A; this.B = B; HashCode = ((527 + A.GetHashCode()) * 31) + B.GetHashCode(); }
                public override int GetHashCode() => HashCode;
                public override bool Equals(object o) { var s = (State)o; if (A != s.A || B != s.B) return false; return true; }
            }
            public DynamicTimeWarpingProblem(IEnumerable<Point> Track, IEnumerable<Point> Record, Func<Point, Point, float> Distance, int Boundary = 5)
            {
                this.Track = Track; this.Record = Record;
                // Points are fetched by ElementAt on each call, so the sequences are indexed anew
                // for every cost.
                this.DistanceFunc = (state) => Distance(Track.ElementAt(state.A), Record.ElementAt(state.B));
                LengthDifference = Track.Count() - Record.Count();
                this.Boundary = Boundary;
            }
            /// <summary>
            /// A zero heuristic adds no guidance to the solver's search.
            /// </summary>
            public float GetHeuristic(State currentState) => 0;
            public State GetStartState() => new State(Track.Count() - 1, Record.Count() - 1);
            public Dictionary<State, float> GetSuccessors(State state)
            {
                Dictionary<State, float> successors;
                // Lowering B is always offered. Lowering A is offered only while A > 0 and the
                // result stays in the band. No step lowers both indices.
                var successor = new State(state.A, state.B - 1);
                successors = new Dictionary<State, float>() { { successor, DistanceFunc(successor) } };
                if (state.A != 0)
                {
                    successor = new State(state.A - 1, state.B);
                    if (StateOutOfBoundary(successor)) successors.Add(successor, DistanceFunc(successor));
                }
                return successors;
            }
            /// <summary>
            /// The goal is reached once the Record index hits 0, whatever A is.
            /// </summary>
            public bool IsGoalState(State state) => state.B == 0;
            public float Distance => AI.DynamicProgramming.PathCost(this) + DistanceFunc(GetStartState());
        }
    }
}
