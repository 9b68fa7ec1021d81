/// <summary>
/// 对讲机图文内容的图片（Resources/textures 下的同名图片）
/// </summary>
public enum ShowImgType
{
    泄漏点,
    阀门
}
