// Stand-in for the Spine runtime, not Spine itself: the skeleton keeps the skin, attachments and
// animation it is given, and finds the bones that the scene gives it. The art is absent, so any
// skin or attachment name is taken.
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
    public class Bone {
        public string name;
        public float worldX, worldY, WorldRotationY;
        public Bone(string name) { this.name = name; }
    }

    public class Skeleton {
        public List<Bone> bones = new List<Bone>();
        public string skin;
        public Dictionary<string, string> attachments = new Dictionary<string, string>();

        public void SetSkin(string skinName) { skin = skinName; }
        public void SetAttachment(string slotName, string attachmentName) { attachments[slotName] = attachmentName; }
        public Bone FindBone(string boneName) => bones.Find(b => b.name == boneName);
    }

    public class AnimationState {
        public string current;
        public void SetAnimation(int trackIndex, string animationName, bool loop) { current = animationName; }
    }
}

namespace Spine.Unity {
    public class SkeletonAnimation : MonoBehaviour {
        public Skeleton skeleton = new Skeleton();
        public AnimationState state = new AnimationState();
    }
}
