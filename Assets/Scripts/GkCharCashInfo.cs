// 캐릭터 캐쉬 관리
public class GkCharCashInfo
{
    public int m_nCrystal;
    public int m_nSoulstone;
    public int m_nGoldcoin;
    public int m_nKey1;
    public int m_nKey2;
    public int m_nKey3;

    public GkCharCashInfo()
    {
        // Every counter starts at zero because the constructor only calls Init, which can also
        // reset a reused instance.
        Init();
    }

    public void Init()
    {
        m_nCrystal = 0;
        m_nSoulstone = 0;
        m_nGoldcoin = 0;
        m_nKey1 = 0;
        m_nKey2 = 0;
        m_nKey3 = 0;
    }
}
