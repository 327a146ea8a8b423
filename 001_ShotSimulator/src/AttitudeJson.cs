/*
 * Tells the CustomJson base how to build and serialize each type in the 9-axis IMU processing
 * chain, so its state can be written to JSON and read back. Most classes are registered with a
 * factory that calls the constructor with default or fixed arguments, plus the names of the
 * members to store. The vector and dictionary types instead get explicit to-JSON and from-JSON
 * delegates. Nested values are parsed through ParseByExporter, so the Vector registrations also
 * handle the dictionary's keys and values.
 */
using VelnoVel;
using Newtonsoft.Json.Linq;
using zaldarel;
using zaldarel.Geometry;
using zaldarel.IMU;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttitudeJson : CustomJson
{
    public AttitudeJson()
    {
        InitJsonClass<_9AxisPreProcessor>(() => new _9AxisPreProcessor(default, default, default, false),
            "AccByteIndex",
            "GyrByteIndex",
            "MagByteIndex",
            "ByteToAcc",
            "ByteToGyr",
            "ByteToMag",
            nameof(_9AxisPreProcessor.GyrCalibrater),
            nameof(_9AxisPreProcessor.MagCalibrater),
            "ByteReverseMS");

        InitJsonClass<MagnetometerAutoCalibrater>(() => new MagnetometerAutoCalibrater(0.001, 1000, 0, 5),
            nameof(MagnetometerAutoCalibrater.CountPerLength),
            nameof(MagnetometerAutoCalibrater.EllipsoidFitting),
            nameof(MagnetometerAutoCalibrater.FitCountLeft),
            nameof(MagnetometerAutoCalibrater.FitThreshold),
            nameof(MagnetometerAutoCalibrater.LastTimestamp),
            nameof(MagnetometerAutoCalibrater.Lock),
            nameof(MagnetometerAutoCalibrater.MaxCount),
            nameof(MagnetometerAutoCalibrater.NewBlock),
            nameof(MagnetometerAutoCalibrater.NewBlockAccumulation),
            nameof(MagnetometerAutoCalibrater.Variance),
            nameof(MagnetometerAutoCalibrater.VectorByBlock));

        InitJsonClass<ByteToShorts>(() => new ByteToShorts(3, false), nameof(ByteToShorts.ByteToShort));
        InitJsonClass<ByteToShort>(() => new ByteToShort(null, 10, false),
            nameof(ByteToShort.MinCount),
            nameof(ByteToShort.Reverse),
            nameof(ByteToShort.Short));

        // nameof gives only the member name, so the double type argument here does not change the
        // stored names.
        InitJsonClass<MeanMaintainer<Vector<double>>>(() => new MeanMaintainer<Vector<double>>(),
            nameof(MeanMaintainer<double>.Count),
            nameof(MeanMaintainer<double>.Mean));

        InitJsonClass<ByteToShortByVariance>(() => new ByteToShortByVariance(10, false, 2),
            nameof(ByteToShortByVariance.Count),
            nameof(ByteToShortByVariance.Reverse),
            nameof(ByteToShortByVariance.Short),
            nameof(ByteToShortByVariance.ThresholdRate));

        InitJsonClass<EllipsoidFitting>(() => new EllipsoidFitting(default, null, default),
            nameof(EllipsoidFitting.Center),
            nameof(EllipsoidFitting.CorrectMatrixArray),
            nameof(EllipsoidFitting.Radius));

        // JSON object property names are strings, so the reader expects each name to be array text
        // such as [1,2,3], which becomes a Vector<int> key holding 1, 2 and 3.
        InitJsonClass<Dictionary<Vector<int>, Vector<double>>>(o => JToken.FromObject(o),
                      jt =>
                      {
                          var dict = new Dictionary<Vector<int>, Vector<double>>();
                          foreach (JProperty p in jt)
                              dict[ParseByExporter<Vector<int>>(JArray.Parse(p.Name))] = ParseByExporter<Vector<double>>(p.Value);
                          return dict;
                      });
        // Both Vector types are read back from a plain JSON number array passed to the Vector
        // constructor.
        InitJsonClass<Vector<int>>(o => JToken.FromObject(o),
                      jt => new Vector<int>(jt.ToObject<int[]>()));
        InitJsonClass<Vector<double>>(o => JToken.FromObject(o),
                      jt => new Vector<double>(jt.ToObject<double[]>()));
    }
}
