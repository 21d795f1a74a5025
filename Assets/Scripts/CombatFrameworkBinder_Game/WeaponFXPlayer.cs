/*
 * Before emitting the base effect, shows the icon of the player's first equipped unit on the
 * weapon sprite; nothing is emitted when that slot is null.
 */
using UnityEngine;

public class WeaponFXPlayer : AttackFXPlayer
{
    public tk2dSprite weapon;

    public override void Emit(AttackHitEnemyArg arg)
    {
        Player player = ((Attacker)arg.attackEventSender).player;
        GameUnit gu = player.equipedGameUnits[0];
        if (gu != null)
        {
            gu.setIconSprite(weapon);
            base.Emit(arg);
        }
    }

}
