/*
 * Drives the running game client from the logo into the village and then through its money and
 * reward screens, checking what the player sees and what the client sends. Each test primes canned
 * server replies per request name with SetReplies, and several replies for one name are used in
 * turn, as the refused-check test shows. It then enters the village through ToVillage, sends UI
 * commands or clicks, or pushes server packets with Push. The asserts compare dialog texts, the
 * JSON bodies the client sent, PlayerPrefs, and NativeShare.LastShared. A new GameHarness backs
 * each test and is disposed after it, so replies and sent packets do not leak between tests.
 */
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The cash shop with its store, the currency exchange and the purchase history, the reward popups, the daily bonus
// and missions, the mail box and the share, each opened in the village that the start reaches (GameHarness) the way
// the start does it (typed commands, server replies and pushes), with the rules and error paths they rest on.
public class EconomyTests : IDisposable
{
    // Socket packet ids of the packets the tests push (SPPacket.PID).
    private const int DailyBonusNfy = 27;
    /// <summary>
    /// Each Push passes one of these ids next to the packet name, so an id must match the packet it
    /// is sent with.
    /// </summary>
    private const int ItemInfoUpdateAck = 43;
    private const int DailyMissionAck = 31;
    private const int LevelUpItemGiveAck = 94;
    private const int CouponUseAck = 123;

    /// <summary>
    /// One harness per test instance; xUnit creates a new instance for every test, and Dispose
    /// tears it down.
    /// </summary>
    private readonly GameHarness h = new GameHarness();

    public void Dispose()
    {
        h.Dispose();
    }

    private static JsonElement Json(string text)
    {
        // Parses the JSON body of a sent packet so single fields can be checked instead of the
        // whole string.
        return JsonDocument.Parse(text).RootElement;
    }

