/*
 * Counts elapsed recording time on a child Text named "Text" in minutes.seconds form.
 * StartRecording schedules Recording once a second through InvokeRepeating, and StopRecording
 * cancels it and resets both counters and the text. Start must run before either call because it
 * caches the Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalculateTimer : MonoBehaviour
{
    private Text _TimeTxt;
    private int _secondVal;
    private int _minuteVal;
    void Start()
    {
        _TimeTxt = GetBtnObj("Text").transform.GetComponent<Text>();
    }

    public void StopRecording()
    {
        _secondVal = 0;
        _minuteVal = 0;
        _TimeTxt.text = "00.00";
        CancelInvoke("Recording");
    }



    public void StartRecording()
    {
        // A delay of 0 makes the first tick fire at once, so the display reads 00.01 right after
        // starting.
        InvokeRepeating("Recording",0,1);
    }

    private GameObject GetBtnObj(string btn_path)
    {
        var btn = transform.Find(btn_path).gameObject;
        return btn;
    }

    void Recording()
    {
        // Seconds roll over into minutes at 60. Each part below 10 gets a leading zero: 5 min 7 s
        // shows "05.07", and 12 min 45 s shows "12.45".
        _secondVal++;
        if (_secondVal>=60)
        {
            _secondVal = 0;
            _minuteVal++;
        }

        if (_minuteVal<=9)
        {
            if (_secondVal<=9)
            {
                _TimeTxt.text = "0"+_minuteVal.ToString()+".0"+_secondVal.ToString();
            }
            else
            {
                _TimeTxt.text = "0"+_minuteVal.ToString()+"."+_secondVal.ToString();
            }
        }
        else
        {
            if (_secondVal<=9)
            {
                _TimeTxt.text = _minuteVal.ToString()+".0"+_secondVal.ToString();
            }
            else
            {
                _TimeTxt.text = _minuteVal.ToString()+"."+_secondVal.ToString();
            }
        }

    }
}
