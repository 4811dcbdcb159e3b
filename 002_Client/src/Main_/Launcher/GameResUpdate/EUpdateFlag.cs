namespace GameResUpdate
{
    /// <summary>
    /// 资源更新状态
    /// </summary>
    public enum EUpdateFlag
    {
        eNone,              // 尚未确定
        eNotNeedUpdate,     // 不需要更新
        eUpdateAsset,       // 更新资源
        eUpdateApk,         // 更新安装包
        eDecompressAsset,   // 解压资源
    }
}
