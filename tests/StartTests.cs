using Xunit;

// The way from the logo to the village, driven as the start does (GameHarness), one test a step, with the error
// paths of each step.
public class StartTests : IDisposable
{
    private readonly GameHarness h = new GameHarness();

    public void Dispose()
    {
        h.Dispose();
    }

    [Fact]
    public void IntroPlaysTheLogoAndMovesToTheSystemCheck()
    {
        h.Start();
        h.Assert(h.Until(() => h.InStage<StageIntro>()), "intro");
        h.Assert(h.Until(() => h.Active("FadeLogo/GameTitleImage"), 10f), "game title");
        h.Assert(h.Until(() => h.InStage<StageSystemCheck>(), 15f), "system check");
    }

    [Fact]
    public void MaintenanceShowsItsTextAndStops()
    {
        h.ChangePatchFile("andapp/1.0.1/patchinfo.txt", "status=0\r\ntime=0", "status=1\r\ntime=9");
        h.Start();
        h.Assert(h.Until(() => h.Active("SystemVersion/MaintenanceBG")), "maintenance");
        Assert.Contains("Server may be opened at 9:00 (UTC).", h.Text("SystemVersion/MaintenanceText"));
        h.Wait(3f);
        Assert.Empty(h.Server.Received);
        Assert.Equal("Wait for completion.", h.Text("SystemLoad/SystemStatus"));
    }

    [Fact]
    public void AnotherAppVersionShowsTheUpdateAlertAndStops()
    {
        h.ChangePatchFile("andapp/1.0.1/patchinfo.txt", "appver=1.0.1", "appver=1.0.2");
        h.SeedInstalledPackage(10000);
        h.Start();
        h.Assert(h.Until(() => h.Active("SystemVersion/MaintenanceBG")), "update alert");
        h.Wait(3f);
        Assert.Equal("Wait for completion.", h.Text("SystemLoad/SystemStatus"));
        // The text tables load later in the check, so the alert shows its text key.
        Assert.Equal("updateapp", h.Text("SystemVersion/MaintenanceText"));
    }
}
