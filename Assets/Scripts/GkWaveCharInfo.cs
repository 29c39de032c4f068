/// <summary>
/// Data record for one wave character: identifiers, ready value, slot, texts and kill count,
/// defaulting to zero or empty strings.
/// </summary>
public class GkWaveCharInfo
{
	public int  nCharUnique;
	public int	nReady;
	public int	nSlot;
	public string szCountry;
	public string szVocation;
	public string szName;
	public int nKillCount;

    public GkWaveCharInfo()
    {
        nCharUnique = 0;
        nReady = 0;
        nSlot = 0;
        szCountry = string.Empty;
        szVocation = string.Empty;
        szName = string.Empty;
        nKillCount = 0;
    }
}
