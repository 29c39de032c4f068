/*
 * Defines the record types for several game data tables, with one loader class for each. Each
 * loader's constructor sets its .gdt file name. Its ParseData builds a fresh record through
 * SaveTableData, whose SetData reads the row's columns strictly by position with a running index
 * and then sets the lookup key. A missing or unparsable column does not stop the read: numeric
 * fields become 0, a string field whose column is missing becomes "(null)", and the later columns
 * are still read. Inserting or reordering a column in a file therefore shifts every field after
 * it.
 */
using System;

using BradaRen;


// Battle Wave
public class BATTLE_WAVEINFO : GkBaseData
{
    public int WAVEROUND;
    public int ADDTIME;
    /// <summary>
    /// Monster kind and count pairs occupy columns 2 to 9 in file order, with kind before count.
    /// </summary>
    public int MONKIND1, MONNUM1;
    public int MONKIND2, MONNUM2;
    public int MONKIND3, MONNUM3;
    public int MONKIND4, MONNUM4;
    /// <summary>
    /// Reward pairs follow at columns 10 to 13, then GOLDCOIN, CRYSTAL and EXP at 14 to 16, for 17
    /// columns in all.
    /// </summary>
    public int REWARDITEM1, REWARDNUM1;
    public int REWARDITEM2, REWARDNUM2;
    public int GOLDCOIN, CRYSTAL;
    public int EXP;

    public BATTLE_WAVEINFO()
        : base(eGameDataType.eGDT_BATTLE_WAVEINFO)
    {
    }

    public override void SetData(GkDataPaser row)
    {
        // nCellIndex advances by one per read even when a read fails, so later fields keep their
        // positions.
        int nCellIndex = 0;
        row.GetColumn(nCellIndex++, out WAVEROUND);
        row.GetColumn(nCellIndex++, out ADDTIME);

        row.GetColumn(nCellIndex++, out MONKIND1);
        row.GetColumn(nCellIndex++, out MONNUM1);
        row.GetColumn(nCellIndex++, out MONKIND2);
        row.GetColumn(nCellIndex++, out MONNUM2);
        row.GetColumn(nCellIndex++, out MONKIND3);
        row.GetColumn(nCellIndex++, out MONNUM3);
        row.GetColumn(nCellIndex++, out MONKIND4);
        row.GetColumn(nCellIndex++, out MONNUM4);

        row.GetColumn(nCellIndex++, out REWARDITEM1);
        row.GetColumn(nCellIndex++, out REWARDNUM1);
        row.GetColumn(nCellIndex++, out REWARDITEM2);
        row.GetColumn(nCellIndex++, out REWARDNUM2);
        row.GetColumn(nCellIndex++, out GOLDCOIN);
        row.GetColumn(nCellIndex++, out CRYSTAL);
        row.GetColumn(nCellIndex++, out EXP);

        // The key is the round number as decimal text, so wave 3 is stored under "3". A round
        // column that fails to parse gives the key "0".
        SetDataKey(WAVEROUND.ToString());
    }

}

public class TableBattleWave : GkBaseTable
{
    public TableBattleWave()
    {
        SetPath("battlewave");
    }

    /// <summary>
    /// Each call builds a new BATTLE_WAVEINFO from the row and returns the data manager's result
    /// for storing it.
    /// </summary>
    public override bool ParseData(GkDataPaser row)
    {
        return SaveTableData<BATTLE_WAVEINFO>(row);
    }
}

// Cash
public class CASHSHOP_INFO : GkBaseData
{
    public int CASHINDEX;
    public string CASHNAME = string.Empty;
    public int CASHTYPE;
    public int CASHNUM;
    public int CASHPRICE;
    public int NEEDLEVEL;
    /// <summary>
    /// Three bonus slots, filled from interleaved item and count columns 6 to 11.
    /// </summary>
    public int[] BONUSITEM;
    public int[] BONUSNUM;
    public string CASHICON = string.Empty;

    public CASHSHOP_INFO()
        : base(eGameDataType.eGDT_CASHSHOP_INFO)
    {
        // The arrays are allocated here because SetData writes into them element by element.
        // Without this, the out arguments on a null array would throw.
        BONUSITEM = new int[3];
        BONUSNUM = new int[3];
        BONUSITEM[0] = 0;
        BONUSITEM[1] = 0;
        BONUSITEM[2] = 0;
        BONUSNUM[0] = 0;
        BONUSNUM[1] = 0;
        BONUSNUM[2] = 0;
    }

