/*
 * Draws a line between two map pieces with a LineRenderer and animates its alpha. Init stores the
 * end pieces and points, sums the segment lengths into length, and sends the vertices to the
 * renderer. SetColor changes only the RGB. Show fades to 0.51 alpha and holds, Hide fades to zero,
 * and ShowAndHide fades in, waits 0.5 s, then fades out. Update advances these states each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Path : MonoBehaviour
{
    public MapPiece startMapPiece;
    public MapPiece endMapPiece;
    public List<Vector2> points;
    public float length;

    private LineRenderer lineRenderer;
    private Color color;
    private State state;
    private float elapsedTime;
    float originalOpacity;
    private bool showAndHide;

    public void Init(MapPiece startMapPiece, MapPiece endMapPiece, List<Vector2> points)
    {
        this.startMapPiece = startMapPiece;
        this.endMapPiece = endMapPiece;
        this.points = points;

        // length is the sum of straight segment lengths: points (0,0), (3,4), (3,10) give 5 + 6 =
        // 11. PathFinder uses it as the cost of moving along this path.
        length = 0;
        for (int i = 0; i < points.Count - 1; i++)
            length += Vector2.Distance(points[i], points[i+1]);

        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.sortingLayerName = "Background";
        lineRenderer.sortingOrder = 50;
        AddPoints();
    }

    void AddPoints()
    {
        lineRenderer.SetVertexCount(points.Count);
        for (int i = 0; i < points.Count; i++)
            lineRenderer.SetPosition(i, new Vector3(points[i].x, points[i].y - (i == 0 || i == points.Count - 1 ? 9 : 0), 5));
    }

    public void SetColor(Color color)
    {
        // Only RGB is taken from the argument; alpha keeps the current animated value, so a fade
        // in progress is not disturbed.
        this.color = new Color(color.r, color.g, color.b, this.color.a);
        lineRenderer.SetColors(this.color, this.color);
    }

    public void Show()
    {
        showAndHide = false;
        state = State.FadingIn;
        // Show, Hide and ShowAndHide all restart the timer and fade from the current alpha, so
        // interrupting a fade continues from where it was.
        originalOpacity = color.a;
        elapsedTime = 0;
    }

    public void Hide()
    {
        state = State.FadingOut;
        originalOpacity = color.a;
        elapsedTime = 0;
    }

    public void ShowAndHide()
    {
        showAndHide = true;
        state = State.FadingIn;
        originalOpacity = color.a;
        elapsedTime = 0;
    }

    public bool HasSameMapPieces(Path path)
    {
        // Matches in either direction, so A to B and B to A count as the same pair of pieces.
        return (startMapPiece == path.endMapPiece && endMapPiece == path.startMapPiece) ||
               (startMapPiece == path.startMapPiece && endMapPiece == path.endMapPiece);
    }

    public void Update()
    {
        // state starts at Normal, so nothing animates until Show, Hide or ShowAndHide is called.
        if (state == State.Normal)
            return;

        elapsedTime += Time.deltaTime;
        switch (state)
        {
            case State.FadingIn:
                // The fade-in lasts 0.1 s; Lerp clamps, so alpha settles on 0.51 once it is over.
                color = new Color(color.r, color.g, color.b, Mathf.Lerp(originalOpacity, 0.51f, elapsedTime/0.1f));
                // Plain Show never leaves FadingIn, so alpha stays at 0.51. Only ShowAndHide moves
                // on to Waiting.
                if (showAndHide && elapsedTime >= 0.1f)
                {
                    state = State.Waiting;
                    elapsedTime = 0;
                }
                break;

            case State.Waiting:
                if (elapsedTime >= 0.5f)
                {
                    originalOpacity = color.a;
                    state = State.FadingOut;
                    elapsedTime = 0;
                }
                break;

            case State.FadingOut:
                // Fades to 0 over 0.2 s. The state then stays FadingOut with Lerp clamped at 0,
                // and the colours are still reapplied every frame.
                color = new Color(color.r, color.g, color.b, Mathf.Lerp(originalOpacity, 0, elapsedTime/0.2f));
                break;
        }
        lineRenderer.SetColors(color, color);
    }

    public enum State
    {
        Normal,
        FadingIn,
        Waiting,
        FadingOut
    }
}
