/*
 * Detail dialog that SetInfo fills in from DataManager. It shows the figure and its shadow, a
 * background, a medal, the ID, the name, rarity stars, points, the collected count, and
 * description lines. SetInfo also stores canTweet, which ShowButtons reads later. Buttons are
 * hidden from Awake onward and are enabled again by ShowButtons, usually once SlideIn's animation
 * has finished. IWaitable reports this by waiting while any animation plays. SlideOut hides the
 * buttons again before playing the slide animation backward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/**
 * ガイドブックダイアログクラス.
 */
public class GuideBookDialog : MonoBehaviour, IWaitable
{
	/// <summary>
	/// The medal thresholds are 100 for gold and 50 for silver. GOLD_MEDAL_NUM is also the
	/// multiplier that builds the displayed ID.
	/// </summary>
	public const int GOLD_MEDAL_NUM = 100;
	public const int SILVER_MEDAL_NUM = 50;
	private const float DESCRIPTION_FONT_SIZE = 9.3f;
	private const float DESCRIPTION_LINE_SPACE = 4.3f;
	public GameObject fontPrefab;
	public GameObject floorBgPrefab;
	public GameObject treeBgPrefab;
	public GameObject shadowPrefab;
	public GameObject medalGoldPrefab;
	public GameObject medalSilverPrefab;
	public GameObject medalBronzePrefab;
	public GameObject rareStarOnPrefab;
	public GameObject rareStarOffPrefab;
	public Transform bgParent;
	public Transform oyajiParent;
	public Transform medalParent;
	public Number idNum;
	public TextObject name_;
	public Transform[] rareParents;
	public Number pointNum;
	public Number collectNum;
	public Transform descriptionParent;
	public ButtonObject closeButton;
	public ButtonObject tweetButton;
	public ButtonObject lineButton;
	/// <summary>
	/// Stays false until SetInfo sets it, so ShowButtons enables only the close button before then.
	/// </summary>
	private bool canTweet;

	/**
	 * @inherit 
	 */
	bool IWaitable.IsWaiting ()
	{
		return animation.isPlaying;
	}

	/**
	 * スクリーンが表示される前の処理を行います.
	 */
	public void Awake ()
	{
		HideButtons ();
	}

