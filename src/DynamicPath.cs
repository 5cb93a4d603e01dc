/*
 * Keeps a trail of short-lived trigger dots placed by Generate and draws them as smooth Bezier
 * line strips. Each dot carries a trigger collider, a kinematic body, a DesctructEntity and a
 * ChildTrigger. Through the ChildTrigger, a qualifying contact fires OnEntered, and a destroyed
 * dot is dropped from the lists. Dots age in Update and are destroyed when their life runs out.
 * When the set has changed, Render splits the dots at large gaps and draws each run with a pooled
 * LineRenderer and BezierPath.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DynamicPath : MonoBehaviour
{
    public float dotExistTime = 1.0f;
    public float dotRadius = 1.0f;
    public int resolution = 5;
    public float smooth = 0.2f;
    public LineRenderer render;
    public LayerMask interactiveLayer;

    public List<EventDelegate> OnEntered = new List<EventDelegate>();

    private List<LineRenderer> renders = new List<LineRenderer>();
    private List<BezierPath> paths = new List<BezierPath>();
    private List<GameObject> dots = new List<GameObject>();
    /// <summary>
    /// Parallel to dots: the entry at each index is the remaining life of the dot at that index, so
    /// both lists must always be changed together.
    /// </summary>
    private List<float> lifes = new List<float>();

    private float threhold = 1.2f;
    private bool dirty = false;

    private Vector3 originalPos;

    /// <summary>
    /// Index of the next pooled renderer and path within the current Render pass; reset to 0 when a
    /// pass starts.
    /// </summary>
    private int seg;

    void Start()
    {
        this.renders.Add(this.render);
        this.paths.Add(new BezierPath());
    }

    public void Remove(GameObject dot)
    {
        var index = this.dots.IndexOf(dot);
        if (index >= 0)
        {
            this.dots.RemoveAt(index);
            this.lifes.RemoveAt(index);
            this.dirty = true;
        }
    }

    void OnChildTriggerEnter2D(ChildTrigger trigger)
    {
        EventDelegate.Execute(this.OnEntered);
    }

    void OnChildTriggerExit2D(ChildTrigger trigger)
    {
        this.Remove(trigger.gameObject);
    }

    public void Generate(Vector3 position)
    {
        Vector3 direction = Vector3.zero;
        var prePosition = position;
        // With no dots yet, the distance starts at the spacing threshold, so the first dot is
        // always placed.
        var distance = this.threhold * this.dotRadius;

        if (this.dots.Count > 0)
        {

            var pre = this.dots[this.dots.Count - 1];
            prePosition = pre.transform.position;
            direction = position - pre.transform.position;
            // A new dot needs a gap of at least 1.2 × dotRadius from the last one; for example
            // radius 1 means positions within 1.2 units are ignored.
            if (direction.magnitude < this.dotRadius * this.threhold)
            {
                return;
            }
            distance = direction.magnitude;
        }

        if (distance >= this.threhold * this.dotRadius)
        {
            GameObject dot = new GameObject();
            dot.gameObject.name = this.gameObject.name + "Dot " + this.dots.Count;
            dot.transform.parent = this.transform;
            dot.transform.localScale = Vector3.one;
            dot.transform.position = position;
            dot.layer = LayerMask.NameToLayer("Entity");

            var collider = dot.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = this.dotRadius;
            dot.AddComponent<DesctructEntity>();
            var body = dot.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;

            var trigger = dot.AddComponent<ChildTrigger>();
            trigger.interactiveLayer = this.interactiveLayer;
            

            this.dots.Add(dot);
            this.lifes.Add(this.dotExistTime);

            this.dirty = true;
        }
    }

    private LineRenderer UseLineRender()
    {
        // Grows the pool by cloning the template next to it when the current pass needs more
        // strips than exist.
        if (this.seg >= this.renders.Count)
        {
            var clone = Instantiate(this.render.gameObject);
            clone.transform.parent = this.render.transform.parent;
            this.renders.Add(clone.GetComponent<LineRenderer>());
        }
        return this.renders[this.seg];
    }

    private void RecliamLineRender()
    {
        this.seg = 0;
        // Hides every strip; DrawPath shows again only those it uses in this pass.
        for (int i = 0; i < this.renders.Count; ++i)
        {
            this.renders[i].gameObject.SetActive(false);
        }
    }

    private BezierPath UsePath()
    {
        if (this.seg >= this.paths.Count)
        {
            this.paths.Add(new BezierPath());
        }
        return this.paths[this.seg];
    }

    private void DrawPath(int s, int e)
    {
        var count = e - s;
        // A run of fewer than two dots draws nothing and uses no pooled renderer.
        if (count <= 1)
        {
            return;
        }
        var render = this.UseLineRender();
        var path = this.UsePath();
        path.Reset();

        render.gameObject.SetActive(true);
        // Each dot adds resolution samples; for example 4 dots at resolution 5 give 20 points
        // sampled at i / 20.
        render.positionCount = count * this.resolution;
        render.startWidth = render.endWidth = this.dotRadius * 2;

        for (int i = s; i < e; ++i)
        {
            Vector3 direction = Vector3.zero;
            // The last dot in a run has a zero direction, so its tangent comes only from the
            // previous segment.
            if (i < e - 1)
            {
                direction = this.dots[i + 1].transform.position - this.dots[i].transform.position;
            }
            path.AddPoint(new BezierPathPoint(this.dots[i].transform.position, direction));
        }
        for (int i = s; i < e; ++i)
        {
            var point = path.GetPoint(i - s);
            if (i == s)
            {
                point.nextHandle = point.direction.normalized * this.smooth;
                point.prevHandle = -point.nextHandle;
            }
            else
            {
                // Inner handles follow the sum of the incoming and outgoing segment directions,
                // scaled to smooth, which keeps the curve continuous through each dot.
                var tangent = path.GetPoint(i - s - 1).direction + point.direction;
                point.prevHandle = -tangent.normalized * this.smooth;
                point.nextHandle = -point.prevHandle;
            }
        }

        for (int i = 0; i < render.positionCount; ++i)
        {
            render.SetPosition(i, path.GetPosition((float)i / (float)render.positionCount));
        }
        this.seg++;
    }

    void Update()
    {
        this.UpdateDots();
        if (this.dirty)
        {
            this.Render();
        }
    }

    private void UpdateDots()
    {
        var dels = new List<int>();

        for (int i = 0; i < this.lifes.Count; ++i)
        {
            this.lifes[i] -= Time.deltaTime;
            if (this.lifes[i] <= 0.0f)
            {
                dels.Add(i);
            }
        }

        // Removes in descending index order so the indices still to be removed stay valid.
        for (int i = dels.Count - 1; i >= 0; --i)
        {
            this.lifes.RemoveAt(dels[i]);
            Destroy(this.dots[dels[i]]);
            this.dots.RemoveAt(dels[i]);
        }
    }

    public void Render()
    {
        this.dirty = false;
        this.RecliamLineRender();

        var begin = 0;
        for (int i = 1; i < this.dots.Count; ++i)
        {
            var distance = (this.dots[i].transform.position - this.dots[i - 1].transform.position).magnitude;
            // Gaps over 1.44 × dotRadius (1.2 × the spacing threshold) start a new strip, so
            // separate trail pieces are not joined by a line.
            if (distance > this.threhold * this.dotRadius * 1.2f)
            {
                this.DrawPath(begin, i);
                begin = i;
            }
        }
        this.DrawPath(begin, this.dots.Count);
    }
}
