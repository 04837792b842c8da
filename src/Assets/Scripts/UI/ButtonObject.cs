/*
 * Drives a touch button built from up to three images. Touch callbacks switch which of upImage,
 * overImage and downImage renders, play an optional clip forwards on press and backwards on
 * release or cancel, and then pass the event to every handler added through RegisterEventHandler.
 * The public ChangeState hides the other two images and shows the chosen one if it is assigned.
 * The private overload used by touches can leave the images untouched. OnTouchOver, RollIn and
 * RollOut only forward their event.
 */
using UnityEngine;

public class ButtonObject : MonoBehaviour
{
	public enum State
	{
		UP,
		OVER,
		DOWN
	}
	
	enum PrivateState
	{
		UP,
		OVER,
		DOWN
	}
	
	public enum TouchEvent
	{
		BEGAN,
		OVER,
		ENDED,
		CNACELED,
		
		ROLL_IN,
		ROLL_OUT
	}
	
	const string ANIMATION_NAME = "anime";
	
	public delegate void EventHandler(ButtonObject buttonObject, TouchEvent touchEvent);
	
	public int id;
	
	public Transform upImage;
	public Transform overImage;
	public Transform downImage;
	
	public AnimationClip animationClip;
	
	/// <summary>
	/// The clip is registered under ANIMATION_NAME so both play methods can start it by that name;
	/// a button with animationClip set needs an Animation component on the same object.
	/// </summary>
	void Awake()
	{
		if(animationClip != null)
		{
			animation.AddClip(animationClip, ANIMATION_NAME);
		}
	}
	
	public void ChangeState(State state)
	{
		switch(state)
		{
		case State.UP:
			if(upImage != null)
			{
				Utils.SetRenderersEnabled(upImage, true);
			}
			if(overImage != null)
			{
				Utils.SetRenderersEnabled(overImage, false);
			}
			if(downImage != null)
			{
				Utils.SetRenderersEnabled(downImage, false);
			}
			break;
			
		case State.OVER:
			if(upImage != null)
			{
				Utils.SetRenderersEnabled(upImage, false);
			}
			if(overImage != null)
			{
				Utils.SetRenderersEnabled(overImage, true);
			}
			if(downImage != null)
			{
				Utils.SetRenderersEnabled(downImage, false);
			}
			break;
			
		case State.DOWN:
			if(upImage != null)
			{
				Utils.SetRenderersEnabled(upImage, false);
			}
			if(overImage != null)
			{
				Utils.SetRenderersEnabled(overImage, false);
			}
			if(downImage != null)
			{
				Utils.SetRenderersEnabled(downImage, true);
			}
			break;
		}
	}
	
	/// <summary>
	/// For UP and OVER nothing changes unless overImage exists, and for DOWN nothing changes unless
	/// downImage exists, so a button without a hover image keeps its current look when touched.
	/// </summary>
	void ChangeState(PrivateState state)
	{
		switch(state)
		{
		case PrivateState.UP:
			// 兼用ボタン対応の暫定対応
			if(overImage != null)
			{
				if(upImage != null)
				{
					Utils.SetRenderersEnabled(upImage, true);
				}
				Utils.SetRenderersEnabled(overImage, false);
				if(downImage != null)
				{
					Utils.SetRenderersEnabled(downImage, false);
				}
			}
			break;
			
		case PrivateState.OVER:
			// 兼用ボタン対応の暫定対応
			if(overImage != null)
			{
				if(upImage != null)
				{
					Utils.SetRenderersEnabled(upImage, false);
				}
				Utils.SetRenderersEnabled(overImage, true);
				if(downImage != null)
				{
					Utils.SetRenderersEnabled(downImage, false);
				}
			}
			break;
			
		case PrivateState.DOWN:
			// 兼用ボタン対応の暫定対応
			if(downImage != null)
			{
				if(upImage != null)
				{
					Utils.SetRenderersEnabled(upImage, false);
				}
				if(overImage != null)
				{
					Utils.SetRenderersEnabled(overImage, false);
				}
				Utils.SetRenderersEnabled(downImage, true);
			}
			break;
		}
	}
	
	event EventHandler eventHandler;

	public void RegisterEventHandler(EventHandler eventHandler)
	{
		this.eventHandler += eventHandler;
	}
	
	public void OnTouchBegan()
	{
		// A press shows the over image, not the down image.
		ChangeState(PrivateState.OVER);
		if(animationClip != null)
		{
			PlayAnimation();
		}
		
		if(eventHandler != null)
		{
			eventHandler(this, TouchEvent.BEGAN);
		}
	}
	
	public void OnTouchOver()
	{
		if(eventHandler != null)
		{
			eventHandler(this, TouchEvent.OVER);
		}
	}
	
	public void OnTouchEnded()
	{
		ChangeState(PrivateState.UP);
		if(animationClip != null)
		{
			PlayBackwardsAnimation();
		}
		
		if(eventHandler != null)
		{
			eventHandler(this, TouchEvent.ENDED);
		}
	}
	
	public void OnTouchCanceled()
	{
		ChangeState(PrivateState.UP);
		if(animationClip != null)
		{
			PlayBackwardsAnimation();
		}
		
		if(eventHandler != null)
		{
			eventHandler(this, TouchEvent.CNACELED);
		}
	}
	
	public void RollIn()
	{
		if(eventHandler != null)
		{
			eventHandler(this, TouchEvent.ROLL_IN);
		}
	}
	
	public void RollOut()
	{
		if(eventHandler != null)
		{
			eventHandler(this, TouchEvent.ROLL_OUT);
		}
	}
	
	/// <summary>
	/// Speed is set on every state before the isPlaying check, so a press during a backward run
	/// turns it around from its current frame instead of restarting it.
	/// </summary>
	void PlayAnimation()
	{
		foreach(AnimationState animationState in animation)
		{
			animationState.speed = 1f;
		}
		
		if(!animation.isPlaying)
		{
			animation.Play(ANIMATION_NAME);
		}
	}
	
	void PlayBackwardsAnimation()
	{
		foreach(AnimationState animationState in animation)
		{
			animationState.speed = -1f;
		}
		
		// Only a fresh start jumps to the end of the clip; if the clip is still running forwards
		// it just reverses from where it is.
		if(!animation.isPlaying)
		{
			foreach(AnimationState animationState in animation)
			{
				animationState.normalizedTime = 1f;
			}
			animation.Play(ANIMATION_NAME);
		}
	}
}
