/*
 * Collects the Destructible objects that enter this trigger during a timed attack window, then
 * deactivates itself and hands the list to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarleRex;

public class AttackZone : MonoBehaviour
{
    private Action<List<Destructible>> m_CallBack;
    private List<Destructible> m_Destructibles = new List<Destructible>();

    void OnTriggerEnter(Collider i_Collider)
    {
        Destructible Entity = i_Collider.gameObject.GetComponent<Destructible>();
        if (Entity != null)
        {
            m_Destructibles.AddUnique(Entity);
        }
    }

    public void Attack(float i_AttackDuration, Action<List<Destructible>> i_Callback)
    {
        m_CallBack = i_Callback;
        // The same list is reused and cleared on each Attack, so a callback still holding it sees
        // it emptied.
        m_Destructibles.Clear();
        StartCoroutine(AttackInternal(i_AttackDuration));
    }

    IEnumerator AttackInternal(float i_AttackDuration)
    {
        yield return new WaitForSeconds(i_AttackDuration);
        // The object is turned off before the callback, so nothing more is collected; it must be
        // active again before the next Attack can start its coroutine.
        gameObject.SetActive(false);
        m_CallBack.Call(m_Destructibles);
    }
}
