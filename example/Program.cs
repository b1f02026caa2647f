// The start: builds the duel scene, dresses the rival from the loadout on the command line, joins
// a room with the rival and runs the duel, printing what changes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class Program {
    /// <summary>
    /// Holds the last value printed for each label, so Show prints a label the first time it
    /// appears and afterwards only when its value changes.
    /// </summary>
    static Dictionary<string, string> shown = new Dictionary<string, string>();

    public static void Main(string[] args){
        DuelScene.Build();
        // With no argument, an empty loadout string is passed; the tests show it leaves the
        // default skin and the GeneralIdle animation.
        DuelScene.rival.DressWithJSON(args.Length > 0 ? args[0] : "");
        // Build must run first: CreateRoom sends OnJoinedRoom to every object, so the
        // MatchmakingManager that Build adds records the local player and publishes its data. The
        // rival is kept so it can be made to leave later.
        PhotonPlayer rival = DuelScene.JoinRoomWithRival();
        int frame = 0;
        // RunUntil calls this before each frame and once more at the end, so it prints and steps
        // the counter on those calls too. The limit is 3000 frames of 0.1 s, which is 300 s of
        // engine time.
        DuelScene.RunUntil(() => {
            DuelManager duel = DuelManager.instance;
            Show("state", duel.currentState.ToString());
            Show("Character wears", Wears(DuelScene.character));
            Show("Rival wears", Wears(DuelScene.rival));
            Show("waves spawned", NpcManager.instance.numberOfWaves.ToString());
            Show("souls", duel.soulsCollected.ToString());
            // Keys are sorted, so the line changes only when a property changes, not when the
            // hashtable's order does.
            Show("room", string.Join(", ", PhotonNetwork.room.customProperties.Keys.Cast<string>().OrderBy(k => k).Select(k => k + "=" + PhotonNetwork.room.customProperties[k])));
            foreach(LayerObject layer in DuelScene.layers){
                Show(layer.gameObject.name, layer.transform.position.ToString());
            }
            // The camera follows a running player; the player taps for three waves, then stops.
            Camera.main.transform.position = new Vector3(frame++ * 0.5f, 0f, 0f);
            // Tapping happens when frame becomes 5, 10, 15 and so on. Engine.Frame clears the flag
            // after one frame, so each tap counts once.
            Input.mouseButtonDown = frame % 5 == 0 && NpcManager.instance.numberOfWaves <= 3;
            // Leaving empties otherPlayers, so this block runs only once.
            if(duel.currentState == DuelManager.State.Dead && PhotonNetwork.otherPlayers.Length > 0){
                Console.WriteLine("Rival writes its score and leaves");
                // The local player made the room, so it is master and team 1. MatchmakingManager
                // therefore reads team2Score as the opponent's score when the room posts the
                // change.
                PhotonNetwork.room.SetCustomProperties(new Hashtable { { "team2Score", 120 } }, null, false);
                PhotonServer.Leave(rival);
            }
            // The loop stops once PhotonNetwork.connected turns false, which
            // PhotonNetwork.Disconnect does.
            return !PhotonNetwork.connected;
        }, 3000);
        // The value carries the connection flag, so it differs from every earlier "state" value
        // and always prints.
        Show("state", DuelManager.instance.currentState + ", connected: " + PhotonNetwork.connected);
    }

    // Prints a line when what it shows has changed.
    static void Show(string what, string value){
        if(!shown.TryGetValue(what, out string last) || last != value){
            shown[what] = value;
            // The time is padded to five characters with one decimal, e.g. " 12.3s".
            Console.WriteLine($"{Time.time,5:F1}s  {what}: {value}");
        }
    }

    static string Wears(Dresser dresser){
        Spine.Skeleton skeleton = dresser.anim.skeleton;
        Cloak cloak = dresser.cloak;
        // The renderer has no property block until one is set, so this gives null and the mask
        // prints as "none".
        Texture mask = dresser.renderer.propertyBlock?.GetTexture("_MaskTex");
        // Cloak length is the negated y of line point 1, so SetLength(3.5) prints 3.5. The effect
        // number is FindIndex plus one: effects[2] active gives 3, and none active gives 0.
        return $"weapon skin {skeleton.skin}, "
            + string.Concat(skeleton.attachments.Where(a => a.Value != null).Select(a => $"{a.Key} {a.Value}, "))
            + (cloak.gameObject.activeSelf ? $"cloak {cloak.cloakSprite.color} to {cloak.lineRenderer.endColor} long {-cloak.lineRenderer.GetPosition(1).y}, " : "no cloak, ")
            + $"mask {mask?.name ?? "none"}, effect {Array.FindIndex(dresser.weaponEffectAssigner.effects, e => e.activeSelf) + 1}, "
            + $"idle {dresser.anim.state.current}, trails drawn {dresser.weaponTrail.GetComponent<XftWeapon.XWeaponTrail>().drawn}/{dresser.weaponTrail2.GetComponent<XftWeapon.XWeaponTrail>().drawn}";
    }
}
