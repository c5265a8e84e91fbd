/*
 * Chooses whether zones accept packages when one enters or exits the sensor.
 */
namespace TelvaVo.WelvoNia.G20
{
    public enum PackageHandling
    {
        AcceptOnSensorEnter,
        AcceptOnSensorExit
    }
}
