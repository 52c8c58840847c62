/// <summary>
/// Settings that scene objects can follow through SyncConfig; the value indexes GameConfig's register.
/// </summary>
public enum EDataName
{
    UIShake,
    DisplayScale,
    GaugeScale,
    Language,
    PauseOnInactive
}
