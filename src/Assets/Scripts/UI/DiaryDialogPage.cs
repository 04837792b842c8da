/*
 * Represents one scene of a diary dialog: a title, a picture loaded from Resources, a page counter
 * and a list of text screens, each an array of lines. SetInfo shows the first screen, and
 * SetNextText advances one screen and bumps the counter. Update raises isShowAll once the last
 * screen is reached, and DiaryDialog reads the current text and picture from here.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiaryDialogPage : MonoBehaviour
{
	const float UPDATE_TIME			= 0.05f;
	
	public const string PICTURE_ASSET_HEADER		= "Pic_";
	
	const float CHARACTER_SIZE	= 10;
	const float LINE_DISTANCE	= 32;
	
	public GameObject fontPrefab;
	
	public TextObject title;
	public Transform pictureParent;
	public Transform textParent;
	public PageInfo pageInfo;
	
	public GameObject tapIconPrefab;
	public Transform tapIconParent;

	GameObject picture;
	
	List<string[]> textList;
	
	List<TextObject> textObjectList;
	
	bool _isShowAll;
	
	int textNo;
	
	SmoothMoves.BoneAnimation tapIcon;
	
	bool isLastPage;
	bool isTutorial;

	public bool isShowAll
	{
		get
		{
			return _isShowAll;
		}
	}
	
	public void SetInfo(bool isLocal, int eventId, int pictureId, string title, int pageNo, int totalPageNum, List<string[]> textList, bool isLastPage, bool isTutorial)
	{
		this.title.SetText(title);
		if(isLocal)
		{
			picture = (GameObject)Instantiate(Resources.Load("DiaryEvents/" + DiaryDialog.DIARY_EVENT_HEADER + eventId + "/" + PICTURE_ASSET_HEADER + pictureId));
		}
		else
		{
			picture = (GameObject)Instantiate(Resources.Load("DiaryEvents2/" + DiaryDialog.DIARY_EVENT_HEADER + eventId + "/" + PICTURE_ASSET_HEADER + pictureId));
		}
		picture.transform.parent = pictureParent;
		picture.transform.localPosition = Vector3.zero;
		
		pageInfo.currentPangNum.SetNumber(pageNo, 0, false, false);
		pageInfo.totalPageNum.SetNumber(totalPageNum, 0, false, false);
		
		this.textList = textList;
		// textNo is still 0 here, so the first screen is shown.
		SetText(textNo);
		
		this.isLastPage = isLastPage;
		this.isTutorial = isTutorial;
	}
	
	void SetText(int textNo)
	{
		foreach(Transform buf in textParent)
		{
			Utils.Destroy(buf.gameObject);
		}
		
		textObjectList = TextObject.CreateTexts(textList[textNo], fontPrefab, CHARACTER_SIZE, TextObject.Anchor.TOP_LEFT, 0, 0);
		
		for(int i = 0; i < textObjectList.Count; i++)
		{
			textObjectList[i].transform.parent = textParent;
			textObjectList[i].transform.position = textParent.position;
			// Each line sits LINE_DISTANCE below the previous one, so line index 2 is 64 units
			// under textParent.
			textObjectList[i].transform.Translate(new Vector3(0, -LINE_DISTANCE * i, 0));
		}
	}
	
	public void ShowTapIcon()
	{
		// On the last scene outside a tutorial, the icon appears only while more text remains.
		if(isTutorial || !isLastPage || hasNextText())
		{
			tapIcon = Utils.InstantiatePrefabComponent<SmoothMoves.BoneAnimation>(tapIconPrefab, tapIconParent);
		}
	}

	public bool hasNextText()
	{
		// With three screens this is true for textNo 0 and 1 only.
		return textNo < textList.Count - 1;
	}
	
	public void SetNextText()
	{
		textNo++;
		SetText(textNo);
		// The counter advances from its displayed value, keeping it in step with the starting
		// number DiaryDialog gave this scene.
		pageInfo.currentPangNum.SetNumber(pageInfo.currentPangNum.currentNumber + 1, 0, false, false);
		
		if(!isTutorial && isLastPage && !hasNextText())
		{
			Utils.Destroy(tapIcon);
		}
	}
	
	public void PlayNextPageAnimation()
	{
		animation.Play();
		Utils.Destroy(tapIcon);
	}
	
	public bool IsPlayingNextPageAnimation()
	{
		return animation.isPlaying;
	}
	
	public void DestroyTapIcon()
	{
		Utils.Destroy(tapIcon);
	}
	
	public string[] GetCurrentText()
	{
		return textList[textNo];
	}
	
	public byte[] GetPNGImage()
	{
		return ((Texture2D)picture.renderer.material.mainTexture).EncodeToPNG();
	}
	
	void Update()
	{
		// Set once and never cleared; a page with a single screen is marked on its first frame.
		if(!_isShowAll && !hasNextText())
		{
			_isShowAll = true;
		}
	}
}
