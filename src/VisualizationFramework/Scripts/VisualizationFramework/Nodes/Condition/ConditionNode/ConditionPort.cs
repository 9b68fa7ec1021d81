/*
 * Empty serializable marker type giving condition ports their value type.
 */
namespace Visualization
{
    [System.Serializable]
    public class ConditionPort
    {
    }
}
