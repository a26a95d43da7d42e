/*
 * Displays one continuation task. setData shows the done state through the toggle and by hiding
 * the uncheck mark, fills in the score and label, and picks icons by task type. For dish tasks it
 * looks up the kitchen's essential dish in the game items XML and shows that dish's icon.
 */
using app;
using kitchenLib;
using kitchenLib.uiLib;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Zenject;

namespace Kitchen
{
    public class TaskItemView : MonoBehaviour
    {
        [Inject] private app.ILibrary _library;

        [SerializeField] private Toggle _taskDoneToggle;

        [SerializeField] private Image _unCheckmarkImage;

        [SerializeField] private Image _moneyImage;

        [SerializeField] private Image _dishImage;

        [SerializeField] private Text _earnCountText;

        [SerializeField] private Text _taskLabel;

        private ContinuationTaskData _continuationTaskData;

        public void setData(ContinuationTaskData data)
        {
            _continuationTaskData = data;

            _unCheckmarkImage.gameObject.SetActive(!_continuationTaskData.isTaskDone);
            _taskDoneToggle.isOn = _continuationTaskData.isTaskDone;
            _earnCountText.text = _continuationTaskData.taskScore;
            _taskLabel.text = _continuationTaskData.taskLabel;

            // The clients case only hides the money image and leaves the dish image's enabled
            // state as it was.
            switch (_continuationTaskData.type)
            {
                case ContinuationTaskData.taskType.gold:
                    _moneyImage.enabled = true;
                    _dishImage.enabled = false;
                    break;

                case ContinuationTaskData.taskType.clients:
                    _moneyImage.enabled = false;
                    break;

                case ContinuationTaskData.taskType.dish:
                    _moneyImage.enabled = false;
                    _dishImage.enabled = true;

                    // Finds the items entry whose id equals TKitchen.instance.essentialDishId,
                    // then loads its pic through the library and wraps it with ItemIcon.getIcon.
                    var item = XmlDataAdapter.findChild(Game.instance.gameXML["items"], x => XmlDataAdapter.attrAsInt(x, "id") == TKitchen.instance.essentialDishId);
                    _dishImage.sprite = ItemIcon.getIcon(_library.createObject<Sprite>(XmlDataAdapter.attrAsString(item, "pic")));
                    break;
            }
        }
    }
}
