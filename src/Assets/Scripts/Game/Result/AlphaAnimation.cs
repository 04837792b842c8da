/*
 * Fades every renderer under target from startAlpha to endAlpha over duration seconds after Play.
 * It switches the renderers off when alpha drops to zero or below, and back on once it rises above
 * zero.
 */
using UnityEngine;

public class AlphaAnimation : MonoBehaviour
{
	public string id;
	
	public Transform target;
	public float startAlpha	= 1.0f;
	public float endAlpha	= 1.0f;
	public float duration	= 0.1f;
	
	float startTime;
	bool _isPlaying;
	
	bool renderFlg;
	
	bool rendererEnabled;
	
	public bool isPlaying
	{
		get
		{
			return _isPlaying;
		}
	}
	
	void Update()
	{
		if(_isPlaying)
		{
			float buf = Mathf.Clamp01((Time.time - startTime) / duration);
			float alpha = Mathf.Lerp(startAlpha, endAlpha, buf);
			
			Utils.SetAlpha(target, alpha);
			if(rendererEnabled && alpha <= 0.0f)
			{
				rendererEnabled = false;
				Utils.SetRenderersEnabled(target, false);
			}
			else if(!rendererEnabled && alpha > 0.0f)
			{
				rendererEnabled = true;
				Utils.SetRenderersEnabled(target, true);
			}
			
			// Lerp returns endAlpha exactly once buf clamps to 1, so playback stops on the first
			// frame at or past duration.
			if(alpha == endAlpha)
			{
				_isPlaying = false;
			}
		}
	}
	
	public void Play()
	{
		startTime = Time.time;
		_isPlaying = true;
	}
}
