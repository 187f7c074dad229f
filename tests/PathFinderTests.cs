/*
 * Tests PathFinder on small graphs built by hand: Piece makes a knight territory at a position,
 * and Join links two pieces by a path each way between their rally points. The assembly attribute
 * runs every test in the assembly one after another, since they share the static Play and Engine
 * and singletons such as PlayerData.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PathFinderTests
{
    private static MapPiece Piece(int index, Faction faction, float x, float y)
    {
        MapPiece piece = new GameObject("Piece" + index).AddComponent<MapPiece>();
        piece.Init(null, index, faction, new Vector2(x, y), 10, "Knight");
        return piece;
    }

    private static void Join(MapPiece a, MapPiece b)
    {
        // A Path runs one way, so Join makes one for each direction and adds each only to its own
        // start piece's list.
        foreach (MapPiece[] ends in new[] { new[] { a, b }, new[] { b, a } })
        {
            Path path = new GameObject("Path").AddComponent<Path>();
            path.Init(ends[0], ends[1], new List<Vector2> { ends[0].rallyPoint.rallyPointPosition, ends[1].rallyPoint.rallyPointPosition });
            ends[0].paths.Add(path);
        }
    }

    [Fact]
    public void FindsTheShortestRouteAvoidsFightsAndGivesNothingForAnUnreachablePiece()
    {
        Faction player = new Faction();
        player.Init("Grave", "Grave", Color.white, true);
        MapPiece start = Piece(0, player, 0, 0);
        MapPiece near = Piece(1, player, 100, 0);
        MapPiece far = Piece(2, player, 100, 150);
        MapPiece goal = Piece(3, player, 200, 0);
        MapPiece alone = Piece(4, player, 300, 300);
        Join(start, near);
        Join(near, goal);
        Join(start, far);
        Join(far, goal);

        PathFinder finder = new PathFinder();
        finder.Init(player);
        List<Path> route = finder.FindPathFrom(start, goal);
        // From the pieces' positions, the way by near is 100 + 100 = 200 units and the way by far
        // about 180 + 180 = 361, so the shorter one wins.
        Assert.Equal(new[] { near, goal }, route.ConvertAll(p => p.endMapPiece));

        // A piece in a fight is passed over even though its way is shorter.
        near.state = MapPiece.State.Fighting;
        route = finder.FindPathFrom(start, goal);
        Assert.Equal(new[] { far, goal }, route.ConvertAll(p => p.endMapPiece));

        // An unreachable goal gives an empty list; Assert.Empty would fail on null.
        Assert.Empty(finder.FindPathFrom(start, alone));

        // The road straight to the bend winds far round, so the way on through the ford is
        // shorter, though the search reaches the bend first by the winding road.
        MapPiece bend = Piece(5, player, 200, 0);
        MapPiece ford = Piece(6, player, 100, 50);
        MapPiece end = Piece(7, player, 300, 0);
        Path winding = new GameObject("Path").AddComponent<Path>();
        // The winding road runs through (100, 300), about 316 + 316 = 632 units. Through the ford
        // it is about 112 + 112 = 224, and with the 100 on to the end, 324 in all.
        winding.Init(start, bend, new List<Vector2> { start.rallyPoint.rallyPointPosition, new Vector2(100, 300), bend.rallyPoint.rallyPointPosition });
        start.paths.Add(winding);
        Join(start, ford);
        Join(ford, bend);
        Join(bend, end);
        route = finder.FindPathFrom(start, end);
        // near is still fighting but has no link to these pieces, so it plays no part here.
        Assert.Equal(new[] { ford, bend, end }, route.ConvertAll(p => p.endMapPiece));
    }

    [Fact]
    public void AHiddenRouteTakesItsColourButStaysHidden()
    {
        Faction player = new Faction();
        player.Init("Grave", "Grave", Color.white, true);
        Path path = new GameObject("Path").AddComponent<Path>();
        path.Init(Piece(0, player, 0, 0), Piece(1, player, 100, 0), new List<Vector2> { new Vector2(0, 0), new Vector2(100, 0) });
        // The three-argument Color is opaque, so a start alpha of 0 on the line shows the path
        // stays invisible after SetColor.
        path.SetColor(new Color(20f / 255f, 20f / 255f, 200f / 255f));
        Assert.Equal(0f, path.GetComponent<LineRenderer>().startColor.a);
    }
}
