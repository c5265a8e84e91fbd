/*
 * Simulation modes; Simulation treats Unavailable as unset and falls back to StandardZpa.
 */
namespace TelvaVo.WelvoNia.G20
{
    public enum OperatingMode
    {
        Unavailable,
        StandardZpa,
        EnhancedZpa,
        LongZone
    }
}
