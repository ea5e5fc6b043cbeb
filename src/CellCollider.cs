/*
 * Holds one cell's obstacle zones and turns a runner's state into a collision result. Each zone is
 * a range of cell progress, and lean zones also have a sideways tilt range. The player overload
 * checks the jump zone, then the duck zone, then two lean zones, with no early return, so a later
 * match overwrites an earlier one. The chaser overload checks only the jump and duck ranges. The
 * stumble flags live on the component between calls. OnDrawGizmos draws the zones in the editor on
 * a north-facing cell.
 */
using UnityEngine;

public class CellCollider : MonoBehaviour
{
    /// <summary>
    /// Jump zone bounds in cell progress. The checks treat them as ascending: jumpStart, jumpSplat,
    /// jumpStumble, jumpEnd, and the three gaps between them give the three failure grades on gap
    /// tiles.
    /// </summary>
    public bool jumpActive;
    public float jumpStart;
    public float jumpSplat;
    public float jumpStumble;
    public float jumpEnd;
    public string splatSound = string.Empty;

    /// <summary>
    /// Duck zone as a progress range. It is checked for both the player and the chaser.
    /// </summary>
    public bool duckActive;
    public float duckStart;
    public float duckEnd;

    /// <summary>
    /// Lean zone 1: a progress range plus left and right tilt bounds, given for left-hand tiles.
    /// The player check mirrors them for the right-hand half tile types.
    /// </summary>
    public bool lean1Active;
    public float lean1Start;
    public float lean1End;
    public float lean1Left;
    public float lean1Right;
    public float lean1EdgeWidth; //if the player is nearer than this value to the edge, only stumble, no big penalty

    /// <summary>
    /// Lean zone 2 has the same shape as zone 1, but it is checked more simply: it is skipped while
    /// jumping, and its centre gives noLean.
    /// </summary>
    public bool lean2Active;
    public float lean2Start;
    public float lean2End;
    public float lean2Left;
    public float lean2Right;
    public float lean2EdgeWidth;

    /// <summary>
    /// When true, either jumping or sliding clears the duck zone; when false, only sliding does.
    /// </summary>
    public bool canJumpOverDuck;

    /// <summary>
    /// Set once a lean-edge stumble has been reported, so it is not reported again on later frames,
    /// one flag for each lean zone.
    /// </summary>
    private bool _hasStumbled1 = false;
    private bool _hasStumbled2 = false;
    /// <summary>
    /// These are settable from outside; getCollisionResult itself only ever sets the flags to true.
    /// </summary>
    public bool hasStumbled1 { get { return _hasStumbled1; } set { _hasStumbled1 = value; } }
    public bool hasStumbled2 { get { return _hasStumbled2; } set { _hasStumbled2 = value; } }

    /// <summary>
    /// Half-width of the runner, taken off and added to player.tilt so the lean checks test both
    /// sides of the runner rather than its centre.
    /// </summary>
    private static float _playerRadiusX = .05f;
    private static float _playerRadiusZ = .1f;

