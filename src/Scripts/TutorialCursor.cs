/*
 * Draws a rectangular frame of eight pieces, four corners and four stretched edges, around a w by
 * h area centred on the local origin. SetInfo stores the base size and lays out the pieces. Each
 * frame, Update advances a phase by π per second and lays the frame out again at w + 4·cos(phase)
 * by h + 4·cos(phase). This makes the frame grow and shrink by up to 4 units over a two-second
 * cycle.
 */
using UnityEngine;

public class TutorialCursor : MonoBehaviour {

    public Transform topLeft;
    public Transform top;
    public Transform topRight;
    public Transform left;
    public Transform right;
    public Transform bottomLeft;
    public Transform bottom;
    public Transform bottomRight;

    private const float MOVE_DISTANCE = 4f;
    private const float ROTATE_SPEED = 180f;

    private float w;
    private float h;
    private float rotate;

    public void SetInfo(float w, float h) {
        this.w = w;
        this.h = h;
        SetSize(w, h);
    }

    private void SetSize(float w, float h) {
        // Half extents: each piece is positioned from the centre.
        float tempW = w / 2f, tempH = h / 2f;
        // 4隅の配置
        // 座標初期化
        topLeft.localPosition = Vector3.zero;
        // 左上角
        topLeft.Translate(-tempW + topLeft.renderer.bounds.size.x, tempH - topLeft.renderer.bounds.size.y, 0f);
        // 右上角
        topRight.localPosition = Vector3.zero;
        topRight.Translate(tempW - topRight.renderer.bounds.size.x, tempH - topRight.renderer.bounds.size.y, 0f);
        // 上辺
        top.localPosition = Vector3.zero;
        top.Translate(0, tempH - top.renderer.bounds.size.y, 0f);
        // The top edge is stretched along x to span between the two corners, e.g. w 100 with
        // 8-wide corners gives scale 84.
        top.localScale = new Vector3(w - topLeft.renderer.bounds.size.x - topRight.renderer.bounds.size.x, 1f, 1f);
        // 左辺
        left.localPosition = Vector3.zero;
        left.Translate(-tempW + left.renderer.bounds.size.x, 0, 0f);
        // The side edges are stretched along y by the height minus the corner heights.
        left.localScale = new Vector3(1f, h - topLeft.renderer.bounds.size.y - bottomLeft.renderer.bounds.size.y, 1f);
        // 右辺
        right.localPosition = Vector3.zero;
        right.Translate(tempW - right.renderer.bounds.size.x, 0, 0f);
        right.localScale = new Vector3(1f, h - topRight.renderer.bounds.size.y - bottomRight.renderer.bounds.size.y, 1f);
        // 左下角
        bottomLeft.localPosition = Vector3.zero;
        bottomLeft.Translate(-tempW + bottomLeft.renderer.bounds.size.x, -tempH + bottomLeft.renderer.bounds.size.y, 0f);
        // 右下角
        bottomRight.localPosition = Vector3.zero;
        bottomRight.Translate(tempW - bottomRight.renderer.bounds.size.x, -tempH + bottomRight.renderer.bounds.size.y, 0f);
        // 下辺
        bottom.localPosition = Vector3.zero;
        bottom.Translate(0, -tempH + bottom.renderer.bounds.size.y, 0f);
        bottom.localScale = new Vector3(w - bottomLeft.renderer.bounds.size.x - bottomRight.renderer.bounds.size.x, 1f, 1f);
    }

    private void Update() {
        // The cosine uses the phase from before this frame's step; the modulo keeps rotate within
        // [0, 2π).
        float rate = Mathf.Cos(rotate);
        rotate += Mathf.PI * Time.deltaTime;
        rotate %= Mathf.PI * 2f;

        // The size oscillates between w - 4 and w + 4, and between h - 4 and h + 4.
        SetSize(w + MOVE_DISTANCE * rate, h + MOVE_DISTANCE * rate);
    }
}