    // From the logo through a new character and the Tree of Life into the village (character 7 "Hero1", level 1,
    // 20 crystals, 1,500 gold), with the cash shop open on the server (op mode 1) unless a test says otherwise.
    private void ToVillage(bool shopOpen = true)
    {
        // The op-mode reply sets op1 to 1 for an open shop and 0 for a closed one; op2 to op6 stay
        // 0.
        h.SetReplies("SOCKET_CHAR_OPMODE_REQ", "{\"op1\":" + (shopOpen ? 1 : 0) + ",\"op2\":0,\"op3\":0,\"op4\":0,\"op5\":0,\"op6\":0}");
        h.ToTreeOfLife();
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        // The village counts as reached once the stage is StageVillage and the character info
        // panel is active.
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Active("MainSystemDlg/pkMyCharInfo")), "village");
        // Once the village has loaded, the day's login bonus shows.
        h.Assert(h.Until(() => h.Active("DailyBonusDlg/pkExplain"), 10f), "login bonus");
    }

    private bool NoticeShows(string text, float seconds = 10f)
    {
        // Waits until the general notice shows exactly this text. It returns false when the time
        // runs out, and callers pass that result to h.Assert.
        return h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == text, seconds);
    }

    // The reward lines RewardNoticeDlg shows now.
    private List<string> RewardLines()
    {
        // Reward lines are the cloned pkNoticeLine objects, so the template row is never counted.
        return UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.name == "pkNoticeLine(Clone)").Select(t => t.text).ToList();
    }

    private static bool Interactable(string path)
    {
        // Reads the Button on the found object. A path without a Button makes GetComponent return
        // null and the call throw.
        return GameStart.Find(path).GetComponent<Button>().interactable;
    }

    private void Push(string name, int pid, string pdata)
    {
        h.Server.Push("SPacket", name, pdata, pid);
    }

    // -------- cash shop and store --------

    // The shop on its crystal tab, once its store has initialised and listed the packs.
    private void OpenCashShop()
    {
        h.Do("send MainSystemDlg OnClickOpenShop");
        // The pay button of the first pack shows only once the store has initialised and the packs
        // are listed. The short wait after it lets the cloned rows fill in.
        h.Assert(h.Until(() => h.Active("CashShopDlg/pkCashBuyData/pkPayButton"), 5f), "cash shop list");
        h.Wait(0.1f);
    }

    [Fact]
    public void UnpaidPurchaseChecksWithTheServerAndShowsTheCancelText()
    {
        // The server answers the check with cash key CK1. No purchase is marked paid, so the store
        // reports it unpaid.
        h.SetReplies("SOCKET_CASH_CHECK_REQ", "{\"cashid\":1,\"cashkey\":\"CK1\"}");
        ToVillage();
        OpenCashShop();
        Assert.Equal("<b>Crystal\r\nX 500</b>", h.Text("CashShopDlg/pkCashBuyData/pkCashName"));
        Assert.Equal("$0.01", h.Text("CashShopDlg/pkCashBuyData/pkPayPrice"));
        // The second pack is a cloned row, 2,500 crystals plus a 250 bonus, shown together as
        // 2750.
        Assert.Equal("<b>Crystal\r\nX 2750</b>\r\n(2,500<color=yellow>+250</color>)", h.Text("CashShopDlg/pkCashBuyData(Clone)/pkCashName"));
        // The pack with a bonus shows it, though the template row it was cloned from hid its bonus slots.
        Assert.True(h.Active("CashShopDlg/pkCashBuyData(Clone)/pkBonusItemIcon[0]"));
        Assert.Equal("1,500", h.Text("CashShopDlg/pkGoldCoin"));

        h.Do("click CashShopDlg/pkCashBuyData/pkPayButton");

        h.Assert(NoticeShows("The purchase was cancelled."), "cancel text");
        // The check carries only the cash id. Because payment never happened, no buy request is
        // sent.
        Assert.Equal("{\"cashid\":1}", Assert.Single(h.Sent("SOCKET_CASH_CHECK_REQ")));
        Assert.Empty(h.Sent("SOCKET_CASH_BUY_REQ"));
        Assert.False(h.Active("CashShopDlg/pkBuyProcess"));
        // The stored in-app cash id must be 0 again after a cancelled purchase.
        Assert.Equal(0, PlayerPrefs.GetInt("LOS_InAppCashID"));
        // The crystal count keeps the village's starting 20.
        Assert.Equal("20", h.Text("MainSystemDlg/pkMyCrystalCount"));
    }

    [Fact]
    public void PaidPurchaseSendsItsReceiptAndShowsWhatItBought()
    {
        h.SetReplies("SOCKET_CASH_CHECK_REQ", "{\"cashid\":1,\"cashkey\":\"CK1\"}");
        h.SetReplies("SOCKET_CASH_BUY_REQ", "{\"result\":0,\"cashid\":1,\"cashtype\":1,\"crystal\":520,\"soulstone\":0,\"goldcoin\":1500,\"item1\":\"\",\"item2\":\"\",\"item3\":\"\"}");
        ToVillage();
        OpenCashShop();
        // Makes the next store purchase of the crystal_500 product succeed, so the client goes on
        // to send its receipt.
        StandardPurchasingModule.MarkNextPurchasePaid("crystal_500");

        h.Do("click CashShopDlg/pkCashBuyData/pkPayButton");

        // The purchase summary reuses DailyBonusDlg, with its claim button hidden.
        h.Assert(h.Until(() => h.Text("DailyBonusDlg/pkExplain") == "500 crystals.", 5f), "purchase summary");
        JsonElement buy = Json(Assert.Single(h.Sent("SOCKET_CASH_BUY_REQ")));
        Assert.Equal(1, buy.GetProperty("cashid").GetInt32());
        Assert.Equal(0, buy.GetProperty("storetype").GetInt32());
        Assert.Equal("CK1", buy.GetProperty("cashkey").GetString());
        string transid = buy.GetProperty("transid").GetString();
        Assert.NotEmpty(transid);
        // The receipt the client sends must contain the same transaction id it sends in transid.
        Assert.Contains(transid, buy.GetProperty("receipt").GetString());
        Assert.Equal("$0.01", buy.GetProperty("localprice").GetString());

        h.Assert(h.Until(() => h.Active("DailyBonusDlg/pkItemIcon[0]"), 2f), "purchase icon");
        Assert.Equal("+500", h.Text("DailyBonusDlg/pkItemNum[0]"));
        Assert.False(h.Active("DailyBonusDlg/pkGetBonus"));
        Assert.Contains("Crystal +500", RewardLines());
        h.Assert(NoticeShows("Crystals bought."), "bought text");
        // The buy reply reports 520 crystals in total, 20 before plus the 500 bought, which is the
        // "+500" line.
        Assert.Equal("520", h.Text("MainSystemDlg/pkMyCrystalCount"));
        Assert.False(h.Active("CashShopDlg/pkBuyProcess"));
        Assert.Equal(0, PlayerPrefs.GetInt("LOS_InAppCashID"));
    }

    [Fact]
    public void ClosedShopAndLevelGateKeepPurchasesFromStarting()
    {
        ToVillage(shopOpen: false);
        OpenCashShop();
        h.Do("click CashShopDlg/pkCashBuyData/pkPayButton");
        // With op1 set to 0 the pay button only shows the closed notice. The level-locked pack
        // below also sends no check, so the check list stays empty.
        h.Assert(NoticeShows("The shop is closed."), "closed text");

        // The soul stone pack for level 3 cannot be paid at level 1.
        h.Do("click CashShopDlg/pkSoulStoneTab");
        Assert.Equal("<b>Soul Stone\r\nX 150</b>", h.Text("CashShopDlg/pkCashBuyData/pkCashName"));
        // The cloned soul stone row needs level 3 and the character is level 1, so its price shows
        // the level and its button is disabled. The level-free first row stays enabled.
        Assert.Equal("Need Lv.3", h.Text("CashShopDlg/pkCashBuyData(Clone)/pkPayPrice"));
        Assert.False(Interactable("CashShopDlg/pkCashBuyData(Clone)/pkPayButton"));
        Assert.True(Interactable("CashShopDlg/pkCashBuyData/pkPayButton"));
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_CASH_CHECK_REQ"));
    }

    [Fact]
    public void RefusedCheckOrReceiptEndsThePurchase()
    {
        // The first check reply has an empty cash key, which ends the purchase before the store is
        // asked. The second gives CK2 for the next try.
        h.SetReplies("SOCKET_CASH_CHECK_REQ", "{\"cashid\":1,\"cashkey\":\"\"}", "{\"cashid\":1,\"cashkey\":\"CK2\"}");
        // A buy reply with result 6 is shown as the invalid receipt notice, and the crystals stay
        // at 20.
        h.SetReplies("SOCKET_CASH_BUY_REQ", "{\"result\":6,\"cashid\":1,\"cashtype\":1}");
        ToVillage();
        OpenCashShop();
        h.Do("click CashShopDlg/pkCashBuyData/pkPayButton");
        h.Assert(NoticeShows("The purchase failed."), "refused check");
        Assert.Empty(h.Sent("SOCKET_CASH_BUY_REQ"));

        StandardPurchasingModule.MarkNextPurchasePaid("crystal_500");
        h.Do("click CashShopDlg/pkCashBuyData/pkPayButton");
        h.Assert(NoticeShows("The receipt is not valid."), "refused receipt");
        Assert.Equal("CK2", Json(Assert.Single(h.Sent("SOCKET_CASH_BUY_REQ"))).GetProperty("cashkey").GetString());
        Assert.Equal("20", h.Text("MainSystemDlg/pkMyCrystalCount"));
        Assert.False(h.Active("CashShopDlg/pkBuyProcess"));
    }

    [Fact]
    public void CrystalsChangeIntoGoldAndGoldBuysKeys()
    {
        // Two exchange replies are used in turn. The first turns 4 crystals into gold: 20 to 16
        // crystals and 1,500 to 5,100 gold. The second buys ten yellow keys for 5,000 gold,
        // leaving 100.
        h.SetReplies("SOCKET_CASH_EXCHANGE_REQ", "{\"result\":0,\"cashtype\":1,\"crystal\":16,\"goldcoin\":5100,\"key1\":0,\"key2\":0,\"key3\":0}", "{\"result\":0,\"cashtype\":4,\"crystal\":16,\"goldcoin\":100,\"key1\":10,\"key2\":0,\"key3\":0}");
        ToVillage();
        OpenCashShop();

        // Typing the count does not update the rate by itself. OnChangeExchangeNum must be sent
        // for the gold preview to follow.
        h.Do("type CashShopDlg/pkExchangeNum 4");
        h.Do("send CashShopDlg OnChangeExchangeNum");
        // 4 crystals at 900 gold each gives 3,600, formatted with a thousands separator.
        Assert.Equal("3,600", h.Text("CashShopDlg/pkGoldRate"));
        h.Do("click CashShopDlg/pkExchangeButton");
        Assert.Equal("Change 4 crystals into 3600 gold?", h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnOK");

        h.Assert(h.Until(() => h.Text("CashShopDlg/pkGoldCoin") == "5,100", 5f), "gold after the exchange");
        // Cash type 1 is the crystal exchange and cash type 4 the yellow key pack, each sent with
        // its count.
        Assert.Equal("{\"cashtype\":1,\"cashnum\":4}", Assert.Single(h.Sent("SOCKET_CASH_EXCHANGE_REQ")));
        Assert.Equal("/ 16", h.Text("CashShopDlg/pkCrystalNum"));
        h.Assert(NoticeShows("Crystals changed into gold."), "exchange text");

        h.Do("click CashShopDlg/pkKey1Buy");
        Assert.Equal("Buy Yellow Key x10?", h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnOK");

        h.Assert(h.Until(() => h.Active("ItemGetDlg/pkItemIcon[0]"), 5f), "keys got");
        Assert.Equal("{\"cashtype\":4,\"cashnum\":10}", h.Sent("SOCKET_CASH_EXCHANGE_REQ")[1]);
        Assert.Equal("+10", h.Text("ItemGetDlg/pkItemNum[0]"));
        // The icon sprite is named Key1, which ties the popup to the first key kind.
        Assert.Equal("Key1", GameStart.Find("ItemGetDlg/pkItemIcon[0]").GetComponent<Image>().sprite.name);
        h.Assert(NoticeShows("Day keys bought."), "key text");
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkKey1Count") == "10", 2f), "key count");
    }

    [Fact]
    public void ExchangeAndKeysStayWithinCrystalsAndGold()
    {
        ToVillage();
        OpenCashShop();

        // The count is held to the crystals owned.
        h.Do("type CashShopDlg/pkExchangeNum 99");
        h.Do("send CashShopDlg OnChangeExchangeNum");
        // 99 is clamped to the 20 crystals owned, giving 20 × 900 = 18,000 gold in the preview.
        Assert.Equal("20", GameStart.Find("CashShopDlg/pkExchangeNum").GetComponent<InputField>().text);
        Assert.Equal("18,000", h.Text("CashShopDlg/pkGoldRate"));

        h.Do("type CashShopDlg/pkExchangeNum 0");
        h.Do("click CashShopDlg/pkExchangeButton");
        h.Assert(NoticeShows("Not enough crystals."), "crystal alert");
        // A count of 0 shows the notice and leaves the confirmation box empty, so nothing is sent.
        Assert.Equal("", h.Text("MessageBoxDlg/pkMessageText"));

        // A red key pack costs 300,000 gold.
        h.Do("click CashShopDlg/pkKey3Buy");
        // 300,000 gold is far above the 1,500 owned, so the notice shows and no confirmation
        // opens. After a second, no exchange request has gone out.
        h.Assert(NoticeShows("Not enough gold."), "gold alert");
        Assert.Equal("", h.Text("MessageBoxDlg/pkMessageText"));
        h.Wait(1f);
        Assert.Empty(h.Sent("SOCKET_CASH_EXCHANGE_REQ"));
    }

    [Fact]
    public void PurchaseHistoryListsThePurchasesWithTheirStores()
    {
        // Each history row is four comma-separated numbers, and rows are split by '|'. The test
        // expects the first number as the row's sequence, the next two as the pack and store, and
        // the last as Unix seconds.
        h.SetReplies("SOCKET_CASH_HISTORY_REQ", "{\"result\":0,\"history\":\"12,1,1,1500000000|11,3,2,1400000000\"}");
        ToVillage();
        OpenCashShop();

        h.Do("click CashShopDlg/pkShowHistory");

        h.Assert(h.Until(() => h.Active("CashShopDlg/pkHistoryArea"), 5f), "history");
        Assert.Equal("{\"baseseq\":0}", Assert.Single(h.Sent("SOCKET_CASH_HISTORY_REQ")));
        // Formats the Unix seconds in local time, as the dialog does, so the expected text holds
        // in any time zone.
        string Date(long epoch) => DateTimeOffset.FromUnixTimeSeconds(epoch).LocalDateTime.ToString("yyyy-MM-dd HH:mm");
        Assert.Equal(Date(1500000000) + " - Crystal X 500 at Google", h.Text("CashShopDlg/pkCashHistoryData/pkPurchaseInfo"));
        Assert.Equal(Date(1400000000) + " - Soul Stone X 150 at Apple", h.Text("CashShopDlg/pkCashHistoryData(Clone)/pkPurchaseInfo"));
        Assert.False(h.Active("CashShopDlg/pkEmptyHistory"));

        // Fewer than a page of rows: the whole history is here, "more" asks for nothing.
        h.Do("click CashShopDlg/pkMoreHistory");
        h.Wait(1f);
        // Two rows are fewer than a full page, so "more" sends no second request.
        Assert.Single(h.Sent("SOCKET_CASH_HISTORY_REQ"));
    }

    [Fact]
    public void FullHistoryPageAsksForTheNextPage()
    {
        // Builds ten rows with sequences 20 down to 11, which fill a page.
        string page = string.Join("|", Enumerable.Range(11, 10).Reverse().Select(seq => seq + ",1,1,1500000000"));
        h.SetReplies("SOCKET_CASH_HISTORY_REQ", "{\"result\":0,\"history\":\"" + page + "\"}", "{\"result\":0,\"history\":\"\"}");
        ToVillage();
        OpenCashShop();
        h.Do("click CashShopDlg/pkShowHistory");
        h.Assert(h.Until(() => h.Active("CashShopDlg/pkHistoryArea"), 5f), "history");

        h.Do("click CashShopDlg/pkMoreHistory");
        h.Assert(h.Until(() => h.Sent("SOCKET_CASH_HISTORY_REQ").Count == 2, 3f), "second page request");
        // The next page is asked for from the last sequence shown, 11.
        Assert.Equal("{\"baseseq\":11}", h.Sent("SOCKET_CASH_HISTORY_REQ")[1]);
    }

    // -------- rewards --------

    [Fact]
    public void ItemGrantsFromPlayShowTheItemAndItsRewardLine()
    {
        ToVillage();

        // Update type 1 is an item won in play. The item info "101,2" is item 101 with count 2,
        // shown as "+2" and the "HP Potion x2" line.
        Push("SOCKET_ITEMINFO_UPDATE_ACK", ItemInfoUpdateAck, "{\"result\":0,\"updatetype\":1,\"itemunique\":101,\"iteminfo\":\"101,2\"}");
        h.Assert(h.Until(() => h.Active("ItemGetDlg/pkItemIcon[0]"), 5f), "item popup");
        Assert.Equal("+2", h.Text("ItemGetDlg/pkItemNum[0]"));
        Assert.Equal("icon_hp_potion", GameStart.Find("ItemGetDlg/pkItemIcon[0]").GetComponent<Image>().sprite.name);
        Assert.Contains("HP Potion x2", RewardLines());

        // A bought item while the popup shows waits for it to close.
        Push("SOCKET_ITEMINFO_UPDATE_ACK", ItemInfoUpdateAck, "{\"result\":0,\"updatetype\":4,\"itemunique\":102,\"iteminfo\":\"102,1\"}");
        h.Assert(NoticeShows("Got MP Potion x1."), "buy text");
        Assert.Equal("+2", h.Text("ItemGetDlg/pkItemNum[0]"));
        h.Assert(h.Until(() => h.Text("ItemGetDlg/pkItemNum[0]") == "+1", 5f), "second item");
        Assert.Equal("icon_mp_potion", GameStart.Find("ItemGetDlg/pkItemIcon[0]").GetComponent<Image>().sprite.name);
        h.Assert(h.Until(() => !h.Active("ItemGetDlg/pkItemIcon[0]"), 5f), "popup closes");
    }

    [Fact]
    public void LevelUpGiftShowsItsItemsThenHandsThemToTheItemPopup()
    {
        ToVillage();

        // Only item1 and item2 are filled, so two info rows show and the third slot stays hidden.
        Push("SOCKET_LEVELUP_ITEMGIVE_ACK", LevelUpItemGiveAck, "{\"result\":0,\"item1\":\"101,5\",\"item2\":\"201,2\",\"item3\":\"\",\"item4\":\"\",\"item5\":\"\",\"item6\":\"\"}");

        h.Assert(h.Until(() => h.Active("RewardSuccessDlg/pkExplain"), 5f), "level-up gift");
        Assert.Equal("Level up gift!", h.Text("RewardSuccessDlg/pkExplain"));
        Assert.Equal("HP Potion\r\nLv1 +5", h.Text("RewardSuccessDlg/pkItemInfo[0]"));
        Assert.Equal("Iron Ore\r\nLv1 +2", h.Text("RewardSuccessDlg/pkItemInfo[1]"));
        Assert.False(h.Active("RewardSuccessDlg/pkItemInfo[2]"));
        // The effect text shows the level, 1.
        Assert.Equal("1", h.Text("RewardSuccessDlg/pkEffectText"));

        // After the gift dialog, its two items go on to ItemGetDlg in order: item 101 ×5 and item
        // 201 ×2.
        h.Assert(h.Until(() => h.Active("ItemGetDlg/pkItemIcon[1]"), 4f), "items handed on");
        Assert.Equal("+5", h.Text("ItemGetDlg/pkItemNum[0]"));
        Assert.Equal("+2", h.Text("ItemGetDlg/pkItemNum[1]"));
        h.Assert(h.Until(() => !h.Active("RewardSuccessDlg/pkExplain"), 5f), "gift closes");
    }

    [Fact]
    public void CouponRewardShowsItsRewardsAndRefusals()
    {
        ToVillage();

        // The coupon reply carries totals, not gains. Crystals 20 to 120 gives "+100". Gold 1,500
        // equals what was held, so it gets no line.
        Push("SOCKET_COUPON_USE_ACK", CouponUseAck, "{\"result\":0,\"crystal\":120,\"soulstone\":5,\"goldcoin\":1500,\"key1\":2,\"key2\":0,\"key3\":0}");
        h.Assert(NoticeShows("Coupon used."), "coupon text");
        List<string> lines = RewardLines();
        Assert.Contains("Crystal +100", lines);
        Assert.Contains("Soul +5", lines);
        Assert.Contains("Yellow Key x2", lines);
        Assert.DoesNotContain(lines, line => line.StartsWith("Gold"));
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkMyCrystalCount") == "120", 2f), "crystals");

        // With result 1, the test expects crystal -2 to mean an already used coupon and crystal 0
        // a wrong one. Neither changes the crystal count.
        Push("SOCKET_COUPON_USE_ACK", CouponUseAck, "{\"result\":1,\"crystal\":-2}");
        h.Assert(NoticeShows("This coupon was used already."), "used coupon");
        Push("SOCKET_COUPON_USE_ACK", CouponUseAck, "{\"result\":1,\"crystal\":0}");
        h.Assert(NoticeShows("Wrong coupon."), "wrong coupon");
        Assert.Equal("120", h.Text("MainSystemDlg/pkMyCrystalCount"));
    }

    // -------- daily bonus and missions --------

    [Fact]
    public void LoginBonusShowsTodaysGiftAndItsClaimSendsTheBonus()
    {
        // The bonus row and its parameter follow the UTC weekday, 0 for Sunday through 6 for
        // Saturday.
        int day = (int)DateTime.UtcNow.DayOfWeek;
        // Gold in the reply is 1,600 + 50 × day, so the gain over 1,500 is 100 + 50 × day. On day
        // 2 the reply says 1,700 and the gain is 200.
        h.SetReplies("SOCKET_DAILYBONUS_REQ", "{\"result\":0,\"crystal\":20,\"goldcoin\":" + (1600 + 50 * day) + ",\"key1\":1,\"key2\":0,\"key3\":0,\"item\":\"101,3\",\"dayid\":20240101,\"bonustype\":1,\"lbonus\":1}");
        ToVillage();

        // Shown on entering the village: today's row of the bonus table, revealed one icon after another.
        Assert.Equal("Log in to get this bonus.", h.Text("DailyBonusDlg/pkExplain"));
        // The icons are revealed one after another, and only then does the claim button become
        // enabled.
        h.Assert(h.Until(() => Interactable("DailyBonusDlg/pkGetBonus"), 5f), "claim button");
        Assert.Equal("+3", h.Text("DailyBonusDlg/pkItemNum[0]"));
        Assert.Equal("+1", h.Text("DailyBonusDlg/pkItemNum[1]"));
        Assert.Equal("+" + (100 + 50 * day), h.Text("DailyBonusDlg/pkItemNum[2]"));
        Assert.False(h.Active("DailyBonusDlg/pkItemIcon[3]"));

        h.Do("click DailyBonusDlg/pkGetBonus");

        Assert.False(h.Active("DailyBonusDlg/pkExplain"));
        h.Assert(h.Until(() => RewardLines().Contains("HP Potion x3"), 5f), "reward lines");
        // A login bonus is type 1, sent with the weekday as its parameter.
        Assert.Equal("{\"charunique\":7,\"bonustype\":1,\"bonusparam\":" + day + "}", Assert.Single(h.Sent("SOCKET_DAILYBONUS_REQ")));
        Assert.Contains("Gold +" + (100 + 50 * day), RewardLines());
        Assert.Contains("Yellow Key x1", RewardLines());
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkKey1Count") == "1", 2f), "key count");
    }

    private static int Now()
    {
        // Current UTC time in Unix seconds, on the same scale as the sdate fields pushed to the
        // client.
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    // The HUD's stay count-down ("hh:mm:ss") is within a few seconds of `seconds`.
    private bool StayTimerNear(int seconds)
    {
        // Parsing the text as hours, minutes and seconds: "09:59:00" gives 9 × 3600 + 59 × 60 =
        // 35,940.
        string[] parts = h.Text("MainSystemDlg/pkStayTimer").Split(':');
        // A hidden timer or text not in three parts is never near, which lets callers wait for the
        // timer to appear.
        if (parts.Length != 3 || !h.Active("MainSystemDlg/pkStayTimer")) return false;
        int shown = int.Parse(parts[0]) * 3600 + int.Parse(parts[1]) * 60 + int.Parse(parts[2]);
        // Accepts from two seconds below to one second above, which covers the ticks between the
        // push and the read.
        return shown <= seconds + 1 && shown >= seconds - 2;
    }

    [Fact]
    public void StayBonusCountsDownThenCanBeClaimed()
    {
        // The server notes the claim's time as the new start of the stay.
        int claimed = Now();
        // The claim reply sets a stay bonus of 600 and the claim time as sdate, so the next stay
        // count starts from the claim.
        h.SetReplies("SOCKET_DAILYBONUS_REQ", "{\"result\":0,\"crystal\":20,\"goldcoin\":1600,\"key1\":0,\"key2\":0,\"key3\":0,\"item\":\"102,1\",\"dayid\":20240101,\"bonustype\":3,\"sbonus\":600,\"sdate\":" + claimed + "}");
        ToVillage();
        h.Do("click DailyBonusDlg/CloseButton");
        int now = Now();

        // The first stay bonus comes after 600 minutes in the village.
        Push("SOCKET_DAILYBONUS_NFY", DailyBonusNfy, "{\"result\":0,\"dayid\":20240101,\"lbonus\":1,\"tbonus\":0,\"sbonus\":0,\"sdate\":" + (now - 60) + ",\"mbonus\":0}");
        h.Assert(h.Until(() => StayTimerNear(600 * 60 - 60 - (Now() - now)), 3f), "stay count-down");
        Assert.False(h.Active("MainSystemDlg/pkStayNotice"));
        // While the count-down runs, opening the stay bonus shows no explanation.
        h.Do("send MainSystemDlg OnClickDailyBonus 3");
        Assert.False(h.Active("DailyBonusDlg/pkExplain"));

        // A stay start 601 minutes ago is past 600 minutes, so the timer gives way to the notice
        // and the bonus can be claimed.
        Push("SOCKET_DAILYBONUS_NFY", DailyBonusNfy, "{\"result\":0,\"dayid\":20240101,\"lbonus\":1,\"tbonus\":0,\"sbonus\":0,\"sdate\":" + (now - 601 * 60) + ",\"mbonus\":0}");
        h.Assert(h.Until(() => h.Active("MainSystemDlg/pkStayNotice"), 3f), "stay notice");
        Assert.False(h.Active("MainSystemDlg/pkStayTimer"));
        h.Do("send MainSystemDlg OnClickDailyBonus 3");
        Assert.Equal("Stay online to get this bonus.", h.Text("DailyBonusDlg/pkExplain"));
        h.Assert(h.Until(() => Interactable("DailyBonusDlg/pkGetBonus"), 5f), "claim button");
        Assert.Equal("+1", h.Text("DailyBonusDlg/pkItemNum[0]"));
        Assert.Equal("+100", h.Text("DailyBonusDlg/pkItemNum[1]"));

        h.Do("click DailyBonusDlg/pkGetBonus");

        h.Assert(h.Until(() => RewardLines().Contains("MP Potion x1"), 5f), "reward lines");
        // A stay bonus is type 3, sent with its 600 as the parameter.
        Assert.Equal("{\"charunique\":7,\"bonustype\":3,\"bonusparam\":600}", Assert.Single(h.Sent("SOCKET_DAILYBONUS_REQ")));
        // The next one comes 1,800 minutes after the claim.
        h.Assert(h.Until(() => StayTimerNear(1800 * 60 - (Now() - claimed)), 3f), "next count-down");
        Assert.False(h.Active("MainSystemDlg/pkStayNotice"));
    }

    private static List<(string name, string count, bool button, bool enabled)> MissionRows()
    {
        // Only missions whose objects are active in the hierarchy count. Each row gives its name,
        // its count text, and whether its reward button shows and is enabled.
        return UnityEngine.Object.FindObjectsOfType<UIMissionData>().Where(m => m.gameObject.activeInHierarchy)
            .Select(m => (m.pkMissionName.text, m.pkMissionCount.text, m.pkGetReward.gameObject.activeSelf, m.pkGetReward.interactable)).ToList();
    }

    [Fact]
    public void DailyMissionsCountAndOnlyFinishedOnesPay()
    {
        // Gold 1,700 in the mission claim reply is a 200 gain over 1,500.
        h.SetReplies("SOCKET_DAILYBONUS_REQ", "{\"result\":0,\"crystal\":20,\"goldcoin\":1700,\"key1\":0,\"key2\":0,\"key3\":0,\"item\":\"101,2\",\"dayid\":20240101,\"bonustype\":4,\"mbonus\":1}");
        ToVillage();
        // Mission counts come in as m fields: m1 at 3 fills Trader's 3 of 3, and m3 at 5 gives
        // Hunter 5 of 20. Missions not listed stay at 0.
        Push("SOCKET_DAILYBONUS_NFY", DailyBonusNfy, "{\"result\":0,\"dayid\":20240101,\"lbonus\":1,\"tbonus\":0,\"sbonus\":0,\"sdate\":0,\"mbonus\":0,\"m1\":3,\"m3\":5}");
        h.Assert(h.Until(() => h.Active("MainSystemDlg/pkMissionNotice"), 3f), "mission notice");

        h.Do("send MainSystemDlg OnClickDailyBonus 4");
        h.Assert(h.Until(() => MissionRows().Count == 12, 2f), "mission list");
        // Only a finished mission's reward button is enabled, and the list holds 12 rows.
        Assert.Contains(("Trader", "3 / 3", true, true), MissionRows());
        Assert.Contains(("Hunter", "5 / 20", true, false), MissionRows());
        Assert.Contains(("Key user", "0 / 1", true, false), MissionRows());
        Assert.Equal("Sell 3 items in a shop.", h.Text("DailyMissionDlg/pkMissionData/pkMissionExplain"));

        h.Do("click DailyMissionDlg/pkMissionData/pkGetReward");
        h.Assert(h.Until(() => RewardLines().Contains("HP Potion x2"), 5f), "mission reward");
        Assert.Equal("{\"charunique\":7,\"bonustype\":4,\"bonusparam\":1}", Assert.Single(h.Sent("SOCKET_DAILYBONUS_REQ")));
        Assert.Contains("Gold +200", RewardLines());

        // Raises mission 3 to 20, which makes Hunter finished. Reopening the list shows it
        // enabled, and Trader's button is gone after its claim.
        Push("SOCKET_DAILYMISSION_ACK", DailyMissionAck, "{\"result\":0,\"dayid\":20240101,\"mid\":3,\"mdata\":20}");
        h.Assert(h.Until(() => TSingleton<GameClient>.Instance.GetDailyMissionData((GAME.eDailyMission)3) == 20, 3f), "mission count");
        h.Do("send MainSystemDlg OnClickDailyBonus 4");
        Assert.Contains(("Trader", "3 / 3", false, false), MissionRows());
        Assert.Contains(("Hunter", "20 / 20", true, true), MissionRows());
    }

    // -------- mail --------

    private const string Mail5 = "5|,|0|,|0|,|101|,|3|,|0|,|0|,|0|,|0|,||,|1700000000|,|20|,|Gift|,|A gift for you";
    private const string Mail4 = "4|,|2|,|0|,|102|,|1|,|0|,|0|,|0|,|0|,||,|1600000000|,|0|,|Old gift|,|Taken already";

    [Fact]
    public void MailListsReadsAndHandsOverItsItems()
    {
        // The first check on entering the village finds no new mail. The second, sent by Refresh,
        // reports one.
        h.SetReplies("SOCKET_POSTAL_CHECK_REQ", "{\"postnum\":0}", "{\"postnum\":1}");
        h.SetReplies("SOCKET_POSTAL_LIST_REQ", "{\"postlist\":\"" + Mail4 + "|+|" + Mail5 + "\"}");
        h.SetReplies("SOCKET_POSTAL_READ_REQ", "{\"postid\":5}");
        // The item reply's crystal 40 is the 20 held plus the mail's 20.
        h.SetReplies("SOCKET_POSTAL_ITEM_REQ", "{\"postid\":5,\"crystal\":40,\"item1\":\"101,3\",\"item2\":\"\",\"item3\":\"\"}");
        ToVillage();
        Assert.Equal("{\"postid\":0}", Assert.Single(h.Sent("SOCKET_POSTAL_CHECK_REQ")));

        h.Do("send MainSystemDlg OnClickPostalWindow");
        h.Assert(h.Until(() => h.Active("PostalDlg/pkPostData(Clone)"), 5f), "mail list");
        Assert.Equal("{\"postid\":0,\"langtype\":0}", Assert.Single(h.Sent("SOCKET_POSTAL_LIST_REQ")));
        h.Wait(0.1f);
        // Newest first.
        Assert.Equal("Gift", h.Text("PostalDlg/pkPostData(Clone)/pkPostTitle"));

        // Opening unread mail sends a read request with its post id, and its items can be taken.
        h.Do("click PostalDlg/pkPostData(Clone)/pkPostView");
        Assert.Equal("Gift", h.Text("PostalDlg/pkPostTitle"));
        Assert.Equal("A gift for you", h.Text("PostalDlg/pkPostMsg"));
        Assert.Equal("x 3", h.Text("PostalDlg/pkItemNum[0]"));
        Assert.Equal("x 20", h.Text("PostalDlg/pkItemNum[1]"));
        Assert.False(h.Active("PostalDlg/pkItemIcon[2]"));
        Assert.True(Interactable("PostalDlg/pkGetItem"));
        h.Assert(h.Until(() => h.Sent("SOCKET_POSTAL_READ_REQ").Count == 1, 3f), "read notice");
        Assert.Equal("{\"postid\":5}", h.Sent("SOCKET_POSTAL_READ_REQ")[0]);

        h.Do("click PostalDlg/pkGetItem");
        // The take button is disabled as soon as it is clicked, before the reply comes back.
        Assert.False(Interactable("PostalDlg/pkGetItem"));
        h.Assert(h.Until(() => h.Active("ItemGetDlg/pkItemIcon[0]"), 5f), "mail items");
        Assert.Equal("{\"postid\":5}", Assert.Single(h.Sent("SOCKET_POSTAL_ITEM_REQ")));
        Assert.Equal("+3", h.Text("ItemGetDlg/pkItemNum[0]"));
        Assert.Contains("HP Potion x3", RewardLines());
        Assert.Contains("Crystal +20", RewardLines());

        // Mail whose items were taken shows them but cannot hand them over again.
        Transform list = GameStart.Find("PostalDlg/pkPostData(Clone)").transform.parent;
        UIPostData old = list.GetComponentsInChildren<UIPostData>().Single(p => p.pkPostTitle.text == "Old gift");
        old.pkPostView.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        Assert.Equal("Old gift", h.Text("PostalDlg/pkPostTitle"));
        Assert.Equal("x 1", h.Text("PostalDlg/pkItemNum[0]"));
        Assert.False(Interactable("PostalDlg/pkGetItem"));
        h.Wait(0.5f);
        // Reading mail whose items were taken sends no second read request.
        Assert.Single(h.Sent("SOCKET_POSTAL_READ_REQ"));

        // Refresh: a check from the newest mail; new mail is listed from there.
        h.Do("click PostalDlg/pkPostRefresh");
        h.Assert(h.Until(() => h.Sent("SOCKET_POSTAL_LIST_REQ").Count == 2, 3f), "list after the check");
        Assert.Equal("{\"postid\":5}", h.Sent("SOCKET_POSTAL_CHECK_REQ")[1]);
        // Refresh checks and lists from post id 5, the newest mail already shown.
        Assert.Equal("{\"postid\":5,\"langtype\":0}", h.Sent("SOCKET_POSTAL_LIST_REQ")[1]);
    }

    [Fact]
    public void MailOfCrystalsAloneCountsThem()
    {
        // Crystals alone: 30 from the mail added to 20 held makes the 50 the reply sends.
        h.SetReplies("SOCKET_POSTAL_LIST_REQ", "{\"postlist\":\"6|,|0|,|0|,|0|,|0|,|0|,|0|,|0|,|0|,||,|1700000000|,|30|,|Crystals|,|For you\"}");
        h.SetReplies("SOCKET_POSTAL_ITEM_REQ", "{\"postid\":6,\"crystal\":50,\"item1\":\"\",\"item2\":\"\",\"item3\":\"\"}");
        ToVillage();
        h.Do("send MainSystemDlg OnClickPostalWindow");
        h.Assert(h.Until(() => h.Active("PostalDlg/pkPostData(Clone)"), 5f), "mail list");
        h.Do("click PostalDlg/pkPostData(Clone)/pkPostView");
        h.Do("click PostalDlg/pkGetItem");
        h.Assert(h.Until(() => RewardLines().Contains("Crystal +30"), 5f), "crystal line");
        h.Assert(h.Until(() => h.Text("MainSystemDlg/pkMyCrystalCount") == "50", 2f), "crystals");
    }

    // -------- share --------

    [Fact]
    public void ShareOnAPhoneSharesTextAndScreenshotAndRewardsOnceAnHour()
    {
        ToVillage();
        NativeShare.SharedContent before = NativeShare.LastShared;
        int hour = DateTime.Now.Hour;
        // Stores the next hour, so the saved hour differs from now and this hour's reward is due.
        // At hour 23 it stores 0.
        PlayerPrefs.SetInt("SaveSNSShare", (hour + 1) % 24);

        // The desktop player has no share.
        h.Do("send MainSystemDlg OnClickGameShare");
        Assert.Same(before, NativeShare.LastShared);

        // Switching the platform to Android makes the share command share content.
        EngineLoop.Platform = RuntimePlatform.Android;
        h.Do("send MainSystemDlg OnClickGameShare");
        NativeShare.SharedContent text = NativeShare.LastShared;
        Assert.Equal("Social Share", text.Title);
        Assert.Equal("Strategy MMORPG [Lord of Stage]!", text.Subject);
        Assert.StartsWith("Strategy MMORPG [Lord of Stage]!", text.Text);
        Assert.Contains("- Realtime PVP, VS Battle, Stage Ranking", text.Text);
        Assert.Empty(text.Files);
        // The share reward is asked for with update type 5 for character 7, and the current hour
        // is saved so it is not asked for again within this hour.
        h.Assert(h.Until(() => h.Sent("SOCKET_ITEMINFO_UPDATE_REQ").Count == 1, 3f), "share reward");
        JsonElement gift = Json(h.Sent("SOCKET_ITEMINFO_UPDATE_REQ")[0]);
        Assert.Equal(5, gift.GetProperty("updatetype").GetInt32());
        Assert.Equal(7, gift.GetProperty("charunique").GetInt32());
        Assert.Equal(hour, PlayerPrefs.GetInt("SaveSNSShare"));
        Assert.False(h.Active("MainSystemDlg/pkShareGift"));

        // The screenshot is shared as a file; the hour's reward was given already.
        h.Do("send MainSystemDlg OnClickCaptureScreenShot");
        // The screenshot is a new SharedContent holding one PNG file. The reward request count
        // stays at one.
        h.Assert(h.Until(() => NativeShare.LastShared != text, 3f), "screenshot share");
        string file = Assert.Single(NativeShare.LastShared.Files);
        Assert.Equal("ScreenShot1.png", Path.GetFileName(file));
        Assert.True(File.Exists(file));
        Assert.Equal("image/png", Assert.Single(NativeShare.LastShared.MimeTypes));
        h.Wait(1f);
        Assert.Single(h.Sent("SOCKET_ITEMINFO_UPDATE_REQ"));

        // The update ack with type 5 is shown as the share reward notice with the item's name.
        Push("SOCKET_ITEMINFO_UPDATE_ACK", ItemInfoUpdateAck, "{\"result\":0,\"updatetype\":5,\"itemunique\":403,\"iteminfo\":\"403,1\"}");
        h.Assert(NoticeShows("Share reward: Gold Ticket."), "share reward text");
    }
}
