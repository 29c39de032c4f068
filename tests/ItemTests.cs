using Xunit;

// The item jobs, driven as the start does (GameHarness): from the village the start reaches, the inventory and the
// tooltip, the item and weapon shops, the smith's craft and enchant, and the player market, with the server's replies
// queued per test. Items (data set): 101 hp_potion, 201 iron_ore, 202 wolf_fang, 203 magic_dust, 301 slime_stone,
// 302 fairy_soul, 401 small_bag, 623 wood_sword (enchants into 624 iron_sword), 625 guard_sword (for Thieves).
public class ItemTests : IDisposable
{
    private readonly GameHarness h = new GameHarness();

    public void Dispose()
    {
        h.Dispose();
    }

    // The character of these tests: a human Swordman (level 5: the shop's half price) with gold and crystals.
    private static string Char(int level = 5, int gold = 1500, int crystal = 20, int mastered = 0)
    {
        return "{\"result\":0,\"ssid\":1,\"usid\":1,\"unique\":7,\"cid\":501,\"loginkey\":\"L1\",\"cakey\":\"C1\",\"name\":\"Hero1\",\"kind\":1," +
            "\"clevel\":" + level + ",\"cexp\":0,\"cstr\":16,\"cdex\":14,\"cphy\":15,\"cint\":13,\"cluc\":14,\"chp\":420,\"cmp\":150," +
            "\"ahp\":0,\"amp\":0,\"mvoc\":" + mastered + ",\"crystal\":" + crystal + ",\"soul\":3,\"gold\":" + gold + ",\"key1\":0,\"key2\":0,\"key3\":0,\"voc\":\"Swordman\",\"ctry\":\"US\"}";
    }

    // From the start to the village with that character, its buffs (id,type,param,count,end) and its inventory
    // (unique,count|...) as the server gives them.
    private void ToVillage(string iteminfo, string buffinfo = "", string character = null)
    {
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", character ?? Char());
        h.SetReplies("SOCKET_SKILLBUFFINFO_REQ", "{\"buffinfo\":\"" + buffinfo + "\",\"skillinfo\":\"\",\"itemuse\":\"\",\"autoskill\":\"\"}");
        h.SetReplies("SOCKET_ITEMINFO_GET_REQ", "{\"iteminfo\":\"" + iteminfo + "\"}");
        // The start's own replies to the item requests are left out: each test queues its replies.
        foreach (string request in new[] { "SOCKET_ITEMINFO_USE_REQ", "SOCKET_ITEMINFO_SELL_REQ", "SOCKET_ITEMINFO_BUY_REQ",
            "SOCKET_ITEMINFO_EXCHANGE_REQ", "SOCKET_ITEMINFO_BUFFSET_REQ", "SOCKET_ITEMINFO_EQUIP_REQ", "SOCKET_ITEMINFO_UNEQUIP_REQ",
            "SOCKET_ITEMBUFF_REMOVE_REQ", "SOCKET_WEAPON_CRAFT_REQ", "SOCKET_WEAPON_ENCHANT_REQ", "SOCKET_ITEMTRADE_LIST_REQ",
            "SOCKET_ITEMTRADE_BUY_REQ", "SOCKET_ITEMTRADE_MYLIST_REQ", "SOCKET_ITEMTRADE_TAKE_REQ", "SOCKET_ITEMTRADE_INSERT_REQ" })
            h.SetReplies(request);
        h.ToLogin();
        h.LogIn();
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "tree of life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Active("MainSystemDlg") && h.Active("MainMenuDlg")), "village");
    }

    private void Reply(string request, string pdata)
    {
        h.Server.Reply(request, pdata);
    }

    // Runs frames until the client sent that request n times; gives the last one's PDATA.
    private string Sends(string request, int n = 1)
    {
        h.Assert(h.Until(() => h.Sent(request).Count >= n, 5f), request);
        return h.Sent(request)[n - 1];
    }

