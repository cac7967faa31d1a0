using UnityEngine;
using UnityEngine.UI;

public class WuKongView : MonoBehaviour {
    /// <summary>
    /// 音乐关闭图片 
    /// </summary>
    [SerializeField] private Sprite _stopMusic = null;
    /// <summary>
    /// 音乐开启图片 
    /// </summary>
    [SerializeField] private Sprite _startMusic = null;
    /// <summary>
    /// 声音关闭图片 
    /// </summary>
    [SerializeField] private Sprite _pauseVoice = null;
    /// <summary>
    /// 声音开启图片 
    /// </summary>
    [SerializeField] private Sprite _startVoice = null;
    /// <summary>
    /// 音乐资源
    /// </summary>
    [SerializeField] private AudioSource _audio = null;
    /// <summary>
    /// 声音资源 
    /// </summary>
    [SerializeField] private AudioSource _voice = null;
    /// <summary>
    /// 音乐开关按钮
    /// </summary>
    public Image music_btn;
    /// <summary>
    /// 声音开关按钮
    /// </summary>
    public Image voice_btn;
    /// <summary>
    /// 悟空信息界面
    /// </summary>
    public GameObject wukongPanel;

    /// <summary>
    /// 状态，1：正常音乐模式；2：停止背景音乐
    /// </summary>
    int state = 1;
    /// <summary>
    /// 状态，1：正常声音播放；2：停止播放
    /// </summary>
    int voicestate = 1;

    /// <summary>
    /// 信息界面状态，奇数：隐藏；偶数：显示
    /// </summary>
    int infostate = 1;

    /// <summary>
    /// 停止背景音乐播放
    /// </summary>
    public void OnClickMusic () {
        // The parity of state drives the toggle: even means paused and odd means playing. It
        // starts at 1, so the first tap pauses.
        state++;
        if (state % 2 == 0) {
            _audio.Pause();
            music_btn.sprite = _stopMusic;
        } else {
            _audio.UnPause();
            music_btn.sprite = _startMusic;
        }
    }

    /// <summary>
    /// 暂停音乐
    /// </summary>
    public void PauseMusic() {
        if (_audio.isPlaying) {
            _audio.Pause();
            music_btn.sprite = _stopMusic;
            // Bumping state keeps its parity in step with the pause, so the next music tap resumes
            // instead of pausing again. This happens only when music was actually playing.
            state++;
        }
    }

    /// <summary>
    /// 显示或隐藏悟空信息界面
    /// </summary>
    public void OnClickInfo () {
        // infostate starts at 1 (hidden), and each tap flips its parity. Hiding goes through
        // HideAni, so the voice stops and the "back" animation finishes before the panel is
        // deactivated.
        infostate++;
        if (infostate % 2 == 0) {
            if (!wukongPanel.activeSelf) {
                wukongPanel.SetActive(true);
            }
        } else {
            wukongPanel.GetComponent<WuKongImager>().HideAni();
        }
    }
    /// <summary>
    /// 点击跳转购买链接 
    /// </summary>
    public void OnClickNet () {
        Application.OpenURL("https://shop.example/item.htm?id=100001");
    }

    /// <summary>
    /// 播放悟空语音说明
    /// </summary>
    public void PlayVoice () {
        // Background music is paused before the narration so the two do not overlap. StopVoice
        // does not resume it; only the music button does.
        PauseMusic();
        _voice.Play();
        Debug.LogFormat("播放 {0}" , _voice.isPlaying); 
    }

    /// <summary>
    /// 停止悟空语音说明
    /// </summary>
    public void StopVoice () {
        _voice.Stop();
        // A stopped narration is no longer paused, so the voice toggle starts over as playing.
        voicestate = 1;
        voice_btn.sprite = _startVoice;
        Debug.LogFormat("停止 {0}" , _voice.isPlaying); 
    }

    /// <summary>
    /// 点击控制声音启停 
    /// </summary>
    public void OnClickVoice () {
        // This uses the same parity scheme as music: the first tap pauses the narration and the
        // next one unpauses it.
        voicestate++;
        if (voicestate % 2 == 0) {
            _voice.Pause();
            voice_btn.sprite = _pauseVoice;
        } else {
            _voice.UnPause();
            voice_btn.sprite = _startVoice;
        }
    }
}
