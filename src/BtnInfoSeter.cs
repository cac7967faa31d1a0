/*
 * Switches a button between a normal and a selected look. Its own Image and the first child Text
 * are found once in Awake, and a missing one is logged as an error.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnInfoSeter : MonoBehaviour {

	public Color _normalTexColor;
	public Color _normalImgColor;
	public Color _selectColor;
	Image _btn_img;
	Text _btn_txtname;

    public bool isSetImgColor ;

	void Awake()
	{
		_btn_img = this.transform.GetComponent<Image> ();
		_btn_txtname = this.transform.GetComponentInChildren<Text> ();

		if (_btn_img == null) {
			Debug.LogErrorFormat ("Button {0} image  is null",this.gameObject.name);
		}
		if (_btn_txtname == null) {
			Debug.LogErrorFormat ("Button {0} Text name  is null",this.gameObject.name);
		}

	}

	/// <summary>
	/// Index 0 applies the normal colours and any other value applies _selectColor. The Image is
	/// recoloured only when isSetImgColor is true, while the Text is always recoloured.
	/// </summary>
	public   void SetBtnColorState( int index)
	{
		if (index == 0) {
            if (isSetImgColor)
            {
                _btn_img.color = _normalImgColor;

            }
			_btn_txtname.color = _normalTexColor;
		} else
		{
            if (isSetImgColor)
            {
                _btn_img.color = _selectColor;
            }
			_btn_txtname.color = _selectColor;      
        }
	}
}
