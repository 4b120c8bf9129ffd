/*
 * Holds match settings. The constructor sets Boom mode, one player, twelve floors, a bomb duration
 * of 120 and playAlone off, and leaves design and startDate at their defaults.
 */
using System;
using UnityEngine;

  

public class gameConfig
{
    public gameMode mode { get; set; }
    public int initFloors { get; set; }
    public int players { get; set; }
    public int design { get; set; }
    public int bombDuration { get; set; }
    public DateTime startDate { get; set; }
    public bool playAlone { get; set; }

    public gameConfig()
    {
        mode = gameMode.Boom;
        players = 1;
        initFloors = 12;
        bombDuration = 120;
        playAlone = false;
        
    }
}

public enum gameMode { Boom, Classic }
