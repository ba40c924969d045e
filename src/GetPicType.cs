/// <summary>
/// 图片获取方式：网络下载或本地缓存读取
/// </summary>
public enum GetPicType
{
    DownLoad,   //从网络下载，并缓存到本地
    LocalLoad,  //已下载过，从本地磁盘读取
}
