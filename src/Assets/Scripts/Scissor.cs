/*
 * Draws a camera into a sub-rectangle of the screen, given in normalized viewport units, while
 * keeping the full-screen projection, so the view is cropped rather than squeezed. OnPreRender
 * reapplies scissorRect before every render of the attached camera.
 */
using UnityEngine;

public class Scissor : MonoBehaviour {
  public Rect scissorRect = new Rect(0, 0, 1, 1);

  public static void SetScissorRect(Camera cam, Rect r) {
    // Parts of the rectangle left of or below the screen are cut off: x -0.2 with width 0.5
    // becomes x 0 with width 0.3. The lines after this trim anything past 1.
    if (r.x < 0) {
      r.width += r.x;
      r.x = 0;
    }

    if (r.y < 0) {
      r.height += r.y;
      r.y = 0;
    }

    r.width = Mathf.Min(1 - r.x, r.width);
    r.height = Mathf.Min(1 - r.y, r.height);
    cam.rect = new Rect(0, 0, 1, 1);
    cam.ResetProjectionMatrix();
    Matrix4x4 m1 = cam.projectionMatrix;
    cam.rect = r;
    Matrix4x4 trans = Matrix4x4.TRS(new Vector3(1 / r.width - 1, 1 / r.height - 1, 0),
                     Quaternion.identity,
                     new Vector3(1 / r.width, 1 / r.height, 1));
    Matrix4x4 m2 = Matrix4x4.TRS(new Vector3(-r.x * 2 / r.width, -r.y * 2 / r.height, 0), 
                             Quaternion.identity, 
                             Vector3.one);
    // m1 is the full-screen projection. trans and m2 then map the rectangle's clip-space span,
    // 2x-1 to 2(x+w)-1, onto -1 to 1 of the smaller viewport. With x 0.25 and w 0.5, -0.5 maps to
    // -1 and 0.5 maps to 1.
    cam.projectionMatrix = m2 * trans * m1;
  }

  public void OnPreRender () {
    SetScissorRect(camera, scissorRect);
  }
}
