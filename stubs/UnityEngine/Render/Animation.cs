// Stand-in for UnityEngine.Animator, AvatarIKGoal, HumanBodyBones, Animation and Light (Unity 4): parameters are kept, nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> m_params = new Dictionary<string, object>();
        Animator m_paramsOwner;

        void set(string name, object value)
        {
            // Instantiate copies fields: a clone gets its own parameter table on its first write
            if (!ReferenceEquals(m_paramsOwner, this)) { m_params = new Dictionary<string, object>(m_params); m_paramsOwner = this; }
            m_params[name] = value;
        }
        T get<T>(string name) => m_params.TryGetValue(name, out object v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => set(name, value);
        public float GetFloat(string name) => get<float>(name);
        public void SetBool(string name, bool value) => set(name, value);
        public bool GetBool(string name) => get<bool>(name);

        // The avatar maps a humanoid bone to the descendant transform named like the bone.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
                if (t.name == humanBoneId.ToString()) return t;
            return null;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
    }

    public class Animation : Behaviour
    {
        // There are no clips here: a played animation ends at once.
        public bool isPlaying => false;
        public bool Play(string animation) => true;
    }

    public class Light : Behaviour { }
}
