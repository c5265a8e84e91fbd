/*
 * Event data carrying a single boolean value, set once at construction.
 */
using System;

namespace TelvaVo.WelvoNia.G20
{
    public class BoolEventArgs : EventArgs
    {
        public bool Value { get; private set; }

        public BoolEventArgs(bool value)
        {
            Value = value;
        }
    }
}
