namespace vs.com.dalbero.gardenor.fdr.itf
{
    /// <summary>
    /// 自動更新服務接口
    /// </summary>
    public interface IFDR_AutoUpdate
    {
    }
}
