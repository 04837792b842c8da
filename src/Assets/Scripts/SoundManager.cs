/*
 * Awake adds one AudioSource for BGM and jingles and four for effects and voices. Clips load from
 * Resources by the id's name. Each play call checks the sound option first and returns without
 * playing when sound is off.
 */
using UnityEngine;

/**
 * サウンド管理クラス.
 * 効果音・ボイスとBGM・ジングルを再生します。オプションでサウンドがOFFの間は何も再生しません。
 */
public class SoundManager : MonoBehaviour
{
	private const string SE_VO_PATH = "Sounds/SeVo/";
	private const string BGM_JGL_PATH = "Sounds/BgmJgl/";
	/// <summary>
	/// With four channels, a fifth overlapping sound reuses the first channel.
	/// </summary>
	private const int SE_VO_CHANNEL_NUM = 4;

	private AudioSource bgmJglSource;
	private AudioSource[] seVoSources;
	private int seVoChannel;
	private BgmJglId currentBgmJgl;

	private void Awake()
	{
		bgmJglSource = gameObject.AddComponent<AudioSource>();
		seVoSources = new AudioSource[SE_VO_CHANNEL_NUM];
		for (int i = 0; i < seVoSources.Length; i++) {
			seVoSources[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	/**
	 * 効果音・ボイスを再生します.
	 * @param id 効果音・ボイスのID
	 * @param loop ループ再生するかどうか
	 */
	public void PlaySeVo(SeVoId id, bool loop = false)
	{
		// Sounds that are already playing are not stopped here.
		if (!IsSoundOn()) {
			return;
		}
		AudioSource source = seVoSources[seVoChannel];
		// Round robin: after channel 3 the next is (3+1)%4 = 0, which cuts off whatever is still
		// playing there.
		seVoChannel = (seVoChannel + 1) % seVoSources.Length;
		// The enum name forms the file name, for example "Sounds/SeVo/" plus the SeVoId name.
		source.clip = (AudioClip)Resources.Load(SE_VO_PATH + id, typeof(AudioClip));
		source.loop = loop;
		source.Play();
	}

	/**
	 * BGM・ジングルを再生します.
	 * 同じBGMが再生中の場合は、isRestartがtrueでない限り最初から再生し直しません。
	 * @param id BGM・ジングルのID
	 * @param isRestart 再生中でも最初から再生し直すかどうか
	 */
	public void PlayBgmJgl(BgmJglId id, bool isRestart = false)
	{
		if (!IsSoundOn()) {
			return;
		}
		// A finished non-looping jingle with the same id is no longer playing, so it plays again.
		if (!isRestart && id == currentBgmJgl && bgmJglSource.isPlaying) {
			return;
		}
		currentBgmJgl = id;
		bgmJglSource.clip = (AudioClip)Resources.Load(BGM_JGL_PATH + id, typeof(AudioClip));
		// Only BGM_MAIN and BGM_DARK loop; all other ids play once.
		bgmJglSource.loop = id == BgmJglId.BGM_MAIN || id == BgmJglId.BGM_DARK;
		bgmJglSource.Play();
	}

	/**
	 * BGM・ジングルを停止します.
	 */
	public void StopBgmJgl()
	{
		bgmJglSource.Stop();
	}

	/**
	 * すべてのサウンドを停止します.
	 */
	public void StopAll()
	{
		StopBgmJgl();
		foreach (AudioSource source in seVoSources) {
			source.Stop();
		}
	}

	private bool IsSoundOn()
	{
		return Utils.GetDataManager().optionData.isSoundOn;
	}
}
