/*
 * One node of the A* search: a map piece, the cost so far (gScore), the estimate to the target
 * (hScore) and the parent step used to rebuild the route. Equality and the hash code use only the
 * piece's index, so lists find the step for a piece whatever its scores or parent.
 */
using UnityEngine;

public class ShortestPathStep
{
    public MapPiece mapPiece; 
    public float gScore; 
    public float hScore; 
    public ShortestPathStep parent;

    public void Init(MapPiece mapPiece)
    {
        this.mapPiece = mapPiece;
        gScore = 0;
        hScore = 0;
        parent = null;
    }

    public float FScore()
    {
        return this.gScore + this.hScore;
    }

    public override bool Equals(object other)
    {
        if (other == null) 
            return false;

        ShortestPathStep otherPathStep = other as ShortestPathStep; 

        if (otherPathStep == null) 
            return false; 
            
        return (this.mapPiece.index == otherPathStep.mapPiece.index); 
    }

    public bool Equals(ShortestPathStep other) 
    { 
        if (other == null) 
            return false; 
        
        return (this.mapPiece.index == other.mapPiece.index); 
    }

    public override int GetHashCode() 
    { 
        return this.mapPiece.index; 
    }
}
