namespace Visualization
{
    /// <summary>
    /// 属于可视化图的节点
    /// </summary>
    public interface IBelongToVisualization
    {
    }
}
