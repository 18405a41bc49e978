/*
 * Assigns one layer to a GameObject and all its descendants.
 */
using UnityEngine;

public class CynevoSceneUtil : MonoBehaviour {

	static public void SetLayerRecursively( GameObject obj, int newLayer )
	{
		// A null object ends that branch without error.
		if (null == obj)
		{
			return;
		}
		
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}
			SetLayerRecursively( child.gameObject, newLayer );
		}
	}
}
