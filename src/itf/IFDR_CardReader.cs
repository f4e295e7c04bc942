namespace vs.com.dalbero.gardenor.fdr.itf
{
    /// <summary>
    /// 讀卡機服務接口
    /// </summary>
    public interface IFDR_CardReader
    {
    }
}
