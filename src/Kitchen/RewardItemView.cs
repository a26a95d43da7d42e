/*
 * Shows one reward as its amount and an icon chosen by reward type, then plays the money pickup
 * sound on each setData call. Energy, gold, keys and money use sprites set in the inspector. Items
 * load the sprite named by the "pic" attribute of the reward item's XML through the injected
 * library.
 */
namespace Kitchen {
    using kitchenLib.uiLib;

    using UnityEngine;
    using UnityEngine.UI;

    public class RewardItemView : MonoBehaviour {
        [SerializeField] Text _counterText;
        [SerializeField] Image _itemImage;
        [SerializeField]
        private Sprite _energySprite;
        [SerializeField] private Sprite _goldSprite;
        [SerializeField] private Sprite _keysSprite;
        [SerializeField] private Sprite _moneySprite;

        [Zenject.Inject]
        private app.ILibrary _library;
        [Zenject.Inject]
        private readonly utils.TSounds _tSounds;

        private RewardData _rewardData;
        public RewardData rewardData {
            get { return _rewardData; }
        }

        public void setData(RewardData data) {
            _rewardData = data;
            _counterText.text = _rewardData.amount.ToString();
            // A type not in this switch keeps the sprite from the previous binding.
            switch (_rewardData.type)
            {
                case RewardData.RewardType.Energy:
                    _itemImage.sprite = _energySprite;
                    break;
                case RewardData.RewardType.Gold:
                    _itemImage.sprite = _goldSprite;
                    break;
                case RewardData.RewardType.Keys:
                    _itemImage.sprite = _keysSprite;
                    break;
                case RewardData.RewardType.Money:
                    _itemImage.sprite = _moneySprite;
                    break;
                case RewardData.RewardType.Item:
                    _itemImage.sprite = ItemIcon.getIcon(_library.createObject<Sprite>(utils.XmlDataAdapter.attrAsString(_rewardData.rewardItem.xml, "pic")));
                    break;
            }
            
            // The sound plays on every binding, so rebinding the same row plays it again.
            _tSounds.PlaySound(sound.SoundConstants.MONEY_PICKUP);
        }
    }
}
