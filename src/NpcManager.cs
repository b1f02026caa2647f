using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns waves of NPCs that close in on the player. A killed NPC posts "OnEnemyKilled" and one
/// that reaches the player posts "OnPlayerKilled".
/// </summary>
public class NpcManager : MonoBehaviour {

    private class Npc {
        public int type;
        public float distance;
    }

    public static NpcManager instance;
    public float speed = 2f;
    private float spawnDistance = 10f;
    public int numberOfWaves;

    private int difficulty;
    private bool paused;
    private List<Npc> npcs = new List<Npc>();

    void Awake(){
        instance = this;
    }

    void Update(){
        if(paused){
            return;
        }
        foreach(Npc npc in npcs.ToArray()){
            npc.distance -= speed * Time.deltaTime;
            if(npc.distance <= 0){
                // The player is dead, so the field stops.
                npcs.Remove(npc);
                Pause();
                ObserverCenter.GetInstance().PostNotification("OnPlayerKilled", PhotonNetwork.player.ID);
                return;
            }
        }
    }

    public int GetNpcCount(){
        return npcs.Count;
    }

    public void Pause(){
        paused = true;
    }

    public void SetDifficulty(int difficulty){
        this.difficulty = difficulty;
    }

    /// <summary>
    /// A digit per NPC, its type; a wave has one NPC more for every two waves and every level of
    /// difficulty.
    /// </summary>
    public string CreateWaveString(){
        string wave = "";
        for(int i = 0; i < 1 + numberOfWaves / 2 + difficulty; i++){
            wave += Random.Range(0, 3);
        }
        return wave;
    }

    public void SpawnNewWave(string wave){
        for(int i = 0; i < wave.Length; i++){
            npcs.Add(new Npc { type = wave[i] - '0', distance = spawnDistance + i });
        }
        numberOfWaves++;
        paused = false;
    }

    /// <summary>
    /// An NPC of type t is worth t + 1 souls and ten times that in score.
    /// </summary>
    public void KillNearestNpc(){
        if(npcs.Count == 0){
            return;
        }
        Npc nearest = npcs[0];
        foreach(Npc npc in npcs){
            if(npc.distance < nearest.distance){
                nearest = npc;
            }
        }
        npcs.Remove(nearest);
        ObserverCenter.GetInstance().PostNotification("OnEnemyKilled", new EnemyKillInfo(nearest.type + 1, (nearest.type + 1) * 10));
    }
}
