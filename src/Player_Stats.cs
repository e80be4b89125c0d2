/*
 * Declares three player stat kinds and a struct holding one float per kind.
 */
using UnityEngine;

public enum PlayerStatTypes {
   Velocity,
   Agility,
   BallControl
}

public struct PlayerStats {
   public float velocity;
   public float agility;
   public float ballControl; 
}
