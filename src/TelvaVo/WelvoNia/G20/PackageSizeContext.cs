/*
 * Component that tags its game object with a package size.
 */
using UnityEngine;

namespace TelvaVo.WelvoNia.G20
{
    public class PackageSizeContext : MonoBehaviour
    {
        public PackageSize size;
    }
}