    public override void SetData(GkDataPaser row)
    {
        int nCellIndex = 0;

        row.GetColumn(nCellIndex++, out CASHINDEX);
        // Read with escape replacement, so {\r\n} in the cell becomes a real line break in the
        // shop name.
        row.GetColumn(nCellIndex++, out CASHNAME);
        row.GetColumn(nCellIndex++, out CASHTYPE);
        row.GetColumn(nCellIndex++, out CASHNUM);
        row.GetColumn(nCellIndex++, out CASHPRICE);
        row.GetColumn(nCellIndex++, out NEEDLEVEL);
        row.GetColumn(nCellIndex++, out BONUSITEM[0]);
        row.GetColumn(nCellIndex++, out BONUSNUM[0]);
        row.GetColumn(nCellIndex++, out BONUSITEM[1]);
        row.GetColumn(nCellIndex++, out BONUSNUM[1]);
        row.GetColumn(nCellIndex++, out BONUSITEM[2]);
        row.GetColumn(nCellIndex++, out BONUSNUM[2]);
        // CASHICON is the thirteenth column, index 12.
        row.GetColumn(nCellIndex++, out CASHICON);
        SetDataKey(CASHINDEX.ToString());
    }
};

public class TableCashShopInfo : GkBaseTable
{
    public TableCashShopInfo()
    {
        SetPath("cashshopinfo");
    }

    public override bool ParseData(GkDataPaser row)
    {
        return SaveTableData<CASHSHOP_INFO>(row);
    }
}

// Char Buffer
public class CHAR_BUFFINFO : GkBaseData
{
    public int BUFFTYPE;
    public string BUFFNAME = string.Empty;
    public int BUFFKIND;
    public int NEEDITEM;
    public int ADDINVEN;
    public int SAVEWEIGHT;
    public int HPRATE;
    public int MPRATE;
    public int EXPRATE;
    public int GOLDRATE;
    public int ATTACKRATE;
    public int DEFENSERATE;
    public int SKILLRATE;
    public int MAGICDEFRATE;
    public int SKILLID;
    public string EXPLAINKEY = string.Empty;

    public CHAR_BUFFINFO()
        : base(eGameDataType.eGDT_CHAR_BUFFINFO)
    {
    }

    public override void SetData(GkDataPaser row)
    {
        int nCellIndex = 0;
        // Sixteen columns are read in declaration order, indexes 0 to 15. BUFFTYPE is both the
        // first column and the key.
        row.GetColumn(nCellIndex++, out BUFFTYPE);
        row.GetColumn(nCellIndex++, out BUFFNAME);
        row.GetColumn(nCellIndex++, out BUFFKIND);
        row.GetColumn(nCellIndex++, out NEEDITEM);
        row.GetColumn(nCellIndex++, out ADDINVEN);
        row.GetColumn(nCellIndex++, out SAVEWEIGHT);
        row.GetColumn(nCellIndex++, out HPRATE);
        row.GetColumn(nCellIndex++, out MPRATE);
        row.GetColumn(nCellIndex++, out EXPRATE);
        row.GetColumn(nCellIndex++, out GOLDRATE);
        row.GetColumn(nCellIndex++, out ATTACKRATE);
        row.GetColumn(nCellIndex++, out DEFENSERATE);
        row.GetColumn(nCellIndex++, out SKILLRATE);
        row.GetColumn(nCellIndex++, out MAGICDEFRATE);
        row.GetColumn(nCellIndex++, out SKILLID);
        row.GetColumn(nCellIndex++, out EXPLAINKEY);
        SetDataKey(BUFFTYPE.ToString());
    }
}

public class TableCharBuffInfo : GkBaseTable
{
    public TableCharBuffInfo()
    {
        SetPath("charbuffinfo");
    }

    public override bool ParseData(GkDataPaser row)
    {
        return SaveTableData<CHAR_BUFFINFO>(row);
    }
}

// Char Exp
public class CHAR_EXPINFO : GkBaseData
{
    public int LEVEL;
    public long NEEDEXP;

    public CHAR_EXPINFO()
        : base(eGameDataType.eGDT_CHAR_EXPINFO)
    {
    }

