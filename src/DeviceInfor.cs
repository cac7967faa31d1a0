/*
 * Drives a status bar that shows the clock, the battery level and the network type.
 * StartMonitorDev schedules UpdateDeviceInfo once a second with InvokeRepeating, and
 * StopMonitorDev cancels it. Start must first find the child objects by path, because the update
 * uses them without checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class DeviceInfor : MonoBehaviour
{
    private GameObject _sigNetImg;
    private GameObject _sigWifiImg;
    private GameObject _sigErrImg;
    private Text _timeTxt;
    private Text _electricTxt;
    private Image _electricImg;
    void Start()
    {
        _sigNetImg = GetBtnObj("SigNet_Img");
        _sigWifiImg = GetBtnObj("SigWifi_Img");
        _sigErrImg = GetBtnObj("SigErr_Img");
        _timeTxt = GetBtnObj("TimeText").GetComponent<Text>();
        _electricTxt = GetBtnObj("Electric_Img/ElectricText").GetComponent<Text>();
        _electricImg = GetBtnObj("Electric_Img/ElectricBar").GetComponent<Image>();
    }

    private GameObject GetBtnObj(string btn_path)
    {
        var btn = transform.Find(btn_path).gameObject;
        return btn;
    }


    public void StartMonitorDev()
    {
        InvokeRepeating("UpdateDeviceInfo",0,1);
    }

    public void StopMonitorDev()
    {
        CancelInvoke("UpdateDeviceInfo");
    }

    void UpdateDeviceInfo()
    {
        // batteryLevel is a 0 to 1 fraction, so 0.5 prints "50%". The same fraction drives the
        // bar's fillAmount below.
        _electricTxt.text = (SystemInfo.batteryLevel*100)+"%";
        // Only the minute is zero-padded, so 9:05 shows "9:05" and the hour never gets a leading
        // zero.
        int minute = (System.DateTime.Now.Minute);
        string minuteStr;
        if (minute<10)
        {
            minuteStr = "0"+minute;
        }
        else
        {
            minuteStr = minute.ToString();
        }
        _timeTxt.text = System.DateTime.Now.Hour + ":" +minuteStr;
        _electricImg.fillAmount = SystemInfo.batteryLevel;
        // Each branch leaves exactly one of the three signal icons active. Together they cover all
        // three NetworkReachability values.
        if (Application.internetReachability==NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            _sigNetImg.SetActive(true);
            _sigWifiImg.SetActive(false);
            _sigErrImg.SetActive(false);
        }
        if (Application.internetReachability==NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            _sigWifiImg.SetActive(true);
            _sigNetImg.SetActive(false);
            _sigErrImg.SetActive(false);
        }
        if (Application.internetReachability==NetworkReachability.NotReachable)
        {
            _sigErrImg.SetActive(true);
            _sigNetImg.SetActive(false);
            _sigWifiImg.SetActive(false);
        }
    }
}
