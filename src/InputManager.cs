using UnityEngine;

/// <summary>
/// Turns the player's tap into a kill of the nearest NPC; DuelManager keeps this object active only
/// while the game runs.
/// </summary>
public class InputManager : MonoBehaviour {

    public static InputManager instance;

    void Awake(){
        instance = this;
    }

    void Update(){
        if(Input.GetMouseButtonDown(0)){
            NpcManager.instance.KillNearestNpc();
        }
    }
}
