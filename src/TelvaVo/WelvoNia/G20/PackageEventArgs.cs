/*
 * Event data naming the package that a selection, despawn or delivery event concerns.
 */
using System;

namespace TelvaVo.WelvoNia.G20
{
    public class PackageEventArgs : EventArgs
    {
        public Package Package { get; private set; }

        public PackageEventArgs(Package package)
        {
            Package = package;
        }
    }
}
