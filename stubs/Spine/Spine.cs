// Stand-in for the Spine runtime (Spine, Spine.Unity): skeletons with named clips that play on the frame clock, one
// track queue each; Complete fires when a clip that does not loop ends. A renderer: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        public float Duration { get; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; }
        public SkeletonData(params Animation[] animations) { Animations = animations.ToList(); }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }
        public Skeleton(SkeletonData data) { Data = data; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float TrackTime;
        public float mixDuration;
        public event Action<TrackEntry> Complete;
        internal void OnComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        readonly SkeletonData data;
        readonly List<TrackEntry> queue = new List<TrackEntry>();
        public AnimationState(SkeletonData data) { this.data = data; }

        TrackEntry Current => queue.FirstOrDefault();
        /// <summary>
        /// The trackIndex is ignored: all tracks share one queue, unlike Spine, which keeps a queue
        /// per track.
        /// </summary>
        public TrackEntry GetCurrent(int trackIndex) => Current;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            queue.Clear();
            return AddAnimation(trackIndex, animationName, loop, 0);
        }

        /// <summary>Queues the clip to start when the one before it ends.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            // The delay argument is ignored, unlike Spine, where it sets when the queued clip
            // starts.
            var entry = new TrackEntry { Animation = data.Animations.First(a => a.Name == animationName), Loop = loop };
            queue.Add(entry);
            return entry;
        }

        internal void Update(float deltaTime)
        {
            TrackEntry current = Current;
            if (current == null) return;
            current.TrackTime += deltaTime;
            // Unlike Spine, a looping clip never fires Complete, and a finished clip leaves the
            // track instead of staying current.
            if (!current.Loop && current.TrackTime >= current.Animation.Duration)
            {
                queue.Remove(current);
                current.OnComplete();
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object
    {
        public SkeletonData skeletonData;
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        AnimationState animationState;

        public Skeleton Skeleton => new Skeleton(skeletonDataAsset.skeletonData);
        public AnimationState state => animationState ?? (animationState = new AnimationState(skeletonDataAsset.skeletonData));

        void Update() => state.Update(Time.deltaTime);
    }
}
