using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SimpleLocalization.Models;
using UnityEngine;
using Xunit;

/// <summary>The backup dialogs of the options panel, and the announcements of the first menu visit.</summary>
public class BackupTests : GameTest
{
    [Fact]
    public void BackupSavedAfterBuyingTheEditorRestoresItAndAMissingBackupIsSaid()
    {
        App.UserData.Coins.SetAndSave(100500);
        CustomLevelsManager.SaveLevel(new CustomLevel("Hill"));
        StartToMenu();
        Do("click editorButton", "wait 1", "click okButton", "wait 1");
        Assert.True(App.UserData.GetItemBuyStatus("Level Editor"));
        Assert.Equal(500, App.UserData.Coins.Value);

        // Load (the cancel button) with no backup saved yet.
        Do("click optionsButton", "wait 1", "click backupButton", "wait 1");
        Assert.Contains(Sl.GetValue("BackupDialog"), Screen);
        Do("click cancelButton", "wait 1", "click okButton", "wait 1");
        Assert.Contains(Sl.GetValue("MissedBackupExistDialog"), Screen);
        Do("click okButton", "wait 1");

        Do("click backupButton", "wait 1", "click okButton", "wait 1");
        Assert.Contains(Sl.GetValue("SaveBackupDialog"), Screen);
        Do("click okButton", "wait 1");
        Assert.Single(Directory.GetFiles(Path.Combine(Data, "../../../.."), "*.bak"));

        // The progress is lost, then the backup is loaded and the game starts again from the splash.
        App.UserData.Coins.SetAndSave(0);
        App.UserData.SetAndSaveItemBuyStatus("Level Editor", false);
        Do("click backupButton", "wait 1", "click cancelButton", "wait 1");
        Assert.Contains(Sl.GetValue("LoadBackupDialog"), Screen);
        Do("click okButton", "wait 1");
        Assert.Equal("First", Host.ActiveScene);
        Assert.Equal(500, App.UserData.Coins.Value);
        Assert.True(App.UserData.GetItemBuyStatus("Level Editor"));
        Do("wait 4");
        Assert.Equal("Menu", Host.ActiveScene);
        Assert.DoesNotContain("[editorButton] editorButton (disabled)", Screen);
        Assert.Equal("Hill", Assert.Single(App.CustomLevels).Name);

        // A backup file naming a type that no backup holds is refused before anything is taken from it.
        var other = new Backup(7, 0, 0, 0);
        var replay = new ReplaySystem.Models.Replay(null);
        replay.Events.Add(new ReplaySystem.Models.ReplayEvent(0, "head", "Play", new Version(1, 0)));
        other.Replays.Add("Other", replay);
        using (var file = File.Create(Directory.GetFiles(Path.Combine(Data, "../../../.."), "*.bak")[0]))
            new BinaryFormatter().Serialize(file, other);
        Do("click optionsButton", "wait 1", "click backupButton", "wait 1", "click cancelButton", "wait 1", "click okButton", "wait 1");
        Assert.Equal(500, App.UserData.Coins.Value);
        Assert.Contains(Host.Log, l => l.Contains("A backup holds no System.Version"));
    }

    private const string Notices =
        "[{\"name\":\"gift\",\"header_en\":\"Gift\",\"text_en\":\"Fifty coins for you\",\"reward\":\"50\"},\n" +
        "{\"name\":\"site\",\"text_en\":\"Visit our site\",\"url\":\"http://site.example/\",\"shows\":\"2\"},\n" +
        "{\"name\":\"other\",\"appName\":\"Another Game\",\"text_en\":\"Not for this game\"},\n" +
        "{\"name\":\"late\",\"text_en\":\"For level three players\",\"gameProgress\":\"2\"}]";

    /// <summary>The menu of a new process: its first visit loads the announcements.</summary>
    private static void FirstMenuVisit(string scene)
    {
        typeof(MainMenu).GetField("_firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        typeof(VGNotificate).GetProperty("IsLoading").SetValue(null, false);
        Host.LoadScene(scene);
        // The download runs in real time: frames are stepped slowly until a notice shows.
        for (var i = 0; i < 600 && !MessageBox.IsShowing; i++)
        {
            Host.Step();
            Thread.Sleep(10);
        }
        Do("wait 1");
    }

    [Fact]
    public void DownloadedThenCachedNoticesShowInTurnGiveTheirRewardAndOpenTheirLink()
    {
        // The notice file is served from this machine, as the proxy of the game's own address.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        var requests = new StringBuilder();
        var serving = Task.Run(() =>
        {
            using var client = server.AcceptTcpClient();
            var stream = client.GetStream();
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
                head.Append((char)stream.ReadByte());
            requests.Append(head.ToString().Split("\r\n")[0]);
            var body = Encoding.UTF8.GetBytes(Notices);
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        });
        var proxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
        App.UserData.Coins.SetAndSave(100);
        try
        {
            FirstMenuVisit("First");
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
            server.Stop();
        }
        Assert.True(serving.IsCompletedSuccessfully);
        Assert.Equal("GET http://notifications.example/Notifications/Notifications.txt HTTP/1.1", requests.ToString());

        Assert.Contains("Gift /  / Fifty coins for you", Screen);
        Assert.DoesNotContain("[cancelButton]", Screen);
        Do("click okButton", "wait 1");
        Assert.Equal(150, App.UserData.Coins.Value);
        Assert.Contains("Visit our site", Screen);
        Assert.Contains("[cancelButton]", Screen);
        Do("click cancelButton", "wait 1");
        Assert.False(MessageBox.IsShowing);
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("OpenURL"));

        // The cache is less than a day old: the next first visit reads it, and only the notice not yet done shows.
        FirstMenuVisit("Menu");
        Assert.Contains("Visit our site", Screen);
        Do("click okButton", "wait 1");
        Assert.Contains("OpenURL http://site.example/", Host.Log);
        Assert.False(MessageBox.IsShowing);
        Assert.Equal(150, App.UserData.Coins.Value);
        Assert.Single(Host.Log, l => l.StartsWith("OpenURL"));

        // A day later the download fails: the cached notices show, and the cache and its time are kept.
        var lastLoad = DateTime.Now.AddDays(-2).ToString();
        PlayerPrefs.SetString("VGNotification: Last Load", lastLoad);
        PlayerPrefs.DeleteKey("VGNotification site");
        server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
        server.Stop();
        try
        {
            FirstMenuVisit("Menu");
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
        }
        Assert.Contains("Visit our site", Screen);
        Assert.Equal(Notices, PlayerPrefs.GetString("VGNotification: Loaded Cache"));
        Assert.Equal(lastLoad, PlayerPrefs.GetString("VGNotification: Last Load"));
    }
}
