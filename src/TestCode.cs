/*
 * Drives an HP bar with a trailing second bar, plus a queue of coroutines. AddDamage lowers
 * CurrentHP, sets the main bar at once and restarts the second bar's delayed drain.
 * SecondBarTwinkle pulses the second bar's red for the object's lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestCode : MonoBehaviour
{
    public Image HPbar;
    public Image SecondBar;


    private DateTime date;
    private int number;
    private long dateB;
    private float damageAmount;

    public float MaxHP = 100;
    public float CurrentHP = 100;

    private IEnumerator StartDamageAni;
    private IEnumerator Start2ndDamageAni;

    Queue<IEnumerator> q = new Queue<IEnumerator>();

    private void Start()
    {
        date = DateTime.Now;
        dateB = date.ToBinary();

        StartCoroutine(checkQueue());
        StartCoroutine(SecondBarTwinkle());

    }
    public float speed = 2f;

    IEnumerator SecondBarTwinkle()
    {
        while (true)
        {
            // Red is sin(2π·t) clamped to 0.5..1, one cycle per second: at t=0.25 it is 1, and it
            // rests at 0.5 for about two thirds of each second.
            SecondBar.color = new Color(Mathf.Clamp(Color.red.r * Mathf.Sin(Mathf.PI * Time.timeSinceLevelLoad * 2), 0.5f, 1), 0, 0, 1);
            yield return new WaitForEndOfFrame();
        }
    }

    public void AddDamage()
    {
        // Each call deals a fixed 20 that shadows the field; from 100 HP one hit leaves 80 and a
        // fill of 0.8, and the clamp stops HP below 0.
        float damageAmount = 20;

        CurrentHP -= damageAmount;

        if (CurrentHP < 0)
        {
            CurrentHP = 0;
        }

        StartDamageAni = IEStartDamage(damageAmount);
        StartCoroutine(StartDamageAni);

        // Stopping the pending drain first makes each hit restart the one-second wait, so rapid
        // hits drain the second bar once, after the last hit.
        if (Start2ndDamageAni != null)
            StopCoroutine(Start2ndDamageAni);
        Start2ndDamageAni = IEStart2ndDamage(0);
        StartCoroutine(Start2ndDamageAni);
    }

    public IEnumerator IEStartDamage(float amount)
    {
        float currentFillAmount = HPbar.fillAmount;
        HPbar.fillAmount = CurrentHP / MaxHP;

        yield return new WaitForEndOfFrame();
    }

    public IEnumerator IEStart2ndDamage(float amount)
    {
        yield return new WaitForSeconds(1);
        float currentFillAmount = SecondBar.fillAmount;

        // The bar drains at speed * 1.5 fill per second (3 per second at the default of 2) until
        // it reaches the current HP ratio.
        while (SecondBar.fillAmount > CurrentHP / MaxHP)
        {
            SecondBar.fillAmount -= speed * Time.deltaTime * 1.5f;
            yield return new WaitForEndOfFrame();
        }

    }

    IEnumerator checkQueue()
    {
        while (true)
        {
            // The head is removed only when the stored entry is null; then the next queued
            // coroutine is started.
            if (q.Count > 0 && q.Peek() == null)
            {
                q.Dequeue();
                if (q.Count > 0)
                {
                    StartCoroutine(q.Peek());
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void OnClick()
    {
        IEnumerator co = coroutineTest();
        q.Enqueue(co);
        StartCoroutine(co);
    }

    public void printQ()
    {
    }

    IEnumerator coroutineTest()
    {
        number++;
        int co_num = number;

        yield return new WaitForSeconds(3);
    }

    public void StopAnimator()
    {
    }
    public void StartIdle()
    {
        GetComponent<Animator>().Rebind();

        GetComponent<Animator>().Play("Idle");
    }
}
