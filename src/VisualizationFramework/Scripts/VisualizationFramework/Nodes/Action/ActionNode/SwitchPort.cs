/*
 * Empty serializable marker type giving switch ports their value type.
 */
namespace Visualization
{
    [System.Serializable]
    public class SwitchPort
    {
    }
}
