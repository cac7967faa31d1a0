/*
 * Checks app start-up: the navigation, top bar and home pages open under UIRoot/Canvas, catalog
 * counts load, the managers persist, and the first-launch version check writes firstloading,
 * opening the update page only when the served version is newer.
 */
using System.Linq;
using GarlaLia;
using Stubs;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensTheHomePagesReadsTheCatalogAndKeepsTheManagers()
    {
        App.Start();

        Assert.True(App.IsOpen<NavigationView>());
        Assert.True(App.IsOpen<NavigationTopView>());
        Assert.True(App.IsOpen<HomeView>());
        Assert.Same(GameObject.Find("UIRoot/Canvas").transform, App.Page<HomeView>().transform.parent);
        Assert.Equal(4, GloabalDataManager.dagwWebCount["Cultural_Relic"]);
        // Counts DontDestroyOnLoad log lines, leaving out image target clones, and expects four.
        Assert.Equal(4, Engine.Logs.Count(l => l.message.StartsWith("[Engine] DontDestroyOnLoad") && !l.message.EndsWith("ImageTarget(Clone)")));
        Assert.NotNull(ARManager.Instance);
        Assert.NotNull(AppUIManager.Instance);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void NewerServerVersionOpensTheUpdatePageOnFirstLaunch()
    {
        // Fresh is used instead of Start so the custom AppVersion.xml is served before MainApp
        // loads.
        App.Fresh();
        App.Serve("updates.example/AppVersion.xml", "<version><versionNumber>1.2</versionNumber><androidUrl>http://updates.example/app.apk</androidUrl></version>");
        Engine.LoadScene("MainApp");

        Assert.True(App.Run(() => PlayerPrefs.HasKey("firstloading")));
        Assert.True(App.IsOpen<UpVersionTipPage>());
        // With version 1.2 served the key holds 12, where the same-version test expects 10.
        Assert.Equal(12, PlayerPrefs.GetInt("firstloading"));
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void SameServerVersionOnlyRecordsTheFirstLaunch()
    {
        App.Start();

        Assert.True(App.Run(() => PlayerPrefs.HasKey("firstloading")));
        Assert.False(App.IsOpen<UpVersionTipPage>());
        Assert.Equal(10, PlayerPrefs.GetInt("firstloading"));
    }
}
