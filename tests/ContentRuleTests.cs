/*
 * Checks single rules of content scripts on their own: a private digit split called through
 * reflection, and behaviour at the edges of a face index, a slider value and repeated button
 * presses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ContentRuleTests
{
    [Fact]
    public void SportSplitsTheScoreIntoDigitsMostSignificantFirst()
    {
        // Calls the private coculateNum on a bare component: 0 gives [0] rather than an empty
        // list, and 305 gives [3, 0, 5].
        var split = typeof(sport).GetMethod("coculateNum", BindingFlags.Instance | BindingFlags.NonPublic);
        var game = new GameObject("g").AddComponent<sport>();
        Assert.Equal(new List<int> { 0 }, split.Invoke(game, new object[] { 0 }));
        Assert.Equal(new List<int> { 3, 0, 5 }, split.Invoke(game, new object[] { 305 }));
    }

    [Fact]
    public void HatIgnoresAFaceIndexPastItsFaces()
    {
        App.Start();
        var hat = ContentTests.Download("hat", ContentTests.Hat);
        // Index 2 and then index 3, one past the three faces, leave none of the faces active.
        hat.GetComponent<hat>().onFaceChange(2);
        hat.GetComponent<hat>().onFaceChange(3);
        Assert.DoesNotContain(new[] { "f0", "f1", "f2" }, f => hat.transform.Find("faces/" + f).gameObject.activeSelf);
    }

    [Fact]
    public void SliderTurnsOnTheTogglesBelowItsValueInEighths()
    {
        App.Start();
        var misc = ContentTests.Download("misc", ContentTests.Misc).transform;
        Engine.RunSeconds(0.3f);
        var slider = misc.Find("slider/ui/panel/slider").GetComponent<Slider>();
        var toggles = misc.Find("slider/ui/panel/menu").GetComponentsInChildren<Toggle>();
        // Toggle i is on when i/8 is below the value: 0.126 is just above 0.125, so toggles 0 and
        // 1 are on; a value of 0 turns none on, and 1 turns all eight on.
        slider.value = 0f;
        Assert.DoesNotContain(toggles, t => t.isOn);
        slider.value = 0.126f;
        Assert.Equal(new[] { true, true, false, false, false, false, false, false }, toggles.Select(t => t.isOn));
        slider.value = 1f;
        Assert.All(toggles, t => Assert.True(t.isOn));
    }

    [Fact]
    public void WuKongButtonsToggleByParity()
    {
        App.Start();
        ContentTests.Download("wukong", ContentTests.WuKong);
        var ui = GameObject.Find("UIRoot/Canvas/wukong_ui(Clone)").transform;
        var view = ui.GetComponent<WuKongView>();
        var music = ui.GetComponent<AudioSource>();
        // The music is already playing, so the first press stops it and the second starts it again
        // with the startM sprite; the voice button likewise pauses and then resumes.
        view.OnClickMusic();
        Assert.False(music.isPlaying);
        view.OnClickMusic();
        Assert.True(music.isPlaying);
        Assert.Equal("startM", ui.Find("music").GetComponent<Image>().sprite.name);

        var voice = ui.Find("voice").GetComponent<AudioSource>();
        voice.Play();
        view.OnClickVoice();
        Assert.False(voice.isPlaying);
        Assert.Equal("pauseV", ui.Find("voiceBtn").GetComponent<Image>().sprite.name);
        view.OnClickVoice();
        Assert.True(voice.isPlaying);
    }
}
