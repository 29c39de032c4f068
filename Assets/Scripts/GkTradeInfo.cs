/*
 * Holds one trade entry's ID, item unique, item count, prices and close date as public fields, all
 * starting at zero.
 */
using UnityEngine;
using GAME;

public class GkTradeInfo
{
    public long         nTradeID;
    public int          nItemUnique;
    public int          nItemNum;
    public int          nPrice;
    public int          nBuyPrice;
    public int          nCloseDate;

    public GkTradeInfo()
    {
        nTradeID = 0;
        nItemUnique = 0;
        nItemNum = 0;
        nPrice = 0;
        nBuyPrice = 0;
        nCloseDate = 0;
    }
}
