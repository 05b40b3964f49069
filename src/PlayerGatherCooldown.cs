/*
 * Limits gathering to once per quarter second. StartCooldown blocks gathering, and Update counts
 * elapsed frame time until CanGather is true again.
 */
using UnityEngine;

public class PlayerGatherCooldown : MonoBehaviour
{
    private float cooldownTime = 0.25f;
    private bool canGather;
    private float currTime;

	public void Awake ()
    {
        this.canGather = true;
        this.currTime = 0;
    }

    public void StartCooldown()
    {
        this.canGather = false;
        this.currTime = 0;
    }

    public bool CanGather()
    {
        return this.canGather;
    }

    // Update is called once per frame
    void Update ()
    {
        if (!canGather)
        {
            this.currTime += Time.deltaTime;
            // For example, with 0.1 s frames the timer reads 0.1, 0.2, then 0.3 on the third
            // frame, which unblocks gathering and resets the timer.
            if (currTime >= cooldownTime)
            {
                canGather = true;
                currTime = 0;
            }
        }
    }
}
