/*
 * Runs the help screen: a scrolling table of contents is built from an XML resource, and picking
 * an entry replaces the scroller's children with that help document, laid out top to bottom from
 * its own XML file. Event handlers only record what happened (touched, selectedHelpId, nextScene).
 * Proc reads these in its state machine on the next frame, and PostProc clears touched and moves
 * the scroll bar. A scissor camera clips the scroller to a fixed window. The back button and
 * scroll bar are created and destroyed by hand, while everything else is released through
 * StackAutoRelease.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HelpScene : AbstractScene {

	// ヘルプ目次ボタンの高さ
	private const float HELP_MENU_BUTTON_HEIGHT = 67f;
	// ヘルプ目次ボタン間のスペース
	private const float HELP_MENU_BUTTON_LINE_SPACE = 20f;
	// ヘルプ本文の要素間スペース
	private const float HELP_CONTENTS_LINE_SPACE = 20f;
	// 画像の後のスペース
	private const float HELP_CONTENTS_LINE_SPACE_AFTER_IMAGE = 10f;
	// ヘルプタイトルの高さ
	private const float HELP_TITLE_HEIGHT = 36f;
	// 本文の文字サイズ
	private const float HELP_PARAGRAPH_CHARACTOR_SIZE = 10f;
	// 画像ラベルの文字サイズ
	private const float HELP_PARAGRAPH_IMAGE_LABEL_CHARACTOR_SIZE = 7f;
	// 本文のX位置
	private const float HELP_PARAGRAPH_X = 40f;
	// 本文の行間
	private const float HELP_PARAGRAPH_LINE_SPACE = 5f;
	// 下枠の高さ
	private const float HELP_WINDOW_BOTTOM_HEIGHT = 100f;
    /// <summary>
    /// Clip rectangle in game-screen units. SCISSOR_HEIGHT, minus HELP_WINDOW_BOTTOM_HEIGHT, is
    /// also the visible height used to compute maxLimitY, and it sets the scroll bar's thumb size.
    /// </summary>
    private const float SCISSOR_X = 0f;
    private const float SCISSOR_Y = -118f;
    private const float SCISSOR_WIDTH = 480f;
    private const float SCISSOR_HEIGHT = 527f;

    /////////////////////////////////////////////////////////////////////
    // ヘルプ本文情報群
    /////////////////////////////////////////////////////////////////////

    private abstract class AbstractHelpContents {
		// タグ
		public const int TYPE_TITLE = 0;
		public const int TYPE_PARAGRAPH = 1;
		public const int TYPE_IMAGE = 2;
		public const int TYPE_IMAGE_LABEL = 3;

		/// <summary>
		/// Set by each subclass constructor from the value passed in. SetScrollContents switches on
		/// it and casts to the matching subclass, so the value must agree with the concrete class.
		/// </summary>
		protected int _type;

		public int type {
			get { return _type; }
		}
	}

	private class HelpContentsTitle : AbstractHelpContents {
		
		private string _title;

		public HelpContentsTitle(int type, string title) {
			_type = type;
			_title = title;
		}
		
		public string title {
			get { return _title; }
		}
	}
	
	private class HelpContentsParagraph : AbstractHelpContents {

		private string[] _lines;

		public HelpContentsParagraph(int type, string[] lines) {
			_type = type;
			_lines = lines;
		}

		public string[] lines {
			get { return _lines; }
		}
	}

	private class HelpContentsImage : AbstractHelpContents {

		private string _image;

		public HelpContentsImage(int type, string image) {
			_type = type;
			_image = image;
		}
		
		public string image {
			get { return _image; }
		}
	}

	private class HelpContentsImageLabel : AbstractHelpContents {

		private string _label;

		public HelpContentsImageLabel(int type, string label) {
			_type = type;
			_label = label;
		}

		public string label {
			get { return _label; }
		}
	}

    /////////////////////////////////////////////////////////////////////
    // 目次用スクロールバー定義
    /////////////////////////////////////////////////////////////////////

    private const float SCROLL_BAR_X = 471.5f;
    /// <summary>
    /// The bar's top starts at SCROLL_BAR_Y and can travel SCROLL_BAR_MOBABLE_HEIGHT minus the
    /// bar's own height.
    /// </summary>
    private const float SCROLL_BAR_Y = -129f;
    private const float SCROLL_BAR_MOBABLE_HEIGHT = 405f;

    /////////////////////////////////////////////////////////////////////
    // ヘルプデータファイルタグ群
    /////////////////////////////////////////////////////////////////////

    private const string HELP_MENU_FILE = "HelpMenu";
	/// <summary>
	/// The help id is appended to this prefix, so id 3 loads Resources/Helps/Help_3.
	/// </summary>
	private const string HELP_FILE_HEADER = "Help_";

    // ヘルプ目次定義
	private const string TAG_HELP_MENU_BODY = "Body";
	private const string TAG_HELP_MENU_TITLE = "Title";
    // ヘルプ定義
    private const string TAG_HELP_BODY = "Body";
	private const string TAG_HELP_TITLE = "Title";
	private const string TAG_HELP_PARAGRAPH = "Paragraph";
	private const string TAG_HELP_IMAGE = "Image";
	private const string TAG_HELP_IMAGE_LABEL = "ImageLabel";

    /////////////////////////////////////////////////////////////////////
    // シーン遷移フェーズ
    /////////////////////////////////////////////////////////////////////

    private enum State {
        /// <summary>
        /// Normal order is INIT, FADE_OPEN, MAIN_INIT, MAIN, then CHANGE_SCENE_INIT and
        /// CHANGE_SCENE once the main menu has chosen another scene.
        /// </summary>
        INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	}

    /////////////////////////////////////////////////////////////////////
    // ヘルプシーンボタン群
    /////////////////////////////////////////////////////////////////////

    private enum Button {
		/// <summary>
		/// NONE means no touch this frame. BACK is stored as the back button's id, and
		/// ButtonEventHandler casts that id back to this enum.
		/// </summary>
		NONE,
		ITEM,
		BACK,
	}

	// フェード
	private FadeObject sceneFade;
	/// <summary>
	/// Second fade, moved to layer 15 in Init, opened and closed together with sceneFade.
	/// </summary>
	private FadeObject scissorFade;
    // スクロールオブジェクト
    private SmoothScrollObject scroller;
    // スクロールバー
    private ScrollBar scrollBar;
    // 戻るボタン
    private ButtonObject backButton;
    // 目次ボタン選択状況
    private Button touched = Button.NONE;
	// 次のシーン
	private AbstractScene nextScene;
    // 選択されたヘルプのid
    private int selectedHelpId;
    // 目次位置
    private Vector3 prevScrollerPosition;

    /// <summary>
  	/// 初期化
  	/// </summary>
	protected override void Init () {
		// debugStep is bumped after each setup step below, so its value shows how far Init got.
		debugStep = 130000;

        // Switched off again in Dispose.
        inputManager.SetSissorDialogFlg(true);

        debugStep++;

		// フェードオブジェクト作成
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		// フェードなしで閉じておき、リリース対象にしておく
		sceneFade.CloseImmediately();
		// Objects given to StackAutoRelease are released by the scene base. backButton and
		// scrollBar are created later and are not registered, so Dispose destroys them itself.
		StackAutoRelease(sceneFade);

		debugStep++;

		// フェードオブジェクト作成
		scissorFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		// 専用レイヤに変更
		Utils.SetRenderersLayer(scissorFade.transform, 15);
		// フェードなしで閉じておき、リリース対象にしておく
		scissorFade.CloseImmediately();
		StackAutoRelease(scissorFade);

		debugStep++;

        // シーンタイトル
        GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/HelpSceneTitle", "Layers/Layer8");
        StackAutoRelease(sceneTitle);

		debugStep++;

        // メインメニュー
        MainMenu mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
        mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
        mainMenu.SetPage(MainMenu.Page.HELP);
        StackAutoRelease(mainMenu);

		debugStep++;

		// 本棚背景
		GameObject bookShelfBg = Utils.InstantiatePrefab("Bg/BookShelfBg", "Layers/Layer15");
		bookShelfBg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_bookshelf_00.img");
		StackAutoRelease(bookShelfBg);

		debugStep++;

		// ヘルプシーン用窓枠
		GameObject helpWindow = Utils.InstantiatePrefab("HelpScene/HelpWindow", "Layers/Layer10");
		StackAutoRelease(helpWindow);

		debugStep++;

		// ヘルプシーン用下枠
		GameObject helpWindowBottom = Utils.InstantiatePrefab("HelpScene/HelpWindowBottom", "Layers/Layer8");
		StackAutoRelease(helpWindowBottom);

		debugStep++;

        // ヘルプ本文表示領域
        scroller = Utils.InstantiatePrefabComponent<SmoothScrollObject>("HelpScene/HelpScroller", "Layers/Layer9");
		scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
        scroller.RegisterEventHandler(new SmoothScrollObject.EventHandler(SmoothScrollEventHandler));
        StackAutoRelease(scroller);

		debugStep++;

		// コンテンツ(既定では目次)設定
		SetScrollContents(scroller, -1);

		debugStep++;
        
        // スクロールバー
		if (scroller.maxLimitY > 0f) {
			scrollBar = CreateScrollBar(scroller);
		}

		debugStep++;

        Camera scissorCamera = Utils.InstantiatePrefabComponent<Camera>("Commons/ScissorScrollerCamera");

        scissorCamera.transform.position = Camera.main.transform.position;
        scissorCamera.orthographicSize = Camera.main.orthographicSize;
        Scissor scissor = scissorCamera.GetComponent<Scissor>();
		// Visible height in game units when the full game width fills the screen. y is the
		// normalized bottom edge of the clip rectangle. For example, with a 9:16 screen and a game
		// width of 480, this is about 853.3. If gameScreen.height equals requireHeight, y ≈ (853.3
		// − 645) / 853.3 ≈ 0.24 and height ≈ 527 / 853.3 ≈ 0.62.
		float orthographicSize = (float)Screen.height / (float)Screen.width * gameScreen.width;
		float x = 0f;
		float y = (orthographicSize - (gameScreen.height - gameScreen.requireHeight - SCISSOR_Y + SCISSOR_HEIGHT)) / orthographicSize;
		float width = 1f;
		float height = SCISSOR_HEIGHT / orthographicSize;
        scissor.scissorRect = new Rect(x, y, width, height);
        scissor.OnPreRender();
        StackAutoRelease(scissorCamera);

		debugStep++;

        touched = Button.NONE;

        SetNextState(State.INIT);

		debugStep++;
	}

    /// <summary>
    /// スクロールに表示するコンテンツの設定
    /// </summary>
    /// <param name="scroller">スクロールオブジェクト</param>
    /// <param name="id">文書ID</param>
    private void SetScrollContents(SmoothScrollObject scroller, int id) {
        if (id < 0) {
            // 目次をロード
			float oneMenuHeight = HELP_MENU_BUTTON_HEIGHT + HELP_MENU_BUTTON_LINE_SPACE;
			List<string> menuList = LoadMenu();
			for (int i = 0; i < menuList.Count; i++) {
				HelpMenuButton helpButton = Utils.InstantiatePrefabComponent<HelpMenuButton>("HelpScene/HelpMenuButton", scroller.target);
				helpButton.SetInfo(i, menuList[i]);
				helpButton.RegisterEventHandler(new HelpMenuButton.EventHandler(ContentsEventHandler));
				// Row i sits 10 + 87·i below the top, so row 0 is at −10 and row 2 at −184.
				helpButton.transform.Translate(0, -(HELP_MENU_BUTTON_LINE_SPACE / 2 + oneMenuHeight  * i), 0);
			}
			// Scroll range is the total row height minus the visible 427 units. With 6 entries it
			// is 522 − 427 = 95. With 4 entries it comes out negative and is clamped to 0, which
			// also turns off the collider so nothing scrolls.
			scroller.maxLimitY = Mathf.Max(0f, menuList.Count * oneMenuHeight - (SCISSOR_HEIGHT - HELP_WINDOW_BOTTOM_HEIGHT));
			scroller.collider.enabled = scroller.maxLimitY > 0f;
        }
        else {
            // ヘルプをロード
			List<AbstractHelpContents> contentsList = LoadContents(id);
			// y walks downward. Each element is placed at the current y, then y drops by the
			// element's height plus spacing. The last element adds no trailing space, so −y ends
			// as the exact content height. For example, a title followed by a 12-unit one-line
			// paragraph places the title at −20, moves y to −76, places the paragraph there, and
			// ends at −88.
			float y = -HELP_CONTENTS_LINE_SPACE;
			for (int i = 0; i < contentsList.Count; i++) {
				AbstractHelpContents contents = contentsList[i];
				switch (contents.type) {
				case AbstractHelpContents.TYPE_TITLE:
	                HelpTitle helpTitle = Utils.InstantiatePrefabComponent<HelpTitle>("HelpScene/HelpTitle", scroller.target);
					helpTitle.SetInfo(((HelpContentsTitle)contents).title);
					helpTitle.transform.Translate(new Vector3(0f, y, 0f));
					if (i == contentsList.Count - 1) {
						// 最後の要素なので余計な段落間スペースは不要
						y -= HELP_TITLE_HEIGHT;
					} else {
						y -= HELP_TITLE_HEIGHT + HELP_CONTENTS_LINE_SPACE;
					}
					break;
				case AbstractHelpContents.TYPE_PARAGRAPH:
                    // ヘルプ本文表示
                    // 高さがまちまちなので、各行を順に下に並べていく
					List<TextObject> texts = TextObject.CreateTexts(
                        ((HelpContentsParagraph)contents).lines,
						(GameObject)Utils.GetPrefab("Fonts/FOT-NewCinemaAStd-D"),
						HELP_PARAGRAPH_CHARACTOR_SIZE,
						TextObject.Anchor.TOP_LEFT,
						0,
                        15);
					// Lines inside a paragraph are 5 units apart. After the paragraph's last line
					// the gap is 20, or none if the paragraph is the last element.
					for (int j = 0; j < texts.Count; j++) {
						// Each text is reparented, snapped to the scroller origin, and then
						// offset, so its position is relative to the scroll content.
						texts[j].transform.parent = scroller.target;
						texts[j].transform.position = scroller.target.position;
						texts[j].transform.Translate(new Vector3(HELP_PARAGRAPH_X, y, 0f));
						if (j == texts.Count - 1) {
							// 最後パラは余計なパラ間隔をつけない
							if (i == contentsList.Count - 1) {
								// 最後のパラ
								y -= texts[j].height;
							} else {
								y -= HELP_CONTENTS_LINE_SPACE + texts[j].height;
							}
						} else {
							y -= HELP_PARAGRAPH_LINE_SPACE + texts[j].height;
						}
					}
					break;
				case AbstractHelpContents.TYPE_IMAGE:
	                // The Image element's text is used as the prefab path. The image is centred
	                // horizontally, its height is read from its renderer bounds, and it is
	                // followed by a 10-unit gap instead of 20.
	                GameObject helpImage = Utils.InstantiatePrefab(((HelpContentsImage)contents).image, scroller.target);
					helpImage.transform.Translate(new Vector3(gameScreen.requireWidth / 2, y, 0));
					if (i == contentsList.Count - 1) {
						y -= helpImage.renderer.bounds.size.y;
					} else {
	    				y -= HELP_CONTENTS_LINE_SPACE_AFTER_IMAGE + helpImage.renderer.bounds.size.y;
					}
					break;
				case AbstractHelpContents.TYPE_IMAGE_LABEL:
					// Image labels use the smaller font size and a TOP anchor, so they are centred
					// under the image at the same x.
					TextObject helpImageLabel = TextObject.CreateText(((HelpContentsImageLabel)contents).label,
                        (GameObject)Utils.GetPrefab("Fonts/FOT-NewCinemaAStd-D"),
                        HELP_PARAGRAPH_IMAGE_LABEL_CHARACTOR_SIZE,
                        TextObject.Anchor.TOP,
                        0,
                        15);
					helpImageLabel.transform.parent = scroller.target;
					helpImageLabel.transform.position = scroller.target.position;
					helpImageLabel.transform.Translate(new Vector3(gameScreen.requireWidth / 2, y, 0));
					if (i == contentsList.Count - 1) {
						y -= helpImageLabel.height;
					} else {
						y -= HELP_CONTENTS_LINE_SPACE + helpImageLabel.height;
					}
					break;
				}
			}
			// Same clamp as the menu. With the 88-unit example above, 88 − 427 is negative, so the
			// range is 0 and scrolling is disabled.
			scroller.maxLimitY = Mathf.Max(0f, -y - (SCISSOR_HEIGHT - HELP_WINDOW_BOTTOM_HEIGHT));
			scroller.collider.enabled = scroller.maxLimitY > 0f;
        }
    }

	/// <summary>
	/// 目次ロード
	/// </summary>
	/// <returns>目次リスト</returns>
	private List<string> LoadMenu() {
		// Entries are collected in document order, and each entry's index is later used as its
		// help id. So menu entry i opens Help_i.
		List<string> menu = new List<string>();
		// リソースからXMLデータをロード
		TextAsset textAsset = (TextAsset)Resources.Load("Helps/" + HELP_MENU_FILE);
		XmlDocument doc = new XmlDocument();
		// With no resolver, the parser does not fetch external DTDs or entities while loading the
		// text.
		doc.XmlResolver = null;
		doc.LoadXml(textAsset.text);
		// Matches the root element named Body and takes its Title children.
		XmlNodeList menuNodes = doc.SelectNodes(TAG_HELP_MENU_BODY)[0].SelectNodes(TAG_HELP_MENU_TITLE);
		foreach (XmlNode menuNode in menuNodes) {
			menu.Add(menuNode.InnerText);
		}
		return menu;
	}

	/// <summary>
	/// ヘルプ本文をロード
	/// </summary>
	/// <returns>ヘルプ本文</returns>
	/// <param name="id">ヘルプID</param>
	private List<AbstractHelpContents> LoadContents(int id) {
		List<AbstractHelpContents> contentsList = new List<AbstractHelpContents>();
		// リソースからXMLデータをロード
		TextAsset textAsset = (TextAsset)Resources.Load("Helps/" + HELP_FILE_HEADER + id);
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(textAsset.text);
		// Every child of the root Body becomes one list entry, in document order, chosen by
		// element name.
		XmlNodeList contentsNodes = doc.SelectNodes(TAG_HELP_BODY)[0].ChildNodes;
		foreach (XmlNode contentsNode in contentsNodes) {
			AbstractHelpContents contents = null;
			switch (contentsNode.Name) {
			case TAG_HELP_TITLE:
				contents = new HelpContentsTitle(AbstractHelpContents.TYPE_TITLE, contentsNode.InnerText);
				break;
			case TAG_HELP_PARAGRAPH:
				// 段落の中には複数行混じってる
				List<string> lines = new List<string>();
				// Each child node of a Paragraph becomes one display line.
				foreach (XmlNode paragraph in contentsNode.ChildNodes) {
					lines.Add(paragraph.InnerText);
				}
				contents = new HelpContentsParagraph(AbstractHelpContents.TYPE_PARAGRAPH, lines.ToArray());
				break;
			case TAG_HELP_IMAGE:
				contents = new HelpContentsImage(AbstractHelpContents.TYPE_IMAGE, contentsNode.InnerText);
				break;
			case TAG_HELP_IMAGE_LABEL:
				contents = new HelpContentsImageLabel(AbstractHelpContents.TYPE_IMAGE_LABEL, contentsNode.InnerText);
				break;
			}
			contentsList.Add(contents);
		}
		return contentsList;
	}

	private ScrollBar CreateScrollBar(SmoothScrollObject scroller) {
		ScrollBar scrollBar = Utils.InstantiatePrefabComponent<ScrollBar>("Commons/ScrollBar", "Layers/Layer8");
		scrollBar.transform.Translate(SCROLL_BAR_X, SCROLL_BAR_Y, 0);
        // Thumb height is the visible share of the content. For example, with maxLimitY 95 it is
        // 405 × 527 / 622 ≈ 343.1.
        scrollBar.SetHeight(SCROLL_BAR_MOBABLE_HEIGHT * SCISSOR_HEIGHT / (scroller.maxLimitY + SCISSOR_HEIGHT));
		return scrollBar;
	}

	private ButtonObject CreateBackButton() {
		ButtonObject backButton = Utils.InstantiatePrefabComponent<ButtonObject>("HelpScene/HelpBackButton", "Layers/Layer7");
		// The id carries Button.BACK through ButtonEventHandler into touched.
		backButton.id = (int)Button.BACK;
        backButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		return backButton;
	}

    /// <summary>
    /// 画像、オブジェクト破棄（AutoReleaseで破棄されないもの）
    /// </summary>
    protected override void Dispose() {
		// These two are created outside StackAutoRelease and so must be destroyed here.
		Utils.Destroy(backButton);
        Utils.Destroy(scrollBar);

        inputManager.SetSissorDialogFlg(false);
    }

	private void MainMenuEventHandler(AbstractScene nextScene) {
		this.nextScene = nextScene;
	}

	private void ContentsEventHandler(int id) {
		// id is the menu row index given in SetInfo, which is the number of the help file to load.
		selectedHelpId = id;
		touched = Button.ITEM;
	}

    private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent) {
        switch (scrollEvent) {
        case ScrollObject.ScrollEvent.BEGAN:
            // Content colliders are turned off as soon as a drag begins. The raw ENDED event
            // leaves them off, and they come back only when the smooth scroll has fully stopped.
            SetContentsCollidersEnabled(false);
            break;

        case ScrollObject.ScrollEvent.ENDED:
            break;
        }
    }

    private void SmoothScrollEventHandler(SmoothScrollObject.SmoothScrollEvent smoothScrollEvent) {
        switch (smoothScrollEvent) {
        case SmoothScrollObject.SmoothScrollEvent.ENDED:
            SetContentsCollidersEnabled(true);
            break;
        }
    }

    private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
        switch (touchEvent) {
        case ButtonObject.TouchEvent.ENDED:
            // Only a completed touch (ENDED) registers. Proc acts on it, and PostProc clears it
            // the same frame.
            touched = (Button)buttonObject.id;
            break;
        }
    }

	protected override void Proc(System.Enum state) {

        debugState = ((State)state).ToString();

        switch ((State)state) {

        case State.INIT:
			// フェードオープン
			SetNextState(State.FADE_OPEN);
            break;

		// Waits for the scene manager to finish unloading, then starts the BGM and opens both
		// fades. EnqueueWait holds the state machine until the fades finish.
		case State.FADE_OPEN:
            // シーン遷移魔法陣待ち
            if (!sceneManager.IsUnloading) {

				// BGM設定
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);

				sceneFade.Open(true);
				EnqueueWait(sceneFade);

				scissorFade.Open(true);
				EnqueueWait(scissorFade);

                SetNextState(State.MAIN_INIT);
			}
			break;

		case State.MAIN_INIT:
			SetNextState(State.MAIN);
			// Falls straight into MAIN so input is handled in the same frame the state changes.
			goto case State.MAIN;

        case State.MAIN:

			// メインメニューでシーン変更した場合は動作停止して次のステートへ
			if (nextScene != null) {
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}

            switch (touched) {
			
			case Button.ITEM:
				// ヘルプ選択時
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				// The menu scroll position is saved before Reset so BACK can return to the same
				// spot.
				prevScrollerPosition = scroller.target.localPosition;
                scroller.Reset();
				// 子オブジェクトの破棄（画像とか）
                foreach (Transform child in scroller.target) {
                    Utils.Destroy(child);
                }
                SetScrollContents(scroller, selectedHelpId);
                // The bar is rebuilt because its thumb height depends on the new maxLimitY.
                Utils.Destroy(scrollBar);
                scrollBar = null;
                if (scroller.maxLimitY > 0f) {
                    scrollBar = CreateScrollBar(scroller);
                }
				// 戻るボタン追加
				backButton = CreateBackButton();
				break;

			case Button.BACK:
				// ヘルプ本文戻るボタン
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				scroller.Reset();
				// 子オブジェクトの破棄（画像とか）
                foreach (Transform child in scroller.target) {
                    Utils.Destroy(child);
                }
                SetScrollContents(scroller, -1);
                Utils.Destroy(scrollBar);
                scrollBar = null;
                if (scroller.maxLimitY > 0f) {
                    scrollBar = CreateScrollBar(scroller);
                }
				// Restored after Reset and after the menu is rebuilt, since both come before this
				// line and would otherwise leave the list at the top.
				scroller.target.localPosition = prevScrollerPosition;
				// 戻るボタン破棄
				Utils.Destroy(backButton);
				break;
            }

            break;

		case State.CHANGE_SCENE_INIT:
			// Both fades close and are waited on before CHANGE_SCENE hands nextScene to the scene
			// manager.
			sceneFade.Close();
			EnqueueWait(sceneFade);
			scissorFade.Close();
			EnqueueWait(scissorFade);

			SetNextState(State.CHANGE_SCENE);
			break;
		
		case State.CHANGE_SCENE:

			// 次のシーンに変更する。
			sceneManager.ChangeScene(nextScene);
			break;
		}
	}

    protected override void PostProc() {

        base.PostProc();

        // スクロールバー動かす
        if (scrollBar != null) {
            UpdateScrollBar();
        }

        // Cleared after every frame, so each touch is acted on at most once.
        touched = Button.NONE;
	}

    private void UpdateScrollBar() {
        // localPosition.y runs from 0 to maxLimitY, and the bar moves down over
        // SCROLL_BAR_MOBABLE_HEIGHT minus its height. For example, with height 343.1, maxLimitY 95
        // and position 47.5: y = −129 − 61.9 × 0.5 ≈ −159.95.
        float y = SCROLL_BAR_Y - (SCROLL_BAR_MOBABLE_HEIGHT - scrollBar.height) * scroller.target.localPosition.y / scroller.maxLimitY;
        scrollBar.transform.position = new Vector3(scrollBar.transform.position.x, y, scrollBar.transform.position.z);
    }

    private void SetContentsCollidersEnabled(bool enabled) {
        // Applies to every direct child of the scroll content, whether menu buttons or help
        // elements.
        foreach (Transform child in scroller.target) {
            Utils.SetCollidersEnabled(child, enabled);
        }
    }
}
