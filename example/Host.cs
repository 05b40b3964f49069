// The host's part of the game, in place of Unity's scene, the VR devices and the network: it builds
// the scene in code and turns command lines into VR input and frames.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRTK;

/// <summary>
/// Builds the scene once in its constructor and is then driven only through Run, Wait and Show.
/// Each frame it advances is one Engine.Step of length Frame.
/// </summary>
public class Host
{
    /// <summary>
    /// One simulated frame, 1/60 s. Wait and Swing count time in these frames, so one second is 60
    /// steps.
    /// </summary>
    public const float Frame = 1f / 60;

    /// <summary>
    /// Created in the constructor; "join" sets its userId before starting the host or a client.
    /// </summary>
    public readonly GameNetworkManager network;
    /// <summary>
    /// The rig parts that "move", "swing", "press" and "release" address as head, left and right.
    /// </summary>
    public readonly GameObject head, left, right;

    public Host()
    {
        // Engine.Reset comes before any object is made here, and the local player is cleared, so
        // Show prints "no player" until a join adds one.
        Engine.Reset();
        PlayerAttributesManager.attributeAuthority = null;

        GameObject rig = new GameObject("CameraRig");
        head = Part("Head", rig, new Vector3(0, 1.6f, 0));
        left = Controller("LeftController", rig, new Vector3(-0.25f, 1.2f, 0.3f));
        right = Controller("RightController", rig, new Vector3(0.25f, 1.2f, 0.3f));
        // The rig manager gets the three parts and the "Model" children that Controller made;
        // HideControllerModels switches those children off, which Show reports.
        CameraRigManager crm = rig.AddComponent<CameraRigManager>();
        crm.head = head;
        crm.leftController = left;
        crm.rightController = right;
        crm.leftControllerModel = left.transform.Find("Model").gameObject;
        crm.rightControllerModel = right.transform.Find("Model").gameObject;

        network = new GameObject("NetworkManager").AddComponent<GameNetworkManager>();
        // OnServerAddPlayer instantiates this prefab for each join.
        network.playerPrefab = Resources.Load<GameObject>("Player");

        Rock("TinRock", "OreTin", new Vector3(1, 1, 1));
        Rock("CopperRock", "OreCopper", new Vector3(-1, 1, 1));

        // The tree gets a stump child whose MeshRenderer Show reads: enabled prints "stump",
        // otherwise "standing".
        GameObject tree = Networked("Tree", new Vector3(0, 1, 2), 0.3f);
        GameObject stump = Part("Stump", tree, Vector3.zero);
        stump.AddComponent<MeshRenderer>();
        Lumberable lumberable = tree.AddComponent<Lumberable>();
        lumberable.woodLogPrefab = Resources.Load<GameObject>("WoodLog").GetComponent<OdysseyWoodLog>();
        lumberable.stumpPrefab = stump;

        Harvestable plant = Networked("Plant", new Vector3(1, 0.5f, -1), 0.2f).AddComponent<Harvestable>();
        plant.plantPrefab = Resources.Load<GameObject>("Herb");
        plant.damageThreshhold = 20;
        plant.respawnTime = 10;

        Networked("Smelter", new Vector3(-1, 1, -1), 0.3f).AddComponent<MenuPopupListener>().type = MenuPopupListener.MenuType.SMELTING;
    }

