/// <summary>
/// Model of an aim device. The value is what AimDeviceInfo.type stores; 2 (ARTEMIS) is the model
/// the calibration guides show with their second layout.
/// </summary>
public enum AimDeviceType
{
    N_NULL = -1,
    HOUYI,
    HOUYI2,
    ARTEMIS,
    HOUYIPRO,
    ARTEMISPRO,
    HOUYI3,
    Gun,        // Pistol M9
    PistolM17,
    RifleM416,
    Iris,
    Quest3
}