    public override void SetData(GkDataPaser row)
    {
        int nCellIndex = 0;
        row.GetColumn(nCellIndex++, out LEVEL);
        // NEEDEXP uses the long overload, so values beyond int range, such as 3000000000, load
        // correctly.
        row.GetColumn(nCellIndex++, out NEEDEXP);
        SetDataKey(LEVEL.ToString());
    }
}

public class TableCharExpInfo : GkBaseTable
{
    public TableCharExpInfo()
    {
        SetPath("charexpinfo");
    }

    public override bool ParseData(GkDataPaser row)
    {
        return SaveTableData<CHAR_EXPINFO>(row);
    }
}

// Char Kind
public class CHAR_KINDINFO : GkBaseData
{
    public int CHARKIND;
    public string NAMEKEY = string.Empty;
    public long ATB;
    public string CHARRACE = string.Empty;
    public int BASESTR;
    public int BASEDEX;
    public int BASEPHY;
    public int BASEINT;
    public int BASELUC;
    public string WEAPONTYPEKEY = string.Empty;
    public float ATTACKRANGE;
    public float ATTACKINTERVAL;
    public float SKILLINTERVAL;
    public float EVATIONRATE;
    public float DAMAGETIME1;
    public float DAMAGETIME2;
    public string BUNDLE = string.Empty;
    public float CHARSPEED;
    public float CHARSCALE;
    public float CHARBOUNDX;
    public float CHARBOUNDY;
    public string EXPLAINKEY = string.Empty;

    public CHAR_KINDINFO()
        : base(eGameDataType.eGDT_CHAR_KINDINFO)
    {
    }

    public override void SetData(GkDataPaser row)
    {
        int nCellIndex = 0;
        string strTemp = string.Empty;

        row.GetColumn(nCellIndex++, out CHARKIND);
        row.GetColumn(nCellIndex++, out NAMEKEY);
        // Column 2 holds the attribute text. It is held here and converted into ATB by
        // GkATB_Manager once the other columns are read.
        row.GetColumn(nCellIndex++, out strTemp);
        row.GetColumn(nCellIndex++, out CHARRACE);
        row.GetColumn(nCellIndex++, out BASESTR);
        row.GetColumn(nCellIndex++, out BASEDEX);
        row.GetColumn(nCellIndex++, out BASEPHY);
        row.GetColumn(nCellIndex++, out BASEINT);
        row.GetColumn(nCellIndex++, out BASELUC);
        row.GetColumn(nCellIndex++, out WEAPONTYPEKEY);
        // Float columns are parsed with the current culture's decimal separator, so the file must
        // match it.
        row.GetColumn(nCellIndex++, out ATTACKRANGE);
        row.GetColumn(nCellIndex++, out ATTACKINTERVAL);
        row.GetColumn(nCellIndex++, out SKILLINTERVAL);
        row.GetColumn(nCellIndex++, out EVATIONRATE);
        row.GetColumn(nCellIndex++, out DAMAGETIME1);
        row.GetColumn(nCellIndex++, out DAMAGETIME2);
        row.GetColumn(nCellIndex++, out BUNDLE);
        row.GetColumn(nCellIndex++, out CHARSPEED);
        row.GetColumn(nCellIndex++, out CHARSCALE);
        row.GetColumn(nCellIndex++, out CHARBOUNDX);
        row.GetColumn(nCellIndex++, out CHARBOUNDY);
        row.GetColumn(nCellIndex++, out EXPLAINKEY);
        ATB = TSingleton<GkATB_Manager>.Instance.ParseCharATB(strTemp);

        SetDataKey(CHARKIND.ToString());
    }

    /// <summary>
    /// True when ATB shares at least one bit with charatb. ATB 6 (binary 110) with 2 gives 2 &gt;
    /// 0, so true; with 9 (1001) it gives 0, so false. If the sign bit is among the shared bits,
    /// the result is negative and the method returns false.
    /// </summary>
    public bool IsATB(long charatb)
    {
        if ((ATB & charatb) > 0)
            return true;
        return false;
    }
}

public class TableCharKindInfo : GkBaseTable
{
    public TableCharKindInfo()
    {
        SetPath("charkindinfo");
    }

    public override bool ParseData(GkDataPaser row)
    {
        // The record's SetData calls GkATB_Manager, so that singleton must be available while this
        // table parses.
        return SaveTableData<CHAR_KINDINFO>(row);
    }

}