    /// <summary>
    /// The position is set after parenting and transform.position is the world position, so the
    /// given position is absolute, not relative to the parent.
    /// </summary>
    static GameObject Part(string name, GameObject parent, Vector3 position)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent.transform;
        g.transform.position = position;
        return g;
    }

    /// <summary>
    /// Button raises its events on the VRTK_ControllerEvents added here. The "Model" child sits at
    /// the same world position as its controller.
    /// </summary>
    static GameObject Controller(string name, GameObject rig, Vector3 position)
    {
        GameObject controller = Part(name, rig, position);
        controller.AddComponent<VRTK_ControllerEvents>();
        controller.AddComponent<VRTK_ControllerActions>();
        Part("Model", controller, position).AddComponent<MeshRenderer>();
        return controller;
    }

    // A scene object of the network: inactive until the server spawns it, as in UNet.
    static GameObject Networked(string name, Vector3 position, float radius)
    {
        GameObject g = new GameObject(name);
        g.SetActive(false);
        g.transform.position = position;
        g.AddComponent<NetworkIdentity>();
        g.AddComponent<MeshRenderer>().material = new Material(name);
        g.AddComponent<Collider>().radius = radius;
        return g;
    }

    static void Rock(string name, string ore, Vector3 position)
    {
        // Show prints this renderer's material name, which Networked sets to the rock's own name;
        // bareMaterial is a separate material named "Bare".
        Mineable rock = Networked(name, position, 0.3f).AddComponent<Mineable>();
        rock.orePrefab = Resources.Load<GameObject>(ore).GetComponent<OdysseyOre>();
        rock.bareMaterial = new Material("Bare");
    }

    // Runs one command line and returns what it prints.
    public string Run(string line)
    {
        // RemoveEmptyEntries keeps repeated spaces from making empty words. A missing word throws
        // IndexOutOfRangeException, which Program prints as an error line.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "join":
                network.userId = w[1];
                // The first join finds no server, so it starts the host. Each later join connects
                // another client, and that player is added under the userId just set.
                if (NetworkServer.active) network.JoinClient();
                else network.StartHost();
                return "";
            case "wait":
                Wait(Number(w[1]));
                return "";
            case "move":
                // Either "move left to TinRock", which copies the named object's position, or
                // "move left 1 2 3" for absolute coordinates.
                PartNamed(w[1]).transform.position = w[2] == "to" ? Find(w[3]).transform.position : new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
                return "";
            case "swing":
                Swing(PartNamed(w[1]), Find(w[2]), Number(w[3]));
                return "";
            case "press":
            case "release":
                // Only the controllers carry VRTK_ControllerEvents; for the head the lookup gives
                // null and the command fails with this message.
                Button(PartNamed(w[1]).GetComponent<VRTK_ControllerEvents>() ?? throw new Exception("the head has no buttons"), w[2], w[0] == "press");
                return "";
            case "show":
                return Show();
            default:
                throw new Exception("unknown command: " + w[0]);
        }
    }

    public void Wait(float seconds)
    {
        // The frame count is rounded. "wait 0.5" runs 30 steps, "wait 0.01" gives 0.6 and runs
        // one, and anything under half a frame runs none.
        for (int i = 0; i < Math.Round(seconds / Frame); i++) Engine.Step(Frame);
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    GameObject PartNamed(string part) => part switch
    {
        "head" => head,
        "left" => left,
        "right" => right,
        _ => throw new Exception("no part " + part)
    };

    // A live object by its name or its path from a root object, "Parent/Child".
    public static GameObject Find(string path)
    {
        // Splits at the first slash only. "CameraRig/RightController/Model" gives the root
        // "CameraRig" and the path "RightController/Model" searched below it.
        string[] names = path.Split('/', 2);
        // Several roots can share a name; the first one in Engine.Objects order on which the rest
        // of the path exists is returned.
        foreach (GameObject root in Engine.Objects.Where(g => g.transform.parent == null && g.name == names[0]))
        {
            Transform t = names.Length == 1 ? root.transform : root.transform.Find(names[1]);
            if (t != null) return t.gameObject;
        }
        throw new Exception("no object " + path);
    }

    // Half a second's approach to the object's surface at the given speed, a frame at a time.
    void Swing(GameObject part, GameObject target, float speed)
    {
        // The direction is taken from the part's current position, so the approach comes from
        // where the part was before the swing.
        Vector3 direction = (target.transform.position - part.transform.position).normalized;
        // The stop point lies on the collider sphere, one radius short of the target's centre, on
        // the side facing the part.
        Vector3 end = target.transform.position - direction * target.GetComponent<Collider>().radius;
        Vector3 step = direction * speed * Frame;
        // Starting 30 steps back makes the 30 moves end exactly on the stop point. At speed 3 a
        // step is 0.05, so the start is 1.5 units from the surface.
        part.transform.position = end - step * 30;
        for (int i = 0; i < 30; i++)
        {
            Engine.Step(Frame);
            part.transform.position += step;
        }
        // The last move has no frame after it inside the loop, so one more frame runs with the
        // part at the stop point before Run returns.
        Engine.Step(Frame);
    }

    static void Button(VRTK_ControllerEvents events, string button, bool press)
    {
        ControllerInteractionEventArgs e = new ControllerInteractionEventArgs();
        // A bool concatenates as "True" or "False", so "press trigger" matches "triggerTrue".
        // "menu" maps to VRTK button one.
        switch (button + press)
        {
            case "triggerTrue": events.OnTriggerPressed(e); break;
            case "triggerFalse": events.OnTriggerReleased(e); break;
            case "gripTrue": events.OnGripPressed(e); break;
            case "gripFalse": events.OnGripReleased(e); break;
            case "menuTrue": events.OnButtonOnePressed(e); break;
            case "menuFalse": events.OnButtonOneReleased(e); break;
            default: throw new Exception("no button " + button);
        }
    }

    /// <summary>
    /// "-" marks an empty slot or hand.
    /// </summary>
    static string Name(Item item) => item == null ? "-" : item.item_name;

    static string Name(GameObject g) => g == null ? "-" : g.name;

    // The local player's state, the open menus, other players' nameplates and the gatherables.
    public string Show()
    {
        // attributeAuthority is the local player; the constructor clears it, so nothing prints
        // before a join.
        PlayerAttributesManager player = PlayerAttributesManager.attributeAuthority;
        if (player == null) return "no player\n";
        StringBuilder s = new StringBuilder();
        s.AppendLine("player: " + player.GetUsername() + ", " + player.GetTitle());
        PlayerInventory inventory = player.GetInventory();
        for (int row = 0; row < PlayerInventory.ROWS; row++)
        {
            // One line per row, with the columns left to right.
            s.AppendLine("  inventory row " + row + ": " + string.Join(", ", Enumerable.Range(0, PlayerInventory.COLS).Select(col => Name(inventory.Get(row, col)))));
        }
        VRPlayerController controller = player.GetComponent<VRPlayerController>();
        // Right hand first, then left; a null hand is reported as not spawned.
        foreach ((string side, GameObject hand) in new[] { ("right", controller.GetRightHand()), ("left", controller.GetLeftHand()) })
        {
            if (hand == null) { s.AppendLine("  " + side + " hand: not spawned"); continue; }
            // "on" names the hand's parent, or "-" when it has none. The tooltip is the first Text
            // found under the hand.
            s.AppendLine("  " + side + " hand: on " + Name(hand.transform.parent?.gameObject) + ", holding " + Name(hand.GetComponent<PlayerPickupManager>().GetHoldingObject())
                + ", tooltip \"" + hand.GetComponentInChildren<Text>().text + "\"");
        }
        // Only the right model's active flag is read; HideControllerModels switches both models
        // together.
        s.AppendLine("  controller models: " + (Find("CameraRig/RightController/Model").activeSelf ? "shown" : "hidden"));
        // The stored PlayerHolding record, printed beside what the hands actually hold.
        s.AppendLine("  holding record: right " + Name(player.GetHolding().rightHand) + ", left " + Name(player.GetHolding().leftHand));
        PlayerExperience exp = player.GetExperience();
        // Level is 1 + exp / 10 in integer division, so 25 exp prints level 3.
        s.AppendLine("  mining: " + exp.exp_mining + " exp, level " + exp.GetMiningSkill() + "; lumberjacking: " + exp.exp_lumberjacking + " exp, level " + exp.GetLumberjackingSkill());
        // The first Text under the player. Trailing line breaks are dropped and the remaining
        // lines are joined with " | " so they fit one line.
        s.AppendLine("  feedback: " + player.GetComponentInChildren<Text>().text.TrimEnd('\n').Replace("\n", " | "));
        // Only menus in the active hierarchy are listed, each with its slot grids and then its
        // labels.
        foreach (MenuDistanceListener menu in Engine.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<MenuDistanceListener>()).Where(m => m != null))
        {
            s.AppendLine("  menu " + menu.gameObject.name + ":");
            foreach (UISlotManager slots in menu.GetComponentsInChildren<UISlotManager>())
            {
                s.AppendLine("    " + slots.gameObject.name + ": " + string.Join(", ", slots.GetComponentsInChildren<UISlot>().Select(slot => slot.HasItem() ? slot.GetItem().itemName : "-")));
            }
            foreach (UILabelEditor label in menu.GetComponentsInChildren<UILabelEditor>())
            {
                s.AppendLine("    label: \"" + label.GetComponent<Text>().text + "\"");
            }
        }
        // Nameplates are not filtered by activity; shown or hidden is read from the MeshRenderer.
        foreach (PlayerInfoManager plate in Engine.Objects.Select(g => g.GetComponent<PlayerInfoManager>()).Where(p => p != null))
        {
            s.AppendLine("  nameplate: " + plate.GetComponent<Text>().text.Replace("\n", ", ") + (plate.GetComponent<MeshRenderer>().enabled ? " (shown)" : " (hidden)"));
        }
        foreach (Mineable rock in Engine.Objects.Select(g => g.GetComponent<Mineable>()).Where(m => m != null))
        {
            s.AppendLine("  " + rock.gameObject.name + ": " + rock.GetComponent<Renderer>().material.name);
        }
        foreach (Lumberable tree in Engine.Objects.Select(g => g.GetComponent<Lumberable>()).Where(m => m != null))
        {
            s.AppendLine("  " + tree.gameObject.name + ": " + (tree.stumpPrefab.GetComponent<MeshRenderer>().enabled ? "stump" : "standing"));
        }
        // Only root objects count, so an OdysseyItem placed below another object is left out.
        foreach (OdysseyItem item in Engine.Objects.Where(g => g.transform.parent == null).Select(g => g.GetComponent<OdysseyItem>()).Where(i => i != null))
        {
            s.AppendLine("  on the ground: " + item.gameObject.name + " at " + item.transform.position + ", velocity " + item.GetComponent<Rigidbody>().velocity);
        }
        return s.ToString();
    }
}
