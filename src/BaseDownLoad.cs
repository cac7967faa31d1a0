/*
 * Holds the settings for one asset-bundle download: the URL name, bundle type and recognize type,
 * plus the loaded AssetBundle, an update flag and success and failure callbacks. Values can be set
 * through the three-argument constructor, through SetDownloadInfo after the empty constructor, or
 * one at a time through the properties. The class only stores these values.
 */
using UnityEngine;

/// <summary>
/// base下载ar的类，ar的每个下载类都继承该类 
/// </summary>
public class BaseDownLoad {

    private MelroliaEmnu.AppRecongnizeType _recongnizeType;
    private MelroliaEmnu.AppLoadingBundleType _bundleType;
    private AssetBundle m_assetBundle;

    private string down_load_url_name;

    //是否需要更新目前资源
    public bool needUpdate;
    public System.Action FailDownloadCallback;
    public System.Action SuccessDownloadCallback;

    /// <summary>
    /// Fills the same three fields as SetDownloadInfo; the bundle, flag and callbacks stay unset.
    /// </summary>
    public BaseDownLoad(string down_load_url_name, MelroliaEmnu.AppLoadingBundleType _bundleType, MelroliaEmnu.AppRecongnizeType _recongnizeType)
    {
        this.down_load_url_name = down_load_url_name;
        this._bundleType = _bundleType;
        this._recongnizeType = _recongnizeType;
    }

    public BaseDownLoad()
    {

    }

    public MelroliaEmnu.AppRecongnizeType recongnizeType
    {
        get
        {
            return _recongnizeType;
        }

        set
        {
            _recongnizeType = value;
        }
    }

    public MelroliaEmnu.AppLoadingBundleType bundleType
    {
        get
        {
            return _bundleType;
        }

        set
        {
            _bundleType = value;
        }
    }

    public AssetBundle M_assetBundle
    {
        get
        {
            return m_assetBundle;
        }

        set
        {
            m_assetBundle = value;
        }
    }

    public string Down_load_url_name
    {
        get
        {
            return down_load_url_name;
        }

        set
        {
            down_load_url_name = value;
        }
    }

    /// <summary>
    /// Overwrites all three settings at once, for instances made with the empty constructor or
    /// reused.
    /// </summary>
    public void SetDownloadInfo(string down_load_url_name, MelroliaEmnu.AppLoadingBundleType _bundleType, MelroliaEmnu.AppRecongnizeType _recongnizeType)
    {
        this.down_load_url_name = down_load_url_name;
        this._bundleType = _bundleType;
        this._recongnizeType = _recongnizeType;
    }
}
