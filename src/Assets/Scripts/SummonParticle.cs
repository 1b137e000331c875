using UnityEngine;

//Marks the summoning highlight spawned on a free platform
public class SummonParticle : MonoBehaviour
{
}
