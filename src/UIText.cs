using UnityEngine;

/// <summary>
/// An object containing information on a text display that appears for the player.
/// </summary>
[System.Serializable]
public class UIText
{

    public readonly string text;                //The string displayed on the screen
    FeedbackManager feedback;
    public bool displayed;                      //True if is already displayed.  Used by the feedback manager to determine which texts to display

    /// <summary>
    /// This starts at zero and advances only while Update is being called.
    /// </summary>
    private float lifeTime;                     //Tracks how long the text has been existing for the show time.

    /// <summary>
    /// Constructs a UIText object using the default font
    /// </summary>
    /// <param name="s"> The string which will be displayed on the screen</param>
    public UIText(string s, FeedbackManager f) {

        text = s;
        feedback = f;
        displayed = false;
    }

    public void Update()
    {
        lifeTime += Time.deltaTime;
        // Once 4 seconds have accumulated, every later Update calls RemoveText again, because
        // lifeTime is not reset here.
        if (lifeTime >= 4)
        {
            feedback.RemoveText();
        }
    }

    public float getLifeTime()
    {
        return this.lifeTime;
    }
}
