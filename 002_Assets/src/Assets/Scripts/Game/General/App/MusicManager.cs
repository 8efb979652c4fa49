/*
 * Plays one of several music playlists at a time, switches between them on alarm events, proxy
 * triggers and loading, and owns the music and effects volume settings. Switching calls Stop on
 * the old playlist and Play on the new one, and songs crossfade over CrossfadeTime as Update runs
 * each frame. While an alarm is active the alarm playlist plays, and later requests are only
 * remembered in afterAlarmPlaylist. That playlist is started again when the alarm is cancelled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : Singleton<MusicManager>, ITriggerableByProxy
{
	public float CrossfadeTime
	{
		get
		{
			return this.crossfadeTime;
		}
	}

	public int TriggerState
	{
		get
		{
			return this.triggerState;
		}
		set
		{
			this.triggerState = value;
		}
	}

	public int StartPlaylist
	{
		get
		{
			return this.startPlaylist;
		}
	}

	public bool IsMuted
	{
		get
		{
			return this.isMuted;
		}
	}

	public MusicPlaylist CurrentPlaylist
	{
		get
		{
			// An index of -1 means nothing is playing, and the result is then null.
			return (this.currentPlaylistIdx >= 0) ? this.playlists[this.currentPlaylistIdx] : null;
		}
	}

	public float MusicVolume
	{
		get
		{
			return this.musicVolume;
		}
		set
		{
			// While muted, any requested value is stored as 0.
			float volume = (!this.isMuted) ? this.NormalizeVolume(value) : 0f;
			if (this.musicVolume != volume)
			{
				this.musicVolume = volume;
				for (int i = 0; i < this.playlists.Count; i++)
				{
					this.playlists[i].UpdateVolume();
				}
			}
		}
	}

	public float SfxVolume
	{
		get
		{
			return this.sfxVolume;
		}
		set
		{
			float volume = (!this.isMuted) ? this.NormalizeVolume(value) : 0f;
			if (this.sfxVolume != volume)
			{
				this.sfxVolume = volume;
				// Effects use the global listener volume, but music sources set
				// ignoreListenerVolume in MusicSong.Init, so music is scaled by MusicVolume
				// instead.
				AudioListener.volume = this.sfxVolume;
			}
		}
	}

	/// <summary>
	/// Maps a 0..1 slider value onto a decibel range of minDecibels and returns an amplitude. With
	/// 60, input 0.5 gives -30 dB, so 10^(-1.5) ≈ 0.032, and input 1 gives 1. Inputs above 1 are
	/// clamped, and 0 or less gives silence.
	/// </summary>
	private float NormalizeVolume(float linear)
	{
		float result = 0f;
		if (linear > 0f)
		{
			float decibels = this.minDecibels * (Mathf.Clamp01(linear) - 1f);
			result = Mathf.Pow(10f, decibels / 20f);
		}
		return result;
	}

	protected override void InitSingleton()
	{
		for (int i = 0; i < this.playlists.Count; i++)
		{
			this.playlists[i].Init(this);
		}
		EventManager.Register<IntruderFoundAlarmEvent>(new UnityEventHandler<IntruderFoundAlarmEvent>(this.AlarmRaised));
		EventManager.Register<IntruderDetectedAlarmEvent>(new UnityEventHandler<IntruderDetectedAlarmEvent>(this.AlarmRaised));
		EventManager.Register<CancelAlarmEvent>(new UnityEventHandler<CancelAlarmEvent>(this.AlarmCancelled));
		EventManager.Register<IntruderUndetectedAlarmEvent>(new UnityEventHandler<IntruderUndetectedAlarmEvent>(this.AlarmCancelled));
		this.eventsRegistered = true;
	}

	private void OnDeserialized()
	{
		// Restores the alarm playlist or the start playlist, depending on the saved alarmed flag.
		this.PlayPlaylist((!this.alarmed) ? this.startPlaylist : this.alarmedPlaylist);
	}

	private void OnDestroy()
	{
		if (this.eventsRegistered)
		{
			EventManager.Unregister<IntruderFoundAlarmEvent>(new UnityEventHandler<IntruderFoundAlarmEvent>(this.AlarmRaised));
			EventManager.Unregister<IntruderDetectedAlarmEvent>(new UnityEventHandler<IntruderDetectedAlarmEvent>(this.AlarmRaised));
			EventManager.Unregister<CancelAlarmEvent>(new UnityEventHandler<CancelAlarmEvent>(this.AlarmCancelled));
			EventManager.Unregister<IntruderUndetectedAlarmEvent>(new UnityEventHandler<IntruderUndetectedAlarmEvent>(this.AlarmCancelled));
		}
	}

	private void AlarmRaised(AlarmEvent data)
	{
		// alarmed is set before switching, so PlayPlaylist does not record the alarm playlist as
		// the one to return to.
		this.alarmed = true;
		this.PlayPlaylist(this.alarmedPlaylist);
	}

	private void AlarmCancelled(AlarmEvent data)
	{
		this.alarmed = false;
		this.PlayPlaylist(this.afterAlarmPlaylist);
	}

	public bool PlayPlaylist(int idx)
	{
		if (idx < 0 || idx >= this.playlists.Count)
		{
			return false;
		}
		// Asking for the current index again is rejected, so the playlist does not restart or
		// reshuffle.
		if (idx == this.currentPlaylistIdx)
		{
			return false;
		}
		if (this.CurrentPlaylist != null)
		{
			this.CurrentPlaylist.Stop();
		}
		this.currentPlaylistIdx = idx;
		this.CurrentPlaylist.Play();
		// Only non-alarm playlists are remembered, so cancelling an alarm returns to the last
		// ordinary playlist.
		if (!this.alarmed)
		{
			this.afterAlarmPlaylist = idx;
		}
		return true;
	}

	public void Stop()
	{
		if (this.CurrentPlaylist != null)
		{
			this.CurrentPlaylist.Stop();
		}
		this.currentPlaylistIdx = -1;
	}

	public void Mute()
	{
		this.isMuted = true;
		// isMuted is set first so the setters store 0. Unmute clears it first so the saved 0..100
		// settings are applied.
		this.MusicVolume = 0f;
		this.SfxVolume = 0f;
	}

	public void Unmute()
	{
		this.isMuted = false;
		this.MusicVolume = (float)GameState.MusicVolume / 100f;
		this.SfxVolume = (float)GameState.SfxVolume / 100f;
	}

	public void MuteSwitch()
	{
		if (this.isMuted)
		{
			this.Unmute();
		}
		else
		{
			this.Mute();
		}
	}

	private void Update()
	{
		// Song fades and repeat tracking pause while a level is being deserialized.
		if (LevelSerializer.IsDeserializing)
		{
			return;
		}
		for (int i = 0; i < this.playlists.Count; i++)
		{
			this.playlists[i].Update();
		}
	}

	public bool TriggerEnabled
	{
		get
		{
			return true;
		}
		set
		{
		}
	}

	public bool Trigger(int triggerState)
	{
		this.TriggerState = triggerState;
		// During an alarm the requested playlist is only queued for after the alarm, and false is
		// returned.
		if (this.alarmed)
		{
			this.afterAlarmPlaylist = triggerState;
			return false;
		}
		return this.PlayPlaylist(triggerState);
	}

	[SerializeThis]
	private int triggerState;

	[SerializeField]
	private int startPlaylist;

	[SerializeField]
	private float crossfadeTime = 4f;

	[SerializeField]
	private float minDecibels = 60f;

	[SerializeField]
	private List<MusicPlaylist> playlists;

	[SerializeField]
	private int alarmedPlaylist = 1;

	private int currentPlaylistIdx = -1;

	private bool isMuted;

	private float musicVolume = 1f;

	private float sfxVolume = 1f;

	private float _oldSfx;

	private float _oldMusic;

	private bool eventsRegistered;

	[SerializeThis]
	private bool alarmed;

	[SerializeThis]
	private int afterAlarmPlaylist;
}
