/*
 * Routes named notifications. AddObserver records a notification name, a method name and a
 * GameObject. PostNotification calls SendMessage with that method and the posted object on each
 * observer registered under that name. GetInstance returns null until an ObserverCenter has woken.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands a posted notification's object to every observer of that notification through SendMessage.
/// </summary>
public class ObserverCenter : MonoBehaviour {

    private static ObserverCenter instance;

    private List<(string notification, string methodName, GameObject observer)> observers = new List<(string, string, GameObject)>();

    void Awake(){
        instance = this;
    }

    public static ObserverCenter GetInstance()
    {
        return instance;
    }

    public void AddObserver(string notification, string methodName, GameObject observer){
        observers.Add((notification, methodName, observer));
    }

    public void PostNotification(string notification, object notificationObject){
        // Iterating over a copy lets a handler add observers during a post without breaking the
        // loop.
        foreach(var o in observers.ToArray()){
            if(o.notification == notification){
                o.observer.SendMessage(o.methodName, notificationObject);
            }
        }
    }
}
