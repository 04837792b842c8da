// Stand-in of the Unity engine: audio. Nothing is heard here: an AudioSource keeps its clip and whether it
// plays, and each Play is written to the log. The sounds are missing art: blank clips of length 0, so a
// clip that does not loop has ended on the next step.

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		private bool playing;
		private int playFrame;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		public bool isPlaying {
			get { return playing && (loop || Engine.frameCount <= playFrame); }
		}

		public void Play()
		{
			playing = true;
			playFrame = Engine.frameCount;
			Engine.Log("[sound] play " + (clip == null ? "(none)" : clip.name) + (loop ? " (loop)" : string.Empty));
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
