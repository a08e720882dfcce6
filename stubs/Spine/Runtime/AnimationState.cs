// Stand-in for spine-csharp 2.x AnimationState: tracks of entries whose time advances with Update, raising Start, End
// and Complete as the 2.x runtime does (no keyed timelines here, so Apply poses nothing).
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// Unlike spine's AnimationStateData, this one keeps no mix durations (no SetMix or
	/// DefaultMix), so tracks never crossfade.
	/// </summary>
	public class AnimationStateData
	{
		public SkeletonData SkeletonData { get; private set; }
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public float Time { get; set; }
		public float LastTime { get; set; }
		public float EndTime { get; set; }
		public float TimeScale { get; set; } = 1;
		public bool Loop { get; set; }

		public event AnimationState.StartEndDelegate Start, End;
		public event AnimationState.CompleteDelegate Complete;

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			Loop = loop;
			EndTime = animation.Duration;
			LastTime = -1;
		}

		internal void OnStart(AnimationState state, int index) { if (Start != null) Start(state, index); }
		internal void OnEnd(AnimationState state, int index) { if (End != null) End(state, index); }
		internal void OnComplete(AnimationState state, int index, int loopCount) { if (Complete != null) Complete(state, index, loopCount); }

		public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		/// <summary>
		/// Only Start, End and Complete exist; spine's 2.x AnimationState also has an Event event
		/// for keyed events, which this stub lacks.
		/// </summary>
		public event StartEndDelegate Start, End;
		public event CompleteDelegate Complete;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; } = 1;

		public AnimationState(AnimationStateData data) { Data = data; }

		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry current = tracks[i];
				if (current == null) continue;
				float time = current.Time + delta * current.TimeScale;
				float endTime = current.EndTime;
				current.Time = time;
				bool completed = current.Loop
					? endTime > 0 && (current.LastTime < 0 ? 0 : current.LastTime) % endTime > time % endTime
					: current.LastTime < endTime && time >= endTime;
				if (completed) {
					int count = endTime > 0 ? (int)(time / endTime) : 1;
					current.OnComplete(this, i, count);
					if (Complete != null) Complete(this, i, count);
				}
				if (!current.Loop && current.LastTime >= endTime) {
					ClearTrack(i);
				}
			}
		}

		// Poses the skeleton for the current time (nothing is keyed here) and marks the time as applied.
		public void Apply(Skeleton skeleton)
		{
			foreach (TrackEntry current in tracks) {
				if (current != null) current.LastTime = current.Time;
			}
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex >= tracks.Count) return;
			TrackEntry current = tracks[trackIndex];
			if (current == null) return;
			current.OnEnd(this, trackIndex);
			if (End != null) End(this, trackIndex);
			tracks[trackIndex] = null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, Find(animationName), loop);
		}

		/// <summary>
		/// No mix is set and no queued entry is kept: this stub has no AddAnimation, which spine
		/// uses to play entries after the current one.
		/// </summary>
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			var entry = new TrackEntry(animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			TrackEntry current = ExpandToIndex(index);
			if (current != null) {
				current.OnEnd(this, index);
				if (End != null) End(this, index);
			}
			tracks[index] = entry;
			entry.OnStart(this, index);
			if (Start != null) Start(this, index);
		}

		TrackEntry ExpandToIndex(int index)
		{
			while (tracks.Count <= index) tracks.Add(null);
			return tracks[index];
		}

		Animation Find(string animationName)
		{
			Animation animation = Data.SkeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName);
			return animation;
		}
	}
}
