/*
 * Simulation playback states; packages move along zones only while Playing.
 */
namespace TelvaVo.WelvoNia.G20
{
    public enum PlaybackState
    {
        Playing,
        Paused,
        Stopped
    }
}
