/*
 * Tests a simulated duel between the local player and one rival. xUnit builds a new instance for
 * each test, so every test starts from a freshly built scene and joined room. The helpers step the
 * engine frame by frame until DuelManager reaches a given state, then the tests check player and
 * room custom properties, NPC counts and scores.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using State = DuelManager.State;

public class DuelTests {
    /// <summary>
    /// The rival's handle, which tests use to change its properties or make it leave the room.
    /// </summary>
    PhotonPlayer rival;

    public DuelTests(){
        DuelScene.Build();
        rival = DuelScene.JoinRoomWithRival();
    }

    static void RunUntil(State state){
        // Fails the test if the scene's run ends before the state is reached.
        Assert.True(DuelScene.RunUntil(() => DuelManager.instance.currentState == state));
    }

    /// <summary>
    /// Reaches the game and puts one NPC of the given type on the field, before the master makes a wave.
    /// </summary>
    static void StartGameWithNpc(string wave){
        // The NPC is spawned directly, so no queued wave needs to reach the field first.
        RunUntil(State.Game);
        NpcManager.instance.SpawnNewWave(wave);
    }

    static void Tap(){
        // The flag is read during the next frame, so one frame is enough to process a single tap.
        Input.mouseButtonDown = true;
        Engine.Frame(DuelScene.frameTime);
    }

    static object RoomProperty(string key){
        // Returns null for a key that was never written, which the score tests rely on.
        return PhotonNetwork.room.customProperties[key];
    }

    [Fact]
    public void DuelStartsAfterTheMastersCountdownWithTheOpponentsData(){
        RunUntil(State.Countdown);

        Assert.True((bool)PhotonNetwork.player.customProperties["isReady"]);
        Assert.True((bool)PhotonNetwork.player.customProperties["isTeam1"]);
        Assert.Equal("Rival", MatchmakingManager.instance.players[1].name);
        Assert.Equal(1450, MatchmakingManager.instance.players[1].rating);
        // The rival's mastery 3 over this player's 0 adds three NPCs to a wave.
        Assert.Equal(4, NpcManager.instance.CreateWaveString().Length);
        Assert.False(InputManager.instance.gameObject.activeSelf);

        RunUntil(State.Game);

        // The countdown lasts three seconds, and states are only checked once per frame, so up to
        // one and a half frames of slack are allowed.
        Assert.InRange(PhotonNetwork.time - DuelManager.instance.countDownStartTime, 3, 3 + DuelScene.frameTime * 1.5);
        Assert.True(InputManager.instance.gameObject.activeSelf);
    }

    [Fact]
    public void MastersWaveIsQueuedThenSpawnedOnAClearField(){
        RunUntil(State.Game);

        // The wave of four is queued on the first frame of the game but only spawned on the next
        // one.
        Engine.Frame(DuelScene.frameTime);
        Assert.Single(DuelManager.instance.npcWaveQueue);
        Assert.Equal(0, NpcManager.instance.GetNpcCount());

        Engine.Frame(DuelScene.frameTime);
        Assert.Empty(DuelManager.instance.npcWaveQueue);
        Assert.Equal(4, NpcManager.instance.GetNpcCount());
        Assert.Equal(1, NpcManager.instance.numberOfWaves);
    }

    [Fact]
    public void TapKillsAnNpcForSoulsAndScoreInTheOwnTeamsRoomKey(){
        StartGameWithNpc("2");

        Tap();

        Assert.Equal(0, NpcManager.instance.GetNpcCount());
        // Soul 3 × the sword's stat 3 × the 0.5% bonus of one wave, and score 30 × the rival's 1.5.
        Assert.Equal(9, DuelManager.instance.soulsCollected);
        Assert.Equal(45, MatchmakingManager.instance.players[0].score);
        Assert.Equal(45, RoomProperty("team1Score"));
        // Only the local player's team key is written, and the rival's stays unset.
        Assert.Null(RoomProperty("team2Score"));
    }

    [Fact]
    public void DeathHandsOnTheMasterAndGameOverWritesBothScores(){
        StartGameWithNpc("0");

        RunUntil(State.Dead);

        Assert.False(PhotonNetwork.isMasterClient);
        Assert.False(InputManager.instance.gameObject.activeSelf);
        Assert.False((bool)PhotonNetwork.player.customProperties["isReady"]);

        // Stands in for the rival's final score before the rival leaves.
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "team2Score", 120 } }, null, false);
        PhotonServer.Leave(rival);
        Assert.True(DuelScene.RunUntil(() => !PhotonNetwork.connected));

        Assert.Equal(State.GameOver, DuelManager.instance.currentState);
        Assert.Equal(0, RoomProperty("team1Score"));
        Assert.Equal(120, RoomProperty("team2Score"));
    }

    [Fact]
    public void PauseDisconnectsAndLoadsTheFirstScene(){
        // One frame first lets the scene's objects start before any pause message arrives.
        Engine.Frame(DuelScene.frameTime);

        // The engine calls it with false at startup and on resume.
        Engine.SendToAll("OnApplicationPause", false);
        Assert.True(PhotonNetwork.connected);
        Assert.Equal(1, SceneManager.activeSceneIndex);

        Engine.SendToAll("OnApplicationPause", true);

        Assert.False(PhotonNetwork.connected);
        Assert.Equal(0, SceneManager.activeSceneIndex);
    }

    [Fact]
    public void WaveBonusIsCappedAtHalf(){
        StartGameWithNpc("2");
        // Here the bonus would be 400 × 0.5% = 200%, but it is capped at 50%, so 9 × 1.5 = 13.5
        // and the fraction is dropped, giving 13.
        NpcManager.instance.numberOfWaves = 400;

        Tap();

        Assert.Equal(13, DuelManager.instance.soulsCollected);
    }

    [Fact]
    public void MissingOrZeroMultiplierKeepsTheRawScore(){
        // Two NPCs, so each tap kills one for a raw 30 points. A zero multiplier gives 30, and
        // removing the key adds another 30 for 60.
        StartGameWithNpc("22");
        rival.SetCustomProperties(new Hashtable { { "multiplier", 0f } });
        Tap();
        Assert.Equal(30, MatchmakingManager.instance.players[0].score);

        rival.customProperties.Remove("multiplier");
        Tap();
        Assert.Equal(60, MatchmakingManager.instance.players[0].score);
    }

    [Fact]
    public void LeaderAloneOnAClearFieldEndsTheGame(){
        RunUntil(State.Game);
        PhotonServer.Leave(rival);
        // With the rival gone, the local player leads on 50 points, and a single frame is enough
        // to end the game.
        MatchmakingManager.instance.players[0].score = 50;

        Engine.Frame(DuelScene.frameTime);
        Assert.Equal(State.Dead, DuelManager.instance.currentState);

        RunUntil(State.GameOver);
        Assert.Equal(50, RoomProperty("team1Score"));
    }
}
