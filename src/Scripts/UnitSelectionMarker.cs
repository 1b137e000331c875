/*
 * Empty component that AngleCircle spawns and later finds and destroys by type.
 */
using UnityEngine;

public class UnitSelectionMarker : MonoBehaviour {

    void Start() {
        
    }

    void Update ()
    {
    }
}
