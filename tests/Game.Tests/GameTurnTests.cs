/*
 * Plays turns against a scripted game server with five cards written as data.ini files. Join
 * starts every game with the same three players, optionally the text map, "startgame\t3", and then
 * the test's script. V formats board fields as the server writes them, and Unit writes the packet
 * that spawns a unit. Plat, U, At and PathOf find a field's platform, its unit and that unit's
 * object path for click and mouse commands. Each Gate in a script waits for the deckchange that
 * run.Pass sends, so the asserts between Passes see the packets up to the next Gate. Board field
 * x,z sits at world position (x, 0, z).
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;
using static GameRun;

public class GameTurnTests
{
    // name, type, attack, attack range, attack angles, defense, movement range, movement angles, ability
    static readonly string[] Cards = { "King HERO 1 1 BOTH 9 1 BOTH", "Knight MONSTER 2 1 ORTHOGONAL 4 2 ORTHOGONAL", "Ghost MONSTER 1 2 ORTHOGONAL 3 2 BOTH teleport",
        "Fireball MAGIC 3 2 BOTH 0 0 BOTH", "Pit TRAP 0 0 BOTH 0 0 BOTH" };
    static readonly string[] Keys = { "name", "card_type", "attack", "attack_range", "attack_angles", "defense", "movement_range", "movement_angles", "ability" };
    // A text map: my base in one corner with a possible platform, the foe's in the other, two build fields, a capture base of mine and a free one
    const string Map = "mapchange\t-3,-3\\tP1B\\t1\t-2,-3\\tP1B\t-3,-2\\tP1B\t-2,-2\\tP1A\t3,3\\tP2B\\t1\t2,3\\tP2B\t-1,-3\\tB\t-2,-1\\tB\t1,-1\\tC1\t1,1\\tC";
    /// <summary>
    /// Me and Foe hand the turn to the named player; the asserts show the title in red for Me and
    /// in blue for Foe.
    /// </summary>
    const string Gate = "expect deckchange", Me = "setplayerturn\t5\tMe\t0", Foe = "setplayerturn\t6\tFoe\t1", G = "Canvas/GamePanel/";

    // Joins a game with me (player 0, team 0), a foe (1, team 1) and a mate (2, team 0) on the default map or the text map.
    static GameRun Join(bool map, params string[] script)
    {
        // Player ids 1, 2 and 3 with names Me, Foe and Mate and teams 0, 1 and 0.
        var start = new[] { "playerid\t1", "expect requestpackdata", "clientlist\t1\\t0\\tMe\\t0\\t0\\t1\\tFalse\t2\\t0\\tFoe\\t1\\t1\\t1\\tFalse\t3\\t0\\tMate\\t0\\t2\\t1\\tFalse" };
        // "wait 0.3" lets the map change finish before startgame.
        return GameRun.Join(start.Concat(map ? new[] { Map, "wait 0.3" } : new string[0]).Append("startgame\t3").Concat(script).ToArray(), f =>
        {
            // Each card's words are paired with Keys in order, so card 1 is written as "name =
            // Knight", "card_type = MONSTER", "attack = 2", and so on up to "movement_angles =
            // ORTHOGONAL"; the ninth key, ability, goes only to the Ghost.
            for (int i = 0; i < Cards.Length; i++)
                Card(i, string.Join("\n", Cards[i].Split(' ').Select((v, k) => Keys[k] + " = " + v)));
        });
    }

    /// <summary>
    /// Built from ints with a fixed ".00", so the text does not depend on the culture: V(-2, 3) is
    /// "(-2.00, 3.00)".
    /// </summary>
    static string V(int x, int z) => "(" + x + ".00, " + z + ".00)";
    /// <summary>
    /// main is written as True or False by bool's ToString; card is a Cards index and owner a
    /// player number.
    /// </summary>
    static string Unit(int x, int z, int card, int owner, bool main = false) => "spawnunit\t" + V(x, z) + "\t" + main + "\t" + card + "\t" + owner;
    static Platform Plat(int x, int z) => MapManager.current.map_layout[new Vector2(x, z)];
    static PlayerUnit U(int x, int z) => PlayerUnit.getByPos(new Vector2(x, z));
    /// <summary>
    /// Builds the "#n" path form: n is the 1-based place among same-named siblings and the root has
    /// no suffix, so the second DirectionMarker(Clone) under its parent ends in
    /// "DirectionMarker(Clone)#2".
    /// </summary>
    static string PathOf(Transform t) => (t.parent == null ? "" : PathOf(t.parent) + "/") + t.name
        + (t.parent == null ? "" : "#" + (t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList().IndexOf(t) + 1));
    /// <summary>
    /// By default the unit on the field; passing "" gives the platform itself.
    /// </summary>
    static string At(int x, int z, string below = "/PlayerUnit(Clone)") => PathOf(Plat(x, z).transform) + below;
    static bool Plate(int x, int z) => Plat(x, z).GetComponentInChildren<SummonParticle>() != null;
    /// <summary>
    /// The x and z of every AttackMarker in the scene, ordered by x only.
    /// </summary>
    static Vector2[] Marked() => Object.FindObjectsOfType<AttackMarker>().Select(m => new Vector2(m.transform.position.x, m.transform.position.z)).OrderBy(v => v.x).ToArray();

    [Fact]
    public void TurnsShowNamePhaseCreditsHandAndMyPlanningAids()
    {
        // The hand shows synccards 1, 2 and 3 as Knight, Ghost and Fireball. Six gem icons come
        // from setmaxspawngems 6, three of them lit by setspawngems 3. The Foe's Fireball at 0,0
        // is the one entry of removeAtRound.
        using var run = Join(true, Unit(-3, -3, 0, 0, true), Unit(3, 3, 0, 1, true), "setenergy\t3", "setmaxenergy\t5", "setblocks\t2", "setmaxblocks\t4",
            "setspawngems\t3", "setmaxspawngems\t6", "synccards\t1\t2\t3", "toomuchcardsinhand\t2", "usedcard\tFoe\t3\t" + V(0, 0), Gate,
            Me, "setround\t2", "setphase\tPLAN_PHASE_1", Gate, Foe, "setphase\tPLAN_PHASE_2", Gate, Me, "setphase\tDRAW_PHASE");
        var icons = Find(G + "GemBar/Icons").GetComponentsInChildren<ToggleIcon>();
        Assert.Equal(("3 / 5", "2 / 4", 6, 3), (Text(G + "EnergyBar/Text"), Text(G + "BuildCredits/Text"), icons.Length, icons.Count(i => i.active.gameObject.activeSelf)));
        Assert.Equal(new[] { "Knight", "Ghost", "Fireball" }, Find(G + "Hand").GetComponentsInChildren<CardObjectInMenu>().Select(c => c.cardName.text));
        Assert.True(On("Canvas/DropCardPanel"));
        Assert.Equal(Misc("card_hand_limit_reached.single", 1), Text("Canvas/DropCardPanel/Text"));
        Assert.Single(GameMenuController.current.removeAtRound);
        // The second card in the hand is the Ghost, so its id 2 is sent.
        run.Do("click " + G + "Hand/CardPreview(Clone)#2", "wait 0.2");
        Assert.Equal(new[] { "2" }, run.Server.Packets("setselectedcard").Single().Params);

        // The first Gate is released: it is now Me's first plan phase, and after "setround\t2" the
        // Fireball entry is gone.
        run.Pass();
        Assert.Equal(("Me", Color.red, Translator.getTranslationSection("phases", "plan_phase_1")), (Text(G + "Title"), Find(G + "Title").GetComponent<Text>().color, Text(G + "Subtitle")));
        Assert.False(On("Canvas/DropCardPanel"));
        Assert.Empty(GameMenuController.current.removeAtRound);
        // Of the planning aids, the possible platform P1A at -2,-2 and the build field at -1,-3
        // are shown, the latter as wire, while the build field at -2,-1 stays hidden.
        Assert.True(Plat(-2, -2).gameObject.activeSelf && Plat(-1, -3).gameObject.activeSelf && !Plat(-2, -1).gameObject.activeSelf);
        Assert.Equal(MapManager.current.wireMaterial, Plat(-1, -3).GetComponent<MeshRenderer>().sharedMaterial);
        // Summon plates show on the two non-king base fields and on my capture base C1, not on the
        // king's field or the free capture base.
        Assert.Equal(new[] { false, true, true, true, false }, new[] { Plate(-3, -3), Plate(-2, -3), Plate(-3, -2), Plate(1, -1), Plate(1, 1) });
        Assert.True(U(-3, -3).moveableMarker.activeSelf && !U(3, 3).moveableMarker.activeSelf);

        // On the Foe's turn the possible platform, the summon plates and my king's move marker are
        // hidden again.
        run.Pass();
        Assert.Equal(("Foe", Color.blue), (Text(G + "Title"), Find(G + "Title").GetComponent<Text>().color));
        Assert.False(Plat(-2, -2).gameObject.activeSelf || Plate(-2, -3) || U(-3, -3).moveableMarker.activeSelf);

        // The draw phase sends nextturn only after a delay: nothing right after the Pass, one
        // packet 0.8 s later.
        run.Pass();
        Assert.Empty(run.Server.Packets("nextturn"));
        run.Do("wait 0.8");
        Assert.Single(run.Server.Packets("nextturn"));
    }

    [Fact]
    public void UnitsAreSelectedMovedAttackedHoveredChangedAndKilled()
    {
        // Packets read under a locale with a decimal comma
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE") { NumberFormat = { NumberDecimalSeparator = ",", NumberGroupSeparator = "." } };
        // My king is at -3,-3 and my Knight at -2,-3; the foe's king is at 3,3 and the foe's
        // Knight at -1,-2. The three built platforms give those units fields to move onto and
        // stand on. The server answers the Player's moveunit with one to -1,-3, so the Knight ends
        // there whatever field was picked.
        using var run = Join(false, "buildplatform\t" + V(-1, -3), "buildplatform\t" + V(0, -3), "buildplatform\t" + V(-1, -2), Unit(-3, -3, 0, 0, true),
            Unit(-2, -3, 1, 0), Unit(3, 3, 0, 1, true), Unit(-1, -2, 1, 1), "bosshealth\t1\t8", Me, "setphase\tPLAN_PHASE_1", "expect moveunit", "moveunit\t" + V(-2, -3) + "\t" + V(-1, -3),
            "setphase\tATTACK_PHASE", "expect attackunit", "playattackeffect\t" + V(-1, -3) + "\t90", "unithealth\t" + V(-1, -2) + "\t2",
            "overridevalue\t" + V(-1, -2) + "\tattack\t7", "updateunit\t" + V(-1, -3) + "\t2", Gate, "killunit\t" + V(-1, -2), "killunit\t" + V(3, 3));
        // The culture is restored only after Join, so every packet the Player handled during
        // Join's waits was read under de-DE.
        CultureInfo.CurrentCulture = culture;
        Assert.True(U(-3, -3).crown.activeSelf && !U(-2, -3).crown.activeSelf);
        // bosshealth's 8 shows on the foe king's crown.
        Assert.Equal("8", U(3, 3).crown.GetComponentInChildren<TextMesh>().text);

        run.Do("click " + At(-2, -3));
        var pointer = Assert.Single(Object.FindObjectsOfType<AnglePointer>());
        // The Knight gets a single direction pointer, towards -1,-3.
        Assert.Equal(new Vector2(-1, -3), pointer.getPos());
        Assert.NotNull(U(-2, -3).GetComponentInChildren<UnitSelectionMarker>());
        run.Do("click " + At(-2, -3, "/PlayerUnit(Clone)/MovementMarkers(Clone)/Pointer"));
        // Clicking the pointer shows the two fields of the Knight's movement range 2 along that
        // row, at x -1 and 0.
        Assert.Equal(new[] { -1f, 0f }, Object.FindObjectsOfType<TargetPointer>().Select(t => Mathf.Round(t.transform.position.x)).OrderBy(x => x));
        // The second DirectionMarker is the farther field, so the move sent is from -2,-3 to 0,-3.
        run.Do("click " + At(-2, -3, "/PlayerUnit(Clone)/MovementMarkers(Clone)/DirectionMarker(Clone)#2"), "wait 0.5");
        Assert.Equal(new[] { V(-2, -3), V(0, -3) }, run.Server.Packets("moveunit").Single().Params);
        Assert.Equal((1, Plat(-1, -3).transform), (U(-1, -3).unit_id, U(-1, -3).transform.parent));

        run.Do("click " + At(-1, -3));
        // In the attack phase the Knight at -1,-3 can reach only the foe Knight at -1,-2, one
        // field away orthogonally.
        Assert.Equal(new[] { new Vector2(-1, -2) }, Marked());
        run.Do("mouse " + At(-1, -2, "/PlayerUnit(Clone)/AttackMarker(Clone)") + " 1");
        var info = MonsterInfo.current;
        // Hovering the marker shows the foe Knight's card values, attack 2 and defense 4, and ties
        // the info panel to that unit.
        Assert.Equal(("2", "4", U(-1, -2).transform), (info.attack.text, info.defense.text, info.followObject));
        var arrow = Object.FindObjectOfType<AttackArrow>();
        Assert.True(arrow.bodyObject.activeSelf && arrow.target_pos == new Vector2(-1, -2) && arrow.root_pos == new Vector2(-1, -3));
        run.Do("click " + At(-1, -2, "/PlayerUnit(Clone)/AttackMarker(Clone)"), "wait 0.3");
        Assert.Equal(new[] { V(-1, -3), V(-1, -2) }, run.Server.Packets("attackunit").Single().Params);
        Assert.Equal(CardManager.current.all_cards[1].MonsterImage, Find("AttackEffect(Clone)/Monster").GetComponent<SpriteRenderer>().sprite);
        // "unithealth" sets the foe Knight's health to 2 and "updateunit" sets canMoveIn of mine
        // to 2.
        Assert.Equal((2, 2), (U(-1, -2).health, (int)U(-1, -3).canMoveIn));
        run.Do("mouse " + At(-1, -2) + " 1");
        // After "overridevalue" the panel shows attack 7, and defense as health over defense,
        // "2/4".
        Assert.Equal(("7", "2/4"), (info.attack.text, info.defense.text));
        // The copy made by Instantiate is the one asserted to follow the next hovered unit.
        info = Object.Instantiate(info.gameObject, info.transform.parent).GetComponent<MonsterInfo>();
        run.Do("mouse " + At(-1, -3) + " 1");
        Assert.Same(U(-1, -3).transform, info.followObject);

        // The Pass releases the Gate, so both killunit packets are handled: the foe Knight leaves
        // a blue DyingUnit, and the foe king's death hides the foe's entry in the player list.
        run.Pass();
        var dying = Find("DyingUnit(Clone)").transform;
        Assert.Equal(CardManager.current.all_cards[1].MonsterImage, dying.Find("Monster").GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(Color.blue, dying.Find("TeamColor").GetComponent<MeshRenderer>().material.GetColor("_Color1"));
        Assert.True(U(-1, -2) == null && U(3, 3) == null && U(-1, -3) != null);
        Assert.False(GameMenuController.current.playerList[1].gameObject.activeSelf);
    }

    [Fact]
    public void PlatformsAreClickedBuiltDestroyedAndCaptured()
    {
        using var run = Join(true, Unit(-3, -3, 0, 0, true), Me, "setphase\tPLAN_PHASE_1", "expect ClickedOnPlatform", "buildplatform\t" + V(-2, -2), Gate,
            Foe, "setphase\tPLAN_PHASE_1", "destroyplatform\t" + V(-2, -2), "setplatformowner\t" + V(1, 1) + "\t1", "setplatformowner\t" + V(1, -1) + "\t-1");
        // The empty suffix clicks the platform itself; the server answers the ClickedOnPlatform
        // with buildplatform at that field.
        run.Do("click " + At(-2, -2, ""), "wait 1");
        Assert.Equal(new[] { V(-2, -2) }, run.Server.Packets("ClickedOnPlatform").Single().Params);
        var built = Plat(-2, -2);
        // A built platform is raised above -0.3 and uses the dirt material; its neighbour at -2,-1
        // then shows as a wire build field.
        Assert.True(built.isBuilt && built.transform.localPosition.y > -0.3f && built.GetComponent<MeshRenderer>().sharedMaterial == MapManager.current.dirtMaterial);
        Assert.True(Plat(-2, -1).gameObject.activeSelf && Plat(-2, -1).GetComponent<MeshRenderer>().sharedMaterial == MapManager.current.wireMaterial);

        // On the Foe's turn "destroyplatform" lowers the platform below -0.3 but leaves it active.
        // Owner 1 turns the capture base at 1,1 blue and owner -1 turns the one at 1,-1 white, on
        // both its material and its sprite.
        run.Pass("1");
        Assert.True(!built.isBuilt && built.gameObject.activeSelf && built.transform.localPosition.y < -0.3f);
        foreach (var (z, c) in new[] { (1, Color.blue), (-1, Color.white) })
            Assert.Equal((c, c), (Plat(1, z).GetComponent<MeshRenderer>().materials[0].color, Plat(1, z).GetComponentInChildren<SpriteRenderer>().color));
        run.Player.Pace = false;
        // With Pace off, after 4.3 s more the destroyed platform is deactivated.
        run.Do("wait 4.3");
        Assert.False(built.gameObject.activeSelf);
        Assert.DoesNotContain("Exception", run.Output.ToString());
    }

    [Fact]
    public void CardsPlayedShowTheirNotificationAndEffectMarkers()
    {
        // Before the first Gate only the Knight summon is shown. Fireball (card 3) and Pit (card
        // 4) are played before the next Gate. The trap fires and is removed before the last Gate,
        // and "setround\t2" comes after it.
        using var run = Join(false, "usedcard\tFoe\t1\t" + V(3, 2), Gate, "usedcard\tFoe\t3\t" + V(0, 0), "usedcard\tFoe\t4\t" + V(1, 0), "setround\t1", Gate,
            "trapactivated\tFoe\t4\t" + V(0, 1), "removecardeffect\t" + V(1, 0), Gate, "setround\t2");
        var gm = GameMenuController.current;
        Assert.Equal(Misc("summon_message_monster", "Foe", "Knight"), Text("Canvas/Notification/text"));
        Assert.Equal(CardManager.current.all_cards[1].MonsterImage, Find("Canvas/Notification/image").GetComponent<Image>().sprite);
        // Hovering the notification opens the card preview of the card it shows.
        run.Do("mouse Canvas/Notification 0");
        Assert.True(On("Canvas/CardPreview"));
        Assert.Equal("Knight", Text("Canvas/CardPreview/cardName"));

        run.Pass();
        Assert.Equal(Misc("summon_message_effect", "Foe", "Fireball"), Text("Canvas/Notification/text"));
        var magic = gm.removeAtRound.Keys.Single();
        // The Fireball marker sits at 0,0 with text "1" and the Fireball image.
        Assert.Equal((Vector3.zero, "1", CardManager.current.all_cards[3].MonsterImage),
            (magic.transform.position, magic.GetComponentInChildren<TextMesh>().text, magic.GetComponentInChildren<SpriteRenderer>().sprite));
        var trap = gm.trap_effects.Single();
        // The Pit's entry maps its marker to field 1,0; its marker has no text.
        Assert.Equal((new Vector2(1, 0), new Vector3(1, 0, 0), ""), (trap.Value, trap.Key.transform.position, trap.Key.GetComponentInChildren<TextMesh>().text));

        run.Pass();
        Assert.Equal(Misc("trap_triggered", "Pit", "Foe"), Text("Canvas/Notification/text"));
        Assert.True(trap.Key == null && gm.trap_effects.Count == 0);
        // The triggered trap's field 0,1 gets an entry in removeAtRound, and the removed trap's
        // marker is destroyed.
        Assert.Contains(gm.removeAtRound.Keys, g => g.transform.position == new Vector3(0, 0, 1));

        run.Pass();
        // "setround\t2" destroys the Fireball marker and empties removeAtRound.
        Assert.True(magic == null && gm.removeAtRound.Count == 0);
    }

    [Fact]
    public void TheEndHidesTheGameShowsResultUnlockCreditsAndReactions()
    {
        // "reaction\t1\tgg" puts a bubble above player 1's unit, the foe king at 3,3. Before the
        // last Gate come the loss, 25 credits, an unlock and the foe's win; after it come a draw
        // and a second unlock.
        using var run = Join(false, Unit(-3, -3, 0, 0, true), Unit(3, 3, 0, 1, true), "synccards\t1\t2", "reaction\t1\tgg", Gate,
            "youlost", "givecredits\t25", "showunlock\t2\t0\t1", "end_win\tFoe", Gate, "end_draw", "showunlock\t3\t1\t0");
        var bubble = Find("ReactionBubble(Clone)");
        Assert.Equal(("Good game!", U(3, 3).transform.position + Vector3.up), (bubble.GetComponentInChildren<TextMeshProUGUI>().text, bubble.transform.position));
        run.Do("click " + G + "ChatButton");
        // The chat button click leaves the chat hidden.
        Assert.False(On("Canvas/Chat"));

        run.Pass("0.8");
        Assert.Empty(ClientController.current.cards);
        Assert.False(On(G + "Hand") || On(G + "BuildCredits") || On(G + "EnergyBar") || On("Canvas/GamePanel"));
        Assert.Equal("+ 25", Text("Canvas/ReceivedCoins/Text"));
        // "showunlock\t2\t0\t1" gives the message with 2 and card 1's name.
        Assert.Equal(Misc("unlocked_card", 2, "Knight"), Text("Canvas/UnlockPanel/Text"));
        Assert.True(On("Canvas/EndPanel/Win") && On("Canvas/Chat") && On("Canvas/ReceivedCoins") && On("Canvas/UnlockPanel"));
        Assert.Equal(("Game won", Misc("game_end_win", "Foe")), (Text("Canvas/EndPanel/Win"), Text("Canvas/EndPanel/Message")));

        // A language file without the unlock messages
        string lang = "data/lang/English.ini";
        // The English file is rewritten without its unlocked_ lines, and clearing lang_ini makes
        // the Translator read it again.
        File.WriteAllLines(lang, File.ReadAllLines(lang).Where(l => !l.StartsWith("unlocked_")));
        Translator.current.lang_ini = null;
        run.Pass("0.8");
        // With the line gone, the raw key is shown.
        Assert.Equal("unlocked_ai", Text("Canvas/UnlockPanel/Text"));
        Assert.False(On("Canvas/EndPanel/Win"));
        Assert.Equal(Misc("game_end_draw"), Text("Canvas/EndPanel/Message"));
        run.Player.Pace = false;
        run.Do("wait 3");
        // The bubble is destroyed within 3 s.
        Assert.True(bubble == null);
    }

    [Fact]
    public void AttackMarkersSkipMatesOutOfRangeAndAlreadyAttackedUntilTheNextTurn()
    {
        // Each tuple is x, z, card, owner. My Ghost (card 2, attack range 2, orthogonal) is at
        // 0,0. Foe Knights are at 0,2, 1,1, 2,0 and 0,-3, and the mate's Knight is at -1,0.
        var units = new[] { (0, 0, 2, 0), (0, 2, 1, 1), (1, 1, 1, 1), (-1, 0, 1, 2), (2, 0, 1, 1), (0, -3, 1, 1) };
        using var run = Join(false, units.Select(u => "buildplatform\t" + V(u.Item1, u.Item2)).Concat(units.Select(u => Unit(u.Item1, u.Item2, u.Item3, u.Item4)))
            .Concat(new[] { Me, "setphase\tATTACK_PHASE", "expect attackunit", Gate, Foe, Me, "setphase\tATTACK_PHASE" }).ToArray());
        run.Do("wait 0.5", "click " + At(0, 0));
        // Only 0,2 and 2,0 are marked: 1,1 is diagonal, -1,0 holds a mate, and 0,-3 is three
        // fields away.
        Assert.Equal(new[] { new Vector2(0, 2), new Vector2(2, 0) }.OrderBy(v => v.x), Marked());
        run.Do("click " + At(2, 0, "/PlayerUnit(Clone)/AttackMarker(Clone)"), "click " + At(0, 0));
        Assert.Equal(new[] { V(0, 0), V(2, 0) }, run.Server.Packets("attackunit").Single().Params);
        // A unit attacked this turn is no longer marked.
        Assert.Equal(new[] { new Vector2(0, 2) }, Marked());
        run.Pass();
        run.Do("click " + At(0, 0));
        // After the turn passes to the Foe and back, both foes are marked again.
        Assert.Equal(2, Marked().Length);
    }

    [Fact]
    public void MovementSkipsBlockedDirectionsAndATeleportOffersOnlyItsLastField()
    {
        var fields = new[] { (0, 0), (1, 0), (2, 0), (1, 1), (0, 1) };
        // My Ghost (card 2: movement range 2, both angles, teleport) is at 0,0, and a foe Knight
        // is at 0,1. Only the five built fields exist around them.
        using var run = Join(false, fields.Select(f => "buildplatform\t" + V(f.Item1, f.Item2)).Concat(new[] { Unit(0, 0, 2, 0), Unit(0, 1, 1, 1), Me, "setphase\tPLAN_PHASE_2" }).ToArray());
        string circle = At(0, 0, "/PlayerUnit(Clone)/MovementMarkers(Clone)/");
        run.Do("wait 0.5", "click " + At(0, 0));
        // Pointers go only to 1,0 and 1,1: the field 0,1 is blocked by the foe, and the other
        // directions have no platform.
        Assert.Equal(new[] { new Vector2(1, 0), new Vector2(1, 1) }, Object.FindObjectsOfType<AnglePointer>().Select(p => p.getPos()).OrderBy(v => v.y));
        run.Do("click " + circle + "Pointer");
        // The teleport offers only the last field of the range, at x 2, not the field at x 1 in
        // between.
        Assert.Equal(2f, Mathf.Round(Assert.Single(Object.FindObjectsOfType<TargetPointer>()).transform.position.x));
        run.Do("click " + circle + "DirectionMarker(Clone)", "wait 0.3");
        Assert.Equal(new[] { V(0, 0), V(2, 0) }, run.Server.Packets("moveunit").Single().Params);
    }
}
