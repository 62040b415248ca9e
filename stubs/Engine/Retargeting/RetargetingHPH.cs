// Stand-in for the engine's humanoid retargeting (RetargetingHPH): each frame this rig's bones take the pose of the same-named bones of the source rig.
using UnityEngine;

public class RetargetingHPH : MonoBehaviour
{
    /// <summary>The rig whose pose this one follows.</summary>
    public GameObject Source { get; private set; }

    public void SetSource(GameObject source)
    {
        Source = source;
        LateUpdate();
    }

    void LateUpdate()
    {
        if (Source != null)
        {
            Follow(transform, Source.transform);
        }
    }

    static void Follow(Transform bone, Transform source)
    {
        for (int i = 0; i < bone.childCount; i++)
        {
            var child = bone.GetChild(i);
            for (int j = 0; j < source.childCount; j++)
            {
                var sourceChild = source.GetChild(j);
                if (sourceChild.name == child.name)
                {
                    child.localRotation = sourceChild.localRotation;
                    Follow(child, sourceChild);
                    break;
                }
            }
        }
    }
}
