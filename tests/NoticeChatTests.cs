/*
 * Plays the game through GameHarness into the village and checks chat, private chat, notices,
 * message boxes, loading pages, tutorial hints, settings and sounds. Each check goes by what
 * dialogs show and what requests go out. Server packets come in through Push, which looks up the
 * id from the name. Answers to requests are set beforehand with SetReplies, and h.Sent gives the
 * JSON of each request sent under a name. Where a test calls OperatorChar, it calls it before
 * ToVillage, because that sets the answer for the character load on the way. Each h.Until result
 * goes to h.Assert with a label naming what was awaited.
 */
using System.Text.Json;
using SPPacket;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Chat, notices, system screens, the tutorial and the game settings, driven from the village as the start reaches it.
public class NoticeChatTests : IDisposable
{
    /// <summary>
    /// xUnit makes one instance per test, so each test plays on a fresh harness, which Dispose
    /// releases.
    /// </summary>
    private readonly GameHarness h = new GameHarness();
    private readonly ITestOutputHelper o;

    public NoticeChatTests(ITestOutputHelper o) { this.o = o; }

    public void Dispose()
    {
        h.Dispose();
    }

    // On from the Tree of Life into the village, its loading page closed.
    private void ToVillage(Action atTree = null)
    {
        // atTree lets a test act at the Tree of Life, after arriving there and before the move to
        // the village.
        h.ToTreeOfLife();
        atTree?.Invoke();
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        // Being in the village stage is not enough: the wait also needs SOCKET_USER_LOGIN_REQ to
        // have gone out.
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Sent("SOCKET_USER_LOGIN_REQ").Count > 0), "village");
        h.Assert(h.Until(() => !h.Active("LoadingDlg")), "loading page closed");
    }

    // The start's character with operator level 2, who may use the chat commands.
    private void OperatorChar()
    {
        // Two answers are given for the character load request; the second one carries the
        // character, with oplevel 2 and the name Hero1.
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", "{\"result\":5,\"loginkey\":\"L1\"}",
            "{\"result\":0,\"ssid\":1,\"usid\":1,\"unique\":7,\"cid\":501,\"loginkey\":\"L1\",\"cakey\":\"C1\",\"name\":\"Hero1\",\"kind\":1,\"oplevel\":2,\"clevel\":1,\"cstr\":13,\"cdex\":10,\"cphy\":11,\"cint\":5,\"cluc\":7,\"chp\":180,\"cmp\":60,\"crystal\":20,\"gold\":1500,\"voc\":\"Swordman\",\"ctry\":\"US\"}");
    }

    // A packet the server sends on its own (an SPacket event), with its id.
    private void Push(string name, string pdata)
    {
        // The id comes from the PID.eSOCKET_PacketID member named like the packet, so Enum.Parse
        // throws for a name that the enum lacks.
        h.Server.Push("SPacket", name, pdata, (long)Enum.Parse<PID.eSOCKET_PacketID>(name));
    }

    private static JsonElement Json(string text)
    {
        // Used to read single fields of a request's JSON.
        return JsonDocument.Parse(text).RootElement;
    }

    // The texts of the lines (the shown clones of the template line) of a dialog, shown or not, in order.
    private static List<string> Lines(string dialog)
    {
        GameObject go = GameStart.Find(dialog);
        // Inactive objects are searched as well (the true argument). Only clones whose own
        // activeSelf is on are kept, so the template line and the hidden lines drop out. The order
        // is that of the hierarchy.
        return go.GetComponentsInChildren<UnityEngine.UI.Text>(true).Where(t => t.name.EndsWith("(Clone)") && t.gameObject.activeSelf).Select(t => t.text).ToList();
    }

    // -------- chat --------

    [Fact]
    public void ChatMainShowsTheVillageLinesAndSendsTheTypedText()
    {
        ToVillage();
        Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":6,\"charname\":\"Ana\",\"chatmsg\":\"Hello village\"}");
        // A pushed line shows in the strip as "[name] : text".
        h.Assert(h.Until(() => Lines("ChatSimpleDlg").Contains("[Ana] : Hello village"), 3f), "chat line");

        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        // The log opens directly from the send, with no wait.
        Assert.True(h.Active("ChatMainDlg"));
        Assert.Equal("[Ana] : Hello village", Lines("ChatMainDlg").Last());
        h.Do("type ChatMainDlg/pkChatInput Hi all");
        h.Do("click ChatMainDlg/pkSendButton");

        // One chat request already went out on entering the village, so the typed line is the
        // second.
        h.Assert(h.Until(() => h.Sent("SOCKET_CHAR_CHAT_REQ").Count == 2, 3f), "chat sent");
        JsonElement sent = Json(h.Sent("SOCKET_CHAR_CHAT_REQ").Last());
        // The typed line goes out with the same chatmode as the village lines pushed above, with
        // the village "west" and the character's own name.
        Assert.Equal((6, "west", "Hero1", "Hi all"), (sent.GetProperty("chatmode").GetInt32(), sent.GetProperty("village").GetString(), sent.GetProperty("charname").GetString(), sent.GetProperty("chatmsg").GetString()));
        // The input is emptied once the line is sent.
        Assert.Equal("", GameStart.Find("ChatMainDlg/pkChatInput").GetComponent<UnityEngine.UI.InputField>().text);
        // The server's echo comes back as a line.
        Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":6,\"charname\":\"Hero1\",\"chatmsg\":\"Hi all\"}");
        // The log shows the line only when the server's echo arrives.
        h.Assert(h.Until(() => Lines("ChatMainDlg").Last() == "[Hero1] : Hi all", 3f), "own line");
    }

    [Fact]
    public void ChatSimpleShowsTheLastTwoLinesCutShort()
    {
        ToVillage();
        Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":6,\"charname\":\"Ana\",\"chatmsg\":\"one\"}");
        // The line in mode 5 shows under GM in place of its charname "Tom".
        Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":5,\"charname\":\"Tom\",\"chatmsg\":\"two\"}");
        // 40 characters is over the strip's 36 but under the log's 69, so only the strip cuts it.
        Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":6,\"charname\":\"Ana\",\"chatmsg\":\"" + new string('x', 40) + "\"}");
        // Waiting for three lines in the log makes sure all three pushes arrived before the strip
        // is read.
        h.Assert(h.Until(() => Lines("ChatMainDlg").Count == 3, 3f), "three lines");

        // The strip keeps the newest two, cut at 36 characters and "..."; a GM line is named "GM".
        Assert.Equal(new[] { "[GM] : two", "[Ana] : " + new string('x', 36) + "..." }, Lines("ChatSimpleDlg"));
        // The log cuts at 69.
        Assert.Equal("[Ana] : " + new string('x', 40), Lines("ChatMainDlg").Last());
        // Clicking the strip opens the log.
        Assert.False(h.Active("ChatMainDlg"));
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        Assert.True(h.Active("ChatMainDlg"));
    }

    [Fact]
    public void ChatLogKeepsTheNewestFiftyLines()
    {
        ToVillage();
        for (int i = 1; i <= 52; i++)
            Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":6,\"charname\":\"Ana\",\"chatmsg\":\"line " + i + "\"}");
        h.Assert(h.Until(() => Lines("ChatMainDlg").LastOrDefault() == "[Ana] : line 52", 5f), "last line");
        List<string> lines = Lines("ChatMainDlg");
        Assert.Equal(50, lines.Count);
        Assert.Equal("[Ana] : line 3", lines[0]);
        // The strip still shows only two lines, however many the log holds.
        Assert.Equal(2, Lines("ChatSimpleDlg").Count);
    }

    [Fact]
    public void OperatorCommandsOpenTheSystemInfoAndMoveToADungeon()
    {
        OperatorChar();
        ToVillage();
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        // /sysdlg switches the system info dialog: the first send opens it and the second closes
        // it.
        h.Do("type ChatMainDlg/pkChatInput /sysdlg");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Wait(0.5f);
        Assert.True(h.Active("SystemInfoDlg"));
        // Before any ping it shows the network time in whole milliseconds.
        Assert.Matches(@"^Net: \d+ms$", h.Text("SystemInfoDlg/pkInfoText"));
        h.Do("type ChatMainDlg/pkChatInput /sysdlg");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Wait(1f);
        Assert.False(h.Active("SystemInfoDlg"));

        // Other "/" text goes out as a system line.
        h.Do("type ChatMainDlg/pkChatInput /notice Server restarts soon");
        h.Do("click ChatMainDlg/pkSendButton");
        // As in the village chat, one request went out on entry, so this is the second one.
        h.Assert(h.Until(() => h.Sent("SOCKET_CHAR_CHAT_REQ").Count == 2, 3f), "system line");
        JsonElement sent = Json(h.Sent("SOCKET_CHAR_CHAT_REQ").Last());
        // The command goes out with chatmode 0 and its text exactly as typed.
        Assert.Equal((0, "/notice Server restarts soon"), (sent.GetProperty("chatmode").GetInt32(), sent.GetProperty("chatmsg").GetString()));

        // /godun takes a map index and moves the character straight into that dungeon, map 10
        // here.
        h.Do("type ChatMainDlg/pkChatInput /godun 10");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Assert(h.Until(() => h.InStage<StageDungeon>()), "dungeon");
        h.Assert(h.Until(() => !h.Active("LoadingDlg")), "dungeon ready");
        Assert.Equal(10, GkMapManager.Instance.GetCurrentMapIndex());
    }

    [Fact]
    public void CommandsOfAPlayerWithoutOperatorLevelDoNothing()
    {
        ToVillage();
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        h.Do("type ChatMainDlg/pkChatInput /sysdlg");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Do("type ChatMainDlg/pkChatInput /godun 10");
        h.Do("click ChatMainDlg/pkSendButton");
        // Without oplevel neither command runs: no dialog opens, the stage stays and no chat
        // request goes out.
        h.Wait(1f);
        Assert.False(h.Active("SystemInfoDlg"));
        Assert.True(h.InStage<StageVillage>());
        // Only the request sent on entering the village exists.
        Assert.Single(h.Sent("SOCKET_CHAR_CHAT_REQ"));
        // The input keeps a refused command's text instead of being cleared.
        Assert.Equal("/godun 10", GameStart.Find("ChatMainDlg/pkChatInput").GetComponent<UnityEngine.UI.InputField>().text);
    }

    // Another player comes into the village with his name plate.
    private void MioComes()
    {
        // The character object is named from the name and the 8 in this packet, as Mio_8, which
        // the later clicks use.
        Push("SOCKET_USER_LOGIN_NFY", "{\"a\":8,\"b\":502,\"c\":\"Mio\",\"d\":12,\"e\":2,\"x\":3,\"y\":0,\"z\":2,\"g\":\"Hunter\",\"h\":\"KR\"}");
        // Waiting for the name text makes sure the plate is built before it is clicked.
        h.Assert(h.Until(() => h.Text("_CharBase/Mio_8/NamePanel(Clone)/pkNameText").Length > 0, 5f), "Mio");
    }

    [Fact]
    public void PrivateChatJoinsSendsSplitsLongLinesAndLeaves()
    {
        // The answer to the private message echoes the sender's own line, which becomes the second
        // line of the dialog.
        h.SetReplies("SOCKET_CHATJOIN_REQ", "{\"result\":0,\"charname\":\"Mio\"}");
        h.SetReplies("SOCKET_CHATMSG_REQ", "{\"charname\":\"Hero1\",\"chatmsg\":\"Hi Mio\"}");
        ToVillage();
        MioComes();
        h.Do("click Mio_8/NamePanel(Clone)/pkPanelButton");
        h.Do("click Mio_8/NamePanel(Clone)/pkChat");
        h.Assert(h.Until(() => h.Active("PrivateChatDlg"), 3f), "private chat");
        // The join request carries the other player's unique, 8.
        Assert.Equal("{\"charunique\":8}", Assert.Single(h.Sent("SOCKET_CHATJOIN_REQ")));
        Assert.Equal(new[] { "Mio joined the chat." }, Lines("PrivateChatDlg"));
        // The chat-on label shows the partner's name in rich-text colour.
        Assert.Equal(" Chat On :  <color=#D2DAFF>Mio</color>", h.Text("PrivateChatDlg/pkChatOn"));

        // One private chat at a time.
        h.Do("click Mio_8/NamePanel(Clone)/pkPanelButton");
        h.Do("click Mio_8/NamePanel(Clone)/pkChat");
        // A second join while a chat is open shows a notice and sends no request.
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "You cannot chat now.", 3f), "one chat");
        Assert.Single(h.Sent("SOCKET_CHATJOIN_REQ"));

        h.Do("type PrivateChatDlg/pkChatInput Hi Mio");
        h.Do("click PrivateChatDlg/pkSendButton");
        h.Assert(h.Until(() => Lines("PrivateChatDlg").Count == 2, 3f), "own line");
        Assert.Equal("{\"chatmsg\":\"Hi Mio\"}", Assert.Single(h.Sent("SOCKET_CHATMSG_REQ")));
        Assert.Equal("[Hero1] : Hi Mio", Lines("PrivateChatDlg")[1]);

        // A line over 60 characters comes in three: 30, 30 and the rest.
        Push("SOCKET_CHATMSG_ACK", "{\"charname\":\"Mio\",\"chatmsg\":\"" + new string('a', 30) + new string('b', 30) + "ccc\"}");
        Push("SOCKET_CHATLEAVE_ACK", "{\"charname\":\"Mio\"}");
        // 63 characters: 30 a's follow the name, 30 b's go on a continuation line, and ccc goes on
        // a third line. The leave line comes after them, 6 lines in all.
        h.Assert(h.Until(() => Lines("PrivateChatDlg").Count == 6, 3f), "lines");
        Assert.Equal(new[] { "[Mio] : " + new string('a', 30), " --  " + new string('b', 30), " --  ccc", "Mio left the chat." }, Lines("PrivateChatDlg").Skip(2));
        // Once the partner leaves, the chat-on label is emptied.
        Assert.Equal("", h.Text("PrivateChatDlg/pkChatOn"));

        h.Do("click PrivateChatDlg/CloseButton");
        // Closing the dialog sends the leave request, although the partner has already left.
        h.Assert(h.Until(() => h.Sent("SOCKET_CHATLEAVE_REQ").Count == 1, 3f), "leave");
        h.Wait(1f);
        Assert.False(h.Active("PrivateChatDlg"));
    }

    [Fact]
    public void RefusedPrivateChatShowsANotice()
    {
        ToVillage();
        // A join answer with a nonzero result opens no chat, only the notice.
        Push("SOCKET_CHATJOIN_ACK", "{\"result\":3,\"charname\":\"Ana\"}");
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "The chat failed.", 3f), "notice");
        Assert.False(h.Active("PrivateChatDlg"));
    }

    // -------- notices and system screens --------

    [Fact]
    public void MessageBoxAsksAndItsButtonEventsDecide()
    {
        ToVillage();
        // The menu events are sent straight to the dialogs instead of clicked.
        h.Do("send MainSystemDlg OnClickMenuTab");
        h.Do("send MainMenuDlg OnAcionGoTreeMenu");
        Assert.True(h.Active("MessageBoxDlg"));
        Assert.Equal("Go to the Tree of Life?", h.Text("MessageBoxDlg/pkMessageText"));
        // The box opens with a screen mask under it.
        Assert.True(h.Active("ScreenMaskDlg"));

        // Cancel only closes the box (and its mask).
        h.Do("send MessageBoxDlg OnCancel");
        h.Wait(1f);
        Assert.False(h.Active("MessageBoxDlg"));
        Assert.False(h.Active("ScreenMaskDlg"));
        Assert.True(h.InStage<StageVillage>());

        // OK raises the box's event: back to the Tree of Life.
        h.Do("send MainMenuDlg OnAcionGoTreeMenu");
        // The same menu event opens a new box, and its OK carries out the move.
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "Tree of Life");
    }

    [Fact]
    public void LostServerAsksToConnectAgain()
    {
        ToVillage();
        h.Server.Stop();
        // Two failed checks in a row (the second 5 s after the first) open the box.
        h.Assert(h.Until(() => h.Active("MessageBoxDlg"), 40f), "connection box");
        // StartsWith, because more text follows the first sentence.
        Assert.StartsWith("Cannot connect to the server. Please try again later.", h.Text("MessageBoxDlg/pkMessageText"));
        h.Server.Start();
        h.Do("send MessageBoxDlg OnOK");
        // OK after a lost connection leads back to the system check stage.
        h.Assert(h.Until(() => h.InStage<StageSystemCheck>()), "system check");
    }

    [Fact]
    public void ScreenMaskTapClosesTheDialogBehindIt()
    {
        ToVillage();
        h.Do("send MainSystemDlg OnClickMenuTab");
        h.Do("send MainMenuDlg OnAcionGoTreeMenu");
        Assert.True(h.Active("ScreenMaskDlg"));
        // The mask's own event closes the box above it and the mask as well, without running the
        // box's action.
        h.Do("send ScreenMaskDlg onClickCloseParentDialog");
        h.Wait(1f);
        Assert.False(h.Active("MessageBoxDlg"));
        Assert.False(h.Active("ScreenMaskDlg"));
        Assert.True(h.InStage<StageVillage>());
    }

    [Fact]
    public void GeneralNoticesShowOneAfterAnother()
    {
        ToVillage();
        // Three notices arrive at once; they are shown in turn, not replaced.
        Push("SOCKET_MAPENTER_KEY_ACK", "{\"result\":5}");
        Push("SOCKET_MAPENTER_KEY_ACK", "{\"result\":2}");
        Push("SOCKET_CHATJOIN_ACK", "{\"result\":3,\"charname\":\"Ana\"}");
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "You cannot enter this map.", 3f), "first notice");
        float start = Time.time;
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "You need a key."), "second notice");
        // Each notice stays for roughly 3.5 to 4 s, so three of them end between 10.7 and 11.5 s
        // after the first one showed.
        Assert.InRange(Time.time - start, 3.5f, 4.0f);
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "The chat failed."), "third notice");
        Assert.True(h.Active("GeneralNoticeDlg"));
        h.Assert(h.Until(() => !h.Active("GeneralNoticeDlg")), "notice closed");
        Assert.InRange(Time.time - start, 10.7f, 11.5f);
    }

    [Fact]
    public void RealtimeNoticeScrollsEachMessageTwice()
    {
        ToVillage();
        // Records split at "|" and fields at "+". A record starting with 0 shows its text, cut
        // before "/". One starting with 1 becomes "name reached level n.". The last field is the
        // notice id, 5 and 9 here, and "1+bad" has too few fields.
        Push("SOCKET_REALTIMENOTICE_ACK", "{\"rtmsg\":\"0+Server check at 9/am+++5|1+Ana+12++9|1+bad\"}");
        h.Assert(h.Until(() => h.Active("RealtimeNoticeDlg"), 3f), "realtime notice");
        Assert.Equal("Server check at 9", h.Text("RealtimeNoticeDlg/pkNoticeText"));
        // The largest notice id is kept for the next request.
        Assert.Equal("9", PlayerPrefs.GetString("LastRealTimeNotice"));

        // It scrolls from the right to the left.
        RectTransform text = GameStart.Find("RealtimeNoticeDlg/pkNoticeText").GetComponent<RectTransform>();
        float x = text.anchoredPosition.x;
        h.Wait(2f);
        Assert.True(text.anchoredPosition.x < x);

        // Each message starts again at the right; the record with too few fields is left out.
        List<string> shown = new List<string> { h.Text("RealtimeNoticeDlg/pkNoticeText") };
        float last = text.anchoredPosition.x;
        h.Assert(h.Until(() =>
        {
            // A jump to the right marks a message starting over. Two messages shown twice give 4
            // entries, with the first one added before the loop.
            if (text.anchoredPosition.x > last) shown.Add(h.Text("RealtimeNoticeDlg/pkNoticeText"));
            last = text.anchoredPosition.x;
            return !h.Active("RealtimeNoticeDlg");
        }, 200f), "realtime notice closed");
        Assert.Equal(new[] { "Server check at 9", "Server check at 9", "Ana reached level 12.", "Ana reached level 12." }, shown);
    }

    /// <summary>
    /// The tips the loading page picks from; one of them is typed out on each loading.
    /// </summary>
    private static readonly string[] Tips =
    {
        "Tip: potions restore HP in battle.", "Tip: keys open dungeons.", "Tip: the smith crafts weapons.", "Tip: friends help in battle.",
        "Tip: clear maps for rewards.", "Tip: a bag adds slots.", "Tip: skills grow with use.", "Tip: bosses drop rare items.",
        "Tip: log in daily for a bonus.", "Tip: soul stones call companions.", "Tip: waves give gold.", "Tip: duels raise your rank.",
    };

    [Fact]
    public void LoadingPageTypesATipAndFadesWhenTheVillageIsReady()
    {
        h.ToTreeOfLife();
        h.Assert(h.Until(() => !h.Active("LoadingDlg")), "Tree of Life's loading page closed");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.Active("LoadingDlg"), 5f), "loading page");
        Assert.True(h.Active("LoadingDataDlg"));
        // The tip is typed one letter a frame.
        h.Assert(h.Until(() => h.Text("LoadingDlg/pkHelpText").Length > 3, 3f), "typing");
        string part = h.Text("LoadingDlg/pkHelpText");
        Assert.Contains(Tips, t => t.StartsWith(part) && t.Length > part.Length);
        h.Assert(h.Until(() => Tips.Contains(h.Text("LoadingDlg/pkHelpText")), 5f), "whole tip");
        // The whole tip must be the same one that was being typed.
        Assert.StartsWith(part, h.Text("LoadingDlg/pkHelpText"));

        h.Assert(h.Until(() => !h.Active("LoadingDlg")), "loading page closed");
        Assert.True(h.InStage<StageVillage>());
        Assert.False(h.Active("LoadingDataDlg"));
        // The way back to the village stays hidden on a load that ends.
        Assert.False(h.Active("LoadingDlg/pkReturnVillage"));
    }

    [Fact]
    public void LoadingThatDoesNotEndOffersTheWayBackToTheVillage()
    {
        OperatorChar();
        ToVillage();
        // No map 99: the dungeon never gets ready.
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        h.Do("type ChatMainDlg/pkChatInput /godun 99");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Assert(h.Until(() => h.Active("LoadingDlg"), 5f), "loading page");
        float start = Time.time;
        h.Assert(h.Until(() => h.Active("LoadingDlg/pkReturnVillage"), 15f), "return button");
        // The return button appears about 10 s after the loading page.
        Assert.InRange(Time.time - start, 9.5f, 10.5f);

        h.Do("click LoadingDlg/pkReturnVillage");
        // The button asks first; OK brings the village back and closes the loading page.
        Assert.Equal("Go back to the village?", h.Text("MessageBoxDlg/pkMessageText"));
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && !h.Active("LoadingDlg")), "village");
    }

    [Fact]
    public void LoadingDataSpinsUntilItsCloseButton()
    {
        OperatorChar();
        ToVillage();
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        h.Do("type ChatMainDlg/pkChatInput /godun 99");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Assert(h.Until(() => h.Active("LoadingDataDlg"), 5f), "busy icon");
        // 30 degrees back every 0.1 s.
        Transform icon = GameStart.Find("LoadingDataDlg").transform;
        float before = icon.localRotation.eulerAngles.z;
        h.Wait(0.2f);
        // DeltaAngle keeps the result within -180 to 180, so a wrap past 0 or 360 does not matter.
        // In 0.2 s the icon turns one or two steps, -30 or -60, hence the range -29 to -61.
        float turned = Mathf.DeltaAngle(before, icon.localRotation.eulerAngles.z);
        Assert.True(turned <= -29f && turned >= -61f, "turned " + turned);

        h.Do("send LoadingDataDlg OnClickLoadingClose");
        // Its close button hides only the busy icon; the loading page stays.
        Assert.False(h.Active("LoadingDataDlg"));
        Assert.True(h.Active("LoadingDlg"));
    }

    [Fact]
    public void SystemInfoShowsWhereTheCharacterWentAndTheNetworkTime()
    {
        OperatorChar();
        ToVillage();
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        h.Do("type ChatMainDlg/pkChatInput /sysdlg");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Assert(h.Until(() => h.Text("SystemInfoDlg/pkInfoText").StartsWith("Net: "), 2f), "system info");
        // 0ms before any ping has been answered.
        Assert.Equal("Net: 0ms", h.Text("SystemInfoDlg/pkInfoText"));

        // A walk: each position sent (CHAR_MOVEPOS) is shown as X, Y (the ground's z) and H.
        int before = h.Sent("SOCKET_CHAR_MOVEPOS_REQ").Count;
        h.Do("axis Vertical 1");
        h.Wait(1.5f);
        h.Do("axis Vertical 0");
        h.Assert(h.Until(() => h.Sent("SOCKET_CHAR_MOVEPOS_REQ").Count > before, 3f), "moved");
        h.Wait(0.5f);
        JsonElement pos = Json(h.Sent("SOCKET_CHAR_MOVEPOS_REQ").Last());
        // The sent x is shown as X, z as Y, and y as the height H, each cut to a whole number.
        Assert.Equal(string.Format("X:{0},Y:{1},H:{2}", (int)pos.GetProperty("x").GetSingle(), (int)pos.GetProperty("z").GetSingle(), (int)pos.GetProperty("y").GetSingle()), h.Text("SystemInfoDlg/pkInfoText"));

        // The first ping goes 20 s (of the clock) after the socket opened; the time shown follows within 5 s.
        h.Assert(h.Until(() => GameProtocol.Instance.GetPingTime() > 0f, 800f), "ping answered");
        h.Wait(5.5f);
        // The ping time in seconds shown as whole milliseconds: 0.0123 s shows as "Net: 12ms".
        Assert.Equal("Net: " + (int)(GameProtocol.Instance.GetPingTime() * 1000f) + "ms", h.Text("SystemInfoDlg/pkInfoText"));
    }

    // Another player's info brings the TUTO_Mission3 hint by chance (one in ten): marked as seen, it stays away.
    private static void NoChanceHint() => PlayerPrefs.SetInt("TUTO_Mission3", 1);

    // At the tree, its enter-village hint comes 4 s (of the clock) after the character info, in place of the vocation
    // hint left on from the creation. Closed there, it can't follow into the village, however long a loading took.
    private void AtTreeReadItsHint()
    {
        // Marking Mission3 as seen first keeps its chance hint out of the order the tests check.
        NoChanceHint();
        // Up to 10 s, to cover the 4 s delay.
        h.Assert(h.Until(() => h.Text("TutorialDlg/pkHelpText") == "Welcome to the village.", 10f), "tree hint");
        h.Do("click TutorialDlg/pkAcceptClose");
    }

    // The hints on screen, in turn, each closed with its accept button; then none comes for 10 s.
    private List<string> ReadHints(int count)
    {
        List<string> hints = new List<string>();
        for (int i = 0; i < count; i++)
        {
            // Each hint gets 10 s to appear, and the count must match: the 10 s wait afterwards
            // fails on any extra hint.
            h.Assert(h.Until(() => h.Active("TutorialDlg/pkHelpText"), 10f), "hint " + (i + 1));
            hints.Add(h.Text("TutorialDlg/pkHelpText"));
            h.Do("click TutorialDlg/pkAcceptClose");
        }
        h.Wait(10f);
        // The message is the stray hint's text, so the failure shows which hint came.
        Assert.False(h.Active("TutorialDlg/pkHelpText"), h.Text("TutorialDlg/pkHelpText"));
        return hints;
    }

    [Fact]
    public void TutorialShowsEachHintOnceWhenItsDialogIsThere()
    {
        ToVillage(AtTreeReadItsHint);
        // The login bonus dialog must be open for its hint to come fourth.
        h.Assert(h.Until(() => h.Active("DailyBonusDlg"), 3f), "login bonus");
        // The login bonus hint was asked for before its dialog showed; it waited for it.
        Assert.Equal(new[] { "Talk with other players here.", "Mission: hunt monsters.", "Open the menu here.", "Get a bonus every day." }, ReadHints(4));
        // Each hint read is stored as seen, with 1 under its key, the tree's hint included.
        Assert.All(new[] { "TUTO_EnterVillage", "TUTO_Chat", "TUTO_Mission1", "TUTO_MainMenu", "TUTO_LoginBonus" }, key => Assert.Equal(1, PlayerPrefs.GetInt(key)));

        // Back in the village later, no hint comes again.
        h.Do("send MainSystemDlg OnClickMenuTab");
        // A second trip to the tree and back, with all hints already marked as seen.
        h.Do("send MainMenuDlg OnAcionGoTreeMenu");
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>() && !h.Active("LoadingDlg")), "Tree of Life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && !h.Active("LoadingDlg")), "village");
        // ReadHints(0) only waits the 10 s and checks that no hint appears.
        Assert.Empty(ReadHints(0));
    }

    [Fact]
    public void HintWhoseDialogClosedBeforeItsTurnIsDropped()
    {
        ToVillage(AtTreeReadItsHint);
        h.Assert(h.Until(() => h.Active("DailyBonusDlg"), 3f), "login bonus");
        // The dialog is closed before the hints reach its turn.
        h.Do("click DailyBonusDlg/CloseButton");
        Assert.Equal(new[] { "Talk with other players here.", "Mission: hunt monsters.", "Open the menu here." }, ReadHints(3));
        // Not seen, so it comes the next time it is asked for.
        Assert.Equal(0, PlayerPrefs.GetInt("TUTO_LoginBonus"));
    }

    // -------- game settings --------

    private void OpenSettings()
    {
        h.Do("send MainSystemDlg OnClickMenuTab");
        h.Do("send MainMenuDlg OnAcionSettingMenu");
    }

    [Fact]
    public void GameSettingsFromTheMainMenuKeepTheOptions()
    {
        ToVillage();
        OpenSettings();
        Assert.True(h.Active("GameSettingsDlg"));
        // h.Show lists the controls with their on or off state; all three start on.
        Assert.Contains("pkBGMSound: on", h.Show());
        Assert.Contains("pkSFXSound: on", h.Show());
        Assert.Contains("pkInviteFriend: on", h.Show());
        Assert.Equal("English", h.Text("GameSettingsDlg/pkLanguageText"));

        h.Do("click GameSettingsDlg/pkBGMSound");
        h.Do("click GameSettingsDlg/pkSFXSound");
        h.Do("click GameSettingsDlg/pkInviteFriend");
        // Each click turns an option off and stores 1 under its key, so 1 here means off.
        Assert.Equal((1, 1, 1), (PlayerPrefs.GetInt("GOpBGMSound"), PlayerPrefs.GetInt("GOpSFXSound"), PlayerPrefs.GetInt("GOpInvFriend")));

        // A refused invitation asks nothing.
        Push("SOCKET_FRIEND_ACCEPT_ACK", "{\"fromunique\":8,\"fromname\":\"Ana\"}");
        // With invitations turned off, the friend packet opens no box.
        h.Wait(1f);
        Assert.False(h.Active("MessageBoxDlg"));

        // A new language is saved and shows after a restart; the texts stay as they are.
        h.Do("send GameSettingsDlg ChangeLanguage 2");
        // Language 2 is stored and shown as Spanish, a message box asks for a restart, and
        // GameClient marks that the language must change.
        Assert.Equal(2, PlayerPrefs.GetInt("GOpLanguage"));
        Assert.Equal("Spanish", h.Text("GameSettingsDlg/pkLanguageText"));
        Assert.Equal("Restart the game to apply.", h.Text("MessageBoxDlg/pkMessageText"));
        Assert.True(GameClient.Instance.IsNeedChangeLanguage());

        // Closed and opened again, it shows what was saved.
        h.Do("send MessageBoxDlg OnOK");
        h.Do("click GameSettingsDlg/CloseButton");
        h.Wait(1f);
        Assert.False(h.Active("GameSettingsDlg"));
        h.Do("send MainMenuDlg OnAcionSettingMenu");
        Assert.True(h.Active("GameSettingsDlg"));
        // Reopened, the dialog reads the stored options: the music shows off.
        Assert.Contains("pkBGMSound: off", h.Show());
        Assert.Equal("Spanish", h.Text("GameSettingsDlg/pkLanguageText"));
    }

    [Fact]
    public void InvitationsComeWhileTheyAreAllowed()
    {
        ToVillage();
        Push("SOCKET_FRIEND_ACCEPT_ACK", "{\"fromunique\":8,\"fromname\":\"Ana\"}");
        // Invitations are on by default, so the packet opens a box.
        h.Assert(h.Until(() => h.Active("MessageBoxDlg"), 3f), "invitation");
        Assert.Equal("Ana is now your friend.", h.Text("MessageBoxDlg/pkMessageText"));
        // OK answers with the inviter the box carried.
        h.Do("send MessageBoxDlg OnOK");
        h.Assert(h.Until(() => h.Sent("SOCKET_FRIEND_MAKE_REQ").Count == 1, 3f), "friend made");
        // OK sends the inviter's unique from the packet, 8.
        Assert.Equal("{\"fromunique\":8}", h.Sent("SOCKET_FRIEND_MAKE_REQ")[0]);
        h.Wait(1f);
        Assert.False(h.Active("MessageBoxDlg"));
    }

    [Fact]
    public void SavedLanguageChoosesTheTextsAtTheNextStart()
    {
        // The language is stored before the start, as if chosen in an earlier run; a full start
        // through login and character creation follows.
        h.Start(() => PlayerPrefs.SetInt("GOpLanguage", 2));
        h.Assert(h.Until(() => h.Active("SystemVersion/ServerArea")), "server list");
        h.Do("click SystemVersion/ServerList[0]");
        h.Assert(h.Until(() => h.InStage<StageLogin>() && h.Active("LoginDlg/pkLoginButton")), "login");
        h.LogIn();
        h.Assert(h.Until(() => h.InStage<StageCreateChar>()), "character creation");
        h.PickRaceAndVocation();
        h.CreateChar("Hero1");
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>()), "Tree of Life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && !h.Active("LoadingDlg")), "village");

        Push("SOCKET_CHATJOIN_ACK", "{\"result\":3,\"charname\":\"Ana\"}");
        // Texts come in Spanish where a Spanish line exists.
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "No se pudo chatear.", 3f), "notice in Spanish");
        // A text without a Spanish line shows in English.
        Push("SOCKET_MAPENTER_KEY_ACK", "{\"result\":5}");
        // This notice follows the Spanish one, in English.
        h.Assert(h.Until(() => h.Text("GeneralNoticeDlg/pkNoticeText") == "You cannot enter this map."), "notice in English");
    }

    [Fact]
    public void NoticeBannerSlidesDownAndItsConfirmRunsTheAction()
    {
        ToVillage();
        // The gate object sits under _CharBase, with its name and number.
        h.Assert(h.Until(() => h.Active("_CharBase/Cave Gate_6")), "the cave gate");
        // Quoted because the object's name has a space.
        h.Do("send \"Cave Gate_6\" OnMouseDown");
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg"), 3f), "notice");
        RectTransform banner = GameStart.Find("NoticeMessageDlg").GetComponent<RectTransform>();
        Assert.Equal("Go to Slime Cave.", h.Text("NoticeMessageDlg/pkNoticeMessage"));
        // It slides one banner height down from where it rests.
        float height = banner.rect.height;
        h.Wait(2f);
        // The last argument is the precision in decimal places.
        Assert.Equal(-height, banner.anchoredPosition.y, 3);

        // Closed, it slides up out of sight and nothing else happens.
        h.Do("send NoticeMessageDlg OnClickClose");
        h.Assert(h.Until(() => !h.Active("NoticeMessageDlg"), 3f), "notice closed");
        // Out of sight means one banner height above zero.
        Assert.Equal(height, banner.anchoredPosition.y, 3);
        h.Wait(1f);
        Assert.True(h.InStage<StageVillage>());
        // A second close does nothing more.
        h.Do("send NoticeMessageDlg OnClickClose");
        Assert.False(h.Active("NoticeMessageDlg"));

        // Confirmed, it takes the character into the dungeon.
        h.Do("send \"Cave Gate_6\" OnMouseDown");
        h.Assert(h.Until(() => h.Active("NoticeMessageDlg"), 3f), "notice again");
        // Confirm hides the banner at once and warps to the gate's map, 10.
        h.Do("send NoticeMessageDlg OnClickConfirm");
        Assert.False(h.Active("NoticeMessageDlg"));
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && !h.Active("LoadingDlg")), "dungeon");
        Assert.Equal(10, GkMapManager.Instance.GetCurrentMapIndex());
    }

    [Fact]
    public void NotifyResultQueuesTheBossNoticesOfARaidDungeon()
    {
        OperatorChar();
        ToVillage();
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        h.Do("type ChatMainDlg/pkChatInput /godun 12");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && !h.Active("LoadingDlg")), "Abyss Lair");
        // A stored try count for map 12, which the boss notice must reset to 0.
        PlayerPrefs.SetInt("BossBattleTryCount12", 3);

        // No boss for 150 s, then the boss is up: two notices, the second waits for the first.
        Push("SOCKET_DUNGEON_RESULT", "{\"result\":0,\"seed\":5,\"rtime\":150,\"cname\":\"Ana\"}");
        // rtime 150 is shown as whole minutes, 150 / 60 = 2.5, cut to 2. The notice names the own
        // character, not the cname in the packet.
        Push("SOCKET_DUNGEON_RESULT", "{\"result\":0,\"seed\":5,\"rtime\":0,\"cname\":\"Ana\"}");
        h.Assert(h.Until(() => h.Active("NotifyResultDlg"), 3f), "notice");
        // On a map with a boss cool time the notice names the player, and the boss tries count again.
        Assert.Equal("Hero1 beat the boss. It comes back in 2 minutes.", h.Text("NotifyResultDlg/pkMessageText"));
        Assert.Equal(0, PlayerPrefs.GetInt("BossBattleTryCount12"));
        float start = Time.time;
        h.Assert(h.Until(() => h.Text("NotifyResultDlg/pkMessageText") == "The boss is here!", 6f), "second notice");
        // The second notice shows 4 to 4.5 s after the first, and both are gone 8.2 to 8.8 s after
        // it.
        Assert.InRange(Time.time - start, 4.0f, 4.5f);
        h.Assert(h.Until(() => !h.Active("NotifyResultDlg"), 6f), "notices closed");
        Assert.InRange(Time.time - start, 8.2f, 8.8f);
    }

    [Fact]
    public void NoBossNoticeOnAnOrdinaryDungeon()
    {
        OperatorChar();
        ToVillage();
        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        h.Do("type ChatMainDlg/pkChatInput /godun 10");
        h.Do("click ChatMainDlg/pkSendButton");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && !h.Active("LoadingDlg")), "Slime Cave");
        // The same packet on map 10 brings no notice.
        Push("SOCKET_DUNGEON_RESULT", "{\"result\":0,\"seed\":5,\"rtime\":150,\"cname\":\"Ana\"}");
        h.Wait(2f);
        Assert.False(h.Active("NotifyResultDlg"));
    }

    // The sounds being made (under the sound root, with their clip) and their volumes.
    private static List<(string clip, float volume)> Sounds()
    {
        // Inactive children are searched too, but only sources that have a clip and whose own
        // object is active are counted.
        return GameStart.Find("_SoundRoot").GetComponentsInChildren<AudioSource>(true).Where(a => a.clip != null && a.gameObject.activeSelf)
            .Select(a => (a.clip.name, a.volume)).ToList();
    }

    [Fact]
    public void SoundOptionsSilenceTheMusicPlayingAndTheMusicToCome()
    {
        ToVillage();
        // A volume over 0.5 marks the music as playing at its set level.
        h.Assert(h.Until(() => Sounds().Any(s => s.clip == "bgm_village" && s.volume > 0.5f), 5f), "village music");

        OpenSettings();
        h.Do("click GameSettingsDlg/pkBGMSound");
        // Turning the music off drops the playing music's volume to 0 at once; turning it on
        // brings it back, which the wait allows for.
        Assert.Equal(0f, Sounds().Single(s => s.clip == "bgm_village").volume);
        h.Do("click GameSettingsDlg/pkBGMSound");
        h.Assert(h.Until(() => Sounds().Single(s => s.clip == "bgm_village").volume > 0.5f, 5f), "music back");

        // Off, the next place's music is not made; effects still are.
        h.Do("click GameSettingsDlg/pkBGMSound");
        h.Assert(h.Until(() => h.Active("_CharBase/Cave Gate_6")), "the cave gate");
        h.Do("send \"Cave Gate_6\" OnMouseDown");
        h.Do("send NoticeMessageDlg OnClickConfirm");
        // The warp effect sounds right after the confirm, before the dungeon loads.
        Assert.Contains(Sounds(), s => s.clip == "sfx_warp");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && !h.Active("LoadingDlg")), "dungeon");
        h.Wait(2f);
        // Music sources may still exist, but none with a volume above 0.
        Assert.DoesNotContain(Sounds(), s => s.clip.StartsWith("bgm_") && s.volume > 0f);
    }

    [Fact]
    public void EffectSoundsOffMakeNoWarpSound()
    {
        ToVillage();
        OpenSettings();
        h.Do("click GameSettingsDlg/pkSFXSound");
        h.Assert(h.Until(() => h.Active("_CharBase/Cave Gate_6")), "the cave gate");
        h.Do("send \"Cave Gate_6\" OnMouseDown");
        h.Do("send NoticeMessageDlg OnClickConfirm");
        // With effects off the warp makes no sound, while the music still plays.
        Assert.DoesNotContain(Sounds(), s => s.clip == "sfx_warp");
        h.Assert(h.Until(() => h.InStage<StageDungeon>() && !h.Active("LoadingDlg")), "dungeon");
        // The dungeon's own music, or (three times in ten) the battle music.
        h.Assert(h.Until(() => Sounds().Any(s => (s.clip == "bgm_dungeon" || s.clip == "bgm_battle0") && s.volume > 0f), 5f), "dungeon music");
    }
}
