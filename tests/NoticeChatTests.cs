using System.Text.Json;
using SPPacket;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Chat, notices, system screens, the tutorial and the game settings, driven from the village as the start reaches it.
public class NoticeChatTests : IDisposable
{
    private readonly GameHarness h = new GameHarness();
    private readonly ITestOutputHelper o;

    public NoticeChatTests(ITestOutputHelper o) { this.o = o; }

    public void Dispose()
    {
        h.Dispose();
    }

    // From the login through the character creation and the Tree of Life into the village, its loading page closed.
    private void ToVillage()
    {
        h.ToLogin();
        h.LogIn();
        h.Assert(h.Until(() => h.InStage<StageCreateChar>()), "character creation");
        h.Do("send CreateSelect StartSelect");
        h.Do("send CreateSelect SelectRace pkRaceArea/human");
        h.Do("send CreateSelect SelectVocation pkVocationArea/Swordman");
        h.Wait(2f);
        h.Do("type CreateSelect/pkCharName Hero1");
        h.Do("click CreateSelect/pkCreateButton");
        h.Assert(h.Until(() => h.InStage<StageTreeOfLife>() && h.Text("InitCharInfoDlg/pkCharName").Length > 0), "Tree of Life");
        h.Do("send TreeOfLifeEvent OnGoToVillage");
        h.Assert(h.Until(() => h.InStage<StageVillage>() && h.Sent("SOCKET_USER_LOGIN_REQ").Count > 0), "village");
        h.Assert(h.Until(() => !h.Active("LoadingDlg")), "loading page closed");
    }

    // The start's character with operator level 2, who may use the chat commands.
    private void OperatorChar()
    {
        h.SetReplies("SOCKET_LOAD_CHAR_REQ", "{\"result\":5,\"loginkey\":\"L1\"}",
            "{\"result\":0,\"ssid\":1,\"usid\":1,\"unique\":7,\"cid\":501,\"loginkey\":\"L1\",\"cakey\":\"C1\",\"name\":\"Hero1\",\"kind\":1,\"oplevel\":2,\"clevel\":1,\"cstr\":13,\"cdex\":10,\"cphy\":11,\"cint\":5,\"cluc\":7,\"chp\":180,\"cmp\":60,\"crystal\":20,\"gold\":1500,\"voc\":\"Swordman\",\"ctry\":\"US\"}");
    }

    // A packet the server sends on its own (an SPacket event), with its id.
    private void Push(string name, string pdata)
    {
        h.Server.Push("SPacket", name, pdata, (long)Enum.Parse<PID.eSOCKET_PacketID>(name));
    }

    private static JsonElement Json(string text)
    {
        return JsonDocument.Parse(text).RootElement;
    }

    // The texts of the active lines (clones of the template line) under a dialog, in order.
    private static List<string> Lines(string dialog)
    {
        GameObject go = GameStart.Find(dialog);
        return go.GetComponentsInChildren<UnityEngine.UI.Text>(false).Where(t => t.name.EndsWith("(Clone)")).Select(t => t.text).ToList();
    }

    // -------- chat --------

    [Fact]
    public void ChatMainShowsTheVillageLinesAndSendsTheTypedText()
    {
        ToVillage();
        Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":6,\"charname\":\"Ana\",\"chatmsg\":\"Hello village\"}");
        h.Assert(h.Until(() => Lines("ChatSimpleDlg").Contains("[Ana] : Hello village"), 3f), "chat line");

        h.Do("send ChatSimpleDlg OnClickShowChatMain");
        Assert.True(h.Active("ChatMainDlg"));
        Assert.Equal("[Ana] : Hello village", Lines("ChatMainDlg").Last());
        h.Do("type ChatMainDlg/pkChatInput Hi all");
        h.Do("click ChatMainDlg/pkSendButton");

        h.Assert(h.Until(() => h.Sent("SOCKET_CHAR_CHAT_REQ").Count == 2, 3f), "chat sent");
        JsonElement sent = Json(h.Sent("SOCKET_CHAR_CHAT_REQ").Last());
        Assert.Equal((6, "west", "Hero1", "Hi all"), (sent.GetProperty("chatmode").GetInt32(), sent.GetProperty("village").GetString(), sent.GetProperty("charname").GetString(), sent.GetProperty("chatmsg").GetString()));
        Assert.Equal("", GameStart.Find("ChatMainDlg/pkChatInput").GetComponent<UnityEngine.UI.InputField>().text);
        // The server's echo comes back as a line.
        Push("SOCKET_CHAR_CHAT_ACK", "{\"chatmode\":6,\"charname\":\"Hero1\",\"chatmsg\":\"Hi all\"}");
        h.Assert(h.Until(() => Lines("ChatMainDlg").Last() == "[Hero1] : Hi all", 3f), "own line");
    }
}
