/*
 * Plays background music on one AudioSource and short effects on a pool of sources, and registers
 * itself in API and HWChatTool at Start. Clips come either from Resources or from a sound asset
 * bundle loaded on demand through InitSoundAB. Volumes are kept on a 0–100 scale and applied as
 * that value divided by 100.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	#region 屬性

	/// <summary>
	/// 音樂來源
	/// </summary>
	public AudioSource musicSource;
	/// <summary>
	/// 音效來源
	/// </summary>
	public AudioSource[] ettectSource;
	/// 音量的修改值存|恢複值
	public float MusicVolume = 100;
	/// <summary>
	/// The Last values hold the level last pushed to the sources and start at 100, the same as the
	/// current values.
	/// </summary>
	public float EffectVolume = 100;
	public float LastMusicVolume = 100;
	public float LastEffectVolume = 100;

	#endregion

	#region API

	// Use this for initialization
	void Start ()
	{
		//切換場景不刪除
		DontDestroyOnLoad(this);
		API.soundMgr = this;
		HWChatTool.SoundMgr = this;
	}

	public UnityEngine.AssetBundle SoundAssetBundle;
	public void InitSoundAB()
	{
		// Loading is asynchronous; until LoadSoundAbCompleted stores the bundle, paths containing
		// Assets/ yield no clip.
		API.LoadBundle("soundmanage_sound.ab", LoadSoundAbCompleted, null);
	}


	public void LoadSoundAbCompleted(string name, AssetBundle ab, object obj)
	{
		SoundAssetBundle = ab;

	}
 
	#endregion

	#region 方法

	public void ChangeEffectVolume(float vol)
	{
		this.EffectVolume = vol;
		// Sources are touched only when the level changed: with both at 100,
		// ChangeEffectVolume(50) sets every effect source to 0.5, and a second call with 50 does
		// nothing.
		if (this.EffectVolume != this.LastEffectVolume)
		{
			this.LastEffectVolume = this.EffectVolume;
			for (int i = 0; i < this.ettectSource.Length; i++)
			{
				this.ettectSource[i].volume = this.EffectVolume/100;
			}
		}
	}

	public void ChangeMusicVolume(float vol)
	{
		this.MusicVolume = vol;
		if (this.MusicVolume != this.LastMusicVolume)
		{
			this.LastMusicVolume = this.MusicVolume;
			this.musicSource.volume = this.MusicVolume /100;
		}
	}

	/// <summary>
	///  音頻獲取
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public AudioClip GetAudioClip(string path)
	{
		AudioClip ac = null;
		if (path.IndexOf("Assets/") == -1)//如果路徑中不包含"Assets/"則認為是本地加載
		{
			ac = (AudioClip)Resources.Load(path, typeof(AudioClip));
		}
		else
		{
			// With no bundle loaded the method returns null, and PlayMusic or PlayEffect then
			// plays a source with no clip.
			if (this.SoundAssetBundle)
				ac = this.SoundAssetBundle.LoadAsset<AudioClip>(path);
		}
		return ac;
	}

	/// <summary>
	/// 播放背景音樂
    ///<param name="path">音樂文件路徑</param>
	/// </summary>
	public void PlayMusic (string path)
	{
		this.musicSource.volume = MusicVolume/100;
		this.musicSource.clip = this.GetAudioClip(path);
		this.musicSource.Play();
		
	}

	/// <summary>
	/// 關閉音樂
	/// </summary>
	public void StopMusic()
	{
		this.musicSource.Stop();
	}

	/// <summary>
	/// 播放音效
	/// </summary>
	/// <param name="path">音效文件路徑</param>
	public void PlayEffect(string path) {
		for (int i = 0; i < this.ettectSource.Length; i++)
		{
			// Takes the first idle source; if every one is playing, the effect is dropped rather
			// than cutting another one off.
			if (!this.ettectSource[i].isPlaying)
			{
				this.ettectSource[i].volume = this.EffectVolume/100;
				this.ettectSource[i].clip = this.GetAudioClip(path);
				this.ettectSource[i].Play();
				break;
			}
		}
		
	}

	public void PlayEffect(AudioClip audioClip)
	{
		for (int i = 0; i < this.ettectSource.Length; i++)
		{
			if (!this.ettectSource[i].isPlaying)
			{
				this.ettectSource[i].volume = this.EffectVolume/100;
				this.ettectSource[i].clip = audioClip;
				this.ettectSource[i].Play();
				break;
			}
		}
	}
	#endregion
}
