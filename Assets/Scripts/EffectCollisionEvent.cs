/*
 * Makes a particle effect report which battle character it touched. SetBattleAlly turns on
 * collision messages and limits the particle collision mask by side. Unity then calls
 * OnParticleCollision, which resolves the hit collider's character through GkBattleManager and
 * stores it for GetHitChar.
 */
using UnityEngine;
using GAME;

public class EffectCollisionEvent : MonoBehaviour
{
    private const int nLayerParticleCollider = 12;
    private const int nLayerBattleCharAttack = 13;
    private const int nLayerBattleCharHit = 14;

    /// <summary>
    /// Last character hit. Each new collision on layer 13 or 14 overwrites it, and it stays null
    /// until one occurs.
    /// </summary>
    private GkBattleChar pkHitChar;

    void Start()
    {
        pkHitChar = null;
    }

    private void OnParticleCollision(GameObject other)
    {
        if (other == null)
            return;

        if (other.layer == nLayerBattleCharAttack || other.layer == nLayerBattleCharHit)
        {
            HitCollider hitColl = other.GetComponent<HitCollider>();
            if (hitColl != null)
            {
                pkHitChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(hitColl.BattleCharID);
            }
        }     
    }

    public GkBattleChar GetHitChar()
    {
        return pkHitChar;
    }

    public void SetBattleAlly(eBattleCharType battleally)
    {
        // Layer 12 is always included. Example for ENEMY: 4096 | 16384 = 20480, so layer 13 is
        // left out.
        int nBattleMask = 1 << nLayerParticleCollider;
        switch (battleally)
        {
            case eBattleCharType.ENEMY: { nBattleMask |= 1 << nLayerBattleCharHit; } break;
            case eBattleCharType.ALLY: { nBattleMask |= 1 << nLayerBattleCharAttack; } break;
            default: { nBattleMask |= ((1 << nLayerBattleCharAttack) | (1 << nLayerBattleCharHit)); } break;
        }

        ParticleSystem pkParticleSystem = gameObject.GetComponent<ParticleSystem>();
        if (pkParticleSystem != null)
        {
            var collisionModule = pkParticleSystem.collision;
            collisionModule.sendCollisionMessages = true;
            collisionModule.collidesWith = nBattleMask;
        }
    }
}
