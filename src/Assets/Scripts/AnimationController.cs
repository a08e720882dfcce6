/*
 * Abstract base that plays keyed sequences of animation clips, leaving the actual rendering to
 * subclasses. A DynamicClip holds tracks, and each track is a list of clips. Play(key) turns each
 * track into a queue of clips with start times added up from GetClipDuration, and starts the head
 * of each queue at once. DoUpdate then advances one shared clock and starts the next queued clip
 * once its start time has passed. Every DoUpdate also pushes a time scale to the subclass: the
 * clip's own scale times its unit stat modifiers times the caller's scale, or zero while not
 * playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//----------------------------------------------------------------------------
public abstract class AnimationController : MonoBehaviour
{
	//------------------------------------------------------------------------
	[Serializable]
	public struct Clip {
		/// <summary>
		/// Passed to GetClipDuration to compute start offsets and reported through
		/// onAnimationStarted when the clip begins.
		/// </summary>
		public string name;
		public bool isLoopable;
	}

	[Serializable]
	public struct Track {
		public Clip[] clips;
	}

    [Serializable]
    public struct DynamicClip {
        /// <summary>
        /// Matched by exact string equality in GetClip and HasClip; with duplicate keys the first
        /// entry wins.
        /// </summary>
        public string key;
        public Track[] tracks;
        /// <summary>
        /// Base speed factor for this clip. For example, 1.5 with a modifier product of 0.8 and a
        /// caller scale of 1 gives SetTimeScale(1.2).
        /// </summary>
        public float timeScale;
        /// <summary>
        /// Each entry is looked up through stats.GetValue and multiplied into the speed. They are
        /// ignored when no stats were given through Setup.
        /// </summary>
        public EUnitStat[] modifiers;
    }

    /// <summary>
    /// A clip waiting on one track; time is its start offset on the clock that Play resets to zero.
    /// </summary>
    protected struct QueuedClip {
        public Clip clip;
        public int trackId;
        public float time;

        //--------------------------------
        public QueuedClip( int trackId, Clip clip, float time ) {
            this.clip = clip;
            this.trackId = trackId;
            this.time = time;
        }
    }

    //------------------------------------------------------------------------
    //Variables
    //--------------------------------
    [HideInInspector]
    [SerializeField]
    private UnitStats stats;

    /// <summary>
    /// When true, Update does nothing and an owner must call DoUpdate itself.
    /// </summary>
    [SerializeField]
    private bool _isDependent = true;

    //--------------------------------
    [SerializeField]
    [HideInInspector]
    protected bool _isPlaying;

    [SerializeField, Header("Options")]
    protected bool _playOnAwake;

    //--------------------------------
    [SerializeField, Header("Clips")]
    protected string initialClipName = string.Empty;

    [SerializeField]
    private DynamicClip[] clips = new DynamicClip[0];
    /// <summary>
    /// Stays default until a Play call finds its key. Its timeScale of 0 makes GetTimeScaleFor
    /// return 0 even while playing.
    /// </summary>
    private DynamicClip currentClip;
    /// <summary>
    /// One queue per track, indexed by track position in Play, so a clip's tracks map onto these in
    /// order.
    /// </summary>
    private Queue< QueuedClip >[] queues = new Queue<QueuedClip>[] {
        new Queue< QueuedClip >(),
        new Queue< QueuedClip >(),
    };

    /// <summary>
    /// Shared clock for every track. It only advances while playing and is reset to 0 by each
    /// Play(key).
    /// </summary>
    private float currentTime;

    //--------------------------------
    //Events
	public Action< string > onAnimationStarted;
	public Action< string > onAnimationEnded;
	public Action< string > onAnimationCompleted;

	//------------------------------------------------------------------------
	//Getters
	//--------------------------------
    public abstract bool IsOnScreen { get; }
    public abstract bool FlipX { get; set; }
    public abstract bool FlipY { get; set; }
	public bool IsPlaying { get { return _isPlaying; } }
	public bool PlayOnAwake { get { return _playOnAwake; } }
	public bool IsDependent { get { return _isDependent; } }

	//------------------------------------------------------------------------
	//Abstract methods
	//------------------------------------------------------------------------
	//--------------------------------
    public abstract void SetTime( float time );
	protected abstract void SetTimeScale( float timeScale );
    public abstract void SetColor(Color c);

    public abstract void Enable();
	public abstract void Disable();

	//--------------------------------
	protected abstract float GetClipDuration( string clipName );

	//------------------------------------------------------------------------
	//Virtual methods
	//------------------------------------------------------------------------
	//--------------------------------
	protected virtual void Start() {
		// PlayDefault runs first so the queues are built and the first clips started. The pauses
		// below then only halt the clock.
		if ( !string.IsNullOrEmpty( initialClipName ) ) {
            PlayDefault();
		}

		// Pause runs after PlayDefault, which set _isPlaying to true, so without play-on-awake the
		// first frames are shown but the sequence does not advance.
		if ( !_playOnAwake ) {
			Pause();
		}

	    // Also holds the animation when the level exists but is not in the Playing state.
	    if ( MonoSingleton<LevelController>.Instance != null && MonoSingleton<LevelController>.Instance.PlayState != EPlayState.Playing ) {
	        Pause();
		}
	}

	//------------------------------------------------------------------------
	private void Update() {
	    if (!_isDependent) {
            // Self-driven mode uses frame delta time and the global game time scale.
            DoUpdate(Time.deltaTime, GameTime.TimeScale);
		}
	}

	//------------------------------------------------------------------------
	//Public methods
	//------------------------------------------------------------------------
	//--------------------------------
	//Setup
	public void Setup( UnitStats stats ) {
		this.stats = stats;
	}

	//--------------------------------
	//Logic
	public virtual void DoUpdate( float dt, float timeScale ) {
		// Runs even while paused, so the subclass receives a scale of 0 and the renderer is frozen
		// too.
		SetTimeScale( GetTimeScaleFor( currentClip, timeScale ) );

        if ( _isPlaying ) {
            currentTime += dt;
            for ( var i = 0; i < queues.Length; ++i ) {
                var queue = queues[i];
                if ( queue.Count == 0 ) {
                    continue;
                }

                // Only the head of each queue is checked, and at most one clip per track starts
                // per call. A frame long enough to cover two start times starts them on successive
                // calls. The strict "< 0" lets a clip whose start equals the clock wait one more
                // call.
                if ( queue.Peek().time - currentTime < 0 ) {
                    PlayClip( queue.Dequeue() );
                }
            }
        }
    }

	//--------------------------------
    public virtual void PlayDefault() {
        Play( initialClipName );
    }
    public virtual void Play() {
        _isPlaying = true;
    }
    /// <summary>
    /// Stop and Pause behave the same here: queues and clock are kept, so Play() resumes where it
    /// left off.
    /// </summary>
    public virtual void Stop() {
        _isPlaying = false;
    }
    public virtual void Pause() {
        _isPlaying = false;
    }

    //--------------------------------
    public void Play( string key ) {
        // An unknown key is ignored entirely, so the current sequence keeps playing.
        if ( !HasClip( key ) ) {
			return;
		}

        currentClip = GetClip( key );
		// Drops pending clips from the previous sequence before the new ones are queued.
		ClearTracks();
        currentTime = 0;

		//--------------------------------
		for ( var i = 0; i < currentClip.tracks.Length; ++i ) {
			var track = currentClip.tracks[i];
            var queue = queues[i];

			// Start offsets accumulate. For clips lasting 0.5 and 1.0, the third clip is queued at
			// 0, 0.5 and 1.5.
			var time = 0f;
            for ( var j = 0; j < track.clips.Length; ++j ) {
                var clip = track.clips[j];
                var queued = new QueuedClip( i, clip, time );
                queue.Enqueue( queued );
				time += GetClipDuration( clip.name );
			}
            // The first clip, at offset 0, is played right away rather than waiting for the next
            // DoUpdate. An empty track leaves its queue empty.
            if ( queue.Count != 0 ) {
                PlayClip( queue.Dequeue() );
            }
		}
		_isPlaying = true;
	}

    //--------------------------------
    public void Play(string key, float duration) {
        if ( !HasClip( key ) ) {
			return;
		}

        currentClip = GetClip( key );
		ClearTracks();
        currentTime = 0;

		//--------------------------------
		for ( var i = 0; i < currentClip.tracks.Length; ++i ) {
			var track = currentClip.tracks[i];
            var queue = queues[i];

            var time = 0f;
            // Only a track of exactly three clips uses duration; any other length is queued
            // exactly as in Play(key).
            if ( track.clips.Length != 3 ) {
                for ( var j = 0; j < track.clips.Length; ++j ) {
                    var clip = track.clips[j];
                    var queued = new QueuedClip( i, clip, time );
                    queue.Enqueue( queued );
                    time += GetClipDuration( clip.name );
			    }
            } else {
                // The first clip starts at 0 and the second when the first ends. The third is
                // placed so it ends at duration: with duration 3, clip0 lasting 0.4 and clip2
                // lasting 0.6, the starts are 0, 0.4 and 2.4. Since the queue is FIFO, the third
                // never starts before the second even if duration is shorter than clip0 plus
                // clip2.
                var clip0 = track.clips[0];
                var clip1 = track.clips[1];
                var clip2 = track.clips[2];
                queue.Enqueue( new QueuedClip( i, clip0, 0f ) );
                queue.Enqueue( new QueuedClip( i, clip1, GetClipDuration( clip0.name ) ) );
                queue.Enqueue( new QueuedClip( i, clip2, duration - GetClipDuration( clip2.name ) ) );
            }

            if ( queue.Count != 0 ) {
                PlayClip( queue.Dequeue() );
            }
		}
		_isPlaying = true;
    }

	//--------------------------------
	//Logic
    protected virtual void PlayClip( QueuedClip clip ) {
        if ( onAnimationStarted != null ) {
            onAnimationStarted( clip.clip.name );
        }
    }

    //--------------------------------
    private float GetTimeScaleFor( DynamicClip clip, float timeScale ) {
        // Returns 0 while not playing, which freezes the renderer along with the clock.
        return ( _isPlaying ) ? clip.timeScale * GetModifierValue(clip) * timeScale : 0;
    }
    /// <summary>
    /// Product of every modifier stat, or 1 when there are no stats or no modifiers. For example,
    /// values 1.2 and 0.5 give 0.6.
    /// </summary>
    private float GetModifierValue(DynamicClip clip) {
        var result = 1f;
        //--------------------------------
        if ( stats != null ) {
            if ( clip.modifiers != null ) {
                for ( var i = 0; i < clip.modifiers.Length; ++i ) {
                    result *= stats.GetValue( clip.modifiers[i], true );
                }
            }
        }
        return result;
    }

    //------------------------------------------------------------------------
    //Helper methods
    //------------------------------------------------------------------------
    //--------------------------------
    private DynamicClip GetClip( string key ) {
		for ( var i = 0; i < clips.Length; ++i ) {
			if ( clips[i].key.Equals( key ) ) {
				return clips[i];
			}
		}
        return default(DynamicClip);
	}

    //--------------------------------
    public bool HasClip( string key ) {
		for ( var i = 0; i < clips.Length; ++i ) {
			if ( clips[i].key.Equals( key ) ) {
				return true;
			}
		}
		return false;
	}

    //--------------------------------
    protected virtual void ClearTracks() {
        for ( var i = 0; i < queues.Length; ++i ) {
            queues[i].Clear();
        }
	}

    //--------------------------------
    public virtual void DoReset() {

    }
}
