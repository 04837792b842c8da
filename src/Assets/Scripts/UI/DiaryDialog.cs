/*
 * Shows a diary entry as a stack of DiaryDialogPage objects, one per Scene element of the entry's
 * XML script, and steps through them with pageButton. SetInfo parses the script, builds and
 * numbers the pages and leaves pageButton disabled. SlideIn plays the dialog animation, and Update
 * re-enables input once it stops. Each tap shows the next text of the current page, or animates
 * that page away and moves to the next one, or, in a tutorial on the very last text, fires
 * nextButton.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class DiaryDialog : MonoBehaviour, IWaitable
{
	public const string DIARY_EVENT_HEADER			= "Diary_";
	public const string SCRIPT_FILE					= "Script";
	
	const string TAG_DIARY_SCRIPT		= "DiaryScript";
	const string TAG_SCENE				= "Scene";
	const string TAG_PAGE				= "Page";
	const string TAG_TEXT				= "Text";
	
	const string ATTRIBUTE_REFERENCE_DIARY_ID	= "reference";
	const string ATTRIBUTE_SCENE_ID				= "id";
	
	const float PAGE_OFFSET_Z		= -5.0f;
	
	class Scene
	{
		int _id;
		List<string[]> pageList;
		public Scene(int id, List<string[]> pageList)
		{
			_id = id;
			this.pageList = pageList;
		}
		public int id{ get{ return _id; } }
		public List<string[]> GetPageList()
		{
			return pageList;
		}
	}
	
	public GameObject pagePrefab;
	public Transform pageParent;
	
	public ButtonObject closeButton;
	
	public ButtonObject tweetButton;
	public ButtonObject lineButton;
	
	public ButtonObject nextButton;
	
	public ButtonObject pageButton;
	
	SoundManager soundManager;
	
	DiaryDialogPage[] diaryPages;
	
	DiaryDialogPage animationPage;
	
	int currentPageNo;
	
	bool isTutorial;
	bool canClose;
	bool canTweet;

	bool IWaitable.IsWaiting()
	{
		return animation.isPlaying;
	}
	
	public void Awake()
	{
		HideButtons();
	}
	
	public void SetInfo(DataManager dataManager, SoundManager soundManager, bool isLocal, int id, bool isTutorial, bool canCloseOnlyLastPage, bool canTweet)
	{
		this.soundManager = soundManager;
		
		// diaryInfo, and with it the title, comes from the requested id even when the script's
		// reference attribute later redirects the picture assets to another id.
		DiaryInfo diaryInfo = dataManager.GetDiaryInfo(id);

		List<Scene> sceneList = new List<Scene>();
		
		int totalTextNum = 0;

		TextAsset textAsset;
		if(isLocal)
		{
			textAsset = (TextAsset)Resources.Load("DiaryEvents/" + DIARY_EVENT_HEADER + id + "/" + SCRIPT_FILE);
		}
		else
		{
			textAsset = (TextAsset)Resources.Load("DiaryEvents2/" + DIARY_EVENT_HEADER + id + "/" + SCRIPT_FILE);
		}
		
		System.Xml.XmlDocument document = new System.Xml.XmlDocument();
		document.LoadXml(textAsset.text);
		
		System.Xml.XmlNode diaryScriptNode = document.SelectNodes(TAG_DIARY_SCRIPT)[0];
		System.Xml.XmlAttribute referenceId = diaryScriptNode.Attributes[ATTRIBUTE_REFERENCE_DIARY_ID];
		if(referenceId != null)
		{
			id = int.Parse(referenceId.Value);
		}
		
		System.Xml.XmlNodeList sceneNodeList = diaryScriptNode.SelectNodes(TAG_SCENE);
		foreach(System.Xml.XmlNode sceneNode in sceneNodeList)
		{
			int sceneId = int.Parse(sceneNode.Attributes[ATTRIBUTE_SCENE_ID].Value);
			System.Xml.XmlNodeList pageNodeList = sceneNode.SelectNodes(TAG_PAGE);
			
			List<string[]> pageList = new List<string[]>();
			foreach(System.Xml.XmlNode pageNode in pageNodeList)
			{
				System.Xml.XmlNodeList textNodeList = pageNode.SelectNodes(TAG_TEXT);
				
				List<string> textList = new List<string>();
				foreach(System.Xml.XmlNode textNode in textNodeList)
				{
					textList.Add(textNode.InnerText);
				}
				pageList.Add(textList.ToArray());
				// Counted per Page element across all scenes, so this is the total page count
				// shown on every page.
				totalTextNum++;
			}
			sceneList.Add(new Scene(sceneId, pageList));
		}
		
		// pages
		diaryPages = new DiaryDialogPage[sceneList.Count];
		// Numbering runs on across scenes: with scenes of 2 and 3 pages, the first starts at 1 and
		// the second at 3, out of 5.
		int pageNoOffset = 1;
		for(int i = 0; i < diaryPages.Length; i++)
		{
			List<string[]> pageList = sceneList[i].GetPageList();
			
			GameObject pageObject = new GameObject(TAG_PAGE + i);
			pageObject.transform.parent = pageParent;
			pageObject.transform.localPosition = Vector3.zero;
			// Earlier scenes get the more negative z offset; with three scenes the offsets are
			// -10, -5 and 0.
			pageObject.transform.Translate(0, 0, PAGE_OFFSET_Z * (diaryPages.Length - 1 - i));
			diaryPages[i] = Utils.InstantiatePrefabComponent<DiaryDialogPage>(pagePrefab, pageObject.transform);
			// i == Length - 1 marks the last scene's page, which changes when its tap icon is
			// shown and removed.
			diaryPages[i].SetInfo(isLocal, id, sceneList[i].id, diaryInfo.title, pageNoOffset, totalTextNum, pageList, i == diaryPages.Length - 1, isTutorial);
			
			pageNoOffset += pageList.Count;
		}
		
		pageButton.RegisterEventHandler(ButtonEventHandler);
		// Input stays off until SlideIn's animation finishes and Update turns it on.
		pageButton.collider.enabled = false;
		
		this.isTutorial = isTutorial;
		// When only the last page may close, canClose starts false and Update sets it once the
		// final text has been reached.
		canClose = !canCloseOnlyLastPage;
		this.canTweet = canTweet;
	}
	
	void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch(touchEvent)
		{
		case ButtonObject.TouchEvent.ENDED:
			// Order matters: remaining text on the current page comes first, then the next scene,
			// and only on the final text of the last scene the tutorial branch. Outside a tutorial
			// that final tap does nothing.
			if(diaryPages[currentPageNo].hasNextText())
			{
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);

				diaryPages[currentPageNo].SetNextText();
			}
			else if(currentPageNo < diaryPages.Length - 1)
			{
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				
				HideButtons();
				pageButton.collider.enabled = false;
				// The page is kept in animationPage so Update can hide it and restore input when
				// its animation ends; by then currentPageNo already points at the next page.
				animationPage = diaryPages[currentPageNo];
				animationPage.PlayNextPageAnimation();
				
				currentPageNo++;
			}
			else if(isTutorial)
			{
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				
				nextButton.OnTouchEnded();
				HideButtons();
				pageButton.collider.enabled = false;
				diaryPages[currentPageNo].DestroyTapIcon();
			}
			break;
		}
	}
	
	bool isPlayingSlideInAnimation;
	void Update()
	{
		if(isPlayingSlideInAnimation && !animation.isPlaying)
		{
			isPlayingSlideInAnimation = false;
			diaryPages[currentPageNo].ShowTapIcon();
			ShowButtons();
			pageButton.collider.enabled = true;
		}
		
		if(animationPage != null && !animationPage.IsPlayingNextPageAnimation())
		{
			Utils.SetRenderersEnabled(animationPage.transform, false);
			animationPage = null;
			diaryPages[currentPageNo].ShowTapIcon();
			ShowButtons();
			pageButton.collider.enabled = true;
		}
		
		// This is checked every frame until it succeeds, so on the last page the close button
		// appears only after all its text has been shown and no animation is running.
		if(!canClose && currentPageNo == diaryPages.Length - 1 && !animation.isPlaying
			&& animationPage == null && diaryPages[currentPageNo].isShowAll)
		{
			canClose = true;
			ShowButtons();
		}
	}
	
	public void SlideIn()
	{
		foreach(AnimationState animationState in animation)
		{
			animationState.speed = 1f;
		}
		
		animation.Play();
		isPlayingSlideInAnimation = true;
	}
	
	public void SlideOut()
	{	
		HideButtons();
		pageButton.collider.enabled = false;

		foreach(AnimationState animationState in animation)
		{
			// A negative speed starting from normalizedTime 1 plays the slide-in clip backwards
			// from its end.
			animationState.speed = -1f;
			animationState.normalizedTime = 1f;
		}
		
		animation.Play();
	}
	
	public void ShowButtons()
	{
		// Tutorials never show the close or share buttons; nextButton is only ever hidden here,
		// never shown.
		if(!isTutorial)
		{
			if(canClose)
			{
				closeButton.ChangeState(ButtonObject.State.UP);
				closeButton.collider.enabled = true;
			}
			if(canTweet)
			{
				tweetButton.ChangeState(ButtonObject.State.UP);
				tweetButton.collider.enabled = true;
				lineButton.ChangeState(ButtonObject.State.UP);
				lineButton.collider.enabled = true;
			}
		}
	}
	
	public void HideButtons()
	{
		Utils.SetRenderersEnabled(closeButton.transform, false);
		closeButton.collider.enabled = false;
		Utils.SetRenderersEnabled(tweetButton.transform, false);
		tweetButton.collider.enabled = false;
		Utils.SetRenderersEnabled(lineButton.transform, false);
		lineButton.collider.enabled = false;
		Utils.SetRenderersEnabled(nextButton.transform, false);
		nextButton.collider.enabled = false;
	}

	public string[] GetCurrentText()
	{
		return diaryPages[currentPageNo].GetCurrentText();
	}
	
	public byte[] GetCurrentPNGImage()
	{
		return diaryPages[currentPageNo].GetPNGImage();
	}
}
