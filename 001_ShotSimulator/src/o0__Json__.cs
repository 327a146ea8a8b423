/*
 * Four calibrators that turn raw three-axis sensor samples into corrected vectors: an ellipsoid
 * least-squares fit, a per-axis min/max range, an iterative center search over a capped point set,
 * and a running-mean offset for the gyroscope. Each is driven the same way. Setting Calibration to
 * true starts collecting samples through Update, and setting it false ends collection (and for the
 * ellipsoid fit, runs the solve). Outside collection, Update applies the stored center, scale or
 * matrix. The underscore fields are JsonIgnore; the public array or Vector3f properties copy to
 * and from them and carry the persisted values.
 */
using System.Collections.Generic;
using UnityEngine;
using MathNet.Numerics.LinearAlgebra;
using o0Project;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine.UI;




/// <summary>
/// 椭圆拟合+校正矩阵。
/// </summary>
public class  o0MagneticCalibraterEllipsoidFitting
{

    public o0MagneticCalibraterEllipsoidFitting() { }
    /// <summary>
    /// Assigns through the property setters, so Center needs at least three elements and
    /// CorrectMatrix needs nine elements or null.
    /// </summary>
    public o0MagneticCalibraterEllipsoidFitting(float[] Center, double[] CorrectMatrix) { this.Center = Center; this.CorrectMatrix = CorrectMatrix; }
    /// <summary>
    /// The getter builds a fresh array on each call, so writing into it leaves _Radius unchanged.
    /// </summary>
    public float[] Radius { get => new float[] { _Radius.x, _Radius.y, _Radius.z }; set => _Radius = new Vector3(value[0], value[1], value[2]); }
    /// <summary>
    /// 椭球校正矩阵
    /// </summary>
    [JsonIgnore] private Matrix<double> _CorrectMatrix;
    /// <summary>
    /// 收集测量数据
    /// </summary>
    [JsonIgnore] public List<Vector3> records;
    /// <summary>
    /// 中心点
    /// </summary>
    [JsonIgnore] public Vector3 _Center = Vector3.zero;
    /// <summary>
    /// After a fit this holds the radii in eigenvalue order, which need not match the x, y and z
    /// axes.
    /// </summary>
    [JsonIgnore] public Vector3 _Radius;
    /// <summary>
    /// Collects fitted samples whose corrected length is more than 10% away from the mean length;
    /// only its count is logged.
    /// </summary>
    [JsonIgnore] private List<Vector3> BadRecords;
    /// <summary>
    /// 中心点
    /// </summary>

