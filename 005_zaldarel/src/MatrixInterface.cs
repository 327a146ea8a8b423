/*
 * Declares a 2D grid addressed by x and y or an integer vector, cut into a Matrix between two
 * corners, read at real-valued positions, enumerated whole or by range as position-element pairs,
 * and cleared; IMatrix adds a size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldarel.Geometry2D;

namespace zaldarel{
	public interface IMatrixInf<T> : IEnumerable<(Vector<int> Position,T Element)>{
		T this[int x, int y]{get;set;}
        T this[in Vector<int> pos]{get;set;}
        Matrix<T> this[in Vector<int> min, in Vector<int> max]{get;}
        T this[in Vector<double> pos]{get;}
        IEnumerable<(Vector<int> Position,T Element)> Range(Vector<int> Min, Vector<int> Max);
        /// <summary>clear all value.</summary>
        void Clear();
    }
    public interface IMatrix<T> : IMatrixInf<T>{
        Vector<int> Size{get;}
    }
}
