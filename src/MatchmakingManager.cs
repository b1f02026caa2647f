using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Keeps the duel's two players, 0 the local one and 1 the opponent, and publishes the local
/// player's data that the other client reads.
/// </summary>
public class MatchmakingManager : MonoBehaviour {

    public static MatchmakingManager instance;
    public DuelPlayer[] players = new DuelPlayer[2];

    public int rating;
    public float mu;
    public float sigma;

    void Awake(){
        instance = this;
    }

    void OnJoinedRoom(){
        players[0] = new DuelPlayer(PhotonNetwork.player.name, rating, mu, sigma, PhotonNetwork.player.customProperties);

        Hashtable customProperties = new Hashtable();
        customProperties.Add("rating", rating);
        customProperties.Add("mu", mu);
        customProperties.Add("sigma", sigma);
        customProperties.Add("mastery", SetupManager.mastery);
        // The room's creator is the first master and plays for team 1.
        customProperties.Add("isTeam1", PhotonNetwork.isMasterClient);
        PhotonNetwork.player.SetCustomProperties(customProperties);
    }

    /// <summary>
    /// Each client writes its own team's score to the room, so the other team's key is the opponent's.
    /// </summary>
    void OnPhotonCustomRoomPropertiesChanged(Hashtable changedProperties){
        string opponentKey = (bool)PhotonNetwork.player.customProperties["isTeam1"] ? "team2Score" : "team1Score";
        if(players[1] != null && changedProperties.ContainsKey(opponentKey)){
            players[1].score = (int)changedProperties[opponentKey];
        }
    }
}
