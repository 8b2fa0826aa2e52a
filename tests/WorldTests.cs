using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>World — store descriptions, notes and the level's sound (INV-14, INV-20, EN-26, EN-27).</summary>
public class WorldTests : HostTest
{
    [Fact]
    public void SelectingAStoreEntryDescribesItAndAnUnknownOneBlanksIt()
    {
        Text choices = null;
        GameObject pistol = null, other = null;
        Load("GameSetup", () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            choices = new GameObject("Choices Selection").AddComponent<Text>();
            pistol = new GameObject("Pistol", typeof(Button), typeof(InventorySelectionChoiceUpdate));
            other = new GameObject("Other", typeof(Button));
            other.AddComponent<InventorySelectionChoiceUpdate>().id = 30;
        });
        EventSystem.current.SetSelectedGameObject(pistol);
        Assert.Equal("Standard handgun with decent stopping power. Uses 9mm parabellum rounds.", choices.text);
        EventSystem.current.SetSelectedGameObject(other);
        Assert.Equal("", choices.text);
    }

    [Fact]
    public void NoteTurnsLineBreakTagsIntoNewLines()
    {
        Note note = null;
        Load("Enkindle", () => (note = new GameObject("Note").AddComponent<Note>()).content = new[] { "Day 3<BR>Rain<BR>again", "End" });
        Assert.Equal(new[] { "Day 3\nRain\nagain", "End" }, note.content);
    }

    [Fact]
    public void RainThundersEveryFortySecondsAndRaisesTheMusic()
    {
        AmbientRain rain = null;
        var thunder = new[] { new AudioClip(), new AudioClip() };
        Load("Enkindle", () =>
        {
            var music = new GameObject("Ambience").AddComponent<AudioSource>();
            music.volume = 0f;
            rain = music.gameObject.AddComponent<AmbientRain>();
            rain.thunder = thunder[0];
            rain.thunder2 = thunder[1];
        });
        Assert.Single(rain.audioSource.oneShots);
        Host.Run(3f);
        Assert.InRange(rain.musicAudioSource.volume, 0.2f, 0.21f);
        Host.Run(37.1f);
        Assert.Equal(2, rain.audioSource.oneShots.Count);
        Assert.All(rain.audioSource.oneShots, c => Assert.Contains(c, thunder));
    }

    [Fact]
    public void AmbienceOffSilencesRainUntilTurnedOnAgain()
    {
        PlayerPrefs.SetInt("ambientAudio.txt", 0);
        AmbientRain rain = null;
        Load("Enkindle", () =>
        {
            var music = new GameObject("Ambience").AddComponent<AudioSource>();
            music.Play();
            rain = music.gameObject.AddComponent<AmbientRain>();
        });
        Assert.False(rain.musicAudioSource.isPlaying);
        Assert.Empty(rain.audioSource.oneShots);
        rain.StartPlaying();
        Assert.True(rain.musicAudioSource.isPlaying && rain.audioSource.isPlaying);
        Assert.Single(rain.audioSource.oneShots);
        rain.StopPlaying();
        Host.Run(41f);
        Assert.False(rain.musicAudioSource.isPlaying || rain.audioSource.isPlaying);
        Assert.Single(rain.audioSource.oneShots);
    }

    [Fact]
    public void OnslaughtMusicStartsSilentAndFadesInAndOut()
    {
        AmbientRain rain = null;
        var songs = new[] { new AudioClip(), new AudioClip() };
        Load("Lab", () => (rain = new GameObject("Ambience", typeof(AudioSource)).AddComponent<AmbientRain>()).onslaughtMusic = songs);
        Assert.Contains(rain.musicAudioSource.clip, songs);
        Assert.True(rain.musicAudioSource.isPlaying);
        Host.Run(1f);
        Assert.Equal(0f, rain.musicAudioSource.volume);
        rain.FadeVolumeIn();
        Host.Run(1f);
        Assert.InRange(rain.musicAudioSource.volume, 0.09f, 0.11f);
        rain.FadeVolumeOut();
        Host.Run(1.1f);
        Assert.True(rain.musicAudioSource.volume <= 0f);
    }

    [Fact]
    public void DangerMusicRisesThenFadesAndStops()
    {
        MonsterMusic danger = null;
        var clips = new[] { new AudioClip(), new AudioClip() };
        Load("Enkindle", () => (danger = new GameObject("Monster Music", typeof(AudioSource)).AddComponent<MonsterMusic>()).music = clips);
        var source = danger.GetComponent<AudioSource>();
        danger.StartRising();
        Assert.Contains(source.clip, clips);
        Assert.True(source.isPlaying);
        Host.Run(1f);
        Assert.InRange(source.volume, 0.38f, 0.42f);
        Host.Run(2f);
        Assert.True(source.volume >= 1f);
        danger.StopRising();
        Host.Run(3f);
        Assert.False(source.isPlaying);
        Assert.Equal(0f, source.volume);
    }

    [Fact]
    public void DangerMusicKeepsQuietWithAmbienceOffAndForGoodOnceTheSirenSounds()
    {
        PlayerPrefs.SetInt("ambientAudio.txt", 0);
        MonsterMusic danger = null;
        GameObject siren = null;
        Load("Enkindle", () =>
        {
            siren = new GameObject("Warning Siren");
            danger = new GameObject("Monster Music", typeof(AudioSource)).AddComponent<MonsterMusic>();
            danger.music = new[] { new AudioClip() };
        });
        var source = danger.GetComponent<AudioSource>();
        danger.StartRising();
        Assert.False(source.isPlaying);
        PlayerPrefs.SetInt("ambientAudio.txt", 1);
        danger.StartRising();
        Object.Destroy(siren);
        Host.Step();
        danger.StartRising();
        Assert.False(source.isPlaying);
    }
}
