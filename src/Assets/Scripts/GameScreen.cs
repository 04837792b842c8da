/*
 * Fits a fixed design area (requireWidth by requireHeight) onto the device screen with an
 * orthographic camera. The game's y axis runs downward from 0 at the top edge, so the camera sits
 * at negative y. Start matches the limiting axis exactly, stretches the other axis to fill the
 * device, and places the design area inside the extra space according to anchor. It also stores a
 * game-units-per-pixel coefficient that the conversion methods use in both directions.
 */
using UnityEngine;

public class GameScreen : MonoBehaviour {
	public Camera camera_ = null;
	public int requireWidth = 0;
	public int requireHeight = 0;
	public enum ANCHOR {
		TOP_OR_LEFT,
		CENTER,
		BOTTOM_OR_RIGHT
	}
	public ANCHOR anchor = ANCHOR.CENTER;
	public Color gizmoColor = Color.white;
	
	private float _screenScaleCoefficient;
	
	public int width {
		get { return _width; }
	}
	private int _width;
	
	public int height {
		get { return _height; }
	}
	private int _height;
	
	void Start () {
		camera_.orthographic = true;
		
		float gameScreenAspectRatio = (float)requireWidth / requireHeight;
		float deviceScreenAspectRatio = (float)Screen.width / Screen.height;
		// True when the device is relatively taller than the design. Example: design 640x960
		// (0.667) on a 1080x1920 device (0.5625) gives width 640 and height 1920*640/1080 = 1137.
		bool match = gameScreenAspectRatio >= deviceScreenAspectRatio;
		
		int x, y;
		
		if (match) {
			_screenScaleCoefficient = (float)requireWidth / Screen.width;
			_width = requireWidth;
			_height = Screen.height * requireWidth / Screen.width;
			x = _width / 2;
			// Integer math: -1137/2 gives -568, and CENTER adds (1137-960)/2 = 88, so y = -480,
			// which is the middle of the design area from 0 to -960.
			y = -_height / 2;
			if (anchor == ANCHOR.CENTER) {
				y += (_height - requireHeight) / 2;
			} else if (anchor == ANCHOR.BOTTOM_OR_RIGHT) {
				y += _height - requireHeight;
			}
		} else {
			// The device is relatively wider, so the full design height is shown and the extra
			// width is split according to anchor; TOP_OR_LEFT keeps game x 0 at the screen's left
			// edge.
			_screenScaleCoefficient = (float)requireHeight / Screen.height;
			_height = requireHeight;
			_width = Screen.width * _height / Screen.height;
			x = _width / 2;
			if (anchor == ANCHOR.CENTER) {
				x -= (_width - requireWidth) / 2;
			} else if (anchor == ANCHOR.BOTTOM_OR_RIGHT) {
				x -= _width - requireWidth;
			}
			y = -_height / 2;
		}
		
		camera_.transform.position = new Vector3(x, y, camera_.transform.position.z);
		// An orthographic size is half the visible height in world units.
		camera_.orthographicSize = _height / 2;
	}
	
	/// <summary>
	/// 携帯端末で使われるスケール値 -> ゲーム内で使われるスケール値への変換
	/// </summary>
	public float ConvertScreenSizeToGameSize (float val) {
		return val * _screenScaleCoefficient;
	}
	
	/// <summary>
	/// 携帯端末で使われる座標値 -> ゲーム内で使われる座標値への変換
	/// </summary>
	public Vector2 ConvertScreenPosToGamePos (Vector2 src) {
		return new Vector2(
			ConvertScreenSizeToGameSize(src.x),
			ConvertScreenSizeToGameSize(src.y)
		);
	}
	
	/// <summary>
	/// ゲーム内で使われるスケール値 -> 携帯端末で使われるスケール値への変換
	/// </summary>
	public float ConvertGameSizeToScreenSize (float val) {
		// Inverse of ConvertScreenSizeToGameSize; it is only valid after Start has set the
		// coefficient.
		return val / _screenScaleCoefficient;
	}
	
	private void OnDrawGizmos () {
		DrawGizmoRect(0, 0, requireWidth, requireHeight, gizmoColor);
	}
	
	/// <summary>
	/// Draws from (x, y) rightward and downward, matching the downward y axis set up in Start.
	/// </summary>
	private void DrawGizmoRect (float x, float y, float width, float height, Color color) {
		Gizmos.color = color;
		Vector3 leftTop = new Vector3(x, y, 0);
		Vector3 rightTop = new Vector3(x + width, y, 0);
		Vector3 leftBottom = new Vector3(x, y - height, 0);
		Vector3 rightBottom = new Vector3(x + width, y - height, 0);
		Gizmos.DrawLine(leftTop, rightTop);
		Gizmos.DrawLine(rightTop, rightBottom);
		Gizmos.DrawLine(rightBottom, leftBottom);
		Gizmos.DrawLine(leftBottom, leftTop);
	}
}
