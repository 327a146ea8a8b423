/*
 * Declares the 3D grid counterpart: access by x, y, z or vector, sub-box and range extraction,
 * real-valued reads, clearing, and enumeration through Face by axis and position; IMatrix3D adds a
 * size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldarel.Geometry;

namespace zaldarel{
	public interface IMatrix3DInf<T> : IEnumerable<(Vector<int> Key,T Value)>{
		T this[int x, int y, int z]{get;set;}
        T this[in Vector<int> pos]{get;set;}
        Matrix3D<T> this[in Vector<int> min, in Vector<int> max]{get;}
        T this[in Vector<double> pos]{get;}
        IEnumerable<(Vector<int> Key,T Value)> Range(in Vector<int> Min,in Vector<int> Max);
        /// <summary>clear all value.</summary>
        void Clear();
        /// <summary>
        /// Write-only: assigns one value across a whole set of positions.
        /// </summary>
        T this[IEnumerable<Vector<int>> pos]{set;}
        IMatrix3D<T> this[in Vector<int> pos, bool EmptyAsRemove = true]{set;}
        IEnumerable<(Vector<int> Key,T Value)> Face(byte Axis,int Position);
    }
    public interface IMatrix3D<T> : IMatrix3DInf<T>{
        Vector<int> Size{get;}
    }
}
