/*
 * Event data carrying a package size, fixed at construction and exposed read-only.
 */
using System;

namespace TelvaVo.WelvoNia.G20.UI
{
    public class PackageSizeEventArgs : EventArgs
    {
        private PackageSize size;

        public PackageSize Size
        {
            get { return size; }
        }

        public PackageSizeEventArgs(PackageSize size)
        {
            this.size = size;
        }
    }
}
