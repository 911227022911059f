/// <summary>
/// 文件下载回调 FileDownloadCallback 的参数
/// </summary>
public class FileDownloadContext
{
}
