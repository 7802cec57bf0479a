/*
 * Serializable pairing of a layer mask with an effect prefab path.
 */
using UnityEngine;


[System.Serializable]
public class EffectOnCollisionWithLayerMask{ 
	public LayerMask layer;
	public string effectPrefabPath;
    
}