    public float[] Center
    {
        // The getter returns a new copy, so editing the array does not move the center.
        get => new float[] { _Center.x, _Center.y, _Center.z };
        set => _Center = new Vector3(value[0], value[1], value[2]);
    }
    /// <summary>
    /// 椭球校正矩阵
    /// </summary>
    public double[] CorrectMatrix
    {
        get
        {
            if (_CorrectMatrix == null) { return null; }
            double[] result = new double[9];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Flattens row-major: element [1,2] goes to index 5.
                    result[j + i * 3] = _CorrectMatrix[i, j];
                }
            }
            return result;
        }
        set
        {
            // Null clears the matrix, so Update then passes samples through unchanged.
            if (value == null) { _CorrectMatrix = null; return; }
            this._CorrectMatrix = Matrix<double>.Build.Dense(3, 3);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    _CorrectMatrix[i, j] = value[j + i * 3];
                }
            }
        }
    }
    /// <summary>
    /// Returns the live list while calibrating, and null once a fit has run.
    /// </summary>
    public List<Vector3> getRecords() { return records;}
    [JsonIgnore]  public bool Calibration
    {
        // Collection mode exists only while the sample list exists.
        get => records != null;
        set
        {
            if (value)
            {
                // Starting discards earlier samples, but the previous center and matrix stay in
                // use until a new fit succeeds.
                records = new List<Vector3>();
            }
            else
            {
                try
                {
                    // Least-squares fit of Ax²+By²+Cz²+2Dxy+2Exz+2Fyz+2Gx+2Hy+2Iz = 1, one row per
                    // sample. At least nine well-spread samples are needed for the normal matrix
                    // to be invertible.
                    int NUMBER = records.Count;
                    Matrix<double> mD = Matrix<double>.Build.Dense(NUMBER, 9);
                    for (int i = 0; i < NUMBER; i++)
                    {
                        double x = records[i].x;
                        double y = records[i].y;
                        double z = records[i].z;
                        // 线性方程组，计算出来的是椭球的数学公式的对应未知数
                        mD[i, 0] = x * x;
                        mD[i, 1] = y * y;
                        mD[i, 2] = z * z;
                        mD[i, 3] = 2 * x * y;
                        mD[i, 4] = 2 * x * z;
                        mD[i, 5] = 2 * y * z;
                        mD[i, 6] = 2 * x;
                        mD[i, 7] = 2 * y;
                        mD[i, 8] = 2 * z;
                    }
                    // 求椭圆方程，因为a，b，c，d，e，f都是未知数存储
                    Matrix<double> mD2 = mD.Transpose();
                    // Column of ones, the right-hand side of each row's equation.
                    Matrix<double> mE = Matrix<double>.Build.Dense(NUMBER, 1, 1.0);
                    // Normal equations (DᵀD)⁻¹DᵀE give the nine coefficients A..I in rows 0 to 8.
                    Matrix<double> X = (mD2 * mD).Inverse() * (mD2 * mE);
                    // 求偏移矩阵，再求出椭球中心的位置
                    Matrix<double> A = Matrix<double>.Build.Dense(4, 4);
                    A[0, 0] = X[0, 0]; A[0, 1] = X[3, 0]; A[0, 2] = X[4, 0]; A[0, 3] = X[6, 0];
                    A[1, 0] = X[3, 0]; A[1, 1] = X[1, 0]; A[1, 2] = X[5, 0]; A[1, 3] = X[7, 0];
                    A[2, 0] = X[4, 0]; A[2, 1] = X[5, 0]; A[2, 2] = X[2, 0]; A[2, 3] = X[8, 0];
                    A[3, 0] = X[6, 0]; A[3, 1] = X[7, 0]; A[3, 2] = X[8, 0]; A[3, 3] = -1.0;
                    // 计算出椭球中心
                    Matrix<double> _v = -(A.SubMatrix(0, 3, 0, 3).Inverse() * X.SubMatrix(6, 3, 0, 1));
                    Matrix<double> T = Matrix<double>.Build.DenseIdentity(4, 4);
                    // T places the center in its bottom row, so T·A·Tᵀ re-expresses the quadric
                    // about the center. This leaves Q unchanged and folds the shift into R[3,3].
                    T.SetSubMatrix(3, 1, 0, 3, _v.Transpose());
                    Matrix<double> R = T * A * T.Transpose();
                    // 求出特征向量和特征值，以及椭球的半轴长
                    var eigenmatrix = (R.SubMatrix(0, 3, 0, 3) / (-R[3, 3])).Evd();
                    Vector<double> ev = Vector<double>.Build.Dense(3);
                    Matrix<double> evcMatrix = eigenmatrix.EigenVectors;
                    ev[0] = eigenmatrix.EigenValues[0].Real;
                    ev[1] = eigenmatrix.EigenValues[1].Real;
                    ev[2] = eigenmatrix.EigenValues[2].Real;
                    // Example: λ = 0.25 gives a radius of 2.
                    var ev_sqrt = ev.Map(v => 1.0 / System.Math.Sqrt(System.Math.Abs(v)), Zeros.AllowSkip);
                    Matrix<double> ev_sD = Matrix<double>.Build.DenseIdentity(3, 3);
                    ev_sD[0, 0] = ev_sqrt[0];
                    ev_sD[1, 1] = ev_sqrt[1];
                    ev_sD[2, 2] = ev_sqrt[2];
                    // 求出矫正矩阵
                    ev_sD = ev_sD.Inverse();
                    Matrix<double> CorrectMatrix = evcMatrix * ev_sD * evcMatrix.Transpose();

                    Debug.Log("The Ellipsoid center is:" + _v.ToString());
                    Debug.Log("The Ellipsoid radii is:" + ev_sqrt.ToString());
                    // This logs the inverted diagonal, so it shows 1/radius rather than the radii.
                    Debug.Log("The scale matrix is:" + ev_sD.ToString());
                    Debug.Log("The correct matrix is:" + CorrectMatrix.ToString());

                    _Center = new Vector3((float)_v[0, 0], (float)_v[1, 0], (float)_v[2, 0]);
                    _Radius = new Vector3((float)ev_sqrt[0], (float)ev_sqrt[1], (float)ev_sqrt[2]);
                    this._CorrectMatrix = CorrectMatrix;
                    BadRecords = new List<Vector3>();
                    // Mean corrected length over all samples; it is about 1 for a good fit.
                    float pjval = 0;
                    foreach (Vector3 vA in records)
                    {
                        Vector3 v = vA -  new Vector3((float)_v[0, 0], (float)_v[1, 0], (float)_v[2, 0]);
                        Vector<double> vs = Vector<double>.Build.Dense(3);
                        vs[0] = v.x;
                        vs[1] = v.y;
                        vs[2] = v.z;
                        // Vector-times-matrix multiplies from the left. Because CorrectMatrix is
                        // symmetric, this equals the usual matrix-times-vector product.
                        vs *= CorrectMatrix;
                        v =new Vector3((float)vs[0], (float)vs[1], (float)vs[2]); 
                        pjval += v.magnitude;
                    }
                    pjval /= records.Count;
                    foreach (Vector3 vA in records)
                    {
                        Vector3 v = vA -  new Vector3((float)_v[0, 0], (float)_v[1, 0], (float)_v[2, 0]);
                        Vector<double> vs = Vector<double>.Build.Dense(3);
                        vs[0] = v.x;
                        vs[1] = v.y;
                        vs[2] = v.z;
                        vs *= CorrectMatrix;
                        v =new Vector3((float)vs[0], (float)vs[1], (float)vs[2]); 
 
                        // Example: with a mean of 1.0, samples whose corrected length falls
                        // outside 0.9 to 1.1 are flagged.
                        if (System.Math.Abs(v.magnitude - pjval) > pjval * 0.1)
                        {
                            BadRecords.Add(vA);
                        }
                    }
                    Debug.Log("BadRecords: " + BadRecords.Count);

                }
                catch (global::MathNet.Numerics.NonConvergenceException)
                {
                    Debug.Log("数据错误无法拟合");
                }
                // Clearing the list is what turns Calibration false. After a failed fit, the old
                // center and matrix remain.
                records = null;
            }
        }
    }
    /// <summary>
    /// 输出校正值
    /// </summary>
    /// <param name="v">原始数据</param>
    /// <returns>校正数据</returns>
    public Vector3 Update(Vector3 v)
    {
        // While collecting, the raw sample is stored and returned unchanged.
        if (Calibration)
        {
            records.Add(v);
            return v;
        }
        if (_CorrectMatrix != null)
        {
            v -= _Center;
            Vector<double> vs = Vector<double>.Build.Dense(3);
            vs[0] = v.x;
            vs[1] = v.y;
            vs[2] = v.z;
            vs *= _CorrectMatrix;
            v = new Vector3((float)vs[0], (float)vs[1], (float)vs[2]);
            return v;
        }
        return v;
    }
    /// <summary>
    /// Always reports 0.
    /// </summary>
    public float CalibratCompletionPercentage() { return 0; }
}
/// <summary>
/// 极小极大值校正。
/// </summary>
public class o0MagneticCalibraterSimple
{
    public Vector3f Center { get => new Vector3f(_Center.x, _Center.y, _Center.z); set => _Center = new Vector3(value.x, value.y, value.z); }
    public Vector3f Radius { get => new Vector3f(_Radius.x, _Radius.y, _Radius.z); set => _Radius = new Vector3(value.x, value.y, value.z); }
    /// <summary>
    /// 中心点
    /// </summary>
    [JsonIgnore] public Vector3 _Center = Vector3.zero;
    /// <summary>
    /// 数据的比例
    /// </summary>
    [JsonIgnore]  public Vector3 _Radius = new Vector3(2f, 2f, 2f);
    /// <summary>
    /// Min at float.MinValue and Max at float.MaxValue is the idle sentinel the Calibration getter
    /// tests for. Starting swaps them so the first sample overwrites every bound.
    /// </summary>
    [JsonIgnore] private Vector3 Min = new Vector3(float.MinValue, float.MinValue, float.MinValue);
    [JsonIgnore] private Vector3 Max = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    public o0MagneticCalibraterSimple() { }
    public o0MagneticCalibraterSimple(Vector3f Center,Vector3f Radius) { this.Center = Center; this.Radius = Radius; }


