/*
 * Awake records the slice's parent and sibling index, so resetToOriginalPosition can reattach it
 * at the same place in that hierarchy and zero its local position after it has been moved.
 */
using UnityEngine;

public class DroppingObstacleSlice : MonoBehaviour
{

    Transform parentTransform;
    int originalSiblingIndexOnParent = 0;


	void Awake ()
    {
        originalSiblingIndexOnParent = transform.GetSiblingIndex();
        parentTransform = transform.parent;
	}
	
	
	public void resetToOriginalPosition ()
    {
        transform.parent = parentTransform;
        transform.SetSiblingIndex(originalSiblingIndexOnParent);
        transform.localPosition = Vector3.zero;
	}
}
