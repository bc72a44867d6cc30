/*
 * Keeps one instance that survives scene loads, reachable through the static Instance, holding a
 * string list and a games_id value; Show and Hide have empty bodies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Notification : MonoBehaviour 
{
    public static Notification Instance;
    [HideInInspector]
    public List<string> values;
    public games_id gameID;
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }
    void Start()
    {
    }
    public void Show()
    {
      
    }
    public void Hide()
    {
    }
}