    [JsonIgnore] public bool Calibration
    {
        get => Min != new Vector3(float.MinValue, float.MinValue, float.MinValue) || Max != new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        set
        {
            if (value)
            {
                Min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            }
            else
            {
                Min = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                Max = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            }
        }
    }
    public Vector3 Update(Vector3 v)
    {
        // Only logs samples longer than 30; the sample is still processed.
        if (v.magnitude > 30) { Debug.Log(v); }
        if (Calibration)
        {
            if (Min.x > v.x) { Min.x = (float)v.x; }
            if (Min.y > v.y) { Min.y = (float)v.y; }
            if (Min.z > v.z) { Min.z = (float)v.z; }
            if (Max.x < v.x) { Max.x = (float)v.x; }
            if (Max.y < v.y) { Max.y = (float)v.y; }
            if (Max.z < v.z) { Max.z = (float)v.z; }
            // Recomputed on every sample. Example: x ranging from -20 to 40 gives a center of 10
            // and a radius of 30.
            _Center = (Max + Min) / 2f;
            _Radius = (Max - Min) / 2f;
            return v;
        }
        v -= _Center;
        // Scales each axis into roughly -1..1. A zero radius component, as after a single
        // collected sample, yields infinity or NaN on that axis.
        v = new Vector3(v.x / _Radius.x, v.y / _Radius.y, v.z / _Radius.z);
        return v;
    }

