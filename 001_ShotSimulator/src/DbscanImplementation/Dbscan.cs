/*
 * Runs DBSCAN on 2D points with a caller-given distance, copying the list to an array for
 * DbscanAlgorithm.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace DbscanImplementation
{
	public class Dbscan
	{
		public static DbscanResult<Vector2> Run(List<Vector2> features, Func<Vector2, Vector2, double> metricFunc, double epsilon, int minimumPoints)
		{
			var model = new DbscanAlgorithm<Vector2>(metricFunc);
			return model.ComputeClusterDbscan(features.ToArray(), epsilon, minimumPoints);	
		}

		/// <summary>
		/// Euclidean distance, e.g. (0,0) to (3,4) gives 5.
		/// </summary>
		private static double ExampleDistanceFunction(Vector2 feature1, Vector2 feature2)
			=>Mathf.Sqrt((feature1[0] - feature2[0]) * (feature1[0] - feature2[0])
				+ (feature1[1] - feature2[1]) * (feature1[1] - feature2[1]));
	}
}
