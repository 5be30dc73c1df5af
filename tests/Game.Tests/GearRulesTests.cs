/*
 * Checks how gear parts mesh, group into families and pass a turn along, using real Gear,
 * ReverseGear and EachGear components rather than a loaded stage. Make builds each gear the same
 * way every time: a named GameObject with two child objects, the component, Initialize, and then a
 * depth, a position and rotation 0. The tests then fit parts' teeth with FitTeethFrom, link
 * drivers to driven parts with AddNext, turn the first part and check each part's direction, mesh
 * and circulation.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The meshing rules of the gear parts (GearPart and its kinds) on gears built as the stage builds them.
public class GearRulesTests
{
    /// <summary>
    /// Twice the mean of the inner and outer radius, which is simply their sum: the centre distance
    /// at which two NormalSmall gears meet. The meshing test passes at exactly this distance and
    /// fails at 0.5 more or 0.2 less.
    /// </summary>
    static readonly float SmallPitch = 2 * (GearPart_NormalSmall.StaticRadiusInner + GearPart_NormalSmall.StaticRadiusOuter) * 0.5f;

    /// <summary>
    /// The name follows the pattern Kind_Teeth_x_z, and only the teeth segment changes between
    /// tests. The family test shows that this segment decides the kind of part a gear gets.
    /// </summary>
    static T Make<T>(string name, float x, float z, int depth = 0) where T : Gear
    {
        var go = new GameObject(name);
        // Both child objects are created before AddComponent and Initialize, so they already exist
        // when the gear is set up.
        new GameObject("gear0").transform.parent = go.transform;
        new GameObject("gear1").transform.parent = go.transform;
        var gear = go.AddComponent<T>();
        gear.Initialize();
        // Depth, position and rotation are set after Initialize, so these are the values the test
        // runs with.
        gear.Depth = depth;
        gear.Position2D = new Vector2(x, z);
        gear.Rotation = 0;
        return gear;
    }

    [Fact]
    public void FamilyFollowsTheToothKind()
    {
        // The five gears differ only in their tooth kind, and GearParts[0] is each gear's first
        // part.
        var normal = Make<Gear>("Gear_NormalSmall_0_0", 0, 0).GearParts[0];
        var large = Make<Gear>("Gear_NormalLarge_0_0", 0, 0).GearParts[0];
        var half = Make<Gear>("Gear_NormalSmallHalf_0_0", 0, 0).GearParts[0];
        var fine = Make<Gear>("Gear_FineSmall_0_0", 0, 0).GearParts[0];
        var useless = Make<Gear>("Gear_UselessSmall_0_0", 0, 0).GearParts[0];
        Assert.True(normal.IsFamily(large));
        Assert.True(normal.IsFamily(half));
        Assert.False(normal.IsFamily(fine));
        Assert.False(fine.IsFamily(normal));
        Assert.False(normal.IsFamily(useless));
    }

    [Fact]
    public void TeethMeshOnlyAtTheMeshingDistanceAndInPhase()
    {
        var a = Make<Gear>("Gear_NormalSmall_0_0", 0, 0);
        var b = Make<Gear>("Gear_NormalSmall_0_0", SmallPitch, 0);
        var pa = a.GearParts[0];
        var pb = b.GearParts[0];

        b.Rotation = 0;                        // tooth against tooth
        // The gears are at the meshing distance but in the wrong phase, so distance alone is not
        // enough.
        Assert.False(pa.IsFittedTeethTo(pb));
        pb.FitTeethFrom(pa);                   // turns b into mesh with a
        Assert.True(pa.IsFittedTeethTo(pb));
        // Once b is fitted to a, the fit holds in both directions.
        Assert.True(pb.IsFittedTeethTo(pa));
        // A part is never fitted to itself.
        Assert.False(pa.IsFittedTeethTo(pa));

        b.Position2D = new Vector2(SmallPitch + 0.5f, 0);   // too far apart
        // FitTeethFrom runs again after each move, so each failure below comes from the distance
        // and not from the phase.
        pb.FitTeethFrom(pa);
        Assert.False(pa.IsFittedTeethTo(pb));
        b.Position2D = new Vector2(SmallPitch - 0.2f, 0);   // overlapping
        pb.FitTeethFrom(pa);
        Assert.False(pa.IsFittedTeethTo(pb));
    }

    [Fact]
    public void HalfGearMeshesOnlyOnItsToothedHalf()
    {
        var half = Make<Gear>("Gear_NormalSmallHalf_0_0", 0, 0);
        var b = Make<Gear>("Gear_NormalSmall_0_0", 0, SmallPitch);   // straight ahead of the half gear: its toothed part
        var ph = half.GearParts[0];
        var pb = b.GearParts[0];

        // This check sets the phase first, so the later failure can only come from the bare arc.
        pb.FitTeethFrom(ph);
        Assert.True(ph.IsFittedTeethTo(pb));
        half.Rotation = 90;                    // bare arc turned towards b
        // The phase is fitted again after the turn. The refusal therefore comes from the half
        // gear's bare side facing b.
        pb.FitTeethFrom(ph);
        Assert.False(ph.IsFittedTeethTo(pb));
        Assert.False(pb.IsFittedTeethTo(ph));
    }

    [Fact]
    public void TurnPassesDownTheChainThroughReverseAndEachGears()
    {
        // The parts form a chain in a square: a at (0,0), the reverse gear one pitch along x, the
        // each-gear at (pitch, pitch), and c one pitch along z, at depths 0, 0, 1 and 2.
        var a = Make<Gear>("Gear_NormalSmall_0_0", 0, 0, 0);
        var r = Make<ReverseGear>("ReverseGear_NormalSmall+NormalSmall_0_0", SmallPitch, 0, 0);
        var e = Make<EachGear>("EachGear_NormalSmall+NormalSmall_0_0", SmallPitch, SmallPitch, 1);
        var c = Make<Gear>("Gear_NormalSmall_0_0", 0, SmallPitch, 2);
        var pa = a.GearParts[0];
        var r0 = r.GearParts[0];
        var r1 = r.GearParts[1];
        var e0 = e.GearParts[0];
        var e1 = e.GearParts[1];
        var pc = c.GearParts[0];
        // Each driven part is fitted from its driver, in chain order, so every pair is in mesh
        // before the turn.
        r0.FitTeethFrom(pa);
        e0.FitTeethFrom(r1);
        pc.FitTeethFrom(e1);
        // AddNext links each driver to the part it drives, and the turn follows these links.
        pa.AddNext(r0);
        r1.AddNext(e0);
        e1.AddNext(pc);
        // These values are recorded before the turn so the test can show afterwards that e1 and c
        // did not move.
        float e1Teeth = e1.AccumulatedTeeth, cRotation = c.Rotation;

        Spring.TickCounter++;
        pa.UpdateRotationFrom(null, 0.3f, false);

        // Turning the first part by +0.3 makes its CW -1. The value then alternates sign at each
        // meshing pair.
        Assert.Equal(-1, pa.CW);
        Assert.Equal(1, r0.CW);                // the meshing part turns the other way
        Assert.Equal(-1, r1.CW);               // the reverse gear's other depth turns back again
        Assert.Equal(1, e0.CW);
        Assert.True(pa.IsFittedTeethTo(r0));    // the turn keeps every pair in mesh
        Assert.True(r1.IsFittedTeethTo(e0));
        Assert.Equal(e1Teeth, e1.AccumulatedTeeth);   // an each-gear turns only the part that was driven
        // c hangs off e1, which was not turned, so c stays still too.
        Assert.Equal(cRotation, c.Rotation);
        // After the turn, r0 finds a circulation back to pa, the part that drove it.
        Assert.True(r0.IsCirculationTo(null, pa));
    }

    [Fact]
    public void CirculationSearchEndsOnAClosedLoopOfParts()
    {
        // The x positions are 0, 1, 2 and 10 pitches, so p[3] is far from the other three.
        var p = new[] { 0f, 1, 2, 10 }.Select(x => Make<Gear>("Gear_NormalSmall_0_0", x * SmallPitch, 0).GearParts[0]).ToArray();
        p[0].AddNext(p[1]);
        p[1].AddNext(p[2]);
        p[2].AddNext(p[0]);                    // a loop of three; p[3] stands apart
        // The search starts inside the loop and must stop instead of going round forever. It
        // reports no path to the outside part.
        Assert.False(p[0].IsCirculationTo(null, p[3]));
        // p[2] is found because it lies on the loop that starts at p[0].
        Assert.True(p[0].IsCirculationTo(null, p[2]));
    }
}