    /// <summary>
    /// Always reports 0.
    /// </summary>
    public float CalibratCompletionPercentage() { return 0; }
}
/// <summary>
/// 磁力计校正。
/// </summary>
public class  o0MagneticCalibrater
{
    public Vector3f Center { get => new Vector3f(_Center.x, _Center.y, _Center.z); set => _Center = new Vector3(value.x, value.y, value.z); }
    public Vector3f Radius { get => new Vector3f(_Radius.x, _Radius.y, _Radius.z); set => _Radius = new Vector3(value.x, value.y, value.z); }

    /// <summary>
    /// 中心点
    /// </summary>
    [JsonIgnore] public Vector3 _Center =  Vector3.zero;
    /// <summary>
    /// 数据的比例
    /// </summary>
    [JsonIgnore] public Vector3 _Radius = new Vector3(2f,2f,2f);
    /// <summary>
    /// Upper bound on stored samples; past it, the most crowded sample is dropped.
    /// </summary>
    [JsonIgnore] private int PointMaxCount = 50;
    /// <summary>
    /// 储存数据的字典
    /// </summary>
    [JsonIgnore] private HashSet<Vector3> Point;
    /// <summary>
    /// 储存两个点之间距离的字典
    /// </summary>
    [JsonIgnore] private Dictionary<(Vector3, Vector3), float> Distance;
    /// <summary>
    /// Picks the random target point that each calibration step pulls the center toward.
    /// </summary>
    [JsonIgnore] public System.Random r = new System.Random();

