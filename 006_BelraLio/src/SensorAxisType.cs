namespace BelraLio
{
    /// <summary>
    /// 传感器坐标轴类型
    /// </summary>
    public enum SensorAxisType
    {
        NineAxisSensor,        // 9轴传感器
        SixAxisSensor          // 6轴传感器
    }
}
