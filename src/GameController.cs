using UnityEngine;

/// <summary>
/// Holds the player's health and armour kits, which the pop-ups' rewards add to.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;

    public int healthKits, armourKits;

    void Awake()
    {
        instance = this;
    }

    public void AddArmourToPlayer(int count)
    {
        armourKits += count;
    }

    public void AddPlayerHealth(int count)
    {
        healthKits += count;
    }
}
