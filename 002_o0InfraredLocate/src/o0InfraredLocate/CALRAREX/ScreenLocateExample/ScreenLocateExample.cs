// Only a using line (001 BtnRecordInfrared.cs) names this namespace; it holds no types.
namespace o0InfraredLocate.CALRAREX.ScreenLocateExample { }
