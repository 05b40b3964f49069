/*
 * Shows the owning player's name and title on a child text label, read once from the parent's
 * attribute manager at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoManager : MonoBehaviour
{
    private PlayerAttributesManager manager;

    public string username;
    public string title;

    private void Start()
    {
        manager = gameObject.GetComponentInParent<PlayerAttributesManager>();
        username = manager.GetUsername();
        title = manager.GetTitle();

        gameObject.GetComponentInChildren<Text>().text = username + '\n' + title;

        // The local player's own label mesh is hidden, so players do not see their own tag.
        if (manager.isLocalPlayer)
            gameObject.GetComponent<MeshRenderer>().enabled = false;
    }

    public void UpdateTitle(string t)
    {
        title = t;
        gameObject.GetComponentInChildren<Text>().text = username + '\n' + title;
    }
}
