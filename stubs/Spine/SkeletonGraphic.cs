// Stand-in for Spine.Unity.SkeletonGraphic: a UI Spine object whose state advances in Update.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                if (state == null)
                {
                    state = new AnimationState();
                }
                return state;
            }
        }

        void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }

        // A clone shares the data asset but gets its own AnimationState.
        protected internal override void CopyFrom(Component source, Func<UnityEngine.Object, UnityEngine.Object> remap)
        {
            base.CopyFrom(source, remap);
            state = null;
        }
    }
}
