/*
 * Declares an assembly-internal Poll/Listen mode enum and an empty internal class.
 */
using Moga.Windows.Phone;
using UnityEngine;

namespace Moga.Windows.Phone.Unity
{
    internal enum ControllerMode { Poll,Listen}

    internal class ControllerUnity
    {
    }
}
