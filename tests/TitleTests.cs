/*
 * Drives the title screen and the save flow with scripted Session commands ("wait", "tap",
 * "show"), then checks panels, audio and saved player data. The first test follows the logo, the
 * title fade-ins, the start tap and the scene change to Lobby. The second shows that a session
 * reopened on the same data path reads back what the previous one saved, and that an older save's
 * key is carried over to the current one.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests {
    [Fact]
    public void TitleShowsLogoThenTwoTapsSkipTheIntroAndEnterTheLobby() {
        using var s = new Session();
        var title = Session.Find<TitleManager>();
        var audio = Session.Find<AudioManager>();

        // A tap during the logo leaves the logo panel up; the title panel takes over only after
        // another 0.6 seconds.
        s.Run("wait 1", "tap 0 0");
        Assert.True(title.logoPanel.activeSelf);
        Assert.False(title.TitlePanel.activeSelf);

        s.Run("wait 0.6");
        Assert.False(title.logoPanel.activeSelf);
        Assert.True(title.TitlePanel.activeSelf);
        Assert.Equal("Title", audio.BGMAudio.clip.name);
        Assert.True(audio.BGMAudio.isPlaying);

        s.Run("tap 0 0");                       // before the data is ready: dropped
        Assert.Equal(0f, title.DragonEye.color.a);
        Assert.DoesNotContain("TOUCH TO START", s.Run("show"));

        s.Run("wait 0.5", "tap 0 0");           // skips the fade-ins to their end
        Assert.Equal(Color.white, title.DragonEye.color);
        Assert.Equal(Color.white, title.TitleLogoImage.color);
        Assert.True(title.TitleLogoImage.gameObject.activeSelf);
        Assert.Contains("TouchToStartText: TOUCH TO START", s.Run("show"));

        s.Run("tap 0 0");
        Assert.Equal("UI_GAME_START", audio.SFXAudio.oneShots[^1].name);
        s.Run("wait 1");
        // One second after the start tap the screen panel is about half faded in, and the scene is
        // still Title until 1.1 more seconds pass.
        Assert.InRange(title.ScreenPanel.color.a, 0.4f, 0.6f);
        Assert.Contains("scene: Title", s.Run("show"));
        s.Run("wait 1.1");
        Assert.Contains("scene: Lobby", s.Run("show"));
        Assert.True(Session.Find<AudioManager>() != null, "AudioManager lives on across scenes");
        Assert.True(Session.Find<GameParameter>() != null, "GameParameter lives on across scenes");
    }

    [Fact]
    public void FirstRunGrantsStartingAssetsAndASecondRunReadsBackTheSaves() {
        string path;
        using (var first = new Session()) {
            path = first.DataPath;
            var data = GameParameter.Instance.playerData;
            Assert.Equal(5000, (int)data.Coin);
            Assert.Equal(50, (int)data.Diamond);
            data.Coin = 1234;                   // saved when the app quits
        }
        // Passing the first session's path makes this session load the Coin value that was saved
        // when the first one was disposed.
        using (var second = new Session(path)) {
            var data = GameParameter.Instance.playerData;
            Assert.Equal(1234, (int)data.Coin);
            Assert.Equal(50, (int)data.Diamond);
        }
        // A fresh empty directory ensures the older save is the only data this session can load.
        path = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        File.WriteAllText(Path.Combine(path, "PlayerPrefs.json"), "{\"MKPetOwnData\":262144}");   // an older save's partner
        using (var older = new Session(path)) {
            Assert.True(GameParameter.Instance.playerData.IsOwnPet(18));
            PlayerPrefs.Reload();                                   // the app killed before it saves
            // Reload drops anything held only in memory, so this value must already be stored
            // under the new key when loading finishes.
            Assert.Equal(262144, PlayerPrefs.GetInt(GameParameter.PetDataName + "_0"));
        }
    }
}
