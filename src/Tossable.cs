using UnityEngine;
using System;

/// <summary>
/// Records recent positions while held so a release can carry the hand's velocity, and so Mineable
/// can rate swing speed.
/// </summary>
public class Tossable : MonoBehaviour
{
    const int history_size = 15;
    /// <summary>
    /// history[0] is the newest position. history_time[i] is the frame time between history[i+1]
    /// and history[i], so it has one fewer slot.
    /// </summary>
    Vector3[] history;
    float[] history_time;
    int history_used;
    bool tracking;

    [HideInInspector]
    public Rigidbody body;

    // Start is called before the first frame update
    void Start()
    {
        history = new Vector3[history_size];
        history_time = new float[history_size - 1];
        history_used = 0;
        this.tracking = false;
        body = this.GetComponent<Rigidbody>();

        if(body == null)
        {
            throw new System.Exception("There is no rigid body for this tossable?");
        }
    }

    public Rigidbody GetRigidBody() { return this.body; }

    /// <summary>
    /// Only the count resets. Older array contents stay but are ignored until overwritten.
    /// </summary>
    public void StartTracking()
    {
        this.tracking = true;
        this.history_used = 0;
    }

    /// <summary>
    /// Mean velocity across the recorded window, from newest to oldest valid sample. With fewer
    /// than two samples it returns zero.
    /// </summary>
    public Vector3 EstimateVelocity()
    {
        // Update keeps incrementing history_used, so it is clamped to the array size here.
        if (history_used > history_size) { history_used = history_size; }
        if (history_used <= 1) { return Vector3.zero; }

        // Calculate the distance between the old and current point
        // they need to be 1 item behind...
        Vector3 current = history[0];
        Vector3 old = history[history_used - 1];
        Vector3 delta = current - old;
        
        // calculate the time between the old and new
        // they need to be 1 item behind...
        float delta_time = 0.0f;
        // Sums history_used - 1 intervals. Example: with 3 samples, delta is history[0] -
        // history[2] over history_time[0] + history_time[1].
        for(int i = 0; i < (history_time.Length) && i < history_used - 1; i++)
        {
            delta_time += history_time[i];
        }

        // A zero time sum makes the components non-finite; Mineable rejects NaN.
        delta /= delta_time;

        return delta;
    }

    /// <summary>
    /// Speed, the vector's length. Example: a velocity of (3, 4, 0) gives 5.
    /// </summary>
    public float EstimateImpact()
    {
        Vector3 velocity = this.EstimateVelocity();
        float x = velocity.x * velocity.x;
        float y = velocity.y * velocity.y;
        float z = velocity.z * velocity.z;
        float l = Mathf.Sqrt(x + y + z);
        return l;
    }

    /// <summary>
    /// Only a tracked object is thrown, and tracking stops here so a second call does nothing.
    /// </summary>
    public void TossObject()
    {
        // If not tracking, don't have information to toss it.
        if(this.tracking == false)
        {
            return;
        }

        this.tracking = false;

        // Estimate the velocity of our object to handle the toss
        Vector3 velocity = EstimateVelocity();

        // VelocityChange ignores mass and adds the estimate to the body's current velocity.
        body.AddForce(velocity, ForceMode.VelocityChange);
    }

    // Update is called once per frame
    void Update()
    {
        // If we are tracking, update our tracking history
        if(tracking == false)
        {
            return;
        }

        // We don't keep track which entry in the array we are on, that's what the
        // 'history_used' variable is for.
        for(int i = history_size - 1; i > 0; i--)
        {
            history[i] = history[i-1];
        }

        for(int i = history_time.Length - 1; i > 0; i--)
        {
            history_time[i] = history_time[i-1];
        }

        history[0] = this.transform.position;
        history_time[0] = Time.deltaTime;
        history_used += 1;
    }
}
