// Only a using line (DeviceBatteryView.cs) names this namespace; it holds no types.
namespace JCInfraredEGG { }
