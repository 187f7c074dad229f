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
        Assert.Equal(new[] { near, goal }, route.ConvertAll(p => p.endMapPiece));

        near.state = MapPiece.State.Fighting;
        route = finder.FindPathFrom(start, goal);
        Assert.Equal(new[] { far, goal }, route.ConvertAll(p => p.endMapPiece));

        Assert.Empty(finder.FindPathFrom(start, alone));
    }
}
