/*
 * Holds a battle character ID and side for a hit object and puts the object on a physics layer
 * that matches its side.
 */
using UnityEngine;
using SPPacket;
using GAME;

public class HitCollider : MonoBehaviour
{
    private int         nBattleID           = 0;
    private eBattleCharType eBattleAlly     = eBattleCharType.ALLY;

    public int BattleCharID
    {
        get
        {
            return nBattleID;
        }
        set
        {
            nBattleID = value;
        }
    }

    public eBattleCharType BattleCharAlly
    {
        get
        {
            return eBattleAlly;
        }
        // Setting the side also assigns the layer: ALLY goes to layer 13, ENEMY to layer 14, and
        // any other value deactivates the object. The ID setter has no such effect.
        set
        {
            eBattleAlly = value;
            AssignLayer();
        }
    }

    private void Start()
    {

    }

    private void OnParticleCollision(GameObject other)
    {
      
    }

    private void AssignLayer()
    {
        if (eBattleAlly == eBattleCharType.ALLY)
            this.gameObject.layer = 13;
        else if (eBattleAlly == eBattleCharType.ENEMY)
            this.gameObject.layer = 14;
        else
            this.gameObject.SetActive(false);
    }
}
