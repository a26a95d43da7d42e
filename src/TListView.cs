/*
 * Shows a horizontally paged strip of friend icons with left and right arrow buttons. Setting
 * dataProvider binds FriendIconRenderData to fresh prefab instances in the injected container when
 * needed. It then rebuilds the strip: it resets the scroll, removes old icons and resolves one
 * icon per friend. The arrows move the strip by one mask width with a tween; both arrows hide
 * during the move and pressButtonsShow sets them again when it ends. maskWidth is read in Start,
 * so paging before Start moves by 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using DigitalRuby.Tween;
using Models;

public class TListView : MonoBehaviour
{
	public GameObject leftSideButton;
	public GameObject rightSideButton;
	public GameObject listItems;
	public GameObject scrollView;
	public GameObject friendItemPrefab;

	[Inject]
	DiContainer _container;

	private List<FriendListData> _dataProvider;
	private List<FriendIconRenderData> _friendIconRendererList;
	private int spacing = -15;
	private float maskWidth;

	void Start(){
		maskWidth = scrollView.transform.GetComponent<RectTransform>().sizeDelta.x;
		updateNavigationButtons();
	}

	public void updateFriendsList(){
		if(_friendIconRendererList != null && _friendIconRendererList.Count > 0){
			for(int i=0; i<_friendIconRendererList.Count; i++) {
				_friendIconRendererList[i].update();
			}
		}
	}

	private void initFriendsIcons() {
		//clean up
		Vector3 tmpPosVec = listItems.transform.localPosition;
		tmpPosVec.x = 0;
		listItems.transform.localPosition = tmpPosVec;

		cleanContainer();
		updateNavigationButtons();
		_friendIconRendererList = new List<FriendIconRenderData>();

		GameObject friendInstance;
		foreach(FriendListData friendData in _dataProvider){
			// Each Resolve yields a new prefab instance because the binding is transient.
			FriendIconRenderData childComponent = (FriendIconRenderData)_container.Resolve<FriendIconRenderData>();
			friendInstance = childComponent.gameObject;
			friendInstance.transform.SetParent(listItems.transform);
			friendInstance.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			FriendIconRenderData iconComponent = friendInstance.GetComponent<FriendIconRenderData>();

			iconComponent.connect(friendData);
			_friendIconRendererList.Add(iconComponent);
		}
	}

	public List<FriendListData> dataProvider
	{
		set
		{
			if(value == null){
				_dataProvider.Clear();
			}else{
				_dataProvider = value;
			}

			// The binding is made once per container and removed in OnDestroy.
			if(!_container.HasBinding<FriendIconRenderData>())
			{
				_container.Bind<FriendIconRenderData>().FromComponentInNewPrefab(friendItemPrefab).AsTransient();
			}

			initFriendsIcons();
		}
	}

	private void cleanContainer(){
		foreach (Transform child in listItems.transform)
			GameObject.Destroy(child.gameObject);

		// Destroy only takes effect at the end of the frame; detaching removes the old icons from
		// listItems at once, so new icons go into an empty container.
		listItems.transform.DetachChildren();
	}

	private void updateNavigationButtons(){
		// More than four friends start with only the right arrow visible; four or fewer hide both.
		if(_dataProvider != null && _dataProvider.Count > 4){
			rightSideButton.gameObject.SetActive(true);
			leftSideButton.gameObject.SetActive(false);
		}else{
			buttonsState(false);
		}
	}

	public void pressPrevious() {
		buttonsState(false);

		// Moving back one page is clamped at 0, the strip's start.
		float newPos = listItems.transform.localPosition.x + maskWidth;
		if(newPos > 0) newPos = 0;
        TweenScroll(listItems, newPos);
	}
	public void pressNext() {
		buttonsState(false);

		float newPos = listItems.transform.localPosition.x - maskWidth;
		// Past the last page (the content width less the mask), the target snaps to
		// -(width - mask + spacing), e.g. width 600 and mask 400 give -185.
		if(Math.Abs(newPos) > listItems.transform.GetComponent<RectTransform>().sizeDelta.x - maskWidth){
			newPos = -(listItems.transform.GetComponent<RectTransform>().sizeDelta.x - maskWidth + spacing);
		}

        TweenScroll(listItems, newPos);
	}

	private void pressButtonsShow(){
		// The left arrow shows while the strip is scrolled left of its start. The right arrow
		// shows while |mask - x| stays below content width plus mask; for example, mask 400, x
		// -400 and width 1200 give 800 < 1600, so it stays.
		float absPos = Math.Abs(maskWidth - listItems.transform.localPosition.x);

		leftSideButton.SetActive(listItems.transform.localPosition.x < 0);
		rightSideButton.SetActive(absPos < listItems.transform.GetComponent<RectTransform>().sizeDelta.x + maskWidth);
	}

	private void TweenScroll(GameObject scrollContent, float newX){
		Vector2 startPos = scrollContent.transform.localPosition;
		Vector2 endPos = new Vector2(newX, startPos.y);

		// The tween named MoveScroll runs 0.8 seconds with quadratic ease-out, writing each step
		// to localPosition and restoring the arrows when done.
		scrollContent.gameObject.Tween("MoveScroll", startPos, endPos, 0.8f, TweenScaleFunctions.QuadraticEaseOut, t =>
		{
			scrollContent.transform.localPosition = t.CurrentValue;
		},(t)=>{
			pressButtonsShow();
		});
	}

	private void buttonsState(bool enable){
		leftSideButton.gameObject.SetActive(enable);
		rightSideButton.gameObject.SetActive(enable);
	}

	void OnDestroy(){
		_container.Unbind<FriendIconRenderData>();
		_friendIconRendererList = null;
	}
}