    /// <summary>
    /// Each active zone can replace the result; for example, a lean-1 hit on the same frame as a
    /// duck hit returns the lean result. Returns none when nothing matches.
    /// </summary>
    public PlayerController.playerCollisionResult getCollisionResult(PlayerController player)
    {
        PlayerController.playerCollisionResult result = PlayerController.playerCollisionResult.none;

        if (jumpActive)
        {
            // Graded gap results apply only on broken or switch tiles. A jump tile gives a single
            // obstacle result instead.
            if (player.currentCell.type == RoadCell.cellType.I_Tile_Broken || player.currentCell.type == RoadCell.cellType.I_Tile_Switch)
            {
                //not jumping early
                if (player.cellProgress >= jumpStart &&
                   player.cellProgress <= jumpSplat &&
                   player.currentAction != PlayerController.playerAction.jumping)
                {
                    result = PlayerController.playerCollisionResult.noJumpGap;
                }
                // Shared bounds go to the later grade because each match overwrites the last. With
                // start .2, splat .4, stumble .5 and end .6, progress .4 gives noJumpGapAlmost and
                // .55 gives NoJumpGapOnlyJust.
                if (player.cellProgress >= jumpSplat &&
                   player.cellProgress <= jumpStumble &&
                   player.currentAction != PlayerController.playerAction.jumping)
                {
                    result = PlayerController.playerCollisionResult.noJumpGapAlmost;
                }
                if (player.cellProgress >= jumpStumble &&
                   player.cellProgress <= jumpEnd &&
                   player.currentAction != PlayerController.playerAction.jumping)
                {
                    result = PlayerController.playerCollisionResult.NoJumpGapOnlyJust;
                }
                //not jumping late
                if (player.cellProgressLastFrame <= jumpEnd || player.cellProgressAdvancedThisFrame)
                {
                    // This catches passing jumpEnd without a jump even when no frame landed inside
                    // the zone. For example, with end .6, last frame .55 and this frame .7, the
                    // result is noJumpGap.
                    if (player.cellProgress > jumpEnd && player.currentAction != PlayerController.playerAction.jumping)
                    {
                        result = PlayerController.playerCollisionResult.noJumpGap;
                    }
                }
            }
            else if (player.currentCell.type == RoadCell.cellType.I_Tile_Jump)
            {
                // && binds tighter than ||, so this means: inside [jumpStart, jumpEnd], or now
                // past jumpEnd while last frame was at or before it or the advanced flag is set.
                if ((player.cellProgress >= jumpStart && player.cellProgress <= jumpEnd) || (player.cellProgressLastFrame <= jumpEnd || player.cellProgressAdvancedThisFrame) && player.cellProgress > jumpEnd)
                {
                    if (player.currentAction != PlayerController.playerAction.jumping)
                    {
                        result = PlayerController.playerCollisionResult.noJumpObstacle;
                    }
                }
            }
        }
        if (duckActive)
        {
            // Same in-range-or-just-crossed test as the jump tile, applied to the duck bounds.
            if ((player.cellProgress >= duckStart && player.cellProgress <= duckEnd) || (player.cellProgressLastFrame <= duckEnd || player.cellProgressAdvancedThisFrame) && player.cellProgress > duckEnd)
            {

                // A matching duck zone fails unless the runner's action is one the zone allows.
                if (canJumpOverDuck)
                {
                    if (player.currentAction != PlayerController.playerAction.jumping &&
                       player.currentAction != PlayerController.playerAction.sliding)
                    {
                        result = PlayerController.playerCollisionResult.noDuck;
                    }
                }
                else
                {
                    if (player.currentAction != PlayerController.playerAction.sliding)
                    {
                        result = PlayerController.playerCollisionResult.noDuck;
                    }
                }
            }
        }
        float l;
        float r;
        float start;
        float end;

        if (lean1Active)
        {
            l = lean1Left;
            r = lean1Right;
            start = lean1Start;
            end = lean1End;
            if (player.currentCell.type == RoadCell.cellType.I_Tile_Half_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Front_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Wide_R)
            {
                // On right-hand half tiles the zone is mirrored: tilt bounds are negated and
                // swapped, and progress is measured from the far end. Left -.5, right -.1, start
                // .2, end .6 become l .1, r .5, start .8, end .4.
                l = lean1Right * -1;
                r = lean1Left * -1;
                start = 1f - lean1Start;
                end = 1f - lean1End;
                // The reflection reverses any ascending range, so this swap restores it; the
                // example above becomes start .4, end .8.
                if (start > end)
                {
                    start = 1f - lean1End;
                    end = 1f - lean1Start;
                }
            }

            // Jumping skips lean zone 1, except on rear half tiles, where the check runs whatever
            // the action.
            if (player.currentAction != PlayerController.playerAction.jumping || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_L)
            {


                // The runner's full width must lie inside [l, r]. With l -.5, r -.1 and a
                // half-width of .05, tilt must be in [-.45, -.15].
                if (player.cellProgress >= start &&
                   player.cellProgress <= end &&
                   player.tilt - _playerRadiusX >= l &&
                   player.tilt + _playerRadiusX <= r)
                {
                    // The edge band is within the edge width of either bound. With edge width .2
                    // in the example above, tilt in [-.45, -.35] or [-.25, -.15] is at an edge.
                    if (player.tilt + _playerRadiusX <= l + lean1EdgeWidth || player.tilt - _playerRadiusX >= r - lean1EdgeWidth)
                    {
                        //hit edge
                        if (!_hasStumbled1 && player.currentCell.type != RoadCell.cellType.I_Tile_Half_Rear_R && player.currentCell.type != RoadCell.cellType.I_Tile_Half_Rear_L)
                        {
                            // A stumble is reported once; while the flag stays set, later frames
                            // in the edge band return none. Rear half tiles never stumble here.
                            _hasStumbled1 = true;
                            result = PlayerController.playerCollisionResult.noLeanStumble;
                        }
                    }
                    else if (player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_L)
                    {
                        // The centre of the zone counts as an obstacle on rear half tiles and as a
                        // gap elsewhere; lean zone 1 never returns noLean.
                        result = PlayerController.playerCollisionResult.noJumpObstacle;
                    }
                    else
                    {
                        result = PlayerController.playerCollisionResult.noJumpGap;
                    }
                }
            }
        }
        // Mirrored exactly like lean zone 1, but with no rear-tile cases.
        if (lean2Active)
        {
            l = lean2Left;
            r = lean2Right;
            start = lean2Start;
            end = lean2End;

            if (player.currentCell.type == RoadCell.cellType.I_Tile_Half_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Front_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Rear_R || player.currentCell.type == RoadCell.cellType.I_Tile_Half_Wide_R)
            {
                l = lean2Right * -1;
                r = lean2Left * -1;
                start = 1f - lean2Start;
                end = 1f - lean2End;
                if (start > end)
                {
                    start = 1f - lean2End;
                    end = 1f - lean2Start;
                }
            }

            if ((player.currentAction != PlayerController.playerAction.jumping &&
                player.cellProgress >= start &&
                player.cellProgress <= end &&
                player.tilt - _playerRadiusX >= l &&
                player.tilt + _playerRadiusX <= r))
            {
                // The edge band stumbles once per flag, and the centre gives noLean.
                if (player.tilt + _playerRadiusX <= l + lean2EdgeWidth || player.tilt - _playerRadiusX >= r - lean2EdgeWidth)
                {
                    //hit edge
                    if (!_hasStumbled2)
                    {
                        _hasStumbled2 = true;
                        result = PlayerController.playerCollisionResult.noLeanStumble;

                    }
                }
                else
                {
                    result = PlayerController.playerCollisionResult.noLean;

                }
            }
        }


        return result;
    }


