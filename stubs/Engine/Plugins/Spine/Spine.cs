// Stand-in for the Spine runtime (spine-csharp, namespace Spine): animations with a duration, a skeleton, and an
// AnimationState whose tracks play for the animation's time and raise Start/Complete/End/Interrupt/Dispose.
// No bones are posed (nothing is drawn).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        /// <summary>Internal in spine-csharp (the game read it from the same assembly); public here.</summary>
        public string name;
        internal float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name { get { return name; } }
        public float Duration { get { return duration; } set { duration = value; } }
        public override string ToString() { return name; }
    }

    /// <summary>The placeholder skeleton data: FindAnimation hands out a 1-second animation for any name not listed.</summary>
    public class SkeletonData
    {
        internal const float PlaceholderDuration = 1f;
        readonly List<Animation> animations = new List<Animation>();

        public string Name { get; set; }
        public List<Animation> Animations { get { return animations; } }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName");
            foreach (var a in animations)
                if (a.name == animationName) return a;
            // spine-csharp's FindAnimation returns null when no animation has the name. This
            // version instead creates a placeholder and adds it to Animations, so later calls with
            // the same name get the same object and its Duration.
            var made = new Animation(animationName, PlaceholderDuration);
            animations.Add(made);
            return made;
        }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public SkeletonData SkeletonData { get; private set; }
        public float DefaultMix { get; set; }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            Data = data;
        }

        public SkeletonData Data { get; private set; }
        public string SkinName { get; private set; }
        public float R = 1f, G = 1f, B = 1f, A = 1f;

        /// <summary>
        /// Only the name is stored. spine-csharp's SetSkin(string) looks the skin up in the
        /// skeleton data and throws ArgumentException when no skin has that name.
        /// </summary>
        public void SetSkin(string skinName) { SkinName = skinName; }
        public void SetToSetupPose() { }
        public void SetBonesToSetupPose() { }
        public void SetSlotsToSetupPose() { }
        public void UpdateWorldTransform() { }
    }

    public class TrackEntry
    {
        internal AnimationState state;
        internal bool started;
        internal bool disposed;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float MixDuration { get; set; }
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }
        public TrackEntry Next { get; internal set; }

        /// <summary>True once the animation has played to its end at least once.</summary>
        public bool IsComplete { get { return TrackTime >= AnimationEnd - AnimationStart; } }

        public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;

        internal void OnStart() { if (Start != null) Start(this); }
        internal void OnInterrupt() { if (Interrupt != null) Interrupt(this); }
        internal void OnEnd() { if (End != null) End(this); }
        internal void OnDispose() { if (Dispose != null) Dispose(this); }
        internal void OnComplete() { if (Complete != null) Complete(this); }

        public override string ToString() { return Animation == null ? "<none>" : Animation.name; }
    }

    /// <summary>Plays animations on tracks. Update(delta) moves the tracks' time (SkeletonGraphic calls it once a
    /// frame); Complete fires when a non-looping animation reaches its end, and at each loop end of a looping one.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            Data = data;
        }

        public AnimationStateData Data { get; private set; }
        public float TimeScale { get; set; } = 1f;
        public List<TrackEntry> Tracks { get { return tracks; } }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return SetAnimation(trackIndex, animation, loop);
        }

        /// <summary>Replaces the track's current animation (Interrupt, End and Dispose for the old one, Start for the
        /// new one, at once) and drops the animations queued after it.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null)
            {
                DisposeNext(current);
                tracks[trackIndex] = null;
                Finish(current, true);
            }
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return AddAnimation(trackIndex, animation, loop, delay);
        }

        /// <summary>Queues an animation after the track's last one; delay &lt;= 0 counts from the end of the previous
        /// animation (as spine does, without mixing).</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animation, loop);
            while (last.Next != null) last = last.Next;
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            if (delay <= 0f)
            {
                float d = last.AnimationEnd - last.AnimationStart;
                if (d != 0f)
                    delay += last.Loop ? d * (1 + (int)(last.TrackTime / d)) : Math.Max(d, last.TrackTime);
                else
                    delay = last.TrackTime;
            }
            entry.Delay = delay;
            last.Next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) return;
            DisposeNext(current);
            tracks[trackIndex] = null;
            Finish(current, false);
        }

        /// <summary>Moves every track's time by delta (scaled by TimeScale and the entry's TimeScale), raising
        /// Complete where an animation's end is passed and starting queued animations when their delay is reached.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            var completed = new List<TrackEntry>();
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                float before = entry.TrackTime;
                entry.TrackTime += delta * entry.TimeScale;
                float d = entry.AnimationEnd - entry.AnimationStart;
                if (entry.Loop)
                {
                    if (d > 0f && Math.Floor(entry.TrackTime / d) > Math.Floor(before / d)) completed.Add(entry);
                    else if (d <= 0f && delta > 0f) completed.Add(entry);
                }
                else if (before < d && entry.TrackTime >= d || d <= 0f && before == 0f && entry.TrackTime > 0f)
                    completed.Add(entry);
            }
            foreach (var entry in completed)
            {
                if (entry.disposed) continue;
                entry.OnComplete();
                if (Complete != null) Complete(entry);
            }
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null || entry.Next == null || entry.TrackTime < entry.Next.Delay) continue;
                TrackEntry next = entry.Next;
                next.TrackTime = entry.TrackTime - next.Delay;
                entry.Next = null;
                tracks[i] = null;
                Finish(entry, true);
                SetCurrent(i, next);
            }
        }

        /// <summary>
        /// No pose is applied: the result only reports whether any track holds an entry.
        /// spine-csharp applies each track's timelines to the skeleton.
        /// </summary>
        public bool Apply(Skeleton skeleton) { return tracks.Exists(e => e != null); }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            return new TrackEntry
            {
                state = this,
                TrackIndex = trackIndex,
                Animation = animation,
                Loop = loop,
                AnimationStart = 0f,
                AnimationEnd = animation.Duration,
                MixDuration = Data.DefaultMix,
            };
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index) tracks.Add(null);
            tracks[index] = entry;
            entry.started = true;
            entry.OnStart();
            if (Start != null) Start(entry);
        }

        void Finish(TrackEntry entry, bool interrupted)
        {
            if (interrupted)
            {
                entry.OnInterrupt();
                if (Interrupt != null) Interrupt(entry);
            }
            entry.OnEnd();
            if (End != null) End(entry);
            DisposeEntry(entry);
        }

        void DisposeNext(TrackEntry entry)
        {
            TrackEntry next = entry.Next;
            entry.Next = null;
            while (next != null)
            {
                DisposeEntry(next);
                next = next.Next;
            }
        }

        void DisposeEntry(TrackEntry entry)
        {
            if (entry.disposed) return;
            entry.disposed = true;
            entry.OnDispose();
            if (Dispose != null) Dispose(entry);
        }
    }
}
