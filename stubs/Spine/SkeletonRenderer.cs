// Stand-in for Spine.Unity.SkeletonRenderer and SkeletonAnimation (no drawing; state advanced in Update).
using System;
using UnityEngine;

namespace Spine.Unity
{
    // As Spine's: the skeleton is drawn by the object's MeshRenderer.
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton = new Skeleton();

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset; }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        // Builds the skeleton if missing; overwrite rebuilds it from skeletonDataAsset.
        public virtual void Initialize(bool overwrite)
        {
            if (overwrite || skeleton == null)
            {
                skeleton = new Skeleton();
            }
        }

        // A clone shares the data asset but gets its own skeleton (same facing).
        protected internal override void CopyFrom(Component source, Func<UnityEngine.Object, UnityEngine.Object> remap)
        {
            base.CopyFrom(source, remap);
            var s = (SkeletonRenderer)source;
            skeleton = new Skeleton { FlipX = s.skeleton != null && s.skeleton.FlipX };
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        // Name of the animation on track 0, or null.
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
        }

        // overwrite also replaces the AnimationState, dropping its handlers and tracks.
        public override void Initialize(bool overwrite)
        {
            bool rebuild = overwrite || state == null;
            base.Initialize(overwrite);
            if (rebuild)
            {
                state = new AnimationState();
            }
        }

        void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }

        protected internal override void CopyFrom(Component source, Func<UnityEngine.Object, UnityEngine.Object> remap)
        {
            base.CopyFrom(source, remap);
            state = new AnimationState();
        }
    }
}
