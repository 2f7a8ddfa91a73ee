/*
 * Deactivates its GameObject once time seconds of scaled time pass after each enable; OnEnable
 * restarts the countdown.
 */
using UnityEngine;

public class Disabler : MonoBehaviour
{
    public float time;
    float timer;

    private void OnEnable()
    {
        timer = time;
    }
    private void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
            gameObject.SetActive(false);
    }

}
