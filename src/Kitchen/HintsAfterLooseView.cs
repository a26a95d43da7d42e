/*
 * Popup view that keeps the presenter given to init, fills its picture and text in Start and
 * forwards ClosePopup to the presenter. init must run before Start.
 */
using Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Kitchen
{
    public class HintsAfterLooseView : MonoBehaviour, IWindowView
    {
        public Image MainImage;
        public Text MainText;
        public Sprite[] FBHints;
        private HintsAfterLoosePresenter _presenter;

        public GameObject getGameObject()
        {
            return this.gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            this._presenter = (HintsAfterLoosePresenter)presenter;
        }

        public void ClosePopup()
        {
            this._presenter.closePressed();
        }

        private void Start()
        {
            // The picture id chooses a sprite by index, so "2" selects FBHints[2]. A non-numeric
            // id or an index out of range throws.
            MainImage.sprite = FBHints[int.Parse(_presenter.GetPicID())];
            MainText.text = _presenter.GetText();
        }
    }
}
