/*
 * Holds a list of songs for MusicManager, shuffles it each time the playlist starts, and moves
 * through it in order, wrapping at the end. Update and UpdateVolume go to every song, so a song
 * that is still fading out keeps fading after the playlist moves on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MusicPlaylist
{
	public MusicManager Manager
	{
		get
		{
			return this.manager;
		}
	}

	public MusicSong CurrentSong
	{
		get
		{
			return this.songs[this.currentSongIdx];
		}
	}

	public void Init(MusicManager manager)
	{
		this.manager = manager;
		for (int i = 0; i < this.songs.Count; i++)
		{
			this.songs[i].Init(this);
		}
	}

	public void Stop()
	{
		this.CurrentSong.Stop();
	}

	public void Play()
	{
		this.ShuffleSongs();
		this.currentSongIdx = 0;
		this.CurrentSong.Play();
	}

	public void PlayNextSong()
	{
		this.CurrentSong.Stop();
		this.currentSongIdx = (this.currentSongIdx + 1) % this.songs.Count;
		this.CurrentSong.Play();
	}

	/// <summary>
	/// Fisher–Yates shuffle. Random.Range with int arguments excludes the maximum, so count + 1
	/// lets an element stay where it is. With 3 songs, slot 2 swaps with one of 0..2, then slot 1
	/// with one of 0..1.
	/// </summary>
	private void ShuffleSongs()
	{
		int count = this.songs.Count;
		while (count > 1)
		{
			count--;
			int index = UnityEngine.Random.Range(0, count + 1);
			MusicSong song = this.songs[index];
			this.songs[index] = this.songs[count];
			this.songs[count] = song;
		}
	}

	public void Update()
	{
		for (int i = 0; i < this.songs.Count; i++)
		{
			this.songs[i].Update();
		}
	}

	public void UpdateVolume()
	{
		for (int i = 0; i < this.songs.Count; i++)
		{
			this.songs[i].UpdateVolume();
		}
	}

	[SerializeField]
	protected List<MusicSong> songs;

	[NonSerialized]
	protected MusicManager manager;

	[NonSerialized]
	protected int currentSongIdx;
}
