// Only using lines (the drill files) name this namespace; the metric types live in ShotSimulator.Train.Info.
namespace ShotSimulator.Train.Metrics
{
}
