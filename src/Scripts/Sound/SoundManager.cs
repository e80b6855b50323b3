/*
 * Plays and mutes game audio on one object: one lazily created BGM source and a fixed pool of ten
 * SE sources, with clips chosen by type from serialized path lists. Manner mode is polled each
 * frame and forces muting regardless of the player's settings. Playback is ignored until game data
 * has been initialized.
 */
namespace Sound
{
	using UnityEngine;
	using System.Collections.Generic;
	using GameSystem;
	using Vallara;
	using Plugin;


	internal class SoundManger : Vallara.SingletonMonoBehaviour<SoundManger>
	{
		#region SerializeClass
		[System.Serializable]
		private class SoundInformation
		{
			[SerializeField]
			private string m_path = string.Empty;

			public string Path {
				get { return m_path; }
			}
		}

		[System.Serializable]
		private class BGMInformation : SoundInformation
		{
			[SerializeField]
			private EBGMType m_type;

			public EBGMType Type {
				get { return m_type; }
			}
		}

		[System.Serializable]
		private class SEInformation : SoundInformation
		{
			[SerializeField]
			private ESEType m_type;

			public ESEType Type {
				get { return m_type; }
			}
		}
		#endregion

		#region SerializeField
		[SerializeField]
		private string m_bgmRootPath = @"Sound/BGM/";

		[SerializeField]
		private string m_seRootPath = @"Sound/SE/";

		[SerializeField]
		private List<BGMInformation> m_bgmList = new List<BGMInformation>();
		
		/// <summary>
		/// Entries share a type to give random variants; the same type can appear more than once.
		/// </summary>
		[EnumListLabel(typeof(ESEType))]
		[SerializeField]
		private List<SEInformation> m_seList = new List<SEInformation>();
		#endregion

		#region Member
		private AudioSource m_bgmAudio = null;
		private AudioSource BGMAudio
		{
			get {
				if( m_bgmAudio == null ) {
					// Created on first use, so any BGM property or call works before PlayBGM has
					// run.
					m_bgmAudio = gameObject.AddComponent<AudioSource>();
				}
				return m_bgmAudio;
			}
		}

		private const int SEAUDIO_SIZE = 10;
		private List<AudioSource> m_seAudioList = new List<AudioSource>();
		private AudioSource EnableSEAudio {
			get {
				// Searches again on every access and returns the first source that is not playing,
				// or null when all ten are busy.
				return m_seAudioList.Find((AudioSource audio) => { return !audio.isPlaying; } );
			}
		}
		private AudioSource FirstSEAudio {
			get {
				// Valid only after Awake has filled the pool; every SE source holds the same
				// volume, so the first one represents all of them.
				return m_seAudioList[0];
			}
		}
		#endregion
		
		#region Property
		public float BGMVolume
		{
			get { return BGMAudio.volume; }
			set {
				// Values outside 0 to 1 are clamped, so 1.5 becomes 1 and -0.2 becomes 0.
				float volume = Mathf.Clamp01(value);
				BGMAudio.volume = volume;
			}
		}
		
		public float SEVolume
		{
			get { return FirstSEAudio.volume; }
			set {
				float volume = Mathf.Clamp01(value);
				m_seAudioList.ForEach( (AudioSource audio) => { audio.volume = volume; } );
			}
		}

		public float BGMPitch
		{
			get { return BGMAudio.pitch; }
			set {
				BGMAudio.pitch = value;
			}
		}

		private MannerModePlugin m_mannerModePlugin;
		private bool m_bgmMute = false;
		public bool BGMEnable {
			get { return !m_bgmMute; }
			set {
				m_bgmMute = !value;
				// Manner mode always wins: audio is muted while it is on, whatever the player
				// setting is.
				BGMAudio.mute = m_mannerMode ? true : m_bgmMute;
			}
		}
		
		private bool m_seMute = false;
		private bool m_mannerMode = false;
		public bool SEEnable {
			get { return !m_seMute; }
			set {
				m_seMute = !value;
				bool muteFlag = m_mannerMode ? true : m_seMute;
				m_seAudioList.ForEach( (AudioSource audio) => { audio.mute = muteFlag; } );
			}
		}
		#endregion
		
		#region Public
		protected override void Awake()
		{
			base.Awake();

			for (int i = 0; i < SEAUDIO_SIZE; ++i) {
				m_seAudioList.Add(gameObject.AddComponent<AudioSource>());
			}

			m_mannerModePlugin = GetComponent<MannerModePlugin>();
			VallaraDebug.NullAssert(m_mannerModePlugin, "Not component MannerModePlugin!");
			// Read before the enable setters below, so the starting mute state already respects
			// manner mode.
			m_mannerMode = IsMannerMode();

			BGMVolume = 1.0f;
			SEVolume = 1.0f;
			BGMEnable = true;
			SEEnable = true;
		}