    /// <summary>
    /// Checks only the in-range parts: a gap between jumpStart and jumpSplat on broken or switch
    /// tiles, the full jump range on jump tiles, and the duck range. There is no late-crossing test
    /// and no lean check, so the only results are none, noJumpGap, noJumpObstacle and noDuck.
    /// </summary>
    public PlayerController.playerCollisionResult getCollisionResult(ChaserController chaser)
    {
        PlayerController.playerCollisionResult result = PlayerController.playerCollisionResult.none;

        if (jumpActive)
        {
            if (chaser.currentCell.type == RoadCell.cellType.I_Tile_Broken || chaser.currentCell.type == RoadCell.cellType.I_Tile_Switch)
            {
                //not jumping early
                if (chaser.cellProgress >= jumpStart
                   && chaser.cellProgress <= jumpSplat
                   && chaser.currentAction != ChaserController.chaserAction.jumping)
                {
                    result = PlayerController.playerCollisionResult.noJumpGap;
                }
            }

            if (chaser.currentCell.type == RoadCell.cellType.I_Tile_Jump)
            {
                if (chaser.cellProgress >= jumpStart && chaser.cellProgress <= jumpEnd &&
                   chaser.currentAction != ChaserController.chaserAction.jumping)
                {
                    result = PlayerController.playerCollisionResult.noJumpObstacle;
                }
            }
        }
        if (duckActive)
        {
            if (chaser.cellProgress >= duckStart && chaser.cellProgress <= duckEnd)
            {
                if (canJumpOverDuck)
                {
                    if (chaser.currentAction != ChaserController.chaserAction.jumping &&
                       chaser.currentAction != ChaserController.chaserAction.sliding)
                    {
                        result = PlayerController.playerCollisionResult.noDuck;
                    }
                }
                else
                {
                    if (chaser.currentAction != ChaserController.chaserAction.sliding)
                    {
                        result = PlayerController.playerCollisionResult.noDuck;
                    }
                }
            }
        }

        return result;
    }







