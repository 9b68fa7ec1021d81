/// <summary>
/// 接收二维码扫描结果
/// </summary>
public interface IQRCode
{
    /// <summary>
    /// 扫描到第一次
    /// </summary>
    void FirstScan(string scanContent);

    /// <summary>
    /// 扫描到更新
    /// </summary>
    void UpdateScan(string scanContent);

    /// <summary>
    /// 扫描识别状态
    /// </summary>
    void IsRecogniszeSucceed(bool isRecogniszeSucceed);

    void QRContent(string QRContent);
}
