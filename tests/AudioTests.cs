/*
 * Checks AudioManager against a small sound table. A sound marked clientOnly plays only for the
 * local player's info. Ducking lowers the volume on a racer's own source when the sound is for
 * someone else. A plain Play resets any random pitch. A second manager removes itself. A scene
 * load stops every sound that is not persistent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AudioTests : EngineTest
{
    static AudioManager MakeAudio()
    {
        return Builder.Make<AudioManager>("Audio", a => a.sounds = new[]
        {
            new Sound { name = "Click", volume = 0.8f },
            new Sound { name = "Step", volume = 0.8f, clientOnly = true },
            new Sound { name = "Hit", volume = 0.8f, nonClientDucking = true },
            new Sound { name = "MenuMusic", persistent = true, loop = true },
        });
    }

    [Fact]
    public void SoundsPlayByNameWithThePerPlayerRules()
    {
        AudioManager audio = MakeAudio();
        Sound click = audio.sounds[0], step = audio.sounds[1];
        PlayerInfo client = Info(PhotonNetwork.player), bot = Info(new PhotonPlayer(false, -1, "Momo"));
        var own = new GameObject("Racer").AddComponent<AudioSource>();

        audio.Play("Step", bot);
        Assert.False(step.source.isPlaying);
        audio.Play("Step", client);
        Assert.True(step.source.isPlaying);
        audio.Play("Hit", own, bot);
        // Hit is nonClientDucking and is played for a bot on the racer's own source, so its 0.8
        // volume is halved to 0.4.
        Assert.Equal(0.4f, own.volume, 4);
        Assert.True(own.isPlaying);

        audio.PlayRandomPitch("Click", 1.5f, 1.5f);
        Assert.Equal(1.5f, click.source.pitch);
        audio.Play("Click");
        // PlayRandomPitch with equal bounds pins the pitch to 1.5, and the following plain Play
        // sets it back to 1.
        Assert.Equal(1f, click.source.pitch);
        Assert.True(click.source.isPlaying);
    }

    [Fact]
    public void TheThemeIsNotRestartedAndASceneChangeStopsWhatIsNotPersistent()
    {
        AudioManager audio = MakeAudio();
        AudioManager second = MakeAudio();
        Engine.Step(Frame);
        // One frame is enough for the later manager to destroy itself, because an instance already
        // exists.
        Assert.True(second == null);
        Assert.Same(audio, AudioManager.instance);

        Sound click = audio.sounds[0], music = audio.sounds[3];
        audio.PlayMenuTheme();
        music.source.volume = 0.3f;
        audio.PlayMenuTheme();
        // The second PlayMenuTheme leaves the running music alone, so a volume changed in between
        // survives.
        Assert.Equal(0.3f, music.source.volume);

        audio.Play("Click");
        SceneManager.LoadScene("Next");
        Engine.Step(Frame);
        Assert.False(click.source.isPlaying);
        Assert.True(music.source.isPlaying);
    }
}
