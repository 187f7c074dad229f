/*
 * Base class for objects on a map segment, holding the owning segment, a Waiting, Normal or End
 * state and a canEndMap flag; Run sets Normal, MapEnded sets End.
 */
using UnityEngine;

public class MapObject : AnimatedBehaviour
{
	public enum State
	{
		Waiting,
		Normal,
		End
	};

	protected MapSegment mapSegment;
	public State state;
	/// <summary>
	/// MapEndAnimation sets this after its cutscene, or at once on a defeat.
	/// </summary>
	public bool canEndMap;

	public void Init(MapSegment mapSegment)
	{
		base.Init();
		this.mapSegment = mapSegment;
	}

	public void Run()
	{
		this.state = State.Normal;
	}

	public virtual void MapEnded()
	{
		this.state = State.End;
	}
}