    // Runs frames until the general notice shows that line (it shows its lines one after another).
    private bool Notice(string text)
    {
        return h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == text, 10f);
    }

    // The text of an input field at that path.
    private static string Input(string path)
    {
        UnityEngine.GameObject go = GameStart.Find(path);
        return go == null ? string.Empty : go.GetComponent<UnityEngine.UI.InputField>().text;
    }

    // The texts at the end of a path below a dialog (in the rows it cloned from its template), in order.
    private static string[] Rows(string dialog, string path)
    {
        return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()
            .Where(t => GameStart.PathOf(t.gameObject).Contains("/" + dialog + "/") && GameStart.PathOf(t.gameObject).EndsWith("/" + path) && t.gameObject.activeInHierarchy)
            .Select(t => t.text).ToArray();
    }

    // The market switches its areas after a wait with the busy icon up; the rows it made start on the next frame.
    private void MarketShows(string area, string what)
    {
        h.Assert(h.Until(() => h.Active(area) && !h.Active("LoadingDataDlg"), 10f), what);
        h.Wait(0.1f);
    }

    private static GkCharUser Me
    {
        get { return TSingleton<GkCharManager>.Instance.GetMyChar(); }
    }

    private static int Count(int itemunique)
    {
        GAME.ItemData data = TSingleton<GkItemManager>.Instance.GetInvenItemData(itemunique);
        return data == null ? 0 : data.nItemNum;
    }

    // The item model and the inventory: ITEMINFO_GET fills the bag, the weight and slot counts take the bag buff, the
    // first bag slot shows the bag and its remove icon sends ITEMBUFF_REMOVE; the reply empties the slot.
    [Fact]
    public void InventoryShowsTheBagWithItsWeightSlotsAndBagSlots()
    {
        ToVillage("101,5|201,4|623,1|301,12", "1,1,401,1,2000000000");
        Assert.Single(h.Sent("SOCKET_ITEMINFO_GET_REQ"));

        h.Do("send MainMenuDlg OnAcionInvenMenu");
        Assert.True(h.Active("InventoryDlg"));
        // 5 + 4 + 10 + 12; the small bag adds 50 weight (the vocation's 300 caps it) and 10 slots.
        Assert.Equal("31 / 300", h.Text("InventoryDlg/pkUsedWeight"));
        Assert.Equal("4 / 30", h.Text("InventoryDlg/pkSlotCount"));
        Assert.Equal("1,500", h.Text("InventoryDlg/pkGoldCoin"));
        Assert.Equal("5", h.Text("InventoryDlg/pkItemSlot0(Clone)/pkItemNum"));
        Assert.Equal("Lv1", h.Text("InventoryDlg/pkBagSlot[0]/pkItemLevel"));
        Assert.True(h.Active("InventoryDlg/pkBagSlot[0]/pkRemoveIcon"));
        Assert.Equal("Need\r\nLv.10", h.Text("InventoryDlg/pkBagSlot[1]/pkSlotInfo"));

        Reply("SOCKET_ITEMBUFF_REMOVE_REQ", "{\"result\":0,\"buffid\":1,\"iteminfo\":\"401,1\"}");
        h.Do("send InventoryDlg/pkBagSlot[0] OnClickBagItemChange");
        Assert.Equal("{\"buffid\":1}", Sends("SOCKET_ITEMBUFF_REMOVE_REQ"));
        h.Assert(h.Until(() => !h.Active("InventoryDlg/pkBagSlot[0]/pkRemoveIcon"), 5f), "the bag slot emptied");
        Assert.Equal("31 / 272", h.Text("InventoryDlg/pkUsedWeight"));
        Assert.Equal("5 / 20", h.Text("InventoryDlg/pkSlotCount"));
        Assert.Equal(1, Count(401));
    }

    // The tooltip (ItemInfoDlg) from an inventory slot: use a potion, sell with the quantity picker, equip the sword;
    // from the character's weapon slot, unequip it.
    [Fact]
    public void TooltipUsesSellsEquipsAndUnequips()
    {
        ToVillage("101,4|623,1");
        h.Do("send MainMenuDlg OnAcionInvenMenu");

        h.Do("send InventoryDlg/pkItemSlot0(Clone) OnClickSelected");
        Assert.True(h.Active("ItemInfoDlg"));
        Assert.Equal("HP Potion", h.Text("ItemInfoDlg/SelectInfo/pkSelectItemName"));
        Assert.Equal("Potion", h.Text("ItemInfoDlg/SelectInfo/pkSelectItemType"));
        Assert.Equal("4", h.Text("ItemInfoDlg/SelectInfo/pkSelectWeight"));
        Assert.Equal("12", h.Text("ItemInfoDlg/SelectInfo/pkSelectSellPrice"));
        Assert.StartsWith("Recover HP  +100", h.Text("ItemInfoDlg/SelectInfo/pkSelectExplain"));
        // The server's reply names how many it used (two here): each heals.
        Reply("SOCKET_ITEMINFO_USE_REQ", "{\"usetype\":0,\"itemunique\":101,\"usenum\":2,\"iteminfo\":\"101,2\"}");
        int hp = Me.GetHP();
        h.Do("click ItemInfoDlg/SelectInfo/pkSelectUseButton");
        Assert.Equal("{\"charunique\":7,\"usetype\":0,\"itemunique\":101,\"itemnum\":1}", Sends("SOCKET_ITEMINFO_USE_REQ"));
        h.Assert(h.Until(() => Count(101) == 2, 5f), "the potion used");
        Assert.Equal(hp + 200, Me.GetHP());
        Assert.False(h.Active("ItemInfoDlg"));

        h.Do("send InventoryDlg/pkItemSlot0(Clone) OnClickSelected");
        h.Do("click ItemInfoDlg/SelectInfo/pkSelectSellButton");
        Assert.Equal("1", Input("ItemInfoDlg/SellInfo/pkSellItemNum"));
        h.Do("type ItemInfoDlg/SellInfo/pkSellItemNum -");
        h.Do("send ItemInfoDlg OnChangeSellItemNum");
        h.Do("click ItemInfoDlg/SellInfo/pkSellPlusButton");
        h.Do("click ItemInfoDlg/SellInfo/pkSellPlusButton");
        Assert.Equal("24", h.Text("ItemInfoDlg/SellInfo/pkSellItemPrice"));
        Reply("SOCKET_ITEMINFO_SELL_REQ", "{\"result\":0,\"goldcoin\":1524,\"iteminfo\":\"101,0\"}");
        h.Do("click ItemInfoDlg/SellInfo/pkSellItemButton");
        Assert.Equal("{\"itemunique\":101,\"itemnum\":2}", Sends("SOCKET_ITEMINFO_SELL_REQ"));
        h.Assert(Notice("Got 24 gold."), "the sell notice");
        Assert.Equal(0, Count(101));
        Assert.Equal("1 / 20", h.Text("InventoryDlg/pkSlotCount"));

        // The sword is the first slot now.
        h.Do("send InventoryDlg/pkItemSlot0(Clone) OnClickSelected");
        Assert.Equal("Wooden Sword", h.Text("ItemInfoDlg/SelectInfo/pkSelectItemName"));
        Assert.Equal("+10", h.Text("ItemInfoDlg/BattlePowerInfo/pkBattleAP"));
        Reply("SOCKET_ITEMINFO_EQUIP_REQ", "{\"result\":0,\"charunique\":7,\"weapon\":623,\"item1\":\"623,0\",\"item2\":\"\"}");
        h.Do("click ItemInfoDlg/SelectInfo/pkSelectUseButton");
        Assert.Equal("{\"charunique\":7,\"itemunique\":623}", Sends("SOCKET_ITEMINFO_EQUIP_REQ"));
        h.Assert(h.Until(() => Me.GetEquipInfo().m_nItemUnique[0] == 623, 5f), "the sword equipped");
        Assert.Equal(0, Count(623));

        h.Do("send MainMenuDlg OnAcionCharMenu");
        h.Do("send CharInfoDlg OnClickShowWeaponInfo");
        Assert.Equal("Wooden Sword", h.Text("ItemInfoDlg/SelectInfo/pkSelectItemName"));
        Reply("SOCKET_ITEMINFO_UNEQUIP_REQ", "{\"result\":0,\"charunique\":7,\"weapon\":0,\"item1\":\"623,1\"}");
        h.Do("click ItemInfoDlg/SelectInfo/pkSelectUseButton");
        Assert.Equal("{\"charunique\":7}", Sends("SOCKET_ITEMINFO_UNEQUIP_REQ"));
        h.Assert(h.Until(() => Count(623) == 1, 5f), "the sword back in the bag");
        Assert.Equal(0, Me.GetEquipInfo().m_nItemUnique[0]);
    }

    // The item shop from the main menu: the potion tab lists the potions the level allows at half price (level 20 or
    // below), the quantity picker buys four with ITEMINFO_BUY, and the reply pays and shows the item got; the ticket
    // tab lists the tickets.
    [Fact]
    public void ItemShopBuysWithTheQuantityPicker()
    {
        ToVillage("");
        h.Do("send MainMenuDlg OnAcionShopMenu");
        Assert.True(h.Active("ItemShopDlg"));
        Assert.Equal("HP Potion Lv.1", h.Text("ItemShopDlg/pkItemBuyData/pkItemName"));
        Assert.Equal("25\r\n50", h.Text("ItemShopDlg/pkItemBuyData/pkPriceGold"));
        Assert.Equal(new[] { "MP Potion Lv.1", "Big Potion Lv.2" }, Rows("ItemShopDlg", "pkItemBuyData(Clone)/pkItemName"));

        h.Do("send ItemShopDlg/pkItemBuyData OnClickBuySelect");
        Assert.True(h.Active("ItemShopDlg/pkBuyItemPanel"));
        Assert.Equal("25", h.Text("ItemShopDlg/pkBuyItemPanel/pkBuyItemPrice"));
        // A lone "-" counts as 0 and leaves the field working.
        h.Do("type ItemShopDlg/pkBuyItemPanel/pkBuyItemNum -");
        h.Do("send ItemShopDlg OnChangeBuyItemNum");
        h.Do("type ItemShopDlg/pkBuyItemPanel/pkBuyItemNum 2");
        h.Do("send ItemShopDlg OnChangeBuyItemNum");
        Assert.Equal("50", h.Text("ItemShopDlg/pkBuyItemPanel/pkBuyItemPrice"));
        h.Do("click ItemShopDlg/pkBuyItemPanel/pkBuyPlusButton");
        h.Do("click ItemShopDlg/pkBuyItemPanel/pkBuyPlusButton");
        Assert.Equal("4", Input("ItemShopDlg/pkBuyItemPanel/pkBuyItemNum"));
        Assert.Equal("100", h.Text("ItemShopDlg/pkBuyItemPanel/pkBuyItemPrice"));
        Reply("SOCKET_ITEMINFO_BUY_REQ", "{\"result\":0,\"goldcoin\":1400,\"iteminfo\":\"101,4\"}");
        h.Do("click ItemShopDlg/pkBuyItemPanel/pkBuyItemButton");
        Assert.Equal("{\"itemunique\":101,\"itemnum\":4}", Sends("SOCKET_ITEMINFO_BUY_REQ"));
        h.Assert(h.Until(() => Count(101) == 4 && h.Active("ItemGetDlg"), 5f), "the potions got");
        Assert.Equal("+4", h.Text("ItemGetDlg/pkItemNum[0]"));
        Assert.Equal(1400, Me.GetGoldcoin());
        Assert.False(h.Active("ItemShopDlg/pkBuyItemPanel"));

        h.Do("click ItemShopDlg/pkTicketTab");
        Assert.Equal("EXP Ticket Lv.1", h.Text("ItemShopDlg/pkItemBuyData/pkItemName"));
    }

    // The player market from the main HUD: a category lists the offers (ITEMTRADE_LIST), a row buys one after the
    // confirm box (ITEMTRADE_BUY); my tab lists my four slots (ITEMTRADE_MYLIST), a slot takes a listing back
    // (ITEMTRADE_TAKE) and an empty one registers an item of the bag with a count and unit price (ITEMTRADE_INSERT).
    [Fact]
    public void MarketListsBuysTakesBackAndRegisters()
    {
        ToVillage("201,10|623,1");
        long close = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 2 * 86400 + 3 * 3600 + 600;
        h.Do("send MainSystemDlg OnClickTradeWindow");
        MarketShows("ItemTradeDlg/pkCategoryArea", "the categories");

        Reply("SOCKET_ITEMTRADE_LIST_REQ", "{\"itemtype\":6,\"weapontype\":1,\"tradelist\":\"11,623,1,90," + close + "|12,624,1,700," + close + "\"}");
        h.Do("send ItemTradeDlg OnClickItemCategory 6+1");
        Assert.Equal("{\"tid\":0,\"itemtype\":6,\"weapontype\":1}", Sends("SOCKET_ITEMTRADE_LIST_REQ"));
        MarketShows("ItemTradeDlg/pkTradeArea", "the offers");
        Assert.Equal(new[] { "Wooden Sword Lv1 ( x 1 )", "Iron Sword Lv2 ( x 1 )" }, Rows("ItemTradeDlg", "pkTradeListData(Clone)/pkItemName"));
        Assert.Equal(new[] { "90", "700" }, Rows("ItemTradeDlg", "pkTradeListData(Clone)/pkTradePrice"));
        Assert.Equal("Closes in: 2d 3h", Rows("ItemTradeDlg", "pkTradeListData(Clone)/pkCloseDate")[0]);

        h.Do("click ItemTradeDlg/pkTradeArea/pkTradeListRect/pkTradeListData(Clone)/pkBuyItem");
        Assert.Equal("Buy for 90 gold: Wooden Sword Lv1 ( x 1 )?", h.Text("MessageBoxDlg/pkMessageText"));
        Reply("SOCKET_ITEMTRADE_BUY_REQ", "{\"result\":0,\"tid\":11,\"goldcoin\":1410,\"iteminfo\":\"623,2\"}");
        h.Do("send MessageBoxDlg OnOK");
        Assert.Equal("{\"tid\":11}", Sends("SOCKET_ITEMTRADE_BUY_REQ"));
        h.Assert(h.Until(() => Count(623) == 2, 5f), "the sword bought");
        Assert.Equal(new[] { "Iron Sword Lv2 ( x 1 )" }, Rows("ItemTradeDlg", "pkTradeListData(Clone)/pkItemName"));
        Assert.Equal(1410, Me.GetGoldcoin());

        Reply("SOCKET_ITEMTRADE_MYLIST_REQ", "{\"tradelist\":\"21,201,2,100,0," + close + "|22,101,1,80,80," + close + "\"}");
        h.Do("click ItemTradeDlg/pkMyTradeTab");
        Sends("SOCKET_ITEMTRADE_MYLIST_REQ");
        MarketShows("ItemTradeDlg/pkMyListArea", "my listings");
        Assert.Equal("Iron Ore Lv1 ( x 2 )", h.Text("ItemTradeDlg/pkMyListArea/pkTradeMyData/pkItemName"));
        Assert.Equal(new[] { "HP Potion Lv1 ( x 1 )" }, Rows("ItemTradeDlg", "pkTradeMyData(Clone)/pkItemName"));
        Assert.Equal("Sold", Rows("ItemTradeDlg", "pkTradeMyData(Clone)/pkCloseDate")[0]);
        Assert.Equal(2, Rows("ItemTradeDlg", "pkTradeMyData(Clone)/pkRegistTrade/Text").Length);

        h.Do("click ItemTradeDlg/pkMyListArea/pkTradeMyData/pkCancelTrade");
        Assert.Equal("Take back this item?", h.Text("MessageBoxDlg/pkMessageText"));
        Reply("SOCKET_ITEMTRADE_TAKE_REQ", "{\"result\":0,\"tid\":21,\"goldcoin\":1410,\"iteminfo\":\"201,12\"}");
        h.Do("send MessageBoxDlg OnOK");
        Assert.Equal("{\"tid\":21}", Sends("SOCKET_ITEMTRADE_TAKE_REQ"));
        h.Assert(h.Until(() => Count(201) == 12, 5f), "the ore taken back");
        Assert.Equal("HP Potion Lv1 ( x 1 )", h.Text("ItemTradeDlg/pkMyListArea/pkTradeMyData/pkItemName"));

        h.Do("click ItemTradeDlg/pkMyListArea/pkTradeMyData(Clone)/pkRegistTrade");
        MarketShows("ItemTradeDlg/pkRegistArea", "the register area");
        h.Do("send ItemTradeDlg/pkRegistArea/pkTradeItemRect/pkTradeItemSlot(Clone) OnClickSelected");
        Assert.Equal("Iron Ore Lv1", h.Text("ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemName"));
        Assert.Equal("/ 12\r\n/ Max. 30", h.Text("ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectMaxLimit"));
        h.Do("type ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemNum 5");
        h.Do("type ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemUnitPrice 20");
        Assert.Equal("100", h.Text("ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemSellPrice"));
        Reply("SOCKET_ITEMTRADE_INSERT_REQ", "{\"result\":0,\"iteminfo\":\"201,7\",\"tradelist\":\"22,101,1,80,80," + close + "|23,201,5,100,0," + close + "\"}");
        h.Do("click ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemRegist");
        Assert.Equal("{\"itemtype\":7,\"weapontype\":0,\"itemunique\":201,\"itemnum\":5,\"sellprice\":100}", Sends("SOCKET_ITEMTRADE_INSERT_REQ"));
        MarketShows("ItemTradeDlg/pkMyListArea", "my listings again");
        Assert.Equal(7, Count(201));
        Assert.Equal(new[] { "Iron Ore Lv1 ( x 5 )" }, Rows("ItemTradeDlg", "pkTradeMyData(Clone)/pkItemName"));
    }

    // Not enough gold: the shop's buy (at full price from level 21) and a market row both stop with the gold alert
    // and send nothing.
    [Fact]
    public void NotEnoughGoldStopsShopAndMarketBuys()
    {
        ToVillage("", "", Char(level: 30, gold: 40));
        h.Do("send MainMenuDlg OnAcionShopMenu");
        Assert.Equal("50", h.Text("ItemShopDlg/pkItemBuyData/pkPriceGold"));
        h.Do("send ItemShopDlg/pkItemBuyData OnClickBuySelect");
        h.Do("click ItemShopDlg/pkBuyItemPanel/pkBuyItemButton");
        h.Assert(Notice("Not enough gold."), "the shop's gold alert");
        h.Do("send ItemShopDlg onClickCloseDialog");

        h.Do("send MainSystemDlg OnClickTradeWindow");
        MarketShows("ItemTradeDlg/pkCategoryArea", "the categories");
        Reply("SOCKET_ITEMTRADE_LIST_REQ", "{\"itemtype\":1,\"weapontype\":0,\"tradelist\":\"31,101,2,45,2000000000\"}");
        h.Do("send ItemTradeDlg OnClickItemCategory 1+0");
        MarketShows("ItemTradeDlg/pkTradeArea/pkTradeListRect/pkTradeListData(Clone)", "the offer");
        h.Assert(h.Until(() => !h.Active("GeneralNoticeDlg"), 10f), "the shop's notice gone");
        h.Do("click ItemTradeDlg/pkTradeArea/pkTradeListRect/pkTradeListData(Clone)/pkBuyItem");
        h.Assert(Notice("Not enough gold."), "the market's gold alert");
        Assert.DoesNotContain("Buy for", h.Text("MessageBoxDlg/pkMessageText"));
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_ITEMINFO_BUY_REQ"));
        Assert.Empty(h.Sent("SOCKET_ITEMTRADE_BUY_REQ"));
    }

    // Items got in play (GkItemManager.GiveItem): a new item needs a free slot of the 20, an item held stacks, and
    // the weight may not pass the maximum; only a grant that fits sends ITEMINFO_UPDATE.
    [Fact]
    public void FullBagAndOverweightStopItemGrants()
    {
        ToVillage("1,1|2,1|3,1|101,1|102,1|103,1|201,1|202,1|203,1|301,1|302,1|401,1|402,1|403,1|501,1|623,1|624,1|628,1|629,1|633,1");
        h.Do("send MainMenuDlg OnAcionInvenMenu");
        Assert.Equal("59 / 272", h.Text("InventoryDlg/pkUsedWeight"));
        Assert.Equal("20 / 20", h.Text("InventoryDlg/pkSlotCount"));

        TSingleton<GkItemManager>.Instance.GiveItem(634, 1, GAME.eItemUpdateType.ITEMUPDATE_BATTLEREWARD, 0);
        h.Assert(Notice("Your bag has no free slot."), "the full bag notice");
        TSingleton<GkItemManager>.Instance.GiveItem(201, 214, GAME.eItemUpdateType.ITEMUPDATE_BATTLEREWARD, 0);
        h.Assert(Notice("Too heavy to carry more."), "the overweight notice");
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_ITEMINFO_UPDATE_REQ"));

        TSingleton<GkItemManager>.Instance.GiveItem(201, 213, GAME.eItemUpdateType.ITEMUPDATE_BATTLEREWARD, 0);
        Assert.Equal("{\"charunique\":7,\"updatetype\":1,\"itemunique\":201,\"itemnum\":213,\"param\":0}", Sends("SOCKET_ITEMINFO_UPDATE_REQ"));
    }

    // A bag from the tooltip takes the buff path: ITEMINFO_BUFFSET, whose reply fills the first bag slot and adds its
    // slots; a second bag of the same kind is refused before anything is sent.
    [Fact]
    public void BagUseFillsABagSlotOnceAKind()
    {
        ToVillage("401,2");
        h.Do("send MainMenuDlg OnAcionInvenMenu");
        h.Do("send InventoryDlg/pkItemSlot0(Clone) OnClickSelected");
        Assert.Equal("Small Bag", h.Text("ItemInfoDlg/SelectInfo/pkSelectItemName"));
        Assert.Equal("+10", h.Text("ItemInfoDlg/BuffInfo/pkBuffAddInven"));
        Reply("SOCKET_ITEMINFO_BUFFSET_REQ", "{\"result\":0,\"charunique\":7,\"iteminfo\":\"401,1\",\"buffinfo\":\"1,1,401,1,2000000000\"}");
        h.Do("click ItemInfoDlg/SelectInfo/pkSelectUseButton");
        Assert.Equal("{\"itemunique\":401}", Sends("SOCKET_ITEMINFO_BUFFSET_REQ"));
        h.Assert(h.Until(() => h.Active("InventoryDlg/pkBagSlot[0]/pkRemoveIcon"), 5f), "the bag slot");
        Assert.Equal("1 / 30", h.Text("InventoryDlg/pkSlotCount"));

        h.Do("send InventoryDlg/pkItemSlot0(Clone) OnClickSelected");
        h.Do("click ItemInfoDlg/SelectInfo/pkSelectUseButton");
        h.Assert(Notice("A bag of this kind is already in use."), "the same bag notice");
        h.Wait(1f);
        Assert.Single(h.Sent("SOCKET_ITEMINFO_BUFFSET_REQ"));
    }

    // The tooltip's exchange takes whole sets of the stack: 25 slime stones at 10 a set allow two exchanges.
    [Fact]
    public void ExchangeTakesWholeSetsOfTheStack()
    {
        ToVillage("301,25");
        h.Do("send MainMenuDlg OnAcionInvenMenu");
        h.Do("send InventoryDlg/pkItemSlot0(Clone) OnClickSelected");
        h.Do("click ItemInfoDlg/SelectInfo/pkSelectUseButton");
        Assert.True(h.Active("ItemInfoDlg/ExchangeInfo"));
        Assert.Equal("10", h.Text("ItemInfoDlg/ExchangeInfo/pkChangeNeedNum"));
        h.Do("click ItemInfoDlg/ExchangeInfo/pkChangePlusButton");
        h.Do("click ItemInfoDlg/ExchangeInfo/pkChangePlusButton");
        Assert.Equal("2", Input("ItemInfoDlg/ExchangeInfo/pkChangeItemNum"));
        Assert.Equal("20", h.Text("ItemInfoDlg/ExchangeInfo/pkChangeNeedNum"));
        Reply("SOCKET_ITEMINFO_EXCHANGE_REQ", "{\"result\":0,\"soulstone\":3,\"item1\":\"301,5\",\"item2\":\"302,2\"}");
        h.Do("click ItemInfoDlg/ExchangeInfo/pkChangeItemButton");
        Assert.Equal("{\"itemunique\":301,\"tonum\":2}", Sends("SOCKET_ITEMINFO_EXCHANGE_REQ"));
        h.Assert(h.Until(() => Count(302) == 2, 5f), "the fairy souls");
        Assert.Equal(5, Count(301));
    }

    // Registering in the market: a count above the stack or an empty unit price is refused with its notice.
    [Fact]
    public void MarketRegisterChecksCountAndPrice()
    {
        ToVillage("201,10");
        h.Do("send MainSystemDlg OnClickTradeWindow");
        MarketShows("ItemTradeDlg/pkCategoryArea", "the categories");
        h.Do("send ItemTradeDlg OnClickItemRegist");
        MarketShows("ItemTradeDlg/pkRegistArea", "the register area");
        h.Do("send ItemTradeDlg/pkRegistArea/pkTradeItemRect/pkTradeItemSlot(Clone) OnClickSelected");
        h.Do("type ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemNum 11");
        h.Do("type ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemUnitPrice 5");
        h.Do("click ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemRegist");
        h.Assert(Notice("Number of sales or Unit price has been over the maximum value. (Limit total 2,000 M)"), "the limit notice");
        h.Do("type ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemNum 10");
        h.Do("type ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemUnitPrice 31");
        h.Do("click ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemRegist");
        h.Do("type ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemUnitPrice 0");
        h.Do("click ItemTradeDlg/pkRegistArea/pkSelectedItem/pkSelectItemRegist");
        h.Assert(Notice("Please check the number of item and Unit price."), "the empty price notice");
        Assert.Empty(h.Sent("SOCKET_ITEMTRADE_INSERT_REQ"));
    }

    // The smith (a village NPC): craft lists the weapons of the race and level and shows each material as
    // "X<need> (<own>)"; the forge runs, then confirm sends WEAPON_CRAFT. Enchant lists the owned weapons that have a
    // next one, needs two of the weapon, the enchant item and crystals, and sends WEAPON_ENCHANT.
    [Fact]
    public void SmithCraftsAndEnchants()
    {
        ToVillage("201,4|203,1|623,2");
        h.Assert(h.Until(() => h.Active("_CharBase/Smith Boro_2")), "the smith");
        h.Do("send \"Smith Boro_2\" OnMouseUpAsButton");
        Assert.True(h.Active("WeaponCraftDlg"));

        h.Do("click WeaponCraftDlg/pkSelectCraft");
        Assert.Equal("Wooden Sword", h.Text("WeaponCraftDlg/pkSelectionArea/pSelectContentRect/pkItemCraftData/pkItemName"));
        Assert.Equal(new[] { "Iron Sword" }, Rows("WeaponCraftDlg", "pkItemCraftData(Clone)/pkItemName"));
        h.Do("send WeaponCraftDlg/pkSelectionArea/pSelectContentRect/pkItemCraftData OnClickSelected");
        h.Do("click WeaponCraftDlg/pkSelectionArea/pkSelectItem");
        Assert.Equal("Wooden Sword Lv.1", h.Text("WeaponCraftDlg/pkCraftArea/pkCraftItemName"));
        Assert.Equal("X3\r\n(4)", h.Text("WeaponCraftDlg/pkCraftArea/pkCraftNeedNum[0]"));
        h.Do("click WeaponCraftDlg/pkCraftArea/pkStartCraft");
        h.Assert(h.Until(() => h.Active("WeaponCraftDlg/pkSmithArea/pkConfirmItem"), 20f), "the forged sword");
        Reply("SOCKET_WEAPON_CRAFT_REQ", "{\"result\":0,\"weapon\":623,\"target\":0,\"item1\":\"201,1\",\"item2\":\"\",\"item3\":\"\",\"item4\":\"\",\"item5\":\"623,3\"}");
        h.Do("click WeaponCraftDlg/pkSmithArea/pkConfirmItem");
        Assert.Equal("{\"weapon\":623}", Sends("SOCKET_WEAPON_CRAFT_REQ"));
        h.Assert(h.Until(() => Count(623) == 3 && h.Active("ItemGetDlg"), 5f), "the crafted sword");
        Assert.Equal(1, Count(201));

        h.Do("click WeaponCraftDlg/pkSelectEnchant");
        Assert.Equal("Wooden Sword", h.Text("WeaponCraftDlg/pkSelectionArea/pSelectContentRect/pkItemCraftData/pkItemName"));
        Assert.Empty(Rows("WeaponCraftDlg", "pkItemCraftData(Clone)/pkItemName"));
        h.Do("send WeaponCraftDlg/pkSelectionArea/pSelectContentRect/pkItemCraftData OnClickSelected");
        h.Do("click WeaponCraftDlg/pkSelectionArea/pkSelectItem");
        Assert.Equal("Lv.2", h.Text("WeaponCraftDlg/pkEnchantArea/pkEnchantNextLevel"));
        Assert.Equal("X2\r\nLv.1", h.Text("WeaponCraftDlg/pkEnchantArea/pkEnchantNeedNum[0]"));
        Assert.Equal("X1\r\n(1)", h.Text("WeaponCraftDlg/pkEnchantArea/pkEnchantNeedNum[1]"));
        Assert.Equal("X0\r\n(20)", h.Text("WeaponCraftDlg/pkEnchantArea/pkEnchantNeedNum[3]"));
        Assert.Contains("AP 10</color> (<color=white>+15</color>)", GameStart.Find("WeaponCraftDlg/pkEnchantArea/pkEnchantItemDesc").GetComponent<TMPro.TextMeshProUGUI>().text);
        h.Do("click WeaponCraftDlg/pkEnchantArea/pkStartEnchant");
        h.Assert(h.Until(() => h.Active("WeaponCraftDlg/pkSmithArea/pkConfirmItem"), 20f), "the enchanted sword");
        Reply("SOCKET_WEAPON_ENCHANT_REQ", "{\"result\":0,\"crystal\":20,\"item1\":\"623,1\",\"item2\":\"203,0\",\"item3\":\"\",\"item4\":\"624,1\"}");
        h.Do("click WeaponCraftDlg/pkSmithArea/pkConfirmItem");
        Assert.Equal("{\"weapon\":623}", Sends("SOCKET_WEAPON_ENCHANT_REQ"));
        h.Assert(h.Until(() => Count(624) == 1, 5f), "the iron sword");
        Assert.Equal(1, Count(623));
        Assert.Equal(0, Count(203));
    }

    // The weapon merchant (a village NPC) opens the weapon shop on the race's weapon (swords for a human): the weapons
    // the level and vocation allow, cheapest first, at full price; the quantity picker buys with ITEMINFO_BUY. The
    // bow tab lists bows without a buy button, since a human cannot equip them.
    [Fact]
    public void WeaponShopSellsTheRaceWeapons()
    {
        ToVillage("");
        h.Assert(h.Until(() => h.Active("_CharBase/Merchant Ana_3")), "the merchant");
        h.Do("send \"Merchant Ana_3\" OnMouseUpAsButton");
        Assert.True(h.Active("WeaponShopDlg"));
        Assert.Equal("Wooden Sword Lv.1", h.Text("WeaponShopDlg/pkItemBuyData/pkItemName"));
        Assert.Equal("100", h.Text("WeaponShopDlg/pkItemBuyData/pkPriceGold"));
        Assert.Equal(new[] { "Iron Sword Lv.2" }, Rows("WeaponShopDlg", "pkItemBuyData(Clone)/pkItemName"));

        h.Do("send WeaponShopDlg/pkItemBuyData OnClickBuySelect");
        h.Do("type WeaponShopDlg/pkBuyItemPanel/pkBuyItemNum -");
        h.Do("send WeaponShopDlg OnChangeBuyItemNum");
        h.Do("type WeaponShopDlg/pkBuyItemPanel/pkBuyItemNum 3");
        h.Do("send WeaponShopDlg OnChangeBuyItemNum");
        Assert.Equal("300", h.Text("WeaponShopDlg/pkBuyItemPanel/pkBuyItemPrice"));
        Reply("SOCKET_ITEMINFO_BUY_REQ", "{\"result\":0,\"goldcoin\":1200,\"iteminfo\":\"623,3\"}");
        h.Do("click WeaponShopDlg/pkBuyItemPanel/pkBuyItemButton");
        Assert.Equal("{\"itemunique\":623,\"itemnum\":3}", Sends("SOCKET_ITEMINFO_BUY_REQ"));
        h.Assert(h.Until(() => Count(623) == 3, 5f), "the swords");
        Assert.Equal(1200, Me.GetGoldcoin());

        h.Do("click WeaponShopDlg/pkBowTab");
        Assert.Equal("Wooden Bow Lv.1", h.Text("WeaponShopDlg/pkItemBuyData/pkItemName"));
        Assert.False(h.Active("WeaponShopDlg/pkItemBuyData/pkBuyItem"));
    }

    // The weapon shop's filters: a level 1 character does not see the level 3 Iron Sword, and the Guard Sword (for
    // Thieves) shows once the Thief vocation is mastered.
    [Fact]
    public void WeaponShopFiltersByLevelAndVocation()
    {
        ToVillage("", "", Char(level: 1, mastered: 1 << (int)GAME.eCharBaseVocation.VOC_Thief));
        h.Assert(h.Until(() => h.Active("_CharBase/Merchant Ana_3")), "the merchant");
        h.Do("send \"Merchant Ana_3\" OnMouseUpAsButton");
        Assert.Equal("Wooden Sword Lv.1", h.Text("WeaponShopDlg/pkItemBuyData/pkItemName"));
        Assert.Equal(new[] { "Guard Sword Lv.2" }, Rows("WeaponShopDlg", "pkItemBuyData(Clone)/pkItemName"));
    }

    // Short materials keep the smith's start buttons off: three iron ores to craft the wooden sword with two in the bag,
    // two swords and a magic dust to enchant it with one sword and no dust; nothing is forged or sent.
    [Fact]
    public void CraftAndEnchantNeedTheirMaterials()
    {
        ToVillage("201,2|623,1");
        h.Assert(h.Until(() => h.Active("_CharBase/Smith Boro_2")), "the smith");
        h.Do("send \"Smith Boro_2\" OnMouseUpAsButton");
        h.Do("click WeaponCraftDlg/pkSelectCraft");
        h.Do("send WeaponCraftDlg/pkSelectionArea/pSelectContentRect/pkItemCraftData OnClickSelected");
        h.Do("click WeaponCraftDlg/pkSelectionArea/pkSelectItem");
        Assert.Equal("X3\r\n(2)", h.Text("WeaponCraftDlg/pkCraftArea/pkCraftNeedNum[0]"));
        Assert.Equal(UnityEngine.Color.red, GameStart.Find("WeaponCraftDlg/pkCraftArea/pkCraftNeedNum[0]").GetComponent<UnityEngine.UI.Text>().color);
        Assert.False(GameStart.Find("WeaponCraftDlg/pkCraftArea/pkStartCraft").GetComponent<UnityEngine.UI.Button>().interactable);
        h.Do("click WeaponCraftDlg/pkCraftArea/pkStartCraft");

        h.Do("click WeaponCraftDlg/pkSelectEnchant");
        h.Do("send WeaponCraftDlg/pkSelectionArea/pSelectContentRect/pkItemCraftData OnClickSelected");
        h.Do("click WeaponCraftDlg/pkSelectionArea/pkSelectItem");
        Assert.Equal(UnityEngine.Color.red, GameStart.Find("WeaponCraftDlg/pkEnchantArea/pkEnchantNeedNum[0]").GetComponent<UnityEngine.UI.Text>().color);
        Assert.Equal("X1\r\n(0)", h.Text("WeaponCraftDlg/pkEnchantArea/pkEnchantNeedNum[1]"));
        Assert.False(GameStart.Find("WeaponCraftDlg/pkEnchantArea/pkStartEnchant").GetComponent<UnityEngine.UI.Button>().interactable);
        h.Do("click WeaponCraftDlg/pkEnchantArea/pkStartEnchant");
        h.Wait(15f);
        Assert.False(h.Active("WeaponCraftDlg/pkSmithArea/pkConfirmItem"));
        Assert.Empty(h.Sent("SOCKET_WEAPON_CRAFT_REQ"));
        Assert.Empty(h.Sent("SOCKET_WEAPON_ENCHANT_REQ"));
    }
}
