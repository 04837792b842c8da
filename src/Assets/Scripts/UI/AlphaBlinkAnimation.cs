/*
 * Once Play is called, fadeObject loops between closed and opened with no stop. Each end state is
 * held for a wait time, then Close runs with fadeInDuration and Open runs with fadeOutDuration.
 */
using UnityEngine;

public class AlphaBlinkAnimation : MonoBehaviour
{
	public FadeObject fadeObject;
	public float fadeInDuration		= 1.0f;
	public float fadeOutDuration	= 1.0f;
	public float waitInDuration		= 1.0f;
	public float waitOutDuration	= 1.0f;
	
	float timer;
	bool isPlaying;
	
	public void Play()
	{
		fadeObject.duration = fadeInDuration;
		
		timer = 0.0f;
		
		isPlaying = true;
		
		fadeObject.Close();
	}
	
	void Update()
	{
		if(isPlaying)
		{
			// The timer only advances while the fade is fully open or fully closed, so transition
			// time does not count toward the waits.
			if(fadeObject.IsOpened())
			{
				timer += Time.deltaTime;
				if(timer >= waitOutDuration)
				{
					fadeObject.duration = fadeInDuration;
					timer = 0.0f;
					
					fadeObject.Close();
				}
			}
			else if(fadeObject.IsClosed())
			{
				timer += Time.deltaTime;
				if(timer >= waitInDuration)
				{
					fadeObject.duration = fadeOutDuration;
					timer = 0.0f;
					
					fadeObject.Open(true);
				}
			}
		}
	}
}
