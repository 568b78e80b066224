/*
 * A smashable window that, when destroyed by something with a Monster in its parents, adds one
 * unit to that monster's level gauge and plays the collect effect and sound before the usual
 * window destruction runs.
 */
using UnityEngine;
using DRAVATRO.Audio;

public class MegavitaminWindow : BaseWindowObject
{
    protected override void Die(GameObject i_Source = null, bool i_DirectDamage = false)
    {
        if (i_Source != null)
        {
            Monster monster = i_Source.GetComponentInParent<Monster>();
            if (monster != null)
            {
                monster.MonsterLevel.AddMegavitamin(1f);
                DRAVATRO.Singleton<FXManager>.Instance.DisplayCrisprFX(gameObject, monster.MonsterStateMachine.Head);
                AudioManager.Instance.Play(AudioID_Global.powerup_collected, gameObject);
            }
        }

        base.Die(i_Source, i_DirectDamage);
    }
}