    public o0MagneticCalibrater() { }
    public o0MagneticCalibrater(Vector3f Center, Vector3f Radius) { this.Center = Center; this.Radius = Radius; }
    /// <summary>
    /// 添加新点
    /// </summary>
    /// <param name="v"></param>
    public void AddPoint(Vector3 v)
    {
        // Exact duplicates are ignored, so no pair distance is computed twice.
        if (Point.Contains(v)) { return; }
        // 计算新点到每个存储在字典中的坐标的距离
        foreach (Vector3 Vt in Point)
        {
            Distance.Add((Vt, v), Vector3.Distance(v,Vt));
        }
        // 将新点添加到字典中
        Point.Add(v);
    }
    /// <summary>
    /// 移除点以及点到其他点的距离
    /// </summary>
    /// <param name="v"></param>
    public void RemovePoint(Vector3 v)
    {
        Point.Remove(v);
        foreach (Vector3 Vt in Point)
        {
            // Both key orders are tried because the insertion order of the pair is not known here.
            Distance.Remove((v, Vt));
            Distance.Remove((Vt, v));
        }
    }
    /// <summary>
    /// 一个点到其他点的距离和
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public float TotalDistance(Vector3 v)
    {
        float result = 0;
        foreach (Vector3 Vt in Point)
        {
            // A point has no pair with itself, so it adds nothing to its own sum.
            if (Distance.ContainsKey((Vt, v)))
            {
                result += Distance[(Vt, v)];
            }
            else if (Distance.ContainsKey((v, Vt)))
            {
                result += Distance[(v, Vt)];
            }
        }
        return result;
    }
    /// <summary>
    /// 找出列表中的某一数据
    /// </summary>
    /// <returns></returns>
    public Vector3 MinDistancePoint()
    {
        // Returns the point with the smallest summed distance to the others, i.e. the most crowded
        // one; removing it keeps the stored set spread out.
        Vector3 result = new Vector3();
        float val = float.MaxValue;
        foreach (Vector3 Vt in Point)
        {
            float d = TotalDistance(Vt);
            // Also true whenever the current result is the zero vector, so a stored zero sample is
            // replaced by the next point examined.
            if (result == default || val > d)
            {
                val = d;
                result = Vt;
            }
        }
        return result;
    }
    /// <summary>
    /// Per-axis half-range of the stored points, used as the scaling radius.
    /// </summary>
    public Vector3 RadiusScale()
    {
        Vector3 Min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 Max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        foreach (Vector3 Vt in Point)
        {
            if (Min.x > Vt.x) { Min.x = Vt.x; }
            if (Min.y > Vt.y) { Min.y = Vt.y; }
            if (Min.z > Vt.z) { Min.z = Vt.z; }
            if (Max.x < Vt.x) { Max.x = Vt.x; }
            if (Max.y < Vt.y) { Max.y = Vt.y; }
            if (Max.z < Vt.z) { Max.z = Vt.z; }
        }
        return (Max - Min) / 2f;
    }