    /// <summary>
    /// Positions come from a temporary north-facing cell, so the lean zones appear in their
    /// unmirrored left-hand layout. Every marker is raised 0.8 above the object.
    /// </summary>
    private void OnDrawGizmos()
    {
        RoadCell tempCell = new RoadCell();
        tempCell.direction = RoadCell.cellDirection.north;

        if (jumpActive)
        {
            // Each jump and duck bound gets a 2-unit line across the cell, starting 1 unit to the
            // left, plus an icon.
            Vector3 startJump = transform.position + tempCell.getCellProgressPosition(jumpStart, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            startJump.y += .8f;
            Gizmos.DrawRay(startJump + Vector3.left, Vector3.right * 2);
            Gizmos.DrawIcon(startJump, "ico_js.png");

            Vector3 splatJump = transform.position + tempCell.getCellProgressPosition(jumpSplat, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            splatJump.y += .8f;
            Gizmos.DrawRay(splatJump + Vector3.left, Vector3.right * 2);
            Gizmos.DrawIcon(splatJump, "ico_jh.png");

            Vector3 stumbleJump = transform.position + tempCell.getCellProgressPosition(jumpStumble, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            stumbleJump.y += .8f;
            Gizmos.DrawRay(stumbleJump + Vector3.left, Vector3.right * 2);
            Gizmos.DrawIcon(stumbleJump, "ico_jt.png");

            Vector3 endJump = transform.position + tempCell.getCellProgressPosition(jumpEnd, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            endJump.y += .8f;
            Gizmos.DrawRay(endJump + Vector3.left, Vector3.right * 2);
            Gizmos.DrawIcon(endJump, "ico_je.png");
        }

        if (duckActive)
        {
            Vector3 startDuck = transform.position + tempCell.getCellProgressPosition(duckStart, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            startDuck.y += .8f;
            Gizmos.DrawRay(startDuck + Vector3.left, Vector3.right * 2);
            Gizmos.DrawIcon(startDuck, "ico_ds.png");

            Vector3 endDuck = transform.position + tempCell.getCellProgressPosition(duckEnd, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            endDuck.y += .8f;
            Gizmos.DrawRay(endDuck + Vector3.left, Vector3.right * 2);
            Gizmos.DrawIcon(endDuck, "ico_de.png");
        }

        if (lean1Active)
        {
            Vector3 start = transform.position + tempCell.getCellProgressPosition(lean1Start, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            Vector3 end = transform.position + tempCell.getCellProgressPosition(lean1End, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            start.y += .8f;
            end.y += .8f;

            // Rectangle corners sit at the start and end progress, offset along x by the left and
            // right bounds. Two inner lines, set in by the edge width from each side, mark the
            // stumble bands.
            Vector3 tl = start;
            tl.x += lean1Left;
            Vector3 tr = start;
            tr.x += lean1Right;
            Vector3 bl = end;
            bl.x += lean1Left;
            Vector3 br = end;
            br.x += lean1Right;

            Gizmos.DrawLine(tl, tr);
            Gizmos.DrawLine(bl, br);
            Gizmos.DrawLine(tl, bl);
            Gizmos.DrawLine(tr, br);

            Vector3 tle = tl;
            tle.x += lean1EdgeWidth;
            Vector3 ble = bl;
            ble.x += lean1EdgeWidth;

            Gizmos.DrawLine(tle, ble);

            Vector3 tre = tr;
            tre.x -= lean1EdgeWidth;
            Vector3 bre = br;
            bre.x -= lean1EdgeWidth;

            Gizmos.DrawLine(tre, bre);
        }

        // Same rectangle and edge lines for lean zone 2.
        if (lean2Active)
        {
            Vector3 start = transform.position + tempCell.getCellProgressPosition(lean2Start, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            Vector3 end = transform.position + tempCell.getCellProgressPosition(lean2End, RoadCell.cellDirection.north, RoadCell.cellDirection.north);
            start.y += .8f;
            end.y += .8f;

            Vector3 tl = start;
            tl.x += lean2Left;
            Vector3 tr = start;
            tr.x += lean2Right;
            Vector3 bl = end;
            bl.x += lean2Left;
            Vector3 br = end;
            br.x += lean2Right;

            Gizmos.DrawLine(tl, tr);
            Gizmos.DrawLine(bl, br);
            Gizmos.DrawLine(tl, bl);
            Gizmos.DrawLine(tr, br);

            Vector3 tle = tl;
            tle.x += lean2EdgeWidth;
            Vector3 ble = bl;
            ble.x += lean2EdgeWidth;

            Gizmos.DrawLine(tle, ble);

            Vector3 tre = tr;
            tre.x -= lean2EdgeWidth;
            Vector3 bre = br;
            bre.x -= lean2EdgeWidth;

            Gizmos.DrawLine(tre, bre);
        }
    }
}
