// Stand-in for the Spine Unity runtime (spine-unity, namespace Spine.Unity): SkeletonDataAsset and the UI component
// SkeletonGraphic, whose AnimationState advances by Time.deltaTime each frame (StandIn.Player.OnFrame) while it is
// active and enabled. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>Holds no file: its skeleton data is a placeholder whose animations each last 1 second.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public float scale = 0.01f;
        public float defaultMix;

        [NonSerialized] SkeletonData skeletonData;
        [NonSerialized] AnimationStateData stateData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null) skeletonData = new SkeletonData { Name = name };
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null) stateData = new AnimationStateData(GetSkeletonData(true)) { DefaultMix = defaultMix };
            return stateData;
        }

        public void Clear()
        {
            skeletonData = null;
            stateData = null;
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
        public bool unscaledTime;

        // The runtime state is not serialized: a copy made by Instantiate builds its own (see Awake).
        sealed class Built
        {
            public SkeletonGraphic owner;
            public Skeleton skeleton;
            public AnimationState state;
        }

        [NonSerialized] Built built;

        Built Mine { get { return built != null && built.owner == this ? built : null; } }
        Skeleton skeleton { get { return Mine == null ? null : built.skeleton; } }
        AnimationState state { get { return Mine == null ? null : built.state; } }

        public Skeleton Skeleton { get { return skeleton; } }
        public SkeletonData SkeletonData { get { return skeleton == null ? null : skeleton.Data; } }
        public AnimationState AnimationState { get { return state; } }
        public bool IsValid { get { return skeleton != null; } }

        static readonly List<SkeletonGraphic> s_Live = new List<SkeletonGraphic>();

        static SkeletonGraphic()
        {
            StandIn.Player.OnFrame += AdvanceAll;
            StandIn.Player.OnReset += () => s_Live.Clear();
        }

        void Awake()
        {
            if (built != null && built.owner != this) built = null;
            Register();
            if (!IsValid) Initialize(false);
        }

        void Register()
        {
            if (!s_Live.Contains(this)) s_Live.Add(this);
        }

        /// <summary>Builds the skeleton and AnimationState from skeletonDataAsset (kept if already valid and not
        /// overwrite); with no asset both stay null. Plays startingAnimation on track 0 if set.</summary>
        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            Clear();
            if (skeletonDataAsset == null) return;
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            if (data == null) return;
            Register();
            built = new Built
            {
                owner = this,
                skeleton = new Skeleton(data),
                state = new AnimationState(skeletonDataAsset.GetAnimationStateData()),
            };
            if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }

        public void Clear()
        {
            built = null;
        }

        public void Update(float deltaTime)
        {
            if (!IsValid || state == null) return;
            state.Update(deltaTime * timeScale);
            state.Apply(skeleton);
        }

        static void AdvanceAll()
        {
            foreach (var g in s_Live.ToArray())
            {
                if (g == null) { s_Live.Remove(g); continue; }
                if (g.freeze || !g.isActiveAndEnabled) continue;
                try { g.Update(g.unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { StandIn.Player.Report(e); }
            }
        }
    }
}
