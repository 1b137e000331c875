/*
 * A map-editor tile whose look follows platformState and isLeaderSpawn, saved to and loaded from
 * one tab-separated line. UpdateBlock picks the material and team colour, then clears
 * isLeaderSpawn for every handled state except P1B to P4B. It then rebuilds the children: a crown
 * for a leader spawn, a flag tinted like the tile for states starting with C, and nothing
 * otherwise. FromString sets the fields and calls UpdateBlock, so a loaded tile redraws at once.
 */
using System;
using UnityEngine;

public class EditorPlatform : MonoBehaviour
{
    public void Start()
    {
        UpdateBlock();
    }

    public void UpdateBlock()
    {
        // Pn states use team_colors[n-1]. PnB and Cn share playerBase, and PnA uses buildField.
        // Setting color through the renderer's material tints that renderer's own copy, not the
        // shared editor material.
        switch (platformState)
        {
            case PlatformState.P1B:
            case PlatformState.C1:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[0];
                break;
            case PlatformState.P2B:
            case PlatformState.C2:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[1];
                break;
            case PlatformState.P3B:
            case PlatformState.C3:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[2];
                break;
            case PlatformState.P4B:
            case PlatformState.C4:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[3];
                break;
            case PlatformState.C:
                GetComponent<MeshRenderer>().material = MapEditorController.current.playerBase;
                break;
            case PlatformState.P1A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[0];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.P2A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[1];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.P3A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[2];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.P4A:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                GetComponent<MeshRenderer>().material.color = MapEditorController.current.team_colors[3];
                GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0f);
                isLeaderSpawn = false;
                break;
            case PlatformState.UB:
                GetComponent<MeshRenderer>().material = MapEditorController.current.emptyField;
                isLeaderSpawn = false;
                break;
            case PlatformState.B:
                GetComponent<MeshRenderer>().material = MapEditorController.current.buildField;
                isLeaderSpawn = false;
                break;

            case PlatformState.D:
                GetComponent<MeshRenderer>().material = MapEditorController.current.decoField;
                isLeaderSpawn = false;
                break;
        }

        // C, C1 to C4 never hold a leader spawn and get _Metallic 0 like the PnA tiles.
        if (platformState.ToString().StartsWith("C"))
        {
            isLeaderSpawn = false;

            GetComponent<MeshRenderer>().material.SetFloat("_Metallic", 0f);
        }

        if (isLeaderSpawn)
        {
            foreach (Transform t in this.transform) Destroy(t.gameObject);
            GameObject go = Instantiate(MapEditorController.current.crownObject, this.transform);
            // The editor crown keeps only its root object, without BossLife or any children.
            Destroy(go.GetComponent<BossLife>());

            foreach (Transform t in go.transform) Destroy(t.gameObject);
        } else
        {
            foreach (Transform t in this.transform) Destroy(t.gameObject);

            if (platformState.ToString().StartsWith("C"))
            {
                GameObject go = Instantiate(MapEditorController.current.flagObject, this.transform);

                // The flag copies the tile's colour, so C2 shows team_colors[1] and plain C keeps
                // playerBase's colour.
                go.GetComponent<SpriteRenderer>().color = GetComponent<MeshRenderer>().material.color;
            }
        }
    }

    /// <summary>
    /// UB by default, which UpdateBlock draws with emptyField.
    /// </summary>
    public PlatformState platformState = PlatformState.UB;
    public bool isLeaderSpawn = false;

    /// <summary>
    /// The layout is "x,z", a tab and the state name, plus a tab and "1" for a leader spawn. For
    /// example, "3,-2\tP1B\t1".
    /// </summary>
    public override string ToString()
    {
        return transform.position.x + "," + transform.position.z + "\t" + platformState + (isLeaderSpawn ? "\t1" : "");
    }

    /// <summary>
    /// The position field is ignored. With one field the state stays unchanged, and the flag is
    /// read only when exactly three fields exist. An unknown state name makes Enum.Parse throw.
    /// </summary>
    public void FromString(string str)
    {
        string[] spl = str.Split('\t');

        if (spl.Length >= 2)
            platformState = (PlatformState)Enum.Parse(typeof(PlatformState), spl[1]);

        if (spl.Length == 3)
            isLeaderSpawn = spl[2] == "1";

        UpdateBlock();
    }
}