// Char Monster Table
public class CHAR_MONSTERINFO : GkBaseData
{
    public int CHARKIND;
    public string NAMEKEY = string.Empty;
    public int MONGRADE;
    public string VOCATION = string.Empty;
    public int BASELEVEL;
    public int MAXHP;
    public int MAXMP;
    public int[] ADDSKILL;
    public int TAKEEXP;
    public int NEEDSOUL;
    public int NEEDLEVEL;
    public int SOULBUFF;
    public int RDROPITEM;
    public int RDROPNUM;
    public int RDROPRATE;
    public int REVIVECHAR;
    public string NAMECOLOR = string.Empty;
    public int CALLCHAR;
    public int CALLNUM;
    public string BULLETEFFECT = string.Empty;
    public string HITEFFECT = string.Empty;
    public string ATTACKSOUND = string.Empty;
    public string HITSOUND = string.Empty;
    public string DEATHSOUND = string.Empty;

    public CHAR_MONSTERINFO()
        : base(eGameDataType.eGDT_CHAR_MONSTERINFO)
    {
        // Five skill slots, filled from columns 7 to 11. They are allocated here so SetData can
        // write into them.
        ADDSKILL = new int[5];
        ADDSKILL[0] = 0;
        ADDSKILL[1] = 0;
        ADDSKILL[2] = 0;
        ADDSKILL[3] = 0;
        ADDSKILL[4] = 0;
    }

    public override void SetData(GkDataPaser row)
    {
        int nCellIndex = 0;
        // NAMEKEY is column 0 and CHARKIND column 1, the reverse of the field order; 28 columns
        // are read in all. The key is NAMEKEY, so a row missing its first column is stored under
        // "(null)".
        row.GetColumn(nCellIndex++, out NAMEKEY);
        row.GetColumn(nCellIndex++, out CHARKIND);
        row.GetColumn(nCellIndex++, out MONGRADE);
        row.GetColumn(nCellIndex++, out VOCATION);
        row.GetColumn(nCellIndex++, out BASELEVEL);
        row.GetColumn(nCellIndex++, out MAXHP);
        row.GetColumn(nCellIndex++, out MAXMP);
        row.GetColumn(nCellIndex++, out ADDSKILL[0]);
        row.GetColumn(nCellIndex++, out ADDSKILL[1]);
        row.GetColumn(nCellIndex++, out ADDSKILL[2]);
        row.GetColumn(nCellIndex++, out ADDSKILL[3]);
        row.GetColumn(nCellIndex++, out ADDSKILL[4]);
        row.GetColumn(nCellIndex++, out TAKEEXP);
        row.GetColumn(nCellIndex++, out NEEDSOUL);
        row.GetColumn(nCellIndex++, out NEEDLEVEL);
        row.GetColumn(nCellIndex++, out SOULBUFF);
        row.GetColumn(nCellIndex++, out RDROPITEM);
        row.GetColumn(nCellIndex++, out RDROPNUM);
        row.GetColumn(nCellIndex++, out RDROPRATE);
        row.GetColumn(nCellIndex++, out REVIVECHAR);
        row.GetColumn(nCellIndex++, out NAMECOLOR);
        row.GetColumn(nCellIndex++, out CALLCHAR);
        row.GetColumn(nCellIndex++, out CALLNUM);
        row.GetColumn(nCellIndex++, out BULLETEFFECT);
        row.GetColumn(nCellIndex++, out HITEFFECT);
        row.GetColumn(nCellIndex++, out ATTACKSOUND);
        row.GetColumn(nCellIndex++, out HITSOUND);
        row.GetColumn(nCellIndex++, out DEATHSOUND);

        SetDataKey(NAMEKEY);
    }
}

public class TableCharMonsterInfo : GkBaseTable
{
    public TableCharMonsterInfo()
    {
        SetPath("charmonsterinfo");
    }

    public override bool ParseData(GkDataPaser row)
    {
        return SaveTableData<CHAR_MONSTERINFO>(row);
    }
}

// Char Position
public class CHAR_POSINFO : GkBaseData
{
    public int POSINDEX;
    public string NAME = string.Empty;
    public int MAPINDEX;
    public int CHARKIND;
    public int AREANUM;
    public float POSX;
    public float POSY;
    public float POSZ;
    public int DIR;
    public int LIFETIME;
    public string ACTIONTYPE = string.Empty;
    public int NEEDITEM;
    public int NUMINFO;
    public string STRINFO = string.Empty;

