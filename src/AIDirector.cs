/*
 * Builds a random difficulty curve over distance, then gathers every SpawnPont in the scene, gives
 * each a hardness from the curve, thins crowded clusters and sets each point's spawn limit from
 * its hardness. GenerateCurve must run before GenerateLevel, because GenerateLevel evaluates
 * HardnessOverDistance; Awake runs both in that order when GenerateAtAwake is set. The shuffle
 * before thinning makes which neighbours survive random.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIDirector : MonoBehaviour {
    public bool GenerateAtAwake;
    public AnimationCurve HardnessOverDistance;
    NavMeshHit starthit;
    NavMeshHit pointhit;
    [Tooltip("Bigger raduis cause zombie grouping")]
    public float searchRadius = 10f;
    [Tooltip("Increase group size")]
    public int maxNeighbors = 4;
    public List<SpawnPont> Points = new List<SpawnPont>();

    public void GenerateCurve()
    {
        // The first key is fixed at 0.3 and the last at 1; the others are random, for example the
        // key at 0.1 falls between 0.2 and 0.8, and the keys at 0.4 and 0.5 between 0.6 and 1.0.
        Keyframe[] keys = new []
        {
            new Keyframe(0f, 0.3f), 
            new Keyframe(0.1f, Random.Range(-0.1f, 0.5f) + 0.3f), 
            new Keyframe(0.2f, Random.Range(0f, 0.3f) + 0.3f), 
            new Keyframe(0.3f, Random.Range(0f, 0.4f) + 0.4f), 
            new Keyframe(0.4f, Random.Range(0f, 0.4f) + 0.6f), 
            new Keyframe(0.5f, Random.Range(0f, 0.4f) + 0.6f), 
            new Keyframe(0.6f, Random.Range(0f, 0.3f) + 0.5f), 
            new Keyframe(0.7f, Random.Range(0f, 0.1f) + 0.5f), 
            new Keyframe(0.8f, Random.Range(-0.3f, 0.3f) + 0.7f), 
            new Keyframe(0.9f, Random.Range(0f, 0.1f) + 0.7f), 
            new Keyframe(1f, 1f)
        };
        HardnessOverDistance = new AnimationCurve(keys);
    }

    public void GenerateLevel(bool destroy = false)
    {
        Points.Clear();
        Points.AddRange(FindObjectsOfType<SpawnPont>());
        for (var i = 0; i < Points.Count; i++)
        {
            // The curve's smoothing between keys can leave 0..1, so the result is clamped before
            // it scales neighbour limits and spawn limits.
            Points[i].Hardness = Mathf.Clamp(HardnessOverDistance.Evaluate(Points[i].DistanceFromStart), 0f, 1f);
        }
        Utils.Shuffle(ref Points);
        
        // Points.Count is re-read each pass because RemoveExtraPoints shrinks the list; i follows
        // the current point when neighbours before it are removed.
        for (var i = 0; i < Points.Count; i++)
        {
            SpawnPont point = Points[i];
            RemoveExtraPoints(ref Points, point, destroy);
            i = Points.IndexOf(point);
        }

        for (var i = 0; i < Points.Count; i++)
        {
            // The spawn limit is hardness times 7, truncated, with a floor of 1: hardness 0.5
            // gives 3, 1.0 gives 7, and 0.1 gives 0, raised to 1.
            Points[i].spawnlimit = Mathf.Max((int)(Points[i].Hardness * 7), 1);
        }
    }

    void Awake () 
    {
        if (!GenerateAtAwake) return;
        GenerateCurve();
        GenerateLevel(true);
    }

    private void RemoveExtraPoints(ref List<SpawnPont> points, SpawnPont currentpoint, bool destroy = false)
    {
        var nears = points.FindAll(query => Vector3.SqrMagnitude(query.transform.position - currentpoint.transform.position) < (searchRadius * searchRadius) && query != currentpoint);
        // The allowed neighbour count is maxNeighbors times Hardness. With 4 and 0.6 the limit is
        // 2.4, so three or more neighbours trigger removal, and the loop starting at j = 2 keeps
        // only the first two in list order. Hardness 0 removes every neighbour.
        if (nears.Count > maxNeighbors * currentpoint.Hardness)
        {
            for (var j = (int)(maxNeighbors * currentpoint.Hardness); j < nears.Count; j++)
            {
                // Only points shrinks, not nears, so j stays valid. currentpoint is never in
                // nears, so the IndexOf in GenerateLevel always finds it.
                points.Remove(nears[j]);
                if (destroy) Destroy(nears[j].gameObject);
            }
        }
    }
}
