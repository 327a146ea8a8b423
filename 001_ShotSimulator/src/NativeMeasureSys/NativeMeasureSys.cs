// Only using lines (BtnRecordInfrared.cs, PixelCheaker.cs) name this namespace; it holds no types.
namespace NativeMeasureSys { }
