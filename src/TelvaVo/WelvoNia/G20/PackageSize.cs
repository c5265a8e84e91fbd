/*
 * Package sizes; in zones, Large gets its own acceptance and despawn handling.
 */
namespace TelvaVo.WelvoNia.G20
{
    public enum PackageSize
    {
        Small,
        Medium,
        Large
    }
}
