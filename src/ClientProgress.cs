/*
 * Drives one client's progress widget: a row of hearts showing remaining patience, optional plus
 * and multiple labels, and the item images the client asks for. Clicks reach outside code through
 * the onClick callback. hp_mc_gotoAndStop reads the kitchen's patientGuestsMode flag to choose the
 * heart row, so that flag must be set before hearts are updated.
 */
using kitchenLib;
using UnityEngine;
using UnityEngine.UI;

public class ClientProgress : MonoBehaviour
{
    [HideInInspector] public GameObject hpClip;
    public GameObject usualHearts;
    public GameObject boosterHearts;

    public GameObject[] state;
    public GameObject[] color;

    public GameObject[] hearts;
    public GameObject[] heartsBooster;

    public GameObject lovedMode;

    public Text plus;
    public Text multiple;

    public Image item;
    public Image[] items;
    
    /// <summary>
    /// onClientProgressClick invokes this only when a handler is assigned; with none, a click does
    /// nothing.
    /// </summary>
    public System.Action onClick;

    public int countHeart;

    public void onClientProgressClick()
    {
        if(onClick != null)
        {
            onClick();
        }
    }

    public const string field_plus_text = "plus_text";
    string _plus_text;
    public string plus_text {
        get { return _plus_text; }
        set {
            // The label is updated only on a real change. A null or empty value hides the label
            // rather than showing it blank.
            if(_plus_text != value)
            {
                var oldVal = _plus_text;
                _plus_text = value;

                plus.gameObject.SetActive(!string.IsNullOrEmpty(_plus_text));
                plus.text = _plus_text;
            }
        }
    }

    public const string field_multiple_text = "multiple_text";
    string _multiple_text;
    public string multiple_text {
        get { return _multiple_text; }
        set {
            if (_multiple_text != value) {
                var oldVal = _multiple_text;
                _multiple_text = value;

                multiple.gameObject.SetActive(!string.IsNullOrEmpty(_multiple_text));
                multiple.text = _multiple_text;
            }
        }
    }


    public void hp_mc_toGray()
    {

    }

    public void hp_mc_resetFilter()
    {

    }

    /// <summary>
    /// Shows the first hp hearts and hides the rest. For example, hp 2 with five hearts keeps
    /// indices 0 and 1 visible, hp 0 hides all of them, and hp above the array length shows every
    /// heart.
    /// </summary>
    public void hp_mc_gotoAndStop(int hp)
    {
        countHeart = hp;

        if (TKitchen.instance.patientGuestsMode)
        {
            for (int i = 0; i < heartsBooster.Length; i++)
            {
                heartsBooster[i].SetActive(i < hp);
            }
        }
        else
        {
            for (int i = 0; i < hearts.Length; i++)
            {
                hearts[i].SetActive(i < hp);
            }
        }
        
    }

    public void setItemImage(Sprite sprite)
    {
        setItemImage(item, sprite);
    }

    public void setItemImage(int mcIndex, Sprite sprite)
    {
        setItemImage(items[mcIndex], sprite);
    }

    /// <summary>
    /// SetNativeSize resizes the image to the sprite's pixel size. The image is switched on because
    /// it may have been hidden.
    /// </summary>
    void setItemImage(Image img, Sprite sprite)
    {
        img.sprite = sprite;
        img.SetNativeSize();
        img.gameObject.SetActive(true);
    }


    /// <summary>
    /// Needs a sprite already set in that slot, so check with itemHasImage first.
    /// </summary>
    public string getItemName(int mcIndex)
    {
        return items[mcIndex].sprite.name;
    }

    public bool itemHasImage(int mcIndex)
    {
        return items[mcIndex].sprite != null;
    }

    void OnChanged(string field, object oldVal, object newVal)
    {
        
    }
}
