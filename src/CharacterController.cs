using UnityEngine;

/// <summary>
/// The local player's character, with the times when its slow-time and lightning skills come back.
/// </summary>
public class CharacterController : MonoBehaviour {

    public static CharacterController player;

    public float slowTimeProcTime;
    public float slowTimeCooldown;
    public float lightningProcTime;
    public float lightningCooldown;

    void Awake(){
        player = this;
    }
}
