/*
 * Drives one AudioSource through a fade-in, play and fade-out state machine that Update advances
 * each frame. Play and Stop only change the state and timers. Update then sets the volume to the
 * fade fraction times the song volume times MusicVolume. In the Playing state it counts clip
 * repeats, and when the last pass nears its end it asks the playlist for the next song, which also
 * starts this song's fade-out.
 */
using System;
using UnityEngine;

[Serializable]
public class MusicSong
{
	public void Init(MusicPlaylist playlist)
	{
		this.playlist = playlist;
		this.state = MusicSong.State.Stopped;
		if (this.source != null)
		{
			this.source.ignoreListenerVolume = true;
		}
	}

	public void Play()
	{
		if (this.source == null || this.state == MusicSong.State.Playing || this.state == MusicSong.State.FadingIn)
		{
			return;
		}
		// source.loop stays on while more repeats remain, so the clip wraps instead of ending.
		this.repeats = 1;
		this.source.loop = (this.loop || this.repeatCount > 1);
		this.source.volume = 0f;
		this.time = 0f;
		this.fadeTime = this.playlist.Manager.CrossfadeTime;
		this.state = MusicSong.State.FadingIn;
		this.lastSongTime = 0f;
		this.source.Play();
	}

	public void Stop()
	{
		if (this.source == null || this.state == MusicSong.State.Stopped || this.state == MusicSong.State.FadingOut)
		{
			return;
		}
		// Starting the fade-out from a partial fade-in keeps the volume continuous. With fadeTime
		// 4 and 1 s already faded in, the volume is 25%, and time 3 gives (1 - 3/4) = 25% again.
		this.time = (this.state == MusicSong.State.FadingIn) ? this.fadeTime - this.time : 0f;
		this.fadeTime = this.playlist.Manager.CrossfadeTime;
		this.state = MusicSong.State.FadingOut;
	}

	public void UpdateVolume()
	{
		if (this.state == MusicSong.State.Playing)
		{
			this.source.volume = this.volume * this.playlist.Manager.MusicVolume;
		}
	}

	public void Update()
	{
		if (this.source == null || !this.source.isPlaying)
		{
			return;
		}
		switch (this.state)
		{
		case MusicSong.State.FadingIn:
			this.time += CustomTime.guiDeltaTime;
			if (this.time >= this.fadeTime)
			{
				this.source.volume = this.volume * this.playlist.Manager.MusicVolume;
				this.state = MusicSong.State.Playing;
			}
			else
			{
				this.source.volume = this.time / this.fadeTime * this.volume * this.playlist.Manager.MusicVolume;
			}
			break;
		case MusicSong.State.Playing:
			// A drop in playback time means the clip wrapped. With repeatCount 3, the second wrap
			// makes repeats 3 and clears loop, so the last pass ends.
			if (this.source.time < this.lastSongTime && !this.loop)
			{
				this.repeats++;
				if (this.repeats >= this.repeatCount)
				{
					this.source.loop = false;
				}
			}
			this.lastSongTime = this.source.time;
			if (!this.loop && this.repeats >= this.repeatCount)
			{
				// The next song starts CrossfadeTime seconds before this clip ends, so the two
				// overlap.
				float crossfadeStart = this.source.clip.length - this.playlist.Manager.CrossfadeTime;
				if (this.source.time >= crossfadeStart)
				{
					this.playlist.PlayNextSong();
				}
			}
			break;
		case MusicSong.State.FadingOut:
			this.time += CustomTime.guiDeltaTime;
			if (this.time >= this.fadeTime)
			{
				this.source.Stop();
				this.state = MusicSong.State.Stopped;
			}
			else
			{
				this.source.volume = (1f - this.time / this.fadeTime) * this.volume * this.playlist.Manager.MusicVolume;
			}
			break;
		}
	}

	[SerializeField]
	protected AudioSource source;

	[SerializeField]
	protected float volume = 1f;

	[SerializeField]
	protected int repeatCount = 1;

	[SerializeField]
	protected bool loop;

	[NonSerialized]
	protected MusicPlaylist playlist;

	[NonSerialized]
	protected MusicSong.State state;

	[NonSerialized]
	private float time;

	[NonSerialized]
	private float fadeTime;

	[NonSerialized]
	private int repeats;

	[NonSerialized]
	private float lastSongTime;

	protected enum State
	{
		Stopped,
		FadingIn,
		Playing,
		FadingOut
	}
}
