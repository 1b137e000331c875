/*
 * Drives the board at runtime as a scene singleton that works on the platform table held by
 * MapManager.current. It chooses which player slots keep their spawn platforms, builds and sinks
 * platforms with eased height transitions, marks unbuilt platforms that touch a built one and
 * shows them as wired, places and clears summon markers, and sends platform clicks to the game
 * socket. After most board changes it rebuilds a minimap texture in a coroutine, one pixel per
 * usable grid cell, and swaps it into the minimap image. The highlight and minimap coroutines each
 * keep a static handle, so a new request stops the run still in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour
{
    /// <summary>
    /// Shared instance that other scripts call into; the first copy to wake claims it.
    /// </summary>
    public static MapController current;

    private void Awake()
    {
        // A later copy removes only its own component, so the first instance stays current.
        if(current != null)
        {
            Destroy(this);
            return;
        }
        current = this;
    }

    /// <summary>
    /// Force every player to use a spawn platform.
    /// </summary>
    /// <param name="playeramount">Number of player who should be loaded.</param>
    public void loadMapForPlayers(int playeramount)
    {
        // Everything is hidden first, so only the start platforms switched back on below stay
        // visible.
        foreach (PlayerStart ps in MapManager.current.players)
        {
            ps.setAdditionalPlatformsVisibility(false);
            ps.setStartPlatformsVisibility(false);
        }
        MapManager.current.setPlatformsVisibility(false);

        // Slots below playeramount get their start platforms back. With 4 slots and playeramount
        // 2, slots 0 and 1 are shown, and every platform of slots 2 and 3 is marked not useable,
        // which also drops them from the minimap and the neighbour checks.
        for (int i = 0; i < MapManager.current.players.Length; i++)
        {
            if (i < playeramount)
            {
                MapManager.current.players[i].setStartPlatformsVisibility(true);

                continue;
            }
            else
            {
                foreach (Platform pu in MapManager.current.players[i].playerPlatforms)
                    pu.useable = false;
                foreach (Platform pu in MapManager.current.players[i].additionalPlatforms)
                    pu.useable = false;
            }
        }

        // Rebuilt here because the useable flags just changed.
        generateMap();

        //Moves camera to own players' base
        FindObjectOfType<CameraController>().transform.position = MapManager.current.players[ClientController.getMyPlayerNum()].camMount.position;
        FindObjectOfType<CameraController>().transform.rotation = MapManager.current.players[ClientController.getMyPlayerNum()].camMount.rotation;
        FindObjectOfType<CameraController>().forcePanningUpdate = true;
    }

    /// <summary>
    /// Clicks count only while the game panel is active; the grid position goes out as its Vector2
    /// text form in a "ClickedOnPlatform" packet.
    /// </summary>
    internal void ClickedOnPlatform(Vector2 position)
    {
        if (!GameMenuController.current.game_panel.gameObject.activeSelf)
            return;

        NetworkController.current.gamesocket.Send(new Packet("ClickedOnPlatform", position.ToString()));
    }

    /// <summary>
    /// Static, so one handle is shared by every instance of this class.
    /// </summary>
    static Coroutine c_showAllPossiblePlatforms;

    public void showAllPossiblePlatforms()
    {
        // Stopping the earlier run first leaves only one pass changing platform visibility at a
        // time.
        if (c_showAllPossiblePlatforms != null)
        {
            StopCoroutine(c_showAllPossiblePlatforms);
        }
        c_showAllPossiblePlatforms = StartCoroutine(IE_showAllPossiblePlatforms());
    }

    IEnumerator IE_showAllPossiblePlatforms()
    {
        // Neighbour flags are recomputed after a 0.1 s delay, with a frame between that pass, the
        // show/hide pass and the minimap rebuild.
        yield return new WaitForSeconds(.1f);
        checkAllForNeighbours();
        yield return new WaitForEndOfFrame();
        foreach (var entry in MapManager.current.map_layout)
        {
            // Built platforms are left alone; unbuilt ones with a neighbour are shown wired and
            // all other unbuilt ones are hidden.
            if (entry.Value.hasNeighbour && !entry.Value.isBuilt)
            {
                entry.Value.showWired();
            }
            else if (!entry.Value.isBuilt)
            {
                entry.Value.hide();
            }
        }
        yield return new WaitForEndOfFrame();
        generateMap();
    }

    static Coroutine c_generateMap;
    public void generateMap()
    {
        if (c_generateMap != null)
        {
            StopCoroutine(c_generateMap);
        }
        c_generateMap = StartCoroutine(IE_generateMap());
    }

    /// <summary>
    /// Two passes over useable cells: the first finds the key bounds, the second writes one pixel
    /// per cell. With x from -3 to 4 and y from 0 to 2 the texture is 8 by 3, and cell (-3,0)
    /// becomes pixel (0,0).
    /// </summary>
    IEnumerator IE_generateMap()
    {
        // Starting at the extremes lets the first useable key set both bounds.
        Vector2 lowest = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 highest = new Vector2(float.MinValue, float.MinValue);

        foreach (var entry in MapManager.current.map_layout)
        {
            if (!entry.Value.useable)
                continue;

            if (entry.Key.x < lowest.x)
            {
                lowest.x = entry.Key.x;
            }
            if (entry.Key.y < lowest.y)
            {
                lowest.y = entry.Key.y;
            }

            if (entry.Key.x > highest.x)
            {
                highest.x = entry.Key.x;
            }
            if (entry.Key.y > highest.y)
            {
                highest.y = entry.Key.y;
            }
        }

        // With no useable cell, highest minus lowest overflows to negative infinity; Max clamps it
        // to 0, giving a 1 by 1 texture. The cast drops any fractional span.
        int width = (int)Mathf.Max(highest.x - lowest.x, 0) + 1;
        int height = (int)Mathf.Max(highest.y - lowest.y, 0) + 1;

        Texture2D mini_map = new Texture2D(width, height, TextureFormat.ARGB32, false);

        // Clearing to transparent leaves grid gaps without a platform see-through.
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                mini_map.SetPixel(i, j, new Color(0, 0, 0, 0f));
            }
        }

        yield return new WaitForEndOfFrame();

        int perFrameCounter = 0;
        foreach (var entry in MapManager.current.map_layout)
        {
            if (!entry.Value.useable)
                continue;

            // The counter is checked before each write, so 51 cells are written per frame before
            // yielding, which spreads the work over frames.
            if(perFrameCounter>50)
            {
                yield return new WaitForEndOfFrame();
                perFrameCounter = 0;
            }

            // A unit takes its owner's team colour; otherwise built cells are gray and unbuilt
            // ones opaque black.
            PlayerUnit pu = PlayerUnit.getByPos(entry.Key);
            if (pu != null)
            {
                //Unit on platform
                mini_map.SetPixel((int)(entry.Key.x - lowest.x), (int)(entry.Key.y - lowest.y), MapManager.current.team_colors[pu.owning_player]);
            }
            else
            {
                mini_map.SetPixel((int)(entry.Key.x - lowest.x), (int)(entry.Key.y - lowest.y), entry.Value.isBuilt ? Color.gray : new Color(0, 0, 0));
            }
            perFrameCounter++;
        }

        yield return new WaitForEndOfFrame();

        // Uploads the pixels once, after every SetPixel call.
        mini_map.Apply();

        yield return new WaitForEndOfFrame();

        //Apply and show
        if (MapManager.current.mini_map != null)
        {
            // The old sprite and texture are destroyed before being replaced, so they do not pile
            // up with each rebuild.
            Destroy(MapManager.current.mini_map_image.sprite);
            Destroy(MapManager.current.mini_map);
        }
        MapManager.current.mini_map = mini_map;
        // Point filtering keeps each cell a hard-edged square when the image is scaled up.
        MapManager.current.mini_map.filterMode = FilterMode.Point;
        MapManager.current.mini_map_image.sprite = Sprite.Create(mini_map, new Rect(0, 0, MapManager.current.mini_map.width, MapManager.current.mini_map.height), new Vector2(.5f, .5f));
    }

    /// <summary>
    /// Hides every unbuilt platform whatever its neighbour flag; built ones stay visible.
    /// </summary>
    public void hideAllPossiblePlatforms()
    {
        foreach (var entry in MapManager.current.map_layout)
        {
            if (!entry.Value.isBuilt)
            {
                entry.Value.hide();
            }
        }
    }

    /// <summary>
    /// A cell has a neighbour when any of its four orthogonal cells is useable and built; diagonals
    /// do not count. Base and unusable cells are skipped and keep whatever flag they had.
    /// </summary>
    public void checkAllForNeighbours()
    {
        foreach (var entry in MapManager.current.map_layout)
        {
            if (entry.Value.player_base || !entry.Value.useable)
                continue;

            if(doesRelativeExist(entry.Key,new Vector2(-1,0)))
            {
                entry.Value.hasNeighbour = true;
                continue;
            }
            if(doesRelativeExist(entry.Key,new Vector2(1,0)))
            {
                entry.Value.hasNeighbour = true;
                continue;
            }
            if(doesRelativeExist(entry.Key,new Vector2(0,-1)))
            {
                entry.Value.hasNeighbour = true;
                continue;
            }
            if(doesRelativeExist(entry.Key,new Vector2(0,1)))
            {
                entry.Value.hasNeighbour = true;
                continue;
            }

            entry.Value.hasNeighbour = false;
        }
    }

    /// <summary>
    /// Spawns a marker on every free platform of the current player.
    /// </summary>
    public void spawnSummonPlates()
    {
        // Own start platforms of the current player: a unit on the cell removes its marker, an
        // existing marker is kept, otherwise one is spawned 0.51 above the platform origin.
        foreach (Platform p in MapManager.current.players[GameMenuController.current.currentPlayerNum].playerPlatforms)
        {
            if (PlayerUnit.getByPos(p.position) != null)
            {
                //Kill selector if unit is on it
                if(p.GetComponentInChildren<SummonParticle>()!=null)
                    Destroy(p.GetComponentInChildren<SummonParticle>().gameObject); 
                continue;
            }

            if (p.GetComponentInChildren<SummonParticle>()!=null)
                continue;

            GameObject go = Instantiate(MapManager.current.summoningPlatform, p.transform);
            go.transform.localPosition = new Vector3(0,.51f,0);
        }

        // Same rules for every platform in the scene captured by the current player; the child
        // check stops a second marker on platforms the first loop already handled.
        foreach (Platform p in FindObjectsOfType<Platform>())
        {
            if (p.captured_by_player != GameMenuController.current.currentPlayerNum)
                continue;

            if (PlayerUnit.getByPos(p.position) != null)
            {
                //Kill selector if unit is on it
                if (p.GetComponentInChildren<SummonParticle>()!=null)
                    Destroy(p.GetComponentInChildren<SummonParticle>().gameObject);
                continue;
            }
            if (p.GetComponentInChildren<SummonParticle>() != null)
                continue;

            GameObject go = Instantiate(MapManager.current.summoningPlatform, p.transform);
            go.transform.localPosition = new Vector3(0, .51f, 0);
        }
    }

    public void deleteSummonPlates()
    {
        //Destroys every polycharge highlight.
        foreach (SummonParticle sp in FindObjectsOfType<SummonParticle>())
            Destroy(sp.gameObject);
    }

    #region HELPER

    /// <summary>
    /// A missing key makes the indexer throw, which is caught and read as no neighbour; true only
    /// for an existing, useable and built cell.
    /// </summary>
    bool doesRelativeExist(Vector2 pos, Vector2 offset)
    {
        try
        {
            return MapManager.current.map_layout[pos + offset].useable && MapManager.current.map_layout[pos + offset].isBuilt;
        }
        catch { return false; }
    }

    #endregion


    /// <summary>
    /// The key must exist. The transition target at height 0 is captured before the platform drops
    /// to -0.7, so it rises over 1.5 s. During the local player's planning phases the highlights
    /// are redone, which also rebuilds the minimap; otherwise only the minimap is rebuilt.
    /// </summary>
    public void buildPlatform(Vector2 pos)
    {
        Platform p = MapManager.current.map_layout[pos];

        p.isBuilt = true;


        //Visuals

        p.show();

        Transition.addToObject(p.gameObject, Transition.Type.EASE, new Vector3(p.transform.localPosition.x, 0, p.transform.localPosition.z), 1.5f);
        p.transform.localPosition = new Vector3(p.transform.localPosition.x, -.7f, p.transform.localPosition.z);

        if (ClientController.isMyTurn && (GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_1 || GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_2))
        {
            showAllPossiblePlatforms();
            AngleCircle.showForSelectedUnit();
        }
        else
            generateMap();
    }

    /// <summary>
    /// The platform sinks to -0.7 over 1.5 s and is hidden after 5 s; the minimap is only rebuilt
    /// here through the highlight pass in the local planning phases.
    /// </summary>
    public void destroyPlatform(Vector2 pos)
    {

        Platform p = MapManager.current.map_layout[pos];

        p.isBuilt = false;

        Transition.addToObject(p.gameObject, Transition.Type.EASE, new Vector3(p.transform.localPosition.x, -.7f, p.transform.localPosition.z), 1.5f);
        p.hideAfter(5f);

        if (ClientController.isMyTurn && (GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_1 || GameMenuController.current.currentPlayerPhase == Phases.PLAN_PHASE_2))
        {
            showAllPossiblePlatforms();
        }
    }

    /// <summary>
    /// Overwrites both flags of an existing cell; a true isBuilt also shows it, while false hides
    /// nothing here.
    /// </summary>
    public void Rpc_syncPlatform(Vector2 pos, bool useable, bool isBuilt)
    {
        MapManager.current.map_layout[pos].useable = useable;
        MapManager.current.map_layout[pos].isBuilt = isBuilt;

        if (isBuilt)
        {
            MapManager.current.map_layout[pos].show();
        }
    }

    /// <summary>
    /// Marks only the local player's units whose canMoveIn has reached zero or below.
    /// </summary>
    public void showMoveableMonsters()
    {
        foreach (PlayerUnit pu in FindObjectsOfType<PlayerUnit>())
        {
            if (pu.canMoveIn <= 0 && pu.isMine())
            {
                pu.setMoveableVisible(true);
            }
        }
    }
    /// <summary>
    /// Clears the mark on every unit, not only the local player's.
    /// </summary>
    public void hideMoveableMonsters()
    {
        foreach (PlayerUnit pu in FindObjectsOfType<PlayerUnit>())
        {
            pu.setMoveableVisible(false);
        }
    }
}
