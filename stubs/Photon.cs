// Stand-in for Photon PUN 1, not Photon itself: the members this game calls, and in PhotonServer
// the server's part, which puts the local player in a room and lets a remote player join and leave.
// There is no network: an RPC runs here at once, and the other device is not here.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon {
    // A missing key reads as null.
    public class Hashtable : System.Collections.Hashtable { }
}

public class PhotonPlayer {
    public string name;
    public int ID;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

    public PhotonPlayer(string name, int id) { this.name = name; ID = id; }

    public void SetCustomProperties(System.Collections.Hashtable properties) {
        foreach (object key in properties.Keys) customProperties[key] = properties[key];
    }
}

public class Room {
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
    public int playerCount => players.Count;

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable properties, ExitGames.Client.Photon.Hashtable expectedValues, bool webForward) {
        foreach (object key in properties.Keys) customProperties[key] = properties[key];
        Engine.SendToAll("OnPhotonCustomRoomPropertiesChanged", properties);
    }
}

public static class PhotonNetwork {
    public static PhotonPlayer player;
    public static Room room;
    public static bool connected;
    internal static PhotonPlayer masterClient;

    public static PhotonPlayer[] playerList => room.players.ToArray();
    public static PhotonPlayer[] otherPlayers => room.players.FindAll(p => p != player).ToArray();
    public static bool isMasterClient => masterClient == player;
    // The server's clock is the engine's here.
    public static double time => Time.time;

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) {
        masterClient = masterClientPlayer;
        return true;
    }

    public static void Disconnect() { connected = false; }
}

public static class PhotonServer {
    // The local player creates a room, so it is the master.
    public static void CreateRoom(string playerName) {
        PhotonNetwork.player = PhotonNetwork.masterClient = new PhotonPlayer(playerName, 1);
        PhotonNetwork.room = new Room();
        PhotonNetwork.room.players.Add(PhotonNetwork.player);
        PhotonNetwork.connected = true;
        Engine.SendToAll("OnJoinedRoom");
    }

    public static PhotonPlayer Join(string playerName, System.Collections.Hashtable properties) {
        PhotonPlayer remote = new PhotonPlayer(playerName, PhotonNetwork.room.players.Count + 1);
        remote.SetCustomProperties(properties);
        PhotonNetwork.room.players.Add(remote);
        return remote;
    }

    // A master that leaves hands the room back to the local player.
    public static void Leave(PhotonPlayer remote) {
        PhotonNetwork.room.players.Remove(remote);
        if (PhotonNetwork.masterClient == remote) PhotonNetwork.masterClient = PhotonNetwork.player;
    }
}

public enum PhotonTargets { All }

public class PunRPC : Attribute { }

public class PhotonMessageInfo {
    public double timestamp;
}

public class PhotonView : MonoBehaviour {
    // Runs the [PunRPC] method of that name on this object's scripts, adding the message info
    // when the method takes one.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
        foreach (Component c in gameObject.components.ToArray()) {
            MethodInfo method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !method.IsDefined(typeof(PunRPC))) continue;
            object[] args = parameters;
            if (method.GetParameters().Length == parameters.Length + 1) {
                args = new List<object>(parameters) { new PhotonMessageInfo { timestamp = PhotonNetwork.time } }.ToArray();
            }
            method.Invoke(c, args);
        }
    }
}
