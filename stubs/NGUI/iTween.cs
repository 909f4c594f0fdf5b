// Stand-in for the iTween plug-in: each call adds a tween that changes the object over its time in Update
// and then sends "oncomplete" by name to "oncompletetarget" with "oncompleteparams". Ease types are
// accepted and the change is linear. Not iTween.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutCubic }

    private enum Kind { Scale, Move, MoveAdd, Rotate }

    private Kind kind;
    private Vector3 from;
    private Vector3 to;
    private float duration;
    private float elapsed;
    private Hashtable args;

    public static Hashtable Hash(params object[] pairs)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < pairs.Length; i += 2)
            table[pairs[i].ToString().ToLowerInvariant()] = pairs[i + 1];
        return table;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Scale, (Vector3)args["scale"], args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, scale, Hash("time", time));
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.Move, position, Hash("time", time));
    }

    public static void MoveAdd(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.MoveAdd, amount, Hash("time", time));
    }

    public static void RotateAdd(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.Rotate, amount, Hash("time", time));
    }

    private static void Launch(GameObject target, Kind kind, Vector3 value, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween.from = kind == Kind.Scale ? target.transform.localScale : target.transform.position;
        tween.to = kind == Kind.MoveAdd ? tween.from + value : value;
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration <= 0f ? 1f : Mathf01(elapsed / duration);
        if (kind == Kind.Scale) transform.localScale = Vector3.Lerp(from, to, t);
        else if (kind != Kind.Rotate) transform.position = Vector3.Lerp(from, to, t);
        if (t < 1f) return;
        Destroy(this);
        if (args.ContainsKey("oncomplete"))
        {
            GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
            target.SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
        }
    }

    private static float Mathf01(float v)
    {
        return v < 0f ? 0f : (v > 1f ? 1f : v);
    }
}
