/*
 * Named integer constants for layer numbers used elsewhere in the game.
 */
using com.beltelor.LORVARELGame;
using UnityEngine;

class Layer {
    public const int DEFAULT = 0;
    public const int MOBS = 8;
    public const int FLYING = 9;
    public const int OBSTACLES = 10;
    public const int GUI = 11;
}
