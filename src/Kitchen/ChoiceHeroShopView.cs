/*
 * View of the hero choice window. It starts from the user's current hero and marks the selected
 * hero's button gray with the active label. On close it returns the selection to the presenter.
 */
using UnityEngine;
using Engine;
using net;
using UnityEngine.UI;
using Gui.Windows;
using Zenject;

namespace Kitchen
{
    public class ChoiceHeroShopView : MonoBehaviour, IWindowView
    {
        [SerializeField] private Button[] _selectButtons;
        [SerializeField] private Text[] _selectTexts;
        [SerializeField] private Material _defaultImageColor;
        [SerializeField] private Material _grayImageColor;


        private uint _currentHeroId;

        ChoiceHeroShopPresenter _presenter;

        public ChoiceHeroShopView()
        {

        }



        public GameObject getGameObject()
        {
            return gameObject;
        }



        public void init(IWindowPresenter presenter)
        {
            _presenter = (ChoiceHeroShopPresenter) presenter;


            _currentHeroId = app.Game.instance.user.hero;

            updateContent();

        }

        public void selectHero(int heroID)
        {
            // heroID must be non-negative, because it is parsed as an unsigned value.
            _currentHeroId = uint.Parse(heroID.ToString());
            updateContent();
        }

        private void updateContent()
        {
            for (uint i = 0; i < _selectButtons.Length; i++)
            {
                // Button index i stands for hero id i + 2, so hero 3 marks button 1. For id 0 or 1
                // the unsigned subtraction wraps around, and no button is marked.
                bool isPressed = i == _currentHeroId - 2;
                _selectButtons[i].image.material = isPressed ? _grayImageColor : _defaultImageColor;
                _selectTexts[i].material = isPressed ? _grayImageColor : _defaultImageColor;

                _selectTexts[i].text = isPressed ?  app.Game.instance.getText("HERO_CHOICE_BTN_ACTIVE") : app.Game.instance.getText("HERO_CHOICE_BTN_NORMAl");
            }
        }


        public void closePressed()
        {
            _presenter.closePressed(_currentHeroId);
        }

    }
}
