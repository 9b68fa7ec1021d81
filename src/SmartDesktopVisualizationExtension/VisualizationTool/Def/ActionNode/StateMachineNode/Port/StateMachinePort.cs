/*
 * Empty serializable marker type whose ports link state-machine nodes.
 */
using System;

namespace Visualization
{
    [Serializable] public class StateMachinePort
    {
    }
}
