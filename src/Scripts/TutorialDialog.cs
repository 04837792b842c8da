/*
 * A paged tutorial dialog built from an XML text asset. SetTutorial loads the asset and turns each
 * Page element's Line texts into a string array. It then shows the page at pageNo and creates next
 * and back buttons that share one handler. Open and Close follow the same animated
 * OPEN/OPENED/CLOSE/CLOSED cycle as the system dialog, and IWaitable reports waiting while it
 * runs. NextPage and PrevPage swap the text. The back button is hidden on the first page, and
 * HasNextPage tells whether NextPage has a page to move to.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class TutorialDialog : MonoBehaviour, IWaitable {

    /// <summary>
    /// The id is appended to this prefix, e.g. id 3 loads the resource "Tutorials/Tutorial_3".
    /// </summary>
    private const string TUTORIAL_FILE_HEADER = "Tutorial_";

    public GameObject fontPrefab;
    public GameObject nextButtonPrefab;
    public GameObject backButtonPrefab;
    public Transform contentsParent;
    public Transform backButtonParent;
    public Transform nextButtonParent;

    private const float CHARACTER_SIZE = 10f;
    private const float LINE_SPACE = 10f;
    private const string TAG_TUTORIAL = "Tutorial";
    private const string TAG_PAGE = "Page";
    private const string TAG_LINE = "Line";

    private enum State {
        OPENED,
        CLOSED,
        OPEN,
        CLOSE,
    }
    private State state;
    private List<string[]> pageList;
    private ButtonObject nextButton;
    private ButtonObject backButton;
    private int pageNo;

    bool IWaitable.IsWaiting() {
        return state == State.OPEN || state == State.CLOSE;
    }

    private void Awake() {
        state = State.CLOSED;
        Utils.SetRenderersEnabled(transform, false);
    }

    private void Update() {
        switch (state) {
            case State.OPEN:
                if (!animation.isPlaying) {
                    state = State.OPENED;
                    nextButton.collider.enabled = true;
                }
                break;
            case State.CLOSE:
                if (!animation.isPlaying) {
                    state = State.CLOSED;
                    Utils.Destroy(nextButton);
                    Utils.Destroy(backButton);
                    Utils.SetRenderersEnabled(transform, false);
                }
                break;
            default:
                break;
        }
    }

    public void SetTutorial(int id, int nextButtonId, int backButtonId, ButtonObject.EventHandler eventHandler) {
        // チュートリアルの読み込み
        TextAsset tutorialFile = (TextAsset)Resources.Load("Tutorials/" + TUTORIAL_FILE_HEADER + id);
        XmlDocument tutorial = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the XML are not fetched.
        tutorial.XmlResolver = null;
        tutorial.LoadXml(tutorialFile.text);

        pageList = new List<string[]>();

        // ページ数とその行数が可変だから配列にしたりリストにしたりと辛い！
        XmlNodeList tutorialNode = tutorial.SelectNodes(TAG_TUTORIAL)[0].SelectNodes(TAG_PAGE);
        foreach (XmlNode pageNode in tutorialNode) {
            XmlNodeList lineNode = pageNode.SelectNodes(TAG_LINE);
            string[] pageLines = new string[lineNode.Count];
            for (int i = 0; i < pageLines.Length; i++) {
                // InnerText flattens any nested markup in a line into plain text.
                pageLines[i] = lineNode[i].InnerText;
            }
            pageList.Add(pageLines);
        }

        // リストに読み込まれた最初のチュートリアルを表示する
        SetContents(pageList[pageNo]);

        // ボタンの設定

        this.nextButton = ((GameObject)Instantiate(nextButtonPrefab)).GetComponent<ButtonObject>();
        // Parenting and zeroing the local position places each button exactly at its anchor
        // transform.
        this.nextButton.transform.parent = nextButtonParent;
        this.nextButton.transform.localPosition = Vector3.zero;
        this.nextButton.id = nextButtonId;
        this.nextButton.RegisterEventHandler(eventHandler);

        this.backButton = ((GameObject)Instantiate(backButtonPrefab)).GetComponent<ButtonObject>();
        this.backButton.transform.parent = backButtonParent;
        this.backButton.transform.localPosition = Vector3.zero;
        this.backButton.id = backButtonId;
        this.backButton.RegisterEventHandler(eventHandler);
    }

    private void SetContents(string[] strs) {
        // 前の文字を削除
        foreach (Transform child in contentsParent) {
            // The previous page's lines are handed to Utils.Destroy before the new ones are built.
            Utils.Destroy(child);
        }

        // テキストを複数行表示するやつ
        List<TextObject> texts = TextObject.CreateTexts(strs, fontPrefab, CHARACTER_SIZE, TextObject.Anchor.TOP);
        float lineHeight = texts[0].height;
        // Total block height. For example, 3 lines of height 10 with spacing 10 give 50, so the
        // lines sit at 25, 5 and -15.
        float width = lineHeight * texts.Count + LINE_SPACE * (texts.Count - 1);
        for (int i = 0; i < texts.Count; i++) {
            texts[i].transform.parent = contentsParent;
            texts[i].transform.position = contentsParent.position;
            texts[i].transform.Translate(new Vector3(0, width / 2 - (lineHeight + LINE_SPACE) * i, 0f));
        }
    }

    public bool IsOpened() {
        return state == State.OPENED;
    }

    public bool IsClosed() {
        return state == State.CLOSED;
    }

    public void Open() {
        state = State.OPEN;
        Utils.SetRenderersEnabled(transform, true);
        nextButton.ChangeState(ButtonObject.State.UP);
        nextButton.collider.enabled = false;
        // The back button starts hidden and without a collider; NextPage is what enables it.
        Utils.SetRenderersEnabled(backButton.transform, false);
        backButton.collider.enabled = false;
        PlayAnimation(animation);
    }

    public void Close() {
        state = State.CLOSE;
        nextButton.collider.enabled = false;
        backButton.collider.enabled = false;
        PlayBackwardsAnimation(animation);
    }

    public void NextPage() {
        // There is no bounds check here, so HasNextPage should be true first, or the list index
        // throws.
        pageNo++;
        SetContents(pageList[pageNo]);
        backButton.ChangeState(ButtonObject.State.UP);
        backButton.collider.enabled = true;
    }

    public void PrevPage() {
        pageNo--;
        SetContents(pageList[pageNo]);
        // Returning to the first page hides the back button and disables it again.
        if (pageNo == 0) {
            Utils.SetRenderersEnabled(backButton.transform, false);
            backButton.collider.enabled = false;
        }
    }

    public bool HasNextPage() {
        // With 3 pages this is true for pageNo 0 and 1 and false on the last page.
        return pageNo < pageList.Count - 1;
    }

    private void PlayAnimation(Animation animation) {
        foreach (AnimationState state in animation) {
            state.speed = 1f;
        }
        animation.Play();
    }

    private void PlayBackwardsAnimation(Animation animation) {
        foreach (AnimationState state in animation) {
            // Negative speed starting at normalizedTime 1 plays the open animation in reverse for
            // closing.
            state.speed = -1f;
            state.normalizedTime = 1f;
        }
        animation.Play();
    }
}
