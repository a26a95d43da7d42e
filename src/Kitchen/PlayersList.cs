/*
 * Fills a scroll view with one row per rating entry, assigning places with ties and scrolling so
 * the current player's row is in view. init stores the entries and scroll rect. sortScroll then
 * writes a place "p" into each entry, creates a SinglePlayer row for it and finally offsets the
 * content.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Social;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Kitchen
{
public class PlayersList : MonoBehaviour
{
	[Inject]
	private ISocialNetwork _socialNetwork;

    [SerializeField]
    private GameObject _itemPrefab = null;

    private ScrollRect _myScrollRect;
    private List<SinglePlayer> _playerItems;
    private List<JsonData> _playersList;
    private int ITEM_COUNT = 5;


    public void init(List<JsonData> playersList, ScrollRect myScrollRect)
    {
        _myScrollRect = myScrollRect;
        _playersList = playersList;

        sortScroll();
    }
	
	//сортировка рейтинга
	private void sortScroll(){
		_playerItems = new List<SinglePlayer>();
        int correctIndex = 0;
        int nextPlaceChangeCoeff = 0;
		int currentPlace = 0;
        // Entries must already be sorted by score "s" from high to low; equal scores share a place
        // and the next lower score skips the shared slots, so scores 100, 90, 90, 80 become places
        // 1, 2, 2, 4.
        for (int i = 0; i < _playersList.Count; i++)
        {
			if (i == 0 || int.Parse(_playersList[i]["s"].ToString()) < int.Parse(_playersList[i - 1]["s"].ToString()))
			{
				currentPlace += nextPlaceChangeCoeff + 1;
				_playersList[i]["p"] = currentPlace;
				nextPlaceChangeCoeff = 0;
			}
			else
			{
				_playersList[i]["p"] = currentPlace;
				nextPlaceChangeCoeff++;
			}
        }
			
             
            for (int i = 0; i < _playersList.Count; i++)
            {
                // correctIndex is the player's position plus one, or their place when it exceeds
                // the entry count; when the player is absent it stays 0 and no scroll happens.
                if (_playersList[i]["u"].ToString() == _socialNetwork.getUserId())
                    correctIndex = i + 1;

                if (_playersList[i]["u"].ToString() == _socialNetwork.getUserId() && int.Parse(_playersList[i]["p"].ToString()) > _playersList.Count)
                    correctIndex = int.Parse(_playersList[i]["p"].ToString());
			

                // The first row uses the serialized object itself; each later row is a clone of
                // the previous one, which the field then points to.
                if (i > 0) _itemPrefab = Instantiate(_itemPrefab);
                var myItem = _itemPrefab.gameObject;
                myItem.transform.SetParent(_myScrollRect.content.transform);
                myItem.transform.localScale = new Vector3(1, 1, 1);
                SinglePlayer player = myItem.GetComponent<SinglePlayer>();
				player.setData(_playersList[i], _socialNetwork.getUserId(), ui.TTournamentLobby.rewards);
                _playerItems.Add(player);

            }
        setCorrectPosition(correctIndex - 1);
	}
	
	private void setCorrectPosition(int place)
        {
			if (place > 0) {
				float itemHeight = _playerItems[0].transform.GetHeight();
				float spacing = _myScrollRect.content.GetComponent<VerticalLayoutGroup>().spacing;
				// With row height 50, spacing 10 and place 3 the content moves up 180 units.
				var correctPositionY = (itemHeight + spacing) * place;

				_myScrollRect.content.transform.localPosition = new Vector3(0, correctPositionY);
            }
        }
}
}
