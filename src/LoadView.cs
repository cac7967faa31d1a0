/*
 * Pull indicator whose fill follows drag progress. Enabling it resets the text and fill, and
 * reaching full fill switches the text to the release prompt, which stays until the next enable.
 */
using UnityEngine;
using UnityEngine.UI;


public class LoadView : MonoBehaviour {

    [SerializeField] private Image _image;
    [SerializeField] private Text _text;

       
    void OnEnable(){

        _text.text = "下拉更新";
        _image.fillAmount = 0f;
    }

    public void LoadingUpdate(float fill)
    {  
    
        _image.fillAmount = fill;
        if (_image.fillAmount >= 1f)
        {
            _text.text ="松开加载";
            
        }
    }

    public void ShowView()
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);    
        }
    
    }

    public void HideView()
    {
        if (this.gameObject.activeSelf)
        {
             this.gameObject.SetActive(false);   
        }
    }
}