        private void Update() {
			bool oldMannerMode = m_mannerMode;
			m_mannerMode = IsMannerMode();
			
			if (oldMannerMode != m_mannerMode)
			{
				// Reapplies the stored player settings so the mute flags follow a manner mode
				// change in either direction.
				BGMEnable = !m_bgmMute;
				SEEnable = !m_seMute;
			}
		}

		public void PlayBGM(EBGMType i_type, bool i_loop)
		{
			if (!SingletonMonoBehaviour<Gameplay.GameDaemon>.Instance.GameDataInitialized)
			{
				return;
			}

			AudioClip audio = FindBGMResource(i_type);
			if (audio == null)
			{
				VallaraDebug.WarningLog("Not BGM File! type=" + i_type);
				return;
			}
			
			BGMAudio.clip = audio;
			BGMAudio.loop = i_loop;
			// Pitch is reset to 1 on every play, undoing any BGMPitch change made for the previous
			// track.
			BGMAudio.pitch = 1.0f;
			BGMAudio.Play();
		}
		
		public void StopBGM()
		{
			BGMAudio.Stop();
		}
		
		public void PlayOnceSE(ESEType i_type)
		{
			PlayOnceSE(i_type, 1.0f);
		}

		public void PlayOnceSE(ESEType i_type, float i_pitch)
		{
			PlaySE(i_type, i_pitch, false);
		}

		public void PlayLoopSE(ESEType i_type)
		{
			PlayLoopSE(i_type, 1.0f);
		}

		public void PlayLoopSE(ESEType i_type, float i_pitch)
		{
			PlaySE(i_type, i_pitch, true);
		}

		public void StopSE(ESEType i_type)
		{
			// Collects every clip registered for the type, since any of its variants may be the
			// one playing.
			List<Object> clips = m_seList.FindAll((SEInformation info) => { return info.Type == i_type; } )
				.ConvertAll((SEInformation info) => { return Singleton<ResourceCache>.Instance.LoadResource(m_seRootPath + info.Path); });

            foreach (AudioSource audio in m_seAudioList)
            {
                if (audio.clip != null && clips.Exists((Object clip) => { return audio.clip == clip; }) )
                {
                    audio.clip = null;
                    audio.Stop();
                    // Stops only the first matching source; two sources playing the same type need
                    // two calls.
                    break;
                }
			}
		}

        public void StopAllSE() {
            m_seAudioList.ForEach( audio => { 
				audio.clip = null;
				audio.Stop();
			});
        }
		#endregion
		
		#region Private
		private AudioClip FindBGMResource(EBGMType i_type)
		{
			List<BGMInformation> list = m_bgmList.FindAll((BGMInformation info) => { return info.Type == i_type; } );
			if (list.Count == 0)
			{
				return null;
			}
			
			string path = m_bgmRootPath;
			// One entry is used directly; with several, Random.Range over an int range excludes
			// the top, so 3 entries give index 0, 1 or 2.
			path += (list.Count == 1) ? list[0].Path : list[Random.Range(0, list.Count)].Path;
			return Singleton<ResourceCache>.Instance.LoadResource(path) as AudioClip;
		}

		private AudioClip FindSEResource(ESEType i_type)
		{
			List<SEInformation> list = m_seList.FindAll((SEInformation info) => { return info.Type == i_type; } );
			if (list.Count == 0)
			{
				return null;
			}
			
			string path = m_seRootPath;
			path += (list.Count == 1) ? list[0].Path : list[Random.Range(0, list.Count)].Path;
			return Singleton<ResourceCache>.Instance.LoadResource(path) as AudioClip;
		}
		
		private void PlaySE(ESEType i_type, float i_pitch, bool i_loop)
		{
			if (Vallara.SingletonMonoBehaviour<Gameplay.GameDaemon>.Instance == null || !Vallara.SingletonMonoBehaviour<Gameplay.GameDaemon>.Instance.GameDataInitialized)
			{
				return;
			}

			AudioClip clip = FindSEResource(i_type);
			if (clip == null)
			{
				VallaraDebug.WarningLog("Not SE File! type=" + i_type);
				return;
			}
			
			// All ten sources busy: the new effect is dropped with a warning rather than cutting
			// off one already playing.
			if (EnableSEAudio == null)
			{
				VallaraDebug.WarningLog("Over SE Count!");
				return;
			}
			
			// Each access searches again, but setting the clip and other fields does not start the
			// source, so all four lines reach the same one until Play.
			EnableSEAudio.clip = clip;
			EnableSEAudio.loop = i_loop;
			EnableSEAudio.pitch = i_pitch;
			EnableSEAudio.Play();
		}

		private bool IsMannerMode()
		{
			return m_mannerModePlugin.IsMannerMode();
		}
		#endregion
	}
}
