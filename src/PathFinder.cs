/*
 * Runs an A* search over linked map pieces on behalf of one faction. FindPathFrom seeds the open
 * list with the start piece, then repeatedly closes the lowest-F step. It expands that step's
 * linked pieces, using costs from CostToMoveFromStep and the straight-line distance between rally
 * points as the estimate. On reaching the target it rebuilds the chain of Path objects through
 * parent links; if the target is never reached, the list is empty. The open and closed lists are
 * reused and cleared at the end of every call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PathFinder
{
    private Faction ownerFaction;
    private MapPiece startMapPiece;
    private List<ShortestPathStep> openSteps;
    private List<ShortestPathStep> closedSteps;

    public void Init(Faction ownerFaction)
    {
        this.ownerFaction = ownerFaction;

        openSteps = new List<ShortestPathStep>();
        closedSteps = new List<ShortestPathStep>();
    }

    /// <summary>
    /// Keeps openSteps sorted by ascending F. A new step goes before the first step with equal or
    /// greater F, so ties favour the newest: inserting F = 5 into [3, 5, 5] puts it at index 1.
    /// </summary>
    void InsertInOpenSteps(ShortestPathStep step)
    {
        float stepFScore = step.FScore();
        int count = openSteps.Count;
        int i = 0;
        for (; i < count; i++)
        {
            if (stepFScore <= openSteps[i].FScore())
                break;
        }
        openSteps.Insert(i, step);
    }

    /// <summary>
    /// The estimate is the straight-line distance between the two pieces' rally point positions.
    /// </summary>
    float ComputeHScoreFromCoord(Vector2 fromCoord, Vector2 toCoord)
    {
        return Vector2.Distance(fromCoord, toCoord);
    }

    /// <summary>
    /// The cost is the length of the Path to the target piece, plus 10000 when that piece is
    /// fighting or is held by another faction whose first army is larger than an eighth of the
    /// start piece's first army. For example, with a start army of 80, an enemy of 11 is penalised
    /// but 10 is not. The penalty keeps such routes finite, so they remain a last resort.
    /// </summary>
    float CostToMoveFromStep(ShortestPathStep fromStep, ShortestPathStep toStep)
    {
        foreach (Path path in fromStep.mapPiece.paths)
        {
            if (path.endMapPiece == toStep.mapPiece)
            {
                if (toStep.mapPiece.state == MapPiece.State.Fighting)
                    return 10000 + path.length;

                Faction toFaction = toStep.mapPiece.faction;
                if (toFaction != ownerFaction && toStep.mapPiece.armies.Count > 0)
                {
                    Army targetArmy = toStep.mapPiece.armies[0];
                    // The 8d divisor makes the division floating-point, so the one-eighth
                    // threshold is not truncated.
                    if (startMapPiece.armies.Count > 0 && targetArmy.counter.value > startMapPiece.armies[0].counter.value / 8d) 
                        return 10000 + path.length;
                    return path.length;
                }
                return path.length;
            }
        }
        // When no Path leads from fromStep to toStep, the cost is int.MaxValue converted to float.
        return int.MaxValue;
    }

    public List<Path> FindPathFrom(MapPiece startMapPiece, MapPiece endMapPiece)
    {
        // Stored for CostToMoveFromStep, which compares against the army at the start piece.
        this.startMapPiece = startMapPiece;

        List<Path> paths = new List<Path>();
        var step = new ShortestPathStep();
        step.Init(startMapPiece);
        InsertInOpenSteps(step);
        do 
        { 
            ShortestPathStep currentStep = openSteps[0]; 
            closedSteps.Add(currentStep); 
            openSteps.RemoveAt(0);
            // Pieces are matched by index, the same key ShortestPathStep uses for equality.
            if (currentStep.mapPiece.index == endMapPiece.index)
            { 
                var mapPieces = new List<MapPiece>(); 
                // Walks the parent links back from the target, inserting at the front, so
                // mapPieces runs from start to target.
                for (; currentStep != null; currentStep = currentStep.parent) 
                {
                    mapPieces.Insert(0, currentStep.mapPiece);
                } 
                for (int i = 0; i < mapPieces.Count - 1; i++)
                {
                    MapPiece mapPieceFrom = mapPieces[i];
                    MapPiece mapPieceTo = mapPieces[i + 1];

                    // For each consecutive pair, the first Path ending at the next piece is taken;
                    // a pair with no such Path adds nothing.
                    foreach (Path path in mapPieceFrom.paths)
                    {
                        if (path.endMapPiece == mapPieceTo)
                        {    
                            paths.Add(path);
                            break;
                        }
                    }
                }

                break;
            }

            List<MapPiece> linkedMapPieces = currentStep.mapPiece.GetLinkedMapPieces();
            foreach (MapPiece mapPiece in linkedMapPieces) 
            { 
                var linkedStep = new ShortestPathStep();
                linkedStep.Init(mapPiece);
                // Contains and IndexOf use ShortestPathStep.Equals, which compares map piece
                // index, so a freshly built step finds the stored step for the same piece.
                if (closedSteps.Contains(linkedStep))
                    continue;
                float moveCost = CostToMoveFromStep(currentStep, linkedStep); 
                int index = openSteps.IndexOf(linkedStep); 
                if (index < 0) 
                {
                    linkedStep.parent = currentStep; 
                    linkedStep.gScore = currentStep.gScore + moveCost; 
                    linkedStep.hScore = ComputeHScoreFromCoord(linkedStep.mapPiece.rallyPoint.rallyPointPosition, endMapPiece.rallyPoint.rallyPointPosition); 
                    InsertInOpenSteps(linkedStep); 
                } 
                else 
                { 
                    // For a piece already in the open list, the stored step is re-parented only
                    // when reaching it through the current step is cheaper. It is then removed and
                    // reinserted to keep the list sorted, and its hScore is unchanged because it
                    // depends only on the piece.
                    linkedStep = openSteps[index]; 
                    if (currentStep.gScore + moveCost < linkedStep.gScore) 
                    { 
                        linkedStep.parent = currentStep;
                        linkedStep.gScore = currentStep.gScore + moveCost; 
                        openSteps.RemoveAt(index); 
                        InsertInOpenSteps(linkedStep); 
                    } 
                } 
            } 
        }
        while (openSteps.Count > 0);

        // Cleared so the next call starts from empty lists.
        openSteps.Clear();
        closedSteps.Clear();
        return paths;
    }
}
