/*
 * Holds one duel participant's name, rating, score, mu, sigma and raw Photon property table. The
 * constructor starts the score at 0 and leaves multiplier and isDead at their defaults.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class DuelPlayer {

    public string name;
    public int rating;
    public int score;
    public float multiplier;
    public float mu;
    public float sigma;
    public Hashtable hashTable;

    public bool isDead;

    public DuelPlayer(string name, int rating, float mu, float sigma, Hashtable hashTable = null){
        score = 0;
        this.name = name;
        this.rating = rating;
        this.hashTable = hashTable;
        this.mu = mu;
        this.sigma = sigma;
    }
}