    /// <summary>
    /// 是否校正
    /// </summary>
    [JsonIgnore] public bool Calibration
    {
        // Stopping clears only Distance, so Point survives and CalibratCompletionPercentage can
        // still score the last set.
        get => Distance != null;
        set
        {
            if (value)
            {
                Point = new HashSet<Vector3>();
                Distance = new Dictionary<(Vector3, Vector3), float>();
            }
            else
            {
                Distance = null;
            }
        }
    }
    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public Vector3 Update(Vector3 v)
    {
        if (v.magnitude > 30) { Debug.Log(v); }
        if (Calibration)
        {
            AddPoint(v);
            // The radius is recomputed only once the set exceeds 50 points. Until then, the
            // previous or default radius of 2 applies.
            if (Point.Count > PointMaxCount)
            {
                RemovePoint(MinDistancePoint());
                _Radius = RadiusScale();
            }
            // Random stored point. ElementAt walks the set, so each call costs time proportional
            // to its size.
            Vector3 TargetData = Point.ElementAt(r.Next(Point.Count)); ;
            Vector3 NowCenter = new Vector3(_Center.x / _Radius.x, _Center.y / _Radius.y, _Center.z / _Radius.z);
            Vector3 TargetDatas = new Vector3(TargetData.x / _Radius.x, TargetData.y / _Radius.y, TargetData.z / _Radius.z);
            // In radius-scaled space the target surface is the unit sphere. This is how far the
            // target lies beyond it; a negative value means it lies inside.
            float distanci = Vector3.Distance(NowCenter, TargetDatas) - 1;
            // Moves the center 10% of that gap. Example: target 1.5 away moves the center 0.05
            // toward it; target 0.8 away moves it 0.02 away.
            NowCenter += ((TargetDatas - NowCenter).normalized * distanci * 0.1f);
            _Center = new Vector3(NowCenter.x * _Radius.x, NowCenter.y * _Radius.y, NowCenter.z * _Radius.z);
        }
        // The corrected value is returned in both modes, using the center as updated by this step.
        v -= _Center;
        v = new Vector3(v.x / _Radius.x, v.y / _Radius.y, v.z / _Radius.z);
        return v;
    }
    public float CalibratCompletionPercentage()
    {
        if (Point == null) { return 0; }
        List<float> vs = new List<float>();
        foreach (Vector3 data in Point)
        {
            Vector3 v = data - _Center;
            vs.Add(new Vector3(v.x / _Radius.x, v.y / _Radius.y, v.z / _Radius.z).magnitude);
        }
        // Padding with zeros keeps the score low until 50 points exist. Example: 25 points at
        // scaled length 1 give mean 0.5 and variance 0.25, so (1-0.5)^10·100 ≈ 0.1.
        while (vs.Count < PointMaxCount) { vs.Add(0); }
        float avg = 0;
        foreach (float item in vs) { avg += item; }
        avg /= vs.Count;
        float arg = 0;
        foreach (float item in vs) { arg += Mathf.Pow(avg - item, 2); }
        arg /= vs.Count;


        // Example: all 50 points at scaled length 1 give variance 0 and a score of 100.
        return Mathf.Pow(1 - arg / avg, 10)*100;
    }

}
/// <summary>
/// 陀螺仪校正(高通滤波)
/// </summary>
public class  o0GyrCalibrater
{
    public o0GyrCalibrater() { }
    /// <summary>
    /// Sets the stored offset without starting collection, since Count stays -1.
    /// </summary>
    public o0GyrCalibrater(float[] Average) => this.Average = Average;
    /// <summary>
    /// 是否校正
    /// </summary>
    [JsonIgnore]   public bool Calibration
    {
        // A Count of -1 marks idle; any other value is the number of samples averaged so far.
        get => Count != -1;
        set
        {
            if (value)
            {
                // With Count at 0, the first sample's weight is 1/1, so it fully replaces any
                // earlier average.
                Count = 0;
            }
            else
            {
                Count = -1;
            }
        }
    }
    /// <summary>
    /// 中心点
    /// </summary>
    [JsonIgnore] public Vector3 _Average = Vector3.zero;
    /// <summary>
    /// 中心点
    /// </summary>
    public float[] Average { get => new float[] { _Average.x, _Average.y, _Average.z }; set => _Average = new Vector3(value[0], value[1], value[2]); }

    [JsonIgnore]  public long Count = -1;
    public Vector3 Update(Vector3 v)
    {
        if (Calibration)
        {
            // Incremental mean. Example: samples 2 then 4 give an average of 2, then 2 + (4-2)/2 =
            // 3.
            _Average = _Average + ((v - _Average) / (++Count));
        }
        // The offset is subtracted even while collecting, so output tends toward zero during
        // calibration.
        v -= _Average;
        // Dead band: residuals shorter than 0.0003 are returned as exactly zero.
        if (v.magnitude < 0.0003) { return Vector3.zero; }
        return v;
    }
}
