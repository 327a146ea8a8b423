/*
 * A float matrix indexed as [x, y], where x counts columns up to Size.x and y counts rows up to
 * Size.y, built on the generic Matrix<float> storage and its flat Element array. The arithmetic
 * operators and the transpose allocate a new Matrix and leave their operands untouched. The
 * element-wise operators walk Element directly, while the others go through the [x, y] indexer.
 * trace, det and Inverse require a square matrix and throw otherwise. Map rescales values into a
 * target range, and MaskLine clips a line through a point to the matrix bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
namespace zaldarel
{
    public class Matrix:Matrix<float>
    {
        /// <summary>
        /// Wraps y into 0..Size.y-1 first, so negative rows count from the bottom: with Size.y = 4,
        /// y = -1 gives -1 % 4 = -1, then 3. Returns a fresh copy of the row.
        /// </summary>
        public  float[] GetRow(int y)
        {
            y %= Size.y;
            if(y < 0)y += Size.y;
            var r = new float[Size.x];
            for(int x=0;x<Size.x;x++)
                r[x] = this[x,y];
            return r;
        }
        /// <summary>
        /// Unlike GetRow, y is not wrapped here; value must hold exactly Size.x items or an
        /// exception is thrown before any cell is written.
        /// </summary>
        public  void SetRow(int y,IEnumerable<float> value)
        {
            if(value.Count()!=Size.x)
                throw new Exception("zaldarel FMatrix width different");
            for(int x=0;x<Size.x;x++)
                this[x,y]=value.ElementAt(x);
        }
       
        /// <summary>
        /// Same wrapping as GetRow but over Size.x; returns a copy of column x.
        /// </summary>
        public  float[] GetColumn(int x)
        {
            x %= Size.x;
            if(x < 0)x += Size.x;
            var r = new float[Size.y];
            for(int y=0;y<Size.y;y++)
                r[y] = this[x,y];
            return r;
        }
        /// <summary>
        /// value must hold exactly Size.y items; x is passed to the indexer without wrapping.
        /// </summary>
        public  void SetColumn(int x,IEnumerable<float> value)
        {
            if(value.Count()!=Size.y)
                throw new Exception("zaldarel FMatrix width different");
            for(int y=0;y<Size.y;y++)
                this[x,y]=value.ElementAt(y);
        }
        
        public Matrix(Geometry2D.Vector<int>Size,float[] Voxel,bool Tiling):base(Size,Voxel,Tiling)
        {
        }
        public Matrix(Geometry2D.Vector<int>Size,float Init=0,bool Tiling=true):base(Size,Init,Tiling){}
        public Matrix(Matrix b):base(b){}
        
        /// <summary>
        /// 逐元素相加
        /// </summary>
        public static Matrix operator +(Matrix a,Matrix b)
        {
            // Equal width and height mean both Element arrays have the same length, so they can be
            // added index by index whatever their layout.
            if(a.Size.x!=b.Size.x||a.Size.y!=b.Size.y)
                throw new Exception("zaldarel FMatrix size different");
            var r = new Matrix(a.Size,0);//产生结果矩阵
            for(int i=0;i<a.Element.Length;i++)
                r.Element[i]=a.Element[i]+b.Element[i];
            return r;
        }
        /// <summary>
        /// 逐元素相减
        /// </summary>
        public static Matrix operator -(Matrix a,Matrix b)
        {
            if(a.Size.x!=b.Size.x||a.Size.y!=b.Size.y)
                throw new Exception("zaldarel FMatrix size different");
            var r = new Matrix(a.Size,0);//产生结果矩阵
            for(int i=0;i<a.Element.Length;i++)
                r.Element[i]=a.Element[i]-b.Element[i];
            return r;
        }
        /// <summary>
        /// 乘法，同线性代数
        /// </summary>
        public static Matrix operator *(Matrix a,Matrix b)
        {
            // Columns of a must equal rows of b; the result is b.Size.x wide and a.Size.y tall,
            // e.g. 3 wide by 2 tall times 4 wide by 3 tall gives 4 by 2. Each r[i,j] sums row j of
            // a against column i of b.
            if(a.Size.x!=b.Size.y)
                throw new Exception("zaldarel FMatrix 当矩阵A的列数（column）等于矩阵B的行数（row）时，A与B可以相乘");
            var r = new Matrix((b.Size.x,a.Size.y),0);
            for(int i=0;i<r.Size.x;i++)
            for(int j=0;j<r.Size.y;j++)
            for(int t=0;t<a.Size.x;t++)
                r[i,j]+=a[t,j]*b[i,t];
            return r;
        }
        /// <summary>
        /// 乘于浮点数
        /// </summary>
        public static Matrix operator *(Matrix a,float b)
        {
            // Works on a copy so the operand is not scaled in place.
            var m = new Matrix (a);
            for(int x = 0;x < m.Size.x;x ++ )
            for(int y = 0;y < m.Size.y;y ++ )
                m[x ,y ]*= b;
            return m;
        }
        public static Matrix operator *(float b,Matrix a)
        {
            return a * b;
        }
        /// <summary>
        /// 除于浮点数
        /// </summary>
        public static Matrix operator /(Matrix a,float b)
        {
            // Multiplies by the reciprocal; b = 0 gives an infinite factor under float arithmetic,
            // so cells become infinity or NaN rather than throwing.
            return a * (1f / b);
        }
        /// <summary>
        /// 转置
        /// </summary>
        public Matrix T
        {
            get
            {
                // Width and height swap, e.g. 3 wide by 2 tall becomes 2 wide by 3 tall.
                var m = new Matrix((Size.y,Size.x),0);
                for(int i = 0;i < Size.x;i ++ )
                for(int j = 0;j < Size.y;j ++ )
                    m[j, i] = this[i, j];
                return m;
            }
        }
        
        
        #region 计算
        /// <summary>
        /// 求迹
        /// </summary>
        public float trace
        {
            get
            {
                if(Size.x!=Size.y)
                    throw new Exception("zaldarel FMatrix 非实对称矩阵");
                float trace  = 0;
                for(int i = 0; i < Size.x; i++)
                    trace += this[i,i];
                return trace;
            }
        }
        /// <summary>
        /// 求行列式
        /// </summary>
        public float det
        {
            get
            {
                if(Size.x!=Size.y)
                    throw new Exception("zaldarel FMatrix 非实对称矩阵");
                // Sums products along wrapped diagonals and subtracts wrapped anti-diagonals; for
                // 3x3 this matches the Sarrus rule. 1x1 and 2x2 are worked out directly.
                if(Size.x < 3) return Size.x == 1 ? this[0,0] : this[0,0]*this[1,1] - this[1,0]*this[0,1];
                // For 3x3 the first loop forms this[0,0]·this[1,1]·this[2,2],
                // this[1,0]·this[2,1]·this[0,2] and this[2,0]·this[0,1]·this[1,2]; the second uses
                // column index i-j wrapped with Mod, e.g. i = 0 gives
                // this[0,0]·this[2,1]·this[1,2].
                float r =0;
                for(int i = 0; i < Size.x; i++)
                {
                    float sum_temp=1;
                    for(int j = 0; j < Size.x; j++)
                        sum_temp*=this[(i+j).Mod(Size.x),j];
                    r+=sum_temp;
                }
                for(int i = 0; i < Size.x; i++)
                {
                    float sum_temp=1;
                    for(int j = 0; j < Size.x; j++)
                        sum_temp*=this[(i-j).Mod(Size.x),j];
                    r-=sum_temp;
                }
                return r;
            }
        }
        /// <summary>
        /// 求逆
        /// </summary>
        public Matrix Inverse
        {
            get
            {
                if(Size.x!=Size.y)
                    throw new Exception("zaldarel FMatrix 非实对称矩阵");
                int n = Size.x;
                int i, j, k;
                // Gauss–Jordan elimination done in place on a copy, taking each diagonal entry as
                // pivot in turn with no row swaps; a zero pivot divides by zero and yields
                // infinity or NaN instead of throwing. It reads Element as n by n, and since the
                // inverse of a transpose is the transpose of the inverse, the result holds for
                // either layout of Element.
                Matrix result = new Matrix(this);
                for (k = 0; k < n; k++)
                {
                    // Column k is divided by the old pivot, so this loop has to run before the
                    // pivot is replaced by its reciprocal.
                    for (i = 0; i < n; i++)
                    {
                        if (i != k)
                            result.Element[i * n + k] = -result.Element[i * n + k] / result.Element[k * n + k];
                    }
                    result.Element[k * n + k] = 1 / result.Element[k * n + k];
                    // Updates every cell outside row and column k from the still unscaled row k
                    // and the new column k. Example with Element [4,7,2,6]: after k = 0 it holds
                    // [0.25,1.75,-0.5,2.5], after k = 1 [0.6,-0.7,-0.2,0.4], the inverse.
                    for (i = 0; i < n; i++)
                    {
                        if (i != k)
                            for (j = 0; j < n; j++)
                            {
                                if (j != k)
                                    result.Element[i * n + j] = result.Element[k * n + j] * result.Element[i * n + k] + result.Element[i * n + j];
                            }
                    }
                    // Row k is scaled last, by the reciprocal pivot, because the loop above still
                    // needed its unscaled values.
                    for (j = 0; j < n; j++)
                    {
                        if (j != k)
                            result.Element[k * n + j] = result.Element[k * n + k] * result.Element[k * n + j];
                    }
                }
                return result;
            }
        }
        #endregion
        /// <summary>
        /// 打印调试
        /// </summary>
        public override string ToString()
        {
            // Rows become bracketed lists, with cells separated by a comma and tab and rows by a
            // comma and newline, each cell given five decimals in the current culture; 2 wide by 1
            // tall holding 1 and 2 prints [[1.00000,\t2.00000]].
            string str="";
            for(int y=0;y<Size.y;y++)
            {
                if(y==0)str+="[";
                else str+=",\n";
                for(int x=0;x<Size.x;x++)
                {
                    if(x==0)str+="[";
                    else str+=",\t";
                    str+=this[x,y].ToString("0.00000");
                }
                str+="]";
            }
            str+="]";
            return str;
        }
        public static Matrix Identity(int size)
        {
            var _0 = new Matrix(
            (size,size),0
            );
            for(int i = 0; i < _0.Size.x; i++) 
                _0[i ,i] = 1f;
            return _0;
        }
        public Matrix Map (float min = 0,float max = 1,int ignoreExtremum = 0)
        {
            var minMaxDiff = max - min;
            // A zero-width target range returns an all-zero matrix, not one filled with min.
            if(minMaxDiff == 0)
                return new Matrix(Size ,0);
            // The clamp bounds come from the last item of Element.Min(ignoreExtremum + 1) and the
            // first item of Element.Max(ignoreExtremum + 1).
            var minC = this.Element.Min(ignoreExtremum + 1).Last();
            var maxC = this.Element.Max(ignoreExtremum + 1).First();
            var minMaxCurrDiff = maxC - minC;
            // When both bounds are equal there is no scale to divide by, so an all-zero matrix is
            // returned.
            if(minMaxCurrDiff == 0)
                return new Matrix(Size ,0);
            Func<float ,float> map;
            // With bounds 10 and 20, a value of 15 maps to 0.5 in the default 0..1 branch; for min
            // = -1, max = 1 the general branch gives 0.5 * 2 - 1 = 0. Values at or beyond a bound
            // clamp to min or max.
            if(min == 0 && max == 1)
                map = value => 
                {
                    if(value <= minC) return min;
                    else if(value >= maxC) return max;
                    return (value - minC) / minMaxCurrDiff;
                };
            else
                map = value => 
                {
                    if(value <= minC) return min;
                    else if(value >= maxC) return max;
                    return (value - minC) / minMaxCurrDiff * minMaxDiff + min;
                };
            var r = new Matrix(Size ,0);
            var rElement = r.Element;
            // Each iteration reads the source and writes only its own index of the new array, so
            // the parallel loop shares no written state.
            System.Threading.Tasks.Parallel.For (0 ,Element.Length ,i => {
                rElement[i] = map(Element[i]);});
            return r;
        }
        /// <summary>
        /// 找出矩阵中经过<paramref name="pointOnLine"/>并且倾角为<paramref name="lineDirection"/>的线段
        /// </summary>
        public Geometry2D.Float.Line MaskLine (Geometry2D.Float.Vector pointOnLine,float lineDirection)
        {
            // 处理直线垂直/水平
            // 坐标系是以左上角为原点
            Geometry2D.Float.Line line;
            // 0 and 90 degrees are handled here because tan would be zero or undefined in the
            // general branch, which divides by it.
            if(lineDirection==0)//水平线
                line = new (new(0,pointOnLine.y), new(Size.x-1,pointOnLine.y));
            else if(lineDirection==90)//竖直线
                line = new (new(pointOnLine.x,0), new(pointOnLine.x,Size.y-1));
            else
            {
                // Converts degrees to radians; line_x_y gives y on the line at a given x, and
                // line_y_x gives x at a given y.
                double lineDirDegree = lineDirection / 180*Math.PI;
                Func<float,float>line_x_y = x => (float)((x - pointOnLine.x) * Math.Tan(lineDirDegree) + pointOnLine.y);
                Func<float,float>line_y_x = y => (float)((y - pointOnLine.y) / Math.Tan(lineDirDegree) + pointOnLine.x);
                
                // Starts at the left edge; if the line is above or below the grid there, the start
                // moves to its crossing with y = 0 or y = Size.y - 1. Example: 10x10, point (5,5),
                // 45 degrees gives start (0,0) and end (9,9).
                Geometry2D.Float.Vector start = new(0,line_x_y(0));
                if(start.y<0)
                    start = new(line_y_x(0),0);
                else if(start.y>Size.y - 1)
                    start = new(line_y_x(Size.y - 1),Size.y - 1);
                // The end is clipped the same way, at the right edge x = Size.x - 1.
                Geometry2D.Float.Vector end = new(Size.x - 1,line_x_y(Size.x - 1));
                if(end.y>Size.y - 1)
                    end = new(line_y_x(Size.y - 1)  ,Size.y - 1);
                else if(end.y<0)
                    end = new(line_y_x(0) ,0);
                line = new (start,end);
            }
            return line;
        }
  
    }
}