	/**
	 * 情報を設定します.
	 * @param dataManager データマネージャー
	 * @param oyajiId おやじID
	 * @param guideBoolId ガイドブックID
	 * @param canTweet ツイートできるかどうか
	 */
	public void SetInfo (DataManager dataManager, int oyajiId, int guideBoolId, bool canTweet = true)
	{
		OyajiInfo oyajiInfo = dataManager.GetOyajiInfo (oyajiId);

		// フロアツリー背景をつける
		if (oyajiInfo.positionType == 0) {
			Utils.InstantiatePrefab (floorBgPrefab, bgParent);
		} else {
			Utils.InstantiatePrefab (treeBgPrefab, bgParent);
		}

		// おやじビューを初期化する
		SmoothMoves.BoneAnimation boneAnimation;
		if (oyajiInfo.isLocal) {
			boneAnimation = Utils.InstantiatePrefabComponent<SmoothMoves.BoneAnimation> ("Oyajis/Oyaji_" + oyajiId);
		} else {
			boneAnimation = Utils.InstantiatePrefabComponent<SmoothMoves.BoneAnimation> ("Oyajis2/Oyaji_" + oyajiId);
		}
		boneAnimation.Play (oyajiInfo.guideAnimeName);
		boneAnimation.transform.parent = oyajiParent;
		boneAnimation.transform.localPosition = new Vector3 (oyajiInfo.guideDetailOffsetX, oyajiInfo.guideDetailOffsetY, -1);
		
		// シャドウが必要な場合は出す
		if (oyajiInfo.isShadow) {
			GameObject shadow = UnityEngine.Object.Instantiate(shadowPrefab) as GameObject;
			shadow.transform.parent = oyajiParent;
			shadow.transform.localPosition = new Vector3 (oyajiInfo.guideDetailOffsetX + oyajiInfo.shadowOffsetX, oyajiInfo.guideDetailOffsetY + oyajiInfo.shadowOffsetY, 0);
			shadow.transform.localScale = new Vector3 (oyajiInfo.shadowScaleX, oyajiInfo.shadowScaleY, 1);
		}
		
		// おやじの大きさを調整する
		oyajiParent.localScale = new Vector3 (oyajiInfo.guideDetailScale, oyajiInfo.guideDetailScale, 1);

		// 集めたメダル数で分岐
		int collectNum = dataManager.gameData.GetCollectOyajiCount (oyajiId);
		// A count of 73 gives silver and 120 gives gold; anything below 50, zero included, gives
		// bronze.
		if (collectNum >= GOLD_MEDAL_NUM) {
			Utils.InstantiatePrefab (medalGoldPrefab, medalParent);
		} else if (collectNum >= SILVER_MEDAL_NUM) {
			Utils.InstantiatePrefab (medalSilverPrefab, medalParent);
		} else {
			Utils.InstantiatePrefab (medalBronzePrefab, medalParent);
		}
		
		// ID
		idNum.SetNumber(GOLD_MEDAL_NUM * dataManager.GetGuideBookInfoId(oyajiId) + guideBoolId, 3);

		// おやじの名前
		name_.SetText (oyajiInfo.name);

		// 星
		int rare = oyajiInfo.rare;
		// Five star slots, so rareParents needs at least five entries. With rare 3, slots 0 to 2
		// get the on star and 3 to 4 the off star.
		for (int i = 0; i < 5; i++) {
			Utils.InstantiatePrefab (i < rare ? rareStarOnPrefab : rareStarOffPrefab, rareParents [i]);
		}
		
		// ポイント
		pointNum.SetNumber (oyajiInfo.point);
		
		// 収集数
		this.collectNum.SetNumber (collectNum);

		// 解説
		List<string> sentences = new List<string>(oyajiInfo.GetDescriptions ());
		// The empty entry leaves a blank line between the main description and the habitat line.
		sentences.Add (string.Empty);
		string kitName; 
		// mainKitId is looked up in the floor table or the tree table depending on positionType,
		// the same switch used for the background.
		if(oyajiInfo.positionType == 0){
			kitName = dataManager.GetFloorInfo(oyajiInfo.mainKitId).name;
		}else{
			kitName = dataManager.GetTreeInfo(oyajiInfo.mainKitId).name;	
		}
		sentences.Add(String.Format ("主な生息環境：{0}", kitName));
		string[] subDescriptions = oyajiInfo.GetSubDescriptions ();
		// Sub descriptions are optional; null adds nothing.
		if (subDescriptions != null) {
			for (int i = 0; i < subDescriptions.Length; i++) {
				sentences.Add (subDescriptions [i]);
			}
		}
		List<TextObject> textObjects = TextObject.CreateTexts (sentences.ToArray(), fontPrefab, DESCRIPTION_FONT_SIZE, TextObject.Anchor.TOP_LEFT);
		float width = textObjects [0].height;
		for (int i=0; i<textObjects.Count; i++) {
			textObjects [i].transform.parent = descriptionParent;
			// The line is first snapped to the parent's position, so the Translate below gives the
			// whole offset.
			textObjects [i].transform.position = descriptionParent.position;
			textObjects [i].transform.Translate (new Vector3 (0, -(width + DESCRIPTION_LINE_SPACE) * i, 0));
		}

		// ツイートできない場合はボタンの位置を修正する
		if(!canTweet){
			GameScreen gameScreen = Utils.GetGameScreen();
			// Without the share buttons, the close button moves to the horizontal middle of
			// requireWidth and keeps its y and z.
			closeButton.transform.position = new Vector3(gameScreen.requireWidth/2, closeButton.transform.position.y, closeButton.transform.position.z);
		}
		
		this.canTweet = canTweet;
	}


	/**
	 * ガイドブック画面をスライドインします.
	 */
	public void SlideIn ()
	{
		foreach (AnimationState animationState in animation) {
			animationState.speed = 1.0f;
		}
		animation.Play ();
	}

	/**
	 * ガイドブック画面をスライドアウトします.
	 */
	public void SlideOut ()
	{
		// UIを非表示にする
		HideButtons ();

		// アニメーションを再生する
		foreach (AnimationState animationState in animation) {
			animationState.speed = -1.0f;
			animationState.normalizedTime = 1.0f;
		}
		// Plays every clip backward from its end, reversing the slide-in.
		animation.Play ();
	}

	/**
	 * ボタンを表示します.
	 */
	public void ShowButtons ()
	{
		closeButton.ChangeState (ButtonObject.State.UP);
		closeButton.collider.enabled = true;
		// The tweet and line buttons become touchable only when SetInfo allowed sharing.
		if (canTweet) {
			tweetButton.ChangeState (ButtonObject.State.UP);
			tweetButton.collider.enabled = true;
			lineButton.ChangeState (ButtonObject.State.UP);
			lineButton.collider.enabled = true;
		}
	}

	/**
	 * ボタンを非表示にします.
	 */
	public void HideButtons ()
	{
		// ボタンを非表示にする
		Utils.SetRenderersEnabled (closeButton.transform, false);
		closeButton.collider.enabled = false;
		Utils.SetRenderersEnabled (tweetButton.transform, false);
		tweetButton.collider.enabled = false;
		Utils.SetRenderersEnabled (lineButton.transform, false);
		lineButton.collider.enabled = false;
	}
}
