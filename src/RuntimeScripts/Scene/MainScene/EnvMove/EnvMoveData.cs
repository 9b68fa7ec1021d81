using System;

/// <summary>
/// 场景位置数据（万分之一单位），按模式保存为 JSON
/// </summary>
[Serializable]
public class EnvMoveData
{
    /// <summary>
    /// Values are in ten-thousandths: posx 4700 is 0.47, and roty 1800000 is 180 degrees.
    /// </summary>
    public int posx;
    public int posy;
    public int posz;
    public int rotx;
    public int roty;
    public int rotz;
    public int scalex;
    public int scaley;
    public int scalez;
    /// <summary> 每次调整的步长 </summary>
    public int factor;
}
