/*
 * Runs one client's side of a networked two-player duel as a state machine that Update polls each
 * frame. Every transition goes through the onStateChange delegate, which Start binds to
 * ChangeState; it stores the new state and runs that state's entry actions. The master client
 * starts the countdown and broadcasts NPC waves by Photon RPC. Each player's "isReady" custom
 * property signals whether they are still playing. Kill notifications arrive through
 * ObserverCenter and feed souls and score, which are mirrored into room properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class DuelManager : MonoBehaviour {
    /// <summary>
    /// Pairs a wave description with its speed, so a wave sent by RPC is spawned from the same data
    /// on every client.
    /// </summary>
    public struct npcWaveInfo
    {
        public string waveString;
        public float waveSpeed;
        public npcWaveInfo(string str, float spd)
        {
            waveSpeed = spd;
            waveString = str;
        }
    }

    public delegate void ChangeStateDelegate(State newState);

    public static DuelManager instance;
    public int soulsCollected;
    public string status;

    public PhotonView photonView;

    public double countDownStartTime;

    public double gameOverTime;
    public static double totalGameTime = 300;

    public int lastRoundResult = 0;

    public ChangeStateDelegate onStateChange;

    /// <summary>
    /// Filled by the NewNpcWaveInfo RPC and drained in the Game state whenever no NPC is alive.
    /// </summary>
    public Queue<npcWaveInfo> npcWaveQueue;

    public State currentState;

    public enum State
    {
        Initializing,
        WaitingForPlayers,
        Countdown,
        Game,
        Dead,
        GameOver
    }

    void Awake(){
        // Set in Awake so that Start, which registers observers on instance.gameObject, and other
        // scripts' Start methods can reach it.
        instance = this;
    }

    public static DuelManager GetInstance()
    {
        return instance;
    }

    // Use this for initialization
    void Start () {
        soulsCollected = 0;
        npcWaveQueue = new Queue<npcWaveInfo>();
        onStateChange += ChangeState;
        currentState = State.Initializing;

        // The handlers are passed as name strings, so these strings must stay in step with the
        // method names below.
        ObserverCenter.GetInstance().AddObserver("OnEnemyKilled", "OnEnemyKilledReceived", instance.gameObject);
        ObserverCenter.GetInstance().AddObserver("OnPlayerKilled", "OnPlayerKilledReceived", instance.gameObject);
    }

    void Update(){
        switch(currentState){
            case(State.Initializing):{

                if(CharacterController.player != null){
                        onStateChange(State.WaitingForPlayers);                    
                }
            }
            break;
            case (State.WaitingForPlayers):{
                // Only the master decides. It needs two players, and every player must have
                // isReady true. A missing property reads as null through "as bool?" and also
                // blocks. Any failed check returns, and the test runs again next frame.
                if(PhotonNetwork.isMasterClient){
                    int numNeededPlayers = 2;
                    if(PhotonNetwork.room.playerCount < numNeededPlayers){
                            return;
                        }

                    foreach(PhotonPlayer p in PhotonNetwork.playerList){
                        if(p.customProperties["isReady"] as bool? != true){
                            return;
                        }
                    }

                    // Sent to All, the master included, so every client takes the countdown start
                    // from the same sender timestamp.
                    photonView.RPC("CountdownStart", PhotonTargets.All);
                }
            }
            break;
            case (State.Countdown):{
                // Comparing shared PhotonNetwork.time with the RPC timestamp makes every client
                // enter Game about 3 seconds after the master sent the RPC.
                if(PhotonNetwork.time > countDownStartTime + 3){
                        onStateChange(State.Game);                    
                }
            }
            break;
            case (State.Game):{
                bool otherTeamIsReady = true;

                // An opponent who left, or whose isReady is false, counts as not playing; entering
                // Dead sets it false.
                if(PhotonNetwork.otherPlayers.Length == 0){
                    otherTeamIsReady = false;
                }else if(!(bool)PhotonNetwork.otherPlayers[0].customProperties["isReady"]){
                    otherTeamIsReady = false;
                }

                // If the opponent is no longer playing and this player leads with the field clear,
                // the opponent can no longer catch up, so this player is moved to Dead.
                if(!otherTeamIsReady && MatchmakingManager.instance.players[1].score < MatchmakingManager.instance.players[0].score && NpcManager.instance.GetNpcCount() == 0){
                    onStateChange(State.Dead);
                    break;
                }


                if(NpcManager.instance.GetNpcCount() == 0){
                    // Queued waves spawn locally. When the queue is empty, only the master builds
                    // a wave and broadcasts it, and the wave then comes back through the queue on
                    // every client, the master included.
                    if(npcWaveQueue.Count > 0){
                        npcWaveInfo npcInfo = npcWaveQueue.Dequeue();
                        NpcManager.instance.speed = npcInfo.waveSpeed;
                        NpcManager.instance.SpawnNewWave(npcInfo.waveString);

                    }else{
                        if(PhotonNetwork.isMasterClient){
                            string npcWaveString = NpcManager.instance.CreateWaveString();
                            float npcWaveSpeed = NpcManager.instance.speed;

                            photonView.RPC("NewNpcWaveInfo", PhotonTargets.All, npcWaveString, npcWaveSpeed);
                        }
                    }
                }
            }
            break;
            case (State.Dead):{
                // The master, or a client left alone, ends the match for everyone only once the
                // opponent has also stopped playing.
                if(PhotonNetwork.isMasterClient || PhotonNetwork.otherPlayers.Length == 0){
                    bool otherTeamIsReady = true;
                    if(PhotonNetwork.otherPlayers.Length == 0){
                        otherTeamIsReady = false;
                    }else if(!(bool)PhotonNetwork.otherPlayers[0].customProperties["isReady"]){
                        otherTeamIsReady = false;
                    }


                    if(!otherTeamIsReady){
                        photonView.RPC("GameOver", PhotonTargets.All);
                    }
                }
            }
            break;
            case (State.GameOver):{
                    if(PhotonNetwork.connected){
                        // A non-master leaves at once, while the master waits until it is alone,
                        // so the master disconnects last.
                        if(!PhotonNetwork.isMasterClient){
                            PhotonNetwork.Disconnect();
                        }else if(PhotonNetwork.otherPlayers.Length == 0){
                        PhotonNetwork.Disconnect();
                    }
                }
            }
            break;
        }
    }

    /// <summary>
    /// Entry actions run once for each transition, while Update's checks run every frame.
    /// </summary>
    public void ChangeState(State newState){
        currentState = newState;

        switch(newState){
            case (State.WaitingForPlayers):{
                    // NPCs stay paused until the match starts, and this player is marked ready for
                    // the master's check.
                    NpcManager.instance.Pause();
                    Hashtable customProperties = new Hashtable();
                    customProperties.Add("isReady", true);
                    PhotonNetwork.player.SetCustomProperties(customProperties);
                }
            break;
                case(State.Countdown):{
                    SetOpponentData();
                }
                break;

            case (State.Game):{
                // The first proc of each ability is one cooldown away from the start of the match;
                // with a cooldown of 20 at Time.time 100, the proc time is 120.
                CharacterController.player.slowTimeProcTime = CharacterController.player.slowTimeCooldown + Time.time;
                CharacterController.player.lightningProcTime = CharacterController.player.lightningCooldown + Time.time;
                InputManager.instance.gameObject.SetActive(true);        
                }
            break;
            case (State.Dead):{
                // A dying master hands its role to the opponent, so the surviving client goes on
                // running the master-only steps such as wave creation and the GameOver call.
                if (PhotonNetwork.isMasterClient && PhotonNetwork.otherPlayers.Length > 0 ){
                    PhotonNetwork.SetMasterClient(PhotonNetwork.otherPlayers[0]);                        
                }

                InputManager.instance.gameObject.SetActive(false);

                // A false isReady is what the opponent's client reads as this player no longer
                // playing.
                Hashtable customProperties = new Hashtable();
                customProperties.Add("isReady", false);
                PhotonNetwork.player.SetCustomProperties(customProperties);
                }
            break;
            case (State.GameOver):{
                InputManager.instance.gameObject.SetActive(false);
                    if(PhotonNetwork.isMasterClient){
                        Hashtable roomProperties = new Hashtable();
                        // players[0] holds this client's score and players[1] the opponent's;
                        // isTeam1 maps them to the team keys.
                        if((bool)PhotonNetwork.player.customProperties["isTeam1"]){
                            roomProperties.Add("team1Score", MatchmakingManager.instance.players[0].score);
                            roomProperties.Add("team2Score", MatchmakingManager.instance.players[1].score);
                        }else{
                            roomProperties.Add("team1Score", MatchmakingManager.instance.players[1].score);
                            roomProperties.Add("team2Score", MatchmakingManager.instance.players[0].score);
                        }

                        PhotonNetwork.room.SetCustomProperties(roomProperties, null, true);
                    }
                }
            break;
        }
    }

    [PunRPC]
    public void CountdownStart(PhotonMessageInfo info){
        onStateChange(State.Countdown);

        // The sender's server timestamp, which all receivers share.
        countDownStartTime = info.timestamp;
    }

    [PunRPC]
    public void GameOver(PhotonMessageInfo info){
        onStateChange(State.GameOver);

        gameOverTime = info.timestamp;
    }

    [PunRPC]
    public void NewNpcWaveInfo(string npcWaveString, float npcWaveSpeed){
        npcWaveQueue.Enqueue(new npcWaveInfo(npcWaveString, npcWaveSpeed));
    }
    
    /// <summary>
    /// Souls are the kill's soul times weapon stat 1, scaled by 1 + min(waves / 200, 0.5). With
    /// soul 2 and stat 3 the base is 6; at 50 waves that gives 6 × 1.25 = 7.5, truncated to 7, and
    /// at 150 waves the cap gives 6 × 1.5 = 9.
    /// </summary>
    private void OnEnemyKilledReceived(EnemyKillInfo enemyKillInfo){
        int soulBonus = SetupManager.items[SetupManager.data.itemCategories[0].equippedItemId].GetStat(1);

        int earnedSoulBonus = enemyKillInfo.soul * soulBonus;

        float extraDifficultyBonus = NpcManager.instance.numberOfWaves / 200f;
        if (extraDifficultyBonus > 0.5f)
        {
            extraDifficultyBonus = 0.5f;
        }

        extraDifficultyBonus += 1;
        earnedSoulBonus = (int)(earnedSoulBonus * extraDifficultyBonus);

        soulsCollected += earnedSoulBonus;

        int earnedScore = (int)enemyKillInfo.score;
        // A nonzero "multiplier" on the opponent scales this kill's score: with a multiplier of
        // 1.5, a score of 10 becomes 15.
        if(PhotonNetwork.otherPlayers.Length > 0 && PhotonNetwork.otherPlayers[0].customProperties.ContainsKey("multiplier") && (float)PhotonNetwork.otherPlayers[0].customProperties["multiplier"] != 0 ) {
            earnedScore = (int)((float)PhotonNetwork.otherPlayers[0].customProperties["multiplier"] * enemyKillInfo.score);
            }
        MatchmakingManager.instance.players[0].score += earnedScore;
                    
        // Only this player's team key is written here; the opponent's client writes the other key.
        Hashtable roomProperties = new Hashtable();
        if((bool)PhotonNetwork.player.customProperties["isTeam1"]){
            roomProperties.Add("team1Score", MatchmakingManager.instance.players[0].score);
        }else{
            roomProperties.Add("team2Score", MatchmakingManager.instance.players[0].score);
        }

        PhotonNetwork.room.SetCustomProperties(roomProperties, null, false);
    }

    /// <summary>
    /// Any player-killed notice moves this client to Dead; playerId is not checked.
    /// </summary>
    public void OnPlayerKilledReceived(int playerId){
        onStateChange(State.Dead);
    }

    void SetOpponentData()
    {
            // The casts need rating, mu and sigma present with these types. Mastery is optional,
            // and a missing or non-int value only leaves the difficulty unchanged.
            DuelPlayer opponent = new DuelPlayer(
            PhotonNetwork.otherPlayers[0].name,
            (int)PhotonNetwork.otherPlayers[0].customProperties["rating"],
            (float)PhotonNetwork.otherPlayers[0].customProperties["mu"],
            (float)PhotonNetwork.otherPlayers[0].customProperties["sigma"],
            PhotonNetwork.otherPlayers[0].customProperties);


            try
            {
                                int opponentMastery = (int)PhotonNetwork.otherPlayers[0].customProperties["mastery"];

                // Difficulty is only raised to match a stronger opponent, never lowered.
                if (opponentMastery > SetupManager.mastery)
                {
                    NpcManager.instance.SetDifficulty(opponentMastery);
                }
            }
            catch
            {

            }

        MatchmakingManager.instance.players[1] = opponent;
    }

    public void Disconnect(){
        PhotonNetwork.Disconnect();
    }

    protected void OnApplicationQuit(){
        PhotonNetwork.Disconnect();
    }

    protected void OnApplicationPause(bool pauseStatus){
        // Pausing leaves the room and loads scene 0; resuming does nothing here.
        if(pauseStatus){
            PhotonNetwork.Disconnect();
            SceneLoader.instance.LoadScene(0);
        }
    }
}
