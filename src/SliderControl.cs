/*
 * Links a slider and eight toggles to body-part models: moving the slider switches toggles on from
 * the first up to its value, and each toggle shows or hides its model. Any change hides two extra
 * models at indexes 8 and 9, which reset shows again. Setup runs 0.3 s after start, and a public
 * method plays the panel's open or close animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SliderControl : MonoBehaviour
{
    public GameObject[] mBodys;//10个部位模型
    private Slider mSlider;
    private float gap = 0;//间距
    private int bodyLength = 0;
    public Toggle[] mToggles;//8个Toggle
    private int currentIndex = 0;//当前Toggle
    private float duration = 1;
    bool isOpen = true;//UI

    // Use this for initialization
    void Start()
    {
        // Listeners are attached only after this delay, so slider or toggle changes in the first
        // 0.3 s do nothing here.
        Invoke("delayInit",0.3f);
    }

    void delayInit()
    {
        bodyLength = mToggles.Length;
        mSlider = this.GetComponentInChildren<Slider>();
        // The slider range per toggle; with 8 toggles it is 0.125.
        gap = 1 / (float)bodyLength;
        mSlider.onValueChanged.AddListener(a => {
            SetSlider();
        });

        // Needs at least eight toggles, and only the first eight get listeners.
        for (int i = 0; i < 8; i++)
        {
            SetDelegate(i);
        }
    }

    /// <summary>
    /// A separate method gives each lambda its own copy of i, so each listener refers to its own
    /// toggle.
    /// </summary>
    void SetDelegate(int i)
    {
        mToggles[i].onValueChanged.AddListener(a => {
            SetSingleshow(mToggles[i].gameObject);
        });
    }

    void SetSlider()
    {
        HideOther(false);
        for (int i = 0; i < mToggles.Length; i++)
        {
            // Toggle i is on when i*gap is below the value; at value 0.3 with gap 0.125, toggles
            // 0, 1 and 2 are on, and at 0 all are off; each change fires that toggle's listener,
            // which updates its model.
            if (gap*i < mSlider.value)
            {
                mToggles[i].GetComponent<Toggle>().isOn = true;
            }
            else
            {
                mToggles[i].GetComponent<Toggle>().isOn = false;
            }
        }
    }

  void SetSingleshow(GameObject sender)
  {
    // Maps toggle names to model indexes, with CT-muscular at 7 and the others at 0 to 6 in the
    // order listed.
    switch (sender.name)
    {
        case "CT-muscular":
            SingleShow(7);
            break;
        case "CT-huxi":
            SingleShow(0);
            break;
        case "CT-linba":
            SingleShow(1);
            break;
        case "CT-miniao":
            SingleShow(2);
            break;
        case "CT-shenjin":
            SingleShow(3);
            break;
        case "CT-guge":
            SingleShow(4);
            break;
        case "CT-xiaohua":
            SingleShow(5);
            break;
        case "CT-xunhuan":
            SingleShow(6);
            break;
        default:
            break;
    }
  }

  void SingleShow(int single)
  {
    HideOther(false);
    // The model at the same index follows the toggle's current state.
    if(mToggles[single].isOn)
    {
      mBodys[single].SetActive(true);
    }else
    {
      mBodys[single].SetActive(false);
    }

  }

    void HideOther(bool isTrue)
    {
        mBodys[8].SetActive(isTrue);
        mBodys[9].SetActive(isTrue);
    }

    public void ResetAll()
    {
        // Every toggle goes on and the slider goes to 1, which hides models 8 and 9; toggle 7 is
        // then switched off, and models 8 and 9 are shown last so they stay visible.
        for (int i = 0; i < mToggles.Length; i++)
        {
            mToggles[i].isOn = true;
        }
        mSlider.value = 1;
        mToggles[7].isOn = false;
      HideOther(true);
      // Resets the third child of this object's grandparent, so the hierarchy layout matters.
      transform.parent.parent.GetChild(2).transform.localScale = Vector3.one;
      transform.parent.parent.GetChild(2).transform.localRotation = Quaternion.identity ;
    }

    public void UIanimation()
    {
        if (isOpen)
        {
            isOpen = false;
            transform.GetChild(1).gameObject.SetActive(false);
            // The clip plays only when this object or a parent has an Animator, and the second
            // child is hidden or shown either way.
            if (gameObject.GetComponentInParent<Animator>())
            {
                gameObject.GetComponentInParent<Animator>().Play("newCTUIclose");
            }
        }else
        {
            isOpen = true;
            transform.GetChild(1).gameObject.SetActive(true);
            if (gameObject.GetComponentInParent<Animator>())
            {
                gameObject.GetComponentInParent<Animator>().Play("newCTUIopen");
            }
        }
    }
}