    public CHAR_POSINFO()
        : base(eGameDataType.eGDT_CHAR_POSINFO)
    {

    }

    public override void SetData(GkDataPaser row)
    {
        int nCellIndex = 0;
        // Fourteen columns are read in field order. POSX to POSZ at indexes 5 to 7 are floats, and
        // POSINDEX at index 0 is the key.
        row.GetColumn(nCellIndex++, out POSINDEX);
        row.GetColumn(nCellIndex++, out NAME);
        row.GetColumn(nCellIndex++, out MAPINDEX);
        row.GetColumn(nCellIndex++, out CHARKIND);
        row.GetColumn(nCellIndex++, out AREANUM);
        row.GetColumn(nCellIndex++, out POSX);
        row.GetColumn(nCellIndex++, out POSY);
        row.GetColumn(nCellIndex++, out POSZ);
        row.GetColumn(nCellIndex++, out DIR);
        row.GetColumn(nCellIndex++, out LIFETIME);
        row.GetColumn(nCellIndex++, out ACTIONTYPE);
        row.GetColumn(nCellIndex++, out NEEDITEM);
        row.GetColumn(nCellIndex++, out NUMINFO);
        row.GetColumn(nCellIndex++, out STRINFO);
        SetDataKey(POSINDEX.ToString());
    }
}

public class TableCharPosInfo : GkBaseTable
{
    public TableCharPosInfo()
    {
        SetPath("charposinfo");
    }

    public override bool ParseData(GkDataPaser row)
    {
        return SaveTableData<CHAR_POSINFO>(row);
    }

}

// Char Race
public class CHAR_RACEINFO : GkBaseData
{
    public string NAMEKEY = string.Empty;
    public int CHOOSE;
    public string RACECOLOR = string.Empty;
    public int STRRATE;
    public int DEXRATE;
    public int PHYRATE;
    public int INTRATE;
    public int LUCRATE;
    public int DOUBLERATE;
    public int MISSRATE;
    public int GIFTWEAPON;
    public string EXPLAINKEY = string.Empty;
    public string LV1OBJECT = string.Empty;
    public string LV2OBJECT = string.Empty;
    public string LV3OBJECT = string.Empty;

    public CHAR_RACEINFO()
        : base(eGameDataType.eGDT_CHAR_RACEINFO)
    {
    }

    public override void SetData(GkDataPaser row)
    {
        int nCellIndex = 0;

        // The file order differs from the field order: RACECOLOR is read at index 10, after
        // GIFTWEAPON, not third. The three level objects are the last of 15 columns.
        row.GetColumn(nCellIndex++, out NAMEKEY);
        row.GetColumn(nCellIndex++, out CHOOSE);
        row.GetColumn(nCellIndex++, out STRRATE);
        row.GetColumn(nCellIndex++, out DEXRATE);
        row.GetColumn(nCellIndex++, out PHYRATE);
        row.GetColumn(nCellIndex++, out INTRATE);
        row.GetColumn(nCellIndex++, out LUCRATE);
        row.GetColumn(nCellIndex++, out DOUBLERATE);
        row.GetColumn(nCellIndex++, out MISSRATE);
        row.GetColumn(nCellIndex++, out GIFTWEAPON);
        row.GetColumn(nCellIndex++, out RACECOLOR);
        row.GetColumn(nCellIndex++, out EXPLAINKEY);
        row.GetColumn(nCellIndex++, out LV1OBJECT);
        row.GetColumn(nCellIndex++, out LV2OBJECT);
        row.GetColumn(nCellIndex++, out LV3OBJECT);

        // The key is the name key string itself, so two rows with the same NAMEKEY produce the
        // same key.
        SetDataKey(NAMEKEY);
    }
}

public class TableCharRaceInfo : GkBaseTable
{
    public TableCharRaceInfo()
    {
        SetPath("charraceinfo");
    }

    /// <summary>
    /// Loads charraceinfo.gdt rows as CHAR_RACEINFO records keyed by NAMEKEY.
    /// </summary>
    public override bool ParseData(GkDataPaser row)
    {
        return SaveTableData<CHAR_RACEINFO>(row);
    }
}
