/*
 * Shows and handles the on-map markers for the selected unit, whose grid square is read from
 * ClientController.current.unit_pos. The static show methods clear any old markers first. They
 * then spawn a movementMarkers prefab under the unit and either prune its pointers to legal move
 * directions or place attack markers on enemy units in range. AnglePointer, TargetPointer and
 * AttackMarker call back here. A direction click draws step markers, and a position or target
 * click sends a "moveunit" or "attackunit" packet and removes the markers. Map squares are world x
 * and z rounded to integers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AngleCircle : MonoBehaviour {

    /// <summary>
    /// showValidDirections destroys these pointers for DIAGONAL movers, and the diagonal ones for
    /// ORTHOGONAL movers.
    /// </summary>
    public AnglePointer[] vertical;
    public AnglePointer[] diagonal;

    public void onClickInDirection(Vector3 direction) {
        showMovementDirection(direction);
    }

    public void onClickOnPosition(Vector3 position) {
        // position is the offset from TargetPointer, added to the unit's square. For example, a
        // unit at (3,4) with offset (1,0,-2) sends a move from (3,4) to (4,2).
        NetworkController.current.gamesocket.Send(new Packet("moveunit", ClientController.current.unit_pos.ToString(), (ClientController.current.unit_pos + new Vector2(position.x, position.z)).ToString()));
        removeAngleCircle();
    }
    public void onClickOnTarget(Vector3 position) {
        Vector2 target = new Vector2(position.x, position.z);

        // Recording the square in already_attacked keeps showAttackMarkers from offering it again
        // for this unit.
        PlayerUnit pu = PlayerUnit.getByPos(ClientController.current.unit_pos);
        if (pu != null)
            pu.already_attacked.Add(target);

        NetworkController.current.gamesocket.Send(new Packet("attackunit", ClientController.current.unit_pos.ToString(), target.ToString()));
        removeAngleCircle();

        FightInfo.current.hide();
    }

    /// <summary>
    /// Parenting the prefab to the unit makes its transform.position the unit's square, which
    /// showAttackMarkers scans from.
    /// </summary>
    public static void showAttackForSelectedUnit() {
        removeAngleCircle();

        PlayerUnit pu = PlayerUnit.getByPos(ClientController.current.unit_pos);
        if (pu != null) {
            var go = Instantiate(MapManager.current.movementMarkers, pu.transform);
            go.GetComponent<AngleCircle>().showAttackMarkers();

            Instantiate(MapManager.current.unitSelectionMarker, pu.transform);
        } else
            Debug.Log("no pu");
    }
    /// <summary>
    /// Movement is offered only while canMoveIn is zero or below. A case-insensitive TELEPORT
    /// ability is passed on as onlyLast.
    /// </summary>
    public static void showForSelectedUnit() {
        removeAngleCircle();

        PlayerUnit pu = PlayerUnit.getByPos(ClientController.current.unit_pos);
        if (pu != null && pu.canMoveIn <= 0) {
            var go = Instantiate(MapManager.current.movementMarkers, pu.transform);
            Card c = pu.getUnitCard();
            go.GetComponent<AngleCircle>().showValidDirections(c.movementAngles, c.ability.ToUpper().Equals("TELEPORT"));

            Instantiate(MapManager.current.unitSelectionMarker, pu.transform);
        }
    }

    public static void showAttackPathMarker(Vector2 to) {
        AttackArrow aa = UnityEngine.GameObject.FindObjectOfType<AttackArrow>();
        aa.setRootPos(ClientController.current.unit_pos);
        aa.setTargetPos(to);
        aa.update();
    }
    /// <summary>
    /// Equal ends make AttackArrow.update deactivate its children.
    /// </summary>
    public static void hideAttackPathMarker() {
        AttackArrow aa = UnityEngine.GameObject.FindObjectOfType<AttackArrow>();
        if (aa == null)
            return;
        aa.setRootPos(Vector2.zero);
        aa.setTargetPos(Vector2.zero);
        aa.update();
    }

    /// <summary>
    /// Each try swallows the exception thrown when no object of that type exists, so this can be
    /// called whether or not markers are showing.
    /// </summary>
    public static void removeAngleCircle() {
        try {
            Destroy(Component.FindObjectOfType<AngleCircle>().gameObject);
        } catch { }
        try {
            Destroy(FindObjectOfType<UnitSelectionMarker>().gameObject);
        } catch { }

        foreach(var am in UnityEngine.Object.FindObjectsOfType<AttackMarker>()) {
            Destroy(am.gameObject);
        }

        hideAttackPathMarker();

        if (FightInfo.current != null)
            FightInfo.current.hide();
    }

    /// <summary>
    /// With fastMove on, step markers are drawn at once for each allowed neighbour direction: 4 for
    /// DIAGONAL or ORTHOGONAL, otherwise 8. Otherwise excluded pointers are destroyed, as is any
    /// pointer whose square is occupied, missing from map_layout or not built.
    /// </summary>
    public void showValidDirections(Angles movement_angles, bool onlyLast) {
        if(Userdata.current.fastMove) {
            for (int x = -1; x <= 1; x++) {
                for (int y = -1; y <= 1; y++) {
                    if (x == 0 && y == 0)
                        continue;

                    if (movement_angles == Angles.DIAGONAL && (x == 0 || y == 0))
                        continue;
                    if (movement_angles == Angles.ORTHOGONAL && (x != 0 && y != 0))
                        continue;

                    showMovementDirection(new Vector3(x, 0, y));
                }
            }

            return;
        }

        if (movement_angles == Angles.DIAGONAL) {
            foreach(var ap in vertical) {
                Destroy(ap.gameObject);
            }
        } else if(movement_angles == Angles.ORTHOGONAL) {
            foreach (var ap in diagonal) {
                Destroy(ap.gameObject);
            }
        }

        foreach(var ap in this.GetComponentsInChildren<AnglePointer>()) {
            Vector2 pos = ap.getPos();
            ap.onlyLast = onlyLast;

            if (PlayerUnit.getByPos(pos) != null || !MapManager.current.map_layout.ContainsKey(pos) || !MapManager.current.map_layout[pos].isBuilt) {
                Destroy(ap.gameObject);
            }
        }
    }
    /// <summary>
    /// Scans each allowed direction out to attackRange squares and marks units that are not ours,
    /// not a teammate's and not in already_attacked. The scan does not stop at a unit. From (5,5)
    /// with range 2 and direction (1,1), both (6,6) and (7,7) are checked.
    /// </summary>
    public void showAttackMarkers() {
        foreach (var am in FindObjectsOfType<AnglePointer>())
            Destroy(am.gameObject);

        PlayerUnit pu = PlayerUnit.getByPos(ClientController.current.unit_pos);
        
        Angles angles = pu.getUnitCard().attackAngles;
        for (int x = -1; x <= 1; x++) {
            for (int y = -1; y <= 1; y++) {
                if (x == 0 && y == 0)
                    continue;

                if (angles == Angles.DIAGONAL && (x == 0 || y == 0))
                    continue;
                if (angles == Angles.ORTHOGONAL && (x != 0 && y != 0))
                    continue;

                for (int i = 1; i <= pu.getUnitCard().attackRange; i++) {
                    Vector2 pos = new Vector2(Mathf.RoundToInt(this.transform.position.x + x * i), Mathf.RoundToInt(this.transform.position.z + y * i));
                    PlayerUnit target = PlayerUnit.getByPos(pos);

                    if (target == null || target.owning_player == ClientController.getMyPlayerNum() || ClientController.isInTeam(target.owning_player) || pu.already_attacked.Contains(pos))
                        continue;

                    Instantiate(MapManager.current.attackMarker, target.transform);
                }
            }
        }
    }
    /// <summary>
    /// Steps outward up to movementRange and stops at the first missing, unbuilt, unusable or
    /// occupied square. A teleporter skips every step but the last, so at most the farthest square
    /// is marked.
    /// </summary>
    public void showMovementDirection(Vector3 direction) {
        foreach (var ap in FindObjectsOfType<AnglePointer>())
            Destroy(ap.gameObject);

        PlayerUnit pu = PlayerUnit.getByPos(ClientController.current.unit_pos);
        if (pu == null)
            return;

        for (int i = 1; i <= pu.getUnitCard().movementRange; i++) {
            if (pu.getUnitCard().ability.ToUpper().Equals("TELEPORT") && i < pu.getUnitCard().movementRange)
                continue;

            // The 0.19 drop only lowers the marker, and x and z are rounded to find the square.
            // For example, a circle at x 2, z 3 with direction (1,0,-1) gives square (4,1) at step
            // 2.
            Vector3 pos = this.transform.position + direction * i - new Vector3(0,0.19f,0);
            Vector2 mapPos = new Vector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.z));
            Platform p = MapManager.current.map_layout.ContainsKey(mapPos) ? MapManager.current.map_layout[mapPos] : null;
            if (p == null || !p.isBuilt || !p.useable || PlayerUnit.getByPos(mapPos) != null)
                break;

            var marker = Instantiate(MapManager.current.directionMarkers, this.transform);
            marker.transform.position = pos;
            // Lays the marker flat and turns it along direction. LookRotation of (1,0,0) has yaw
            // 90, which gives 0 after the -90.
            marker.transform.eulerAngles = new Vector3(-90, Quaternion.LookRotation(direction).eulerAngles.y - 90, 0);
        }
    }
}
