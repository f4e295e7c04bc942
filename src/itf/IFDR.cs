namespace vs.com.dalbero.gardenor.fdr.itf
{
    /// <summary>
    /// 人臉辨識服務接口
    /// </summary>
    public interface IFDR
    {
    }
}
